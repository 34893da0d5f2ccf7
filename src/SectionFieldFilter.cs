using System;
using C1.Document;
using TalleRen;

/// <summary>
/// Represent collection of a report section's fields.
/// </summary>
internal class SectionFieldFilter : FieldFilterBase
{
    private Section _section;

    internal SectionFieldFilter(Section section)
    {
        _section = section;
    }

    // Add a field from report, update its section
    internal override void AddItem(FieldBase value)
    {
        base.AddItem(value);
        // Tags the field with this section's type, which is what MatchesSection tests.
        value._section = _section.Type;
    }
    internal override bool MatchesSection(FieldBase value)
    {
        return value.Section == _section.Type;
    }

    /// <summary>
    /// Gets report.
    /// </summary>
    public override FlexReport Report
    {
        get
        {
            // Null when no section is set.
            return _section != null ? _section.ParentReport : null;
        }
    }
}

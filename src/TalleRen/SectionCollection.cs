/*
 * Keeps a report's sections in a list where each position equals the section's SectionTypeEnum
 * value, which lets FindSection, the indexer and the named properties reach a section by casting
 * its type to an index. Adding a section sets its ParentReport to the owning report and removing
 * or clearing sets it to null. The notifying add, remove and clear variants throw.
 * AddGroupSections builds the fixed sections and a header and footer per group in type order, and
 * AssignItems copies another collection in its own order, so positions keep matching types.
 */
using System;
using C1.Document;
using TalleRen.ScriptEngine;

namespace TalleRen
{
	/// <summary>
	/// Represent collection of the report <see cref="Section"/>s.
	/// </summary>
	public class SectionCollection : ReportObjectList<Section>
	{
        private FlexReport _report;

        internal SectionCollection(FlexReport r)
            : base()
        {
            _report = r;
        }

        // Remove all sections from collection (non publuc version).
        internal override void ClearItems()
        {
            // Sections are detached from the report before the list is emptied, so none keeps
            // pointing at a report that no longer lists it.
            foreach (Section sec in Items)
                sec.ParentReport = null;
            Items.Clear();
        }
        internal override void AddItem(Section value)
        {
            value.ParentReport = _report;
            Items.Add(value);
        }
        internal override void RemoveItemAt(int index)
        {
            Items[index].ParentReport = null;
            Items.RemoveAt(index);
        }
        internal override void AddAndNotify(Section value)
        {
            // All three notifying variants throw InvalidOperationException, so sections can change
            // only through the internal add, remove and clear methods.
            throw new InvalidOperationException();
        }
        internal override void RemoveAtAndNotify(int index)
        {
            throw new InvalidOperationException();
        }
        internal override void ClearAndNotify()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Adds only the sections missing after the current count; if the list already holds 5 + 2
        /// * groupCount or more, nothing is added or removed.
        /// </summary>
        internal void AddGroupSections(int groupCount)
        {
            var sectionNames = new string[] { "Detail", "Header", "Footer", "PageHeader", "PageFooter" };
            int startIndex = Items.Count;
            int count = 5 + 2 * groupCount;
            for (int i = startIndex; i < count; i++)
            {
                // The first five positions use fixed names; from 5 on, odd positions are group
                // headers and even ones footers; e.g. with 5 existing sections and groupCount 2,
                // positions 5 to 8 become GroupHeader0, GroupFooter0, GroupHeader1 and
                // GroupFooter1, since (i - 5) / 2 gives 0, 0, 1, 1.
                var name = i < 5 ? sectionNames[i] : string.Format(System.Globalization.CultureInfo.CurrentCulture, "Group{0}{1}", (i % 2 != 0 ? "Header" : "Footer"), (i - 5) / 2);
                // The position is cast to SectionTypeEnum, which keeps the rule that a section's
                // index equals its type value.
                var sec = new Section(_report, (SectionTypeEnum)i, name, false);
                Items.Add(sec);
            }
        }

        internal override void AssignItems(ReportObjectCollection<Section> sections)
        {
            ClearItems();
            foreach (var section in sections)
            {
                // Each source section is cloned and its Type copied, then AddItem attaches the
                // clone to this report; source order is kept, so positions keep matching types.
                var sec2 = (Section)section.CreateSame();
                sec2.AssignFrom(section, true);
                sec2.Type = section.Type;
                AddItem(sec2);
            }
        }

        /// <summary>
        /// Find section by its type.
        /// </summary>
        /// <param name="sectionType">Section type.</param>
        /// <returns>Returns <see cref="Section"/> of the specified type if found, otherwise returns null.</returns>
        public Section FindSection(SectionTypeEnum sectionType)
        {
            // Out-of-range types give null instead of an exception, unlike the indexer and the
            // named properties.
            if ((int)sectionType < 0 || (int)sectionType >= Items.Count)
                return null;
            return Items[(int)sectionType];
        }
        /// <summary>
        /// Gets report.
        /// </summary>
        public override FlexReport Report
        {
            get { return _report; }
        }

        /// <summary>
        /// Gets <see cref="Section"/> with specified index.
        /// </summary>
        /// <param name="index">Section type</param>
        public Section this[SectionTypeEnum index]
		{
            // No range check: a type beyond the current count fails in the underlying list access.
            get { return Items[(int)index]; }
		}

        /// <summary>
        /// Returns Detail section 
        /// </summary>
        public Section Detail
        {
            get 
            {
                // The named properties rely on the fixed sections occupying their type positions,
                // which AddGroupSections and AssignItems keep.
                return this[SectionTypeEnum.Detail];
            }
        }

        /// <summary>
        /// Returns Header section 
        /// </summary>
        public Section Header
        {
            get 
            {
                return this[SectionTypeEnum.Header];
            }
        }

        /// <summary>
        /// Returns Footer section 
        /// </summary>
        public Section Footer
        {
            get 
            {
                return this[SectionTypeEnum.Footer];
            }
        }

        /// <summary>
        /// Returns PageHeader section 
        /// </summary>
        public Section PageHeader
        {
            get 
            {
                return this[SectionTypeEnum.PageHeader];
            }
        }

        /// <summary>
        /// Returns PageFooter section 
        /// </summary>
        public Section PageFooter
        {
            get
            {
                return this[SectionTypeEnum.PageFooter];
            }
        }
	}
}

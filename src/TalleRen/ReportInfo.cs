using System.ComponentModel;
using C1.Document;
using C1.Document.Serialization;

namespace TalleRen;

/// <summary>
/// Specifies basic information about a report document.
/// </summary>
public class ReportInfo : IC1Serializable, INotifyPropertyChanged
{
    // fields
    private string _author = string.Empty;
    private string _title = string.Empty;
    private string _subject = string.Empty;
    private string _keywords = string.Empty;
    private string _creator = string.Empty;

    /// <summary>
    /// Occurs when any property value changes.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    #region ** PropsTable

    /// <summary>
    /// One table is shared by all instances, so the registrations below run only once per type.
    /// </summary>
    private static readonly ReportInfoPropsTable _propsTable = new();

    private class ReportInfoPropsTable : C1PropsTable<ReportInfo>
    {
        // keep them internal for easy reading while debugging
        internal const string AuthorKey = "Author";
        internal const string TitleKey = "Title";
        internal const string SubjectKey = "Subject";
        internal const string KeywordsKey = "Keywords";
        internal const string CreatorKey = "Creator";

        #region ** constructor

        public ReportInfoPropsTable()
        {
            // Empty values are never written, so a report left at its defaults saves no entries
            // here; ShouldSerialize keeps the same empty test.
            RegisterProp(
                AuthorKey,
                (w, o) => w.WriteIfNotNullOrEmpty(AuthorKey, o._author),
                (r, o) => o._author = r.ReadString());

            RegisterProp(
                TitleKey,
                (w, o) => w.WriteIfNotNullOrEmpty(TitleKey, o._title),
                (r, o) => o._title = r.ReadString());

            RegisterProp(
                SubjectKey,
                (w, o) => w.WriteIfNotNullOrEmpty(SubjectKey, o._subject),
                (r, o) => o._subject = r.ReadString());

            RegisterProp(
                KeywordsKey,
                (w, o) => w.WriteIfNotNullOrEmpty(KeywordsKey, o._keywords),
                (r, o) => o._keywords = r.ReadString());

            RegisterProp(
                CreatorKey,
                (w, o) => w.WriteIfNotNullOrEmpty(CreatorKey, o._creator),
                (r, o) => o._creator = r.ReadString());
        }

        #endregion
    }

    #endregion

    #region ** IC1Serializable

    void IC1Serializable.Serialize(C1WriterBase a)
    {
        _propsTable.Serialize(a, this);
    }

    void IC1Serializable.Deserialize(C1ReaderBase a)
    {
        _propsTable.Deserialize(a, this);
    }

    void IC1Serializable.ReadProp(C1ReaderBase a)
    {
    }

    /// <summary>
    /// Every field is overwritten, and a missing entry becomes an empty string rather than keeping
    /// its earlier value. No PropertyChanged is raised here, nor by deserialization, AssignFrom or
    /// Clear, because they write the fields directly.
    /// </summary>
    internal void ReadFromNode(XmlNodeWrapperBase node)
    {
        _author = Legacy.Utils.ReadString(node, ReportInfoPropsTable.AuthorKey, string.Empty);
        _title = Legacy.Utils.ReadString(node, ReportInfoPropsTable.TitleKey, string.Empty);
        _subject = Legacy.Utils.ReadString(node, ReportInfoPropsTable.SubjectKey, string.Empty);
        _keywords = Legacy.Utils.ReadString(node, ReportInfoPropsTable.KeywordsKey, string.Empty);
        _creator = Legacy.Utils.ReadString(node, ReportInfoPropsTable.CreatorKey, string.Empty);
    }

    /// <summary>
    /// True when at least one field is non-null and non-empty. A null set through a property counts
    /// as empty.
    /// </summary>
    internal bool ShouldSerialize()
    {
        return !string.IsNullOrEmpty(_author)
               || !string.IsNullOrEmpty(_title)
               || !string.IsNullOrEmpty(_subject)
               || !string.IsNullOrEmpty(_keywords)
               || !string.IsNullOrEmpty(_creator);
    }

    void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    #endregion

    #region ** DocumentInfo

    internal DocumentInfo ToDocumentInfo()
    {
        var info = new DocumentInfo
        {
            Author = Author,
            Title = Title,
            Subject = Subject,
            Creator = Creator
        };

        // Keywords go through SetKeywordsAsText as text instead of being assigned in the
        // initializer like the other fields.
        info.SetKeywordsAsText(Keywords);

        return info;
    }

    #endregion

    /// <summary>
    /// Copies the settings from the specified report information to this instance.
    /// </summary>
    /// <param name="source">The report information to copy settings from.</param>
    public void AssignFrom(ReportInfo source)
    {
        // A null source throws before any field changes. The source's PropertyChanged subscribers
        // are not copied.
        _author = source._author;
        _title = source._title;
        _subject = source._subject;
        _keywords = source._keywords;
        _creator = source._creator;
    }

    /// <summary>
    /// Clears all the properties.
    /// </summary>
    public void Clear()
    {
        _author = string.Empty;
        _title = string.Empty;
        _subject = string.Empty;
        _keywords = string.Empty;
        _creator = string.Empty;
    }

    /// <summary>
    /// Creates a new <see cref="ReportInfo"/> that is a copy of the current instance.
    /// </summary>
    /// <returns>A new <see cref="ReportInfo"/> that is a copy of this instance.</returns>
    public ReportInfo Clone()
    {
        // MemberwiseClone also copies the PropertyChanged delegate, so handlers on the original
        // are invoked by changes to the clone. The strings themselves are immutable, so the two
        // copies stay independent.
        return (ReportInfo)MemberwiseClone();
    }

    /// <summary>
    /// Returns a string that represents the current <see cref="ReportInfo"/>.
    /// </summary>
    /// <returns>A string that represents the current <see cref="ReportInfo"/>.</returns>
    public override string ToString()
    {
        // A null or empty title falls back to the bracketed placeholder.
        if (!string.IsNullOrEmpty(_title))
        {
            return _title;
        }

        return Strings.GetNoneInBrackets();
    }

    /// <summary>
    /// Gets or sets the name of the author of the report.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public string Author
    {
        get { return _author; }
        set
        {
            // String equality compares values, so assigning the same text raises no notification.
            if (_author == value)
            {
                return;
            }
            _author = value;
            OnPropertyChanged("Author");
        }
    }

    /// <summary>
    /// Gets or sets the title of the report.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public string Title
    {
        get { return _title; }
        set
        {
            if (_title == value)
            {
                return;
            }
            _title = value;
            OnPropertyChanged("Title");
        }
    }

    /// <summary>
    /// Gets or sets the subject of the report.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public string Subject
    {
        get { return _subject; }
        set
        {
            if (_subject == value)
            {
                return;
            }
            _subject = value;
            OnPropertyChanged("Subject");
        }
    }

    /// <summary>
    /// Gets or sets the keywords for the report.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public string Keywords
    {
        get { return _keywords; }
        set
        {
            if (_keywords == value)
            {
                return;
            }
            _keywords = value;
            OnPropertyChanged("Keywords");
        }
    }

    /// <summary>
    /// Gets or sets the name of the creator of the report.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public string Creator
    {
        get { return _creator; }
        set
        {
            if (_creator == value)
            {
                return;
            }
            _creator = value;
            OnPropertyChanged("Creator");
        }
    }

}

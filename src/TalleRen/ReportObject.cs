using System;
using System.ComponentModel;
using C1.Document.Serialization;

namespace TalleRen;

/// <summary>
/// Represents a basic object in the report. It provides members used by all report parts (such as <see cref="Section"/>,
/// <see cref="DetailSection"/>, and <see cref="Field"/>).
/// </summary>
public abstract class ReportObject : IC1Serializable
{
    #region ** PropsTable

    /// <exclude/>
    public class PropsTable<T> : C1PropsTable<T> where T : ReportObject
    {
        /// <exclude/>
        public const string c_Name = "Name";

        /// <exclude/>
        public const string c_Tag = "Tag";

        /// <exclude/>
        public PropsTable()
        {
            // A null or empty name is not written, and it reads back as whatever the field held
            // before loading.
            RegisterProp(
                c_Name,
                (w, o) => w.WriteIfNotNullOrEmpty(c_Name, o.nameValue),
                (r, o) => o.nameValue = r.ReadString());

            // The tag is written only when it is non-null. Whatever object type it holds must be
            // one that WriteObject and ReadObject can round-trip.
            RegisterProp(
                c_Tag,
                (w, o) =>
                {
                    if (o.tagValue != null) w.WriteObject(c_Tag, o.tagValue, false, true, false);
                },
                (r, o) => o.tagValue = r.ReadObject(null, null));
        }
    }

    #endregion ** PropsTable

    /// <exclude/>
    internal string? nameValue;

    /// <exclude/>
    internal object? tagValue;

    /// <summary>
    /// Gets the parent report object.
    /// </summary>
    [Browsable(false)]
    public abstract FlexReport? ParentReport { get; [EditorBrowsable(EditorBrowsableState.Never)]set; }

    /// <exclude/>
    protected abstract IC1PropsTable GetPropsTable();

    /// <exclude/>
    protected internal virtual void Import(XmlNodeWrapperBase node)
    {
    }

    #region ** IC1Serializable

    /// <exclude/>
    void IC1Serializable.Serialize(C1WriterBase a)
    {
        // The explicit interface members forward to internal virtuals so subclasses can override
        // saving and loading.
        Serialize(a);
    }

    /// <exclude/>
    void IC1Serializable.Deserialize(C1ReaderBase a)
    {
        Deserialize(a);
    }

    /// <exclude/>
    void IC1Serializable.ReadProp(C1ReaderBase a)
    {
        ReadProp(a);
    }

    /// <exclude/>
    internal virtual void Serialize(C1WriterBase a)
    {
        // Each subclass supplies its own table, so properties it registers are saved alongside
        // Name and Tag.
        GetPropsTable().Serialize(a, this);
    }

    /// <exclude/>
    internal virtual void Deserialize(C1ReaderBase a)
    {
        GetPropsTable().Deserialize(a, this);
    }

    /// <exclude/>
    internal virtual void ReadProp(C1ReaderBase a)
    {
    }

    #endregion

    #region ** ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportObject"/> class.
    /// </summary>
    protected ReportObject()
    {
    }

    #endregion ** ctor

    #region ** CreateSame

    /// <exclude/>
    protected internal virtual ReportObject CreateSame()
    {
        // This requires a public parameterless constructor on the concrete type; without one it
        // throws MissingMethodException unless the subclass overrides it.
        return (ReportObject)Activator.CreateInstance(GetType());
    }

    #endregion ** CreateSame

    #region ** enforcing unique names

    /// <exclude/>
    internal virtual void OnNameChanging(string newName)
    {
    }

    #endregion ** enforcing unique names

    #region ** members

    /// <summary>
    /// Forces the re-generation of the report definition.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual void OnPropertyChanged()
    {
        // This does nothing while the object has no parent report.
        ParentReport?.OnReportDefinitionChanged();
    }

    /// <summary>
    /// Copies the settings from the specified template control to this instance.
    /// </summary>
    /// <param name="source"><see cref="ReportObject"/> to copy settings from.</param>
    /// <param name="assignName">Whether to assign the name.</param>
    public virtual void AssignFrom(ReportObject source, bool assignName)
    {
        // The tag is shared by reference. The name is copied only on request and bypasses
        // OnNameChanging, so the caller must avoid duplicate names.
        tagValue = source.tagValue;
        if (assignName)
        {
            nameValue = source.nameValue;
        }
    }

    /// <summary>
    /// Gets or sets the name of the object.
    /// </summary>
    [DefaultValue(null)]
    [C1Category("Design")]
    [C1Description("ReportObject.Name", "The name of the object.")]
    [ParenthesizePropertyName(true)]
    [MergableProperty(false)]
    public virtual string? Name
    {
        get { return nameValue; }
        set
        {
            if (nameValue == value)
            {
                return;
            }
            // This runs before the field changes, so an override that throws leaves the old name
            // in place.
            OnNameChanging(value);
            nameValue = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets arbitrary data associated with the object.
    /// </summary>
    [DefaultValue(null)]
    [C1Category("Design")]
    [C1Description("ReportObject.Tag", "Arbitrary data associated with the object.")]
    [TypeConverter(typeof(StringConverter))]
    public object? Tag
    {
        get { return tagValue; }
        set
        {
            // For a Tag of type object this is a reference comparison, so two separately boxed
            // equal values, such as 5 and 5, still count as a change.
            if (tagValue == value)
            {
                return;
            }
            tagValue = value;
            OnPropertyChanged();
        }
    }

    #endregion ** members
}

using System.ComponentModel;
using C1.Document.Serialization;
using TalleRen.Serialization;

namespace TalleRen
{
    /// <summary>
    /// The legacy "do-it-all" field, kept for definitions in the older format and for
    /// <see cref="FieldCollection.Add(string, string, double, double, double, double)"/>.
    /// It shows a text like <see cref="TextField"/> and may carry a subreport.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Field : TextField
    {
        const string SubreportProp = "Subreport";

        FlexReport _subreport;

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class.
        /// </summary>
        public Field()
        {
        }

        /// <summary>
        /// Gets or sets the subreport shown by the field.
        /// </summary>
        [DefaultValue(null)]
        public FlexReport Subreport
        {
            get { return _subreport; }
            set
            {
                if (_subreport == value) return;
                _subreport = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Discards the evaluated text, so the next measurement evaluates it again.
        /// </summary>
        /// <param name="keepTogether">Whether the section is laid out as one block.</param>
        internal void ResetCachedText(bool keepTogether)
        {
            Text.ResetValue();
        }

        /// <summary>
        /// Initialize this object according to the specified XML node.
        /// </summary>
        /// <param name="node">The XML node to read from.</param>
        protected internal override void Import(XmlNodeWrapperBase node)
        {
            base.Import(node);

            // A CustomField node has already been read by TextField.Import.
            if (node.SelectSingleNode("CustomField") != null)
                return;
            // When Calculated is true, Text holds an expression to evaluate; otherwise it is a
            // literal value.
            if (Legacy.Utils.ReadBool(node, "Calculated", false))
                Text.Expression = Legacy.Utils.ReadString(node, "Text", null);
            else
                Text.Value = Legacy.Utils.ReadString(node, "Text", null);
            Format = Legacy.Utils.ReadString(node, "Format", null);
            Legacy.Utils.ReadFont(Font, node, "Font");
            align = Legacy.Utils.ReadEnum<FieldAlignEnum>(node, "Align", FieldAlignEnum.General);
            foreColor = FlexReport.LegacyUtils.ReadColor(node, "ForeColor", DefaultForeColor);
            LineSpacing = Legacy.Utils.ReadDouble(node, "LineSpacing", LineSpacing);
        }

        /// <summary>
        /// Reads the field's settings from child nodes of a custom field definition. Custom
        /// field classes override it; the base field has none.
        /// </summary>
        /// <param name="nodes">The child nodes of the CustomField node.</param>
        public virtual void Load(System.Xml.XmlNodeList nodes)
        {
        }

        /// <summary>
        /// Assigns the properties' values from the specified report object to this instance.
        /// </summary>
        public override void AssignFrom(ReportObject source, bool assignName)
        {
            base.AssignFrom(source, assignName);
            Field f = source as Field;
            if (f != null)
                _subreport = f._subreport;
        }

        internal override void Serialize(C1WriterBase a)
        {
            base.Serialize(a);
            if (_subreport != null)
                a.WriteSubreport(SubreportProp, _subreport);
        }

        internal override void ReadProp(C1ReaderBase a)
        {
            if (a.PropName == SubreportProp)
                _subreport = a.ReadSubreport();
            else
                base.ReadProp(a);
        }
    }
}

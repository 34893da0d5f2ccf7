using System;
using System.Collections.Generic;
using C1.Document;
using C1.Document.Serialization;

namespace TalleRen.Serialization
{
	/// <summary>
	/// Writes and reads report definitions. It carries the save options (embedding of fonts, images and
	/// subreports) and, while loading, the format version, the Report/Name nodes of the file and a resolver
	/// for subreports that are stored by name.
	/// </summary>
	public class TalleRenSerializer : C1Serializer
	{
		/// <summary>
		/// Returns the report node of the named subreport, or null.
		/// </summary>
		public delegate XmlNodeWrapperBase SubreportResolver(string subreportName);

		/// <summary>
		/// Gets or sets how fonts are embedded on save.
		/// </summary>
		public FontEmbedType EmbedFonts { get; set; }

		/// <summary>
		/// Gets or sets whether pictures loaded from files or URLs are written as image data.
		/// </summary>
		public bool EmbedImages { get; set; }

		/// <summary>
		/// Gets or sets whether subreports are written in full rather than by name.
		/// </summary>
		public bool EmbedSubReports { get; set; }

		/// <summary>
		/// Gets or sets the format version of the definition being read.
		/// </summary>
		public C1FormatVersion FormatVersion { get; set; }

		/// <summary>
		/// Gets or sets the Report/Name nodes of the file being read; subreports stored by name are
		/// looked up among them.
		/// </summary>
		public IList<XmlNodeWrapperBase> ReportNodes { get; set; }

		/// <summary>
		/// The resolver for subreports stored by name that are not among <see cref="ReportNodes"/>.
		/// </summary>
		internal SubreportResolver Resolver;

		/// <summary>
		/// Finds the report node of a subreport stored by name: first among <see cref="ReportNodes"/>
		/// (names compared ordinally, ignoring case), then through the resolver.
		/// </summary>
		internal XmlNodeWrapperBase FindReportNode(string name)
		{
			if (ReportNodes != null)
			{
				foreach (XmlNodeWrapperBase nameNode in ReportNodes)
				{
					if (string.Compare(nameNode.GetInnerText(), name, StringComparison.OrdinalIgnoreCase) == 0)
						return nameNode.GetParent();
				}
			}
			if (Resolver != null)
				return Resolver(name);
			return null;
		}

		/// <summary>
		/// Writes and reads a <see cref="Line"/> with the defaults of <see cref="GetLinePropsTable"/>:
		/// a value equal to its default is not written, and a value missing on load takes the default.
		/// </summary>
		public class LineSerializer : IC1Serializable
		{
			const string WidthProp = "Width";
			const string ColorProp = "Color";
			const string StyleProp = "Style";

			private static readonly Line.PropsTable s_defaults = new Line.PropsTable();

			/// <summary>
			/// Gets or sets the line that is written or read.
			/// </summary>
			public Line Line { get; set; }

			/// <summary>
			/// Returns the table of line defaults.
			/// </summary>
			internal virtual Line.PropsTable GetLinePropsTable()
			{
				return s_defaults;
			}

			void IC1Serializable.Serialize(C1WriterBase w)
			{
				Line.PropsTable defs = GetLinePropsTable();
				w.WriteDouble(WidthProp, Line.Width, defs.GetDefWidth());
				w.WriteColor(ColorProp, Line.Color, defs.GetDefColor());
				w.WriteEnum(StyleProp, Line.Style, defs.GetDefStyle());
			}

			void IC1Serializable.Deserialize(C1ReaderBase r)
			{
				Line.PropsTable defs = GetLinePropsTable();
				Line.Width = defs.GetDefWidth();
				Line.Color = defs.GetDefColor();
				Line.Style = defs.GetDefStyle();
				while (r.ReadProp())
				{
					switch (r.PropName)
					{
						case WidthProp:
							Line.Width = r.ReadDouble();
							break;
						case ColorProp:
							Line.Color = r.ReadColor();
							break;
						case StyleProp:
							Line.Style = r.ReadEnum<DashStyle>();
							break;
					}
				}
			}

			void IC1Serializable.ReadProp(C1ReaderBase r)
			{
			}
		}
	}
}

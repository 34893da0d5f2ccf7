using C1.Document.Serialization;

namespace TalleRen.Serialization
{
	/// <summary>
	/// Writer and reader methods for the report's own types: subreports and fonts.
	/// </summary>
	internal static class SerializationExtensions
	{
		/// <summary>
		/// Writes a subreport: in full when the serializer embeds subreports, else by its report name
		/// (the definition is then looked up in the same file on load). A null subreport is written
		/// as an empty element.
		/// </summary>
		public static void WriteSubreport(this C1WriterBase w, string name, FlexReport subreport)
		{
			var s = w.Serializer as TalleRenSerializer;
			if (subreport == null)
				w.WriteString(name, string.Empty);
			else if (s != null && s.EmbedSubReports)
				w.WriteObject(name, subreport, false, false);
			else
				w.WriteString(name, subreport.ReportName ?? string.Empty);
		}

		/// <summary>
		/// Reads a subreport written by <see cref="WriteSubreport"/>. A subreport stored by name is
		/// found among the serializer's report nodes or through its resolver; null when the element is
		/// empty or the name is not found.
		/// </summary>
		public static FlexReport ReadSubreport(this C1ReaderBase r)
		{
			var s = (TalleRenSerializer)r.Serializer;
			XmlNodeWrapperBase node = r.CurrentNode;
			if (node.GetFirstChild() == null)
			{
				string subreportName = r.ReadString();
				if (string.IsNullOrEmpty(subreportName))
					return null;
				node = s.FindReportNode(subreportName);
				if (node == null)
					return null;
			}
			var subreport = new FlexReport();
			subreport.DeserializeImpl(node, s.BasePath, s.FormatVersion, s.ReportNodes, s.Resolver);
			return subreport;
		}

		/// <summary>
		/// Writes a font holder as a nested element.
		/// </summary>
		public static void WriteFont(this C1WriterBase w, string name, FontHolder font)
		{
			w.WriteObject(name, font, false, false);
		}

		/// <summary>
		/// Reads a font holder in place.
		/// </summary>
		public static void ReadFont(this C1ReaderBase r, FontHolder font)
		{
			r.ReadObject(font, null);
		}
	}
}

// Stand-in for the outside document library's C1.Document.Export.ExportProvider: a named export format that makes its filter.
namespace C1.Document.Export
{
    /// <summary>An export format: its name, its usual extension and whether its filter exports the paginated pages.</summary>
    public class ExportProvider
    {
        private readonly string _defaultExtension;
        private readonly bool _paginated;

        /// <param name="defaultExtension">The usual file extension (without the dot).</param>
        /// <param name="paginated">Whether the filter exports the paginated pages (else the one-flow layout).</param>
        private ExportProvider(string formatName, string defaultExtension, bool paginated)
        {
            FormatName = formatName;
            _defaultExtension = defaultExtension;
            _paginated = paginated;
        }

        /// <summary>The name of the format.</summary>
        public string FormatName { get; private set; }

        /// <summary>Makes a new filter for this format.</summary>
        public ExportFilter NewExporter()
        {
            return new ExportFilter(_paginated, _defaultExtension);
        }

        public static readonly ExportProvider PdfExportProviderC1Pdf = new ExportProvider("C1PDF", "pdf", true);
        public static readonly ExportProvider PdfExportProvider = new ExportProvider("PDF", "pdf", true);
        public static readonly ExportProvider HtmlExportProvider = new ExportProvider("HTML", "html", true);
        public static readonly ExportProvider DocxExportProvider = new ExportProvider("DOCX", "docx", true);
        public static readonly ExportProvider RtfExportProvider = new ExportProvider("RTF", "rtf", true);
        public static readonly ExportProvider XlsxExportProvider = new ExportProvider("XLSX", "xlsx", false);
        public static readonly ExportProvider XlsExportProvider = new ExportProvider("XLS", "xls", false);
        public static readonly ExportProvider BmpExportProvider = new ExportProvider("BMP", "bmp", true);
        public static readonly ExportProvider PngExportProvider = new ExportProvider("PNG", "png", true);
        public static readonly ExportProvider JpegExportProvider = new ExportProvider("JPEG", "jpg", true);
        public static readonly ExportProvider GifExportProvider = new ExportProvider("GIF", "gif", true);
        public static readonly ExportProvider CsvExportProvider = new ExportProvider("CSV", "csv", false);
    }
}

// Stand-in for the outside document library's C1.Document.Export.ExportProvider: a named export format that makes its filter.
using System;
using System.Collections.Generic;

namespace C1.Document.Export
{
    /// <summary>An export format: its name, its usual extension and the filter that writes it.</summary>
    public class ExportProvider
    {
        private readonly Func<ExportFilter> _factory;

        public ExportProvider(string formatKey, string formatName, string defaultExtension, Func<ExportFilter> factory)
        {
            FormatKey = formatKey;
            FormatName = formatName;
            DefaultExtension = defaultExtension;
            _factory = factory;
        }

        /// <summary>A short key of the format.</summary>
        public string FormatKey { get; private set; }

        /// <summary>The name of the format shown to users.</summary>
        public string FormatName { get; private set; }

        /// <summary>The usual file extension (without the dot).</summary>
        public string DefaultExtension { get; private set; }

        /// <summary>Makes a new filter writing this format.</summary>
        public ExportFilter NewExporter()
        {
            ExportFilter f = _factory();
            f.ExportProvider = this;
            return f;
        }

        public override string ToString()
        {
            return FormatName;
        }

        public static readonly ExportProvider PdfExportProviderC1Pdf = new ExportProvider("C1PDF", "PDF document", "pdf", () => new PdfFilter());
        public static readonly ExportProvider PdfExportProvider = new ExportProvider("PDF", "PDF document", "pdf", () => new PdfFilter());
        public static readonly ExportProvider HtmlExportProvider = new ExportProvider("HTML", "HTML document", "html", () => new HtmlFilter());
        public static readonly ExportProvider DocxExportProvider = new ExportProvider("DOCX", "Microsoft Word document", "docx", () => new DocxFilter());
        public static readonly ExportProvider RtfExportProvider = new ExportProvider("RTF", "RTF document", "rtf", () => new RtfFilter());
        public static readonly ExportProvider XlsxExportProvider = new ExportProvider("XLSX", "Microsoft Excel workbook", "xlsx", () => new XlsxFilter());
        public static readonly ExportProvider XlsExportProvider = new ExportProvider("XLS", "Microsoft Excel 2003 XML spreadsheet", "xls", () => new XlsFilter());
        public static readonly ExportProvider BmpExportProvider = new ExportProvider("BMP", "BMP image", "bmp", () => new BmpFilter());
        public static readonly ExportProvider PngExportProvider = new ExportProvider("PNG", "PNG image", "png", () => new PngFilter());
        public static readonly ExportProvider JpegExportProvider = new ExportProvider("JPEG", "JPEG image", "jpg", () => new JpegFilter());
        public static readonly ExportProvider GifExportProvider = new ExportProvider("GIF", "GIF image", "gif", () => new GifFilter());
        public static readonly ExportProvider CsvExportProvider = new ExportProvider("CSV", "CSV text", "csv", () => new CsvFilter());
    }
}

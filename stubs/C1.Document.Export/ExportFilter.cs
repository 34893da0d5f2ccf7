// Stand-in for the outside document library's C1.Document.Export.ExportFilter and its filters: each writes what the pages hold (not a rebuilt renderer) to its file or stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using C1.Document.Drawing;
using C1.Document.Tables;
using C1.Document.Text;
using C1.Document.Text.Docx;
using C1.Document.Text.Html;
using C1.Document.Text.Rtf;
using C1.Document.Text.Xlsx;
using C1.Document.Toc;

namespace C1.Document.Export
{
    /// <summary>
    /// Exports pages of a document. The document source sets <see cref="Pages"/>, <see cref="Document"/> and
    /// <see cref="PageSettings"/> and calls <see cref="Export(IExecutionContext)"/>; the output goes to
    /// <see cref="Stream"/> when set, else to the file <see cref="FileName"/>.
    /// </summary>
    public abstract class ExportFilter
    {
        private readonly List<string> _outputFiles = new List<string>();

        protected ExportFilter()
        {
        }

        /// <summary>The file written (when <see cref="Stream"/> is null).</summary>
        public string FileName { get; set; }

        /// <summary>The stream written instead of a file (left open).</summary>
        public Stream Stream { get; set; }

        /// <summary>At most this many pages are exported (null: all).</summary>
        public int? MaxPageNumber { get; set; }

        /// <summary>The pages to export.</summary>
        public IList<C1Page> Pages { get; set; }

        /// <summary>The document the pages belong to.</summary>
        public C1Document Document { get; set; }

        public C1PageSettings PageSettings { get; set; }

        /// <summary>The provider that made the filter.</summary>
        public ExportProvider ExportProvider { get; internal set; }

        /// <summary>The files written by the last export.</summary>
        public IList<string> OutputFiles { get { return _outputFiles; } }

        /// <summary>The usual file extension of the format (without the dot).</summary>
        public virtual string DefaultExtension { get { return ExportProvider != null ? ExportProvider.DefaultExtension : ""; } }

        /// <summary>Whether the filter exports the paginated pages (else the document laid out as one flow).</summary>
        public virtual bool IsPaginated()
        {
            return true;
        }

        /// <summary>The number of pages exported: all pages, at most <see cref="MaxPageNumber"/>.</summary>
        protected int GetPageCount()
        {
            int count = Pages == null ? 0 : Pages.Count;
            if (MaxPageNumber.HasValue && MaxPageNumber.Value < count)
                count = Math.Max(0, MaxPageNumber.Value);
            return count;
        }

        /// <summary>Writes the pages to <see cref="Stream"/> or to <see cref="FileName"/>.</summary>
        public void Export(IExecutionContext context)
        {
            if (Pages == null)
                throw new InvalidOperationException("No pages to export.");
            if (Stream == null && string.IsNullOrEmpty(FileName))
                throw new InvalidOperationException("Neither FileName nor Stream is set.");
            _outputFiles.Clear();
            int count = GetPageCount();
            context.LongOperationThrowIfCancelled(0);
            if (Stream != null)
                Write(Stream, count, context);
            else
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(FileName));
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                WriteFiles(FileName, count, context);
            }
            context.LongOperationThrowIfCancelled(1);
        }

        /// <summary>Writes the output file(s); by default one file through <see cref="Write"/>.</summary>
        protected virtual void WriteFiles(string fileName, int pageCount, IExecutionContext context)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                Write(fs, pageCount, context);
            _outputFiles.Add(fileName);
        }

        protected void AddOutputFile(string fileName)
        {
            _outputFiles.Add(fileName);
        }

        /// <summary>Writes the first <paramref name="pageCount"/> pages to the stream.</summary>
        protected abstract void Write(Stream output, int pageCount, IExecutionContext context);

        /// <summary>Reports the progress of page <paramref name="index"/> of <paramref name="count"/>.</summary>
        protected static void ReportPage(IExecutionContext context, int index, int count)
        {
            if (count > 0)
                context.LongOperationThrowIfCancelled((double)(index + 1) / count);
        }

        /// <summary>A writer of text that leaves the stream open.</summary>
        protected static StreamWriter TextWriterFor(Stream output)
        {
            return new StreamWriter(output, new UTF8Encoding(false), 4096, true);
        }
    }

    /// <summary>PDF: each page drawn (texts, lines, rectangles, images) with the standard fonts; the outline as bookmarks.</summary>
    public class PdfFilter : ExportFilter
    {
        protected override void Write(Stream output, int pageCount, IExecutionContext context)
        {
            PdfDocumentWriter w = new PdfDocumentWriter();
            for (int i = 0; i < pageCount; i++)
            {
                w.AddPage(Pages[i]);
                ReportPage(context, i, pageCount);
            }
            List<TocItem> toc = Document != null ? TocBuilder.Build(Document.Outlines, Pages) : null;
            w.Save(output, Document != null ? Document.DocumentInfo : null, toc);
        }
    }

    /// <summary>HTML: each page as a box holding its texts at their places, the outline as a list of links.</summary>
    public class HtmlFilter : ExportFilter
    {
        public HtmlFilter()
        {
            Paged = true;
        }

        /// <summary>Whether the paginated pages are exported (else the one-flow layout).</summary>
        public bool Paged { get; set; }

        public override bool IsPaginated()
        {
            return Paged;
        }

        protected override void Write(Stream output, int pageCount, IExecutionContext context)
        {
            using (StreamWriter w = TextWriterFor(output))
                HtmlPageWriter.Write(w, Pages, pageCount, Document, Paged);
        }
    }

    /// <summary>RTF: a paragraph per text, a page break between pages.</summary>
    public class RtfFilter : ExportFilter
    {
        public RtfFilter()
        {
            Paged = true;
        }

        public bool Paged { get; set; }

        public override bool IsPaginated()
        {
            return Paged;
        }

        protected override void Write(Stream output, int pageCount, IExecutionContext context)
        {
            using (StreamWriter w = new StreamWriter(output, Encoding.ASCII, 4096, true))
                RtfPageWriter.Write(w, Pages, pageCount, Paged);
        }
    }

    /// <summary>Word (docx): a paragraph per text, a page break between pages.</summary>
    public class DocxFilter : RtfFilter
    {
        protected override void Write(Stream output, int pageCount, IExecutionContext context)
        {
            DocxPageWriter.Write(output, Pages, pageCount, Paged);
        }
    }

    /// <summary>Excel (xlsx): one row per text (page, kind, bounds, text). Exports the one-flow layout unless <see cref="Paged"/>.</summary>
    public class XlsxFilter : ExportFilter
    {
        public bool Paged { get; set; }

        public override bool IsPaginated()
        {
            return Paged;
        }

        protected PageObjectTable BuildTable(int pageCount, IExecutionContext context)
        {
            PageObjectTable t = new PageObjectTable();
            for (int i = 0; i < pageCount; i++)
            {
                t.AddPage(Pages[i], i);
                ReportPage(context, i, pageCount);
            }
            return t;
        }

        protected override void Write(Stream output, int pageCount, IExecutionContext context)
        {
            XlsxPageWriter.WriteXlsx(output, BuildTable(pageCount, context));
        }
    }

    /// <summary>Excel (xls, as Excel 2003 XML): one row per text.</summary>
    public class XlsFilter : XlsxFilter
    {
        protected override void Write(Stream output, int pageCount, IExecutionContext context)
        {
            PageObjectTable t = BuildTable(pageCount, context);
            using (StreamWriter w = TextWriterFor(output))
                XlsxPageWriter.WriteXml2003(w, t);
        }
    }

    /// <summary>CSV: one line per text (page, kind, bounds, text).</summary>
    public class CsvFilter : XlsxFilter
    {
        private static string Field(string s)
        {
            s = s ?? "";
            if (s.IndexOfAny(new char[] { ',', '"', '\n', '\r' }) >= 0)
                return "\"" + s.Replace("\"", "\"\"") + "\"";
            return s;
        }

        protected override void Write(Stream output, int pageCount, IExecutionContext context)
        {
            PageObjectTable t = BuildTable(pageCount, context);
            using (StreamWriter w = TextWriterFor(output))
            {
                w.WriteLine(string.Join(",", PageObjectTable.Columns));
                foreach (string[] row in t.Rows)
                {
                    string[] f = new string[row.Length];
                    for (int i = 0; i < row.Length; i++)
                        f[i] = Field(row[i]);
                    w.WriteLine(string.Join(",", f));
                }
            }
        }
    }

    /// <summary>
    /// Pictures of the pages. To a file: page 1 goes to <see cref="ExportFilter.FileName"/>, page N to the same name
    /// with "_N" before the extension. To a stream: one page as the picture itself, several pages as a zip of pictures.
    /// </summary>
    public abstract class ImageFilter : ExportFilter
    {
        protected ImageFilter()
        {
            Resolution = 96;
        }

        /// <summary>Dots per inch of the pictures.</summary>
        public double Resolution { get; set; }

        protected abstract PageImageFormat Format { get; }

        protected abstract string Extension { get; }

        private string PageFileName(string fileName, int index)
        {
            if (index == 0)
                return fileName;
            string ext = Path.GetExtension(fileName);
            return Path.Combine(Path.GetDirectoryName(fileName) ?? "", Path.GetFileNameWithoutExtension(fileName) + "_" + (index + 1) + ext);
        }

        protected override void WriteFiles(string fileName, int pageCount, IExecutionContext context)
        {
            for (int i = 0; i < pageCount; i++)
            {
                string name = PageFileName(fileName, i);
                using (FileStream fs = new FileStream(name, FileMode.Create, FileAccess.Write))
                    PageRasterizer.Write(Pages[i], Resolution, Format, fs);
                AddOutputFile(name);
                ReportPage(context, i, pageCount);
            }
        }

        protected override void Write(Stream output, int pageCount, IExecutionContext context)
        {
            if (pageCount == 1)
            {
                PageRasterizer.Write(Pages[0], Resolution, Format, output);
                return;
            }
            using (ZipArchive zip = new ZipArchive(output, ZipArchiveMode.Create, true))
            {
                for (int i = 0; i < pageCount; i++)
                {
                    ZipArchiveEntry e = zip.CreateEntry("page" + (i + 1) + "." + Extension);
                    using (Stream s = e.Open())
                        PageRasterizer.Write(Pages[i], Resolution, Format, s);
                    ReportPage(context, i, pageCount);
                }
            }
        }
    }

    public class PngFilter : ImageFilter
    {
        protected override PageImageFormat Format { get { return PageImageFormat.Png; } }
        protected override string Extension { get { return "png"; } }
    }

    public class JpegFilter : ImageFilter
    {
        protected override PageImageFormat Format { get { return PageImageFormat.Jpeg; } }
        protected override string Extension { get { return "jpg"; } }
    }

    public class BmpFilter : ImageFilter
    {
        protected override PageImageFormat Format { get { return PageImageFormat.Bmp; } }
        protected override string Extension { get { return "bmp"; } }
    }

    public class GifFilter : ImageFilter
    {
        protected override PageImageFormat Format { get { return PageImageFormat.Gif; } }
        protected override string Extension { get { return "gif"; } }
    }
}

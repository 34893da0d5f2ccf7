// Stand-in for the outside document library's C1.Document.Export.ExportFilter: not a rebuilt renderer; whatever the format, it writes what the pages hold as a plain listing (page, kind, bounds, text) to its file or stream.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using C1.Interop;

namespace C1.Document.Export
{
    /// <summary>
    /// Exports pages of a document. The document source sets <see cref="Pages"/>, <see cref="Document"/> and
    /// <see cref="PageSettings"/> and calls <see cref="Export(IExecutionContext)"/>; the output goes to
    /// <see cref="Stream"/> when set, else to the file <see cref="FileName"/>. The output is a CSV listing:
    /// the header <c>Page,Kind,X,Y,Width,Height,Text</c>, then one row per fragment showing text, page by page,
    /// top to bottom and left to right, with its bounds on the page.
    /// </summary>
    public class ExportFilter
    {
        private readonly bool _paginated;

        internal ExportFilter(bool paginated)
        {
            _paginated = paginated;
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

        /// <summary>The usual file extension of the format (without the dot).</summary>
        public string DefaultExtension { get { return ExportProvider != null ? ExportProvider.DefaultExtension : ""; } }

        /// <summary>Whether the filter exports the paginated pages (else the document laid out as one flow).</summary>
        public bool IsPaginated()
        {
            return _paginated;
        }

        /// <summary>Writes the pages to <see cref="Stream"/> or to <see cref="FileName"/>.</summary>
        public void Export(IExecutionContext context)
        {
            if (Pages == null)
                throw new InvalidOperationException("No pages to export.");
            if (Stream == null && string.IsNullOrEmpty(FileName))
                throw new InvalidOperationException("Neither FileName nor Stream is set.");
            int count = Pages.Count;
            if (MaxPageNumber.HasValue && MaxPageNumber.Value < count)
                count = Math.Max(0, MaxPageNumber.Value);
            if (Stream != null)
            {
                Write(Stream, count, context);
                return;
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(FileName));
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            using (FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write))
                Write(fs, count, context);
        }

        private void Write(Stream output, int pageCount, IExecutionContext context)
        {
            using (StreamWriter w = new StreamWriter(output, new UTF8Encoding(false), 4096, true))
            {
                w.WriteLine("Page,Kind,X,Y,Width,Height,Text");
                for (int i = 0; i < pageCount; i++)
                {
                    // the fragments showing text, top to bottom, then left to right (a stable sort keeps tree order on ties)
                    var texts = Pages[i].GetAllFragments()
                        .Select(f => new { Fragment = f, Text = f.GetText(), Bounds = f.GetPageBounds() })
                        .Where(t => !string.IsNullOrEmpty(t.Text))
                        .OrderBy(t => t.Bounds.Y).ThenBy(t => t.Bounds.X);
                    foreach (var t in texts)
                    {
                        w.WriteLine(string.Join(",", new string[]
                        {
                            (i + 1).ToString(CultureInfo.InvariantCulture),
                            Field(t.Fragment.KindName),
                            Num(t.Bounds.X), Num(t.Bounds.Y), Num(t.Bounds.Width), Num(t.Bounds.Height),
                            Field(t.Text),
                        }));
                    }
                    context.LongOperationThrowIfCancelled((double)(i + 1) / pageCount);
                }
            }
        }

        private static string Num(double v)
        {
            return Math.Round(v, 2).ToString(CultureInfo.InvariantCulture);
        }

        private static string Field(string s)
        {
            s = s ?? "";
            if (s.IndexOfAny(new char[] { ',', '"', '\n', '\r' }) >= 0)
                return "\"" + s.Replace("\"", "\"\"") + "\"";
            return s;
        }
    }
}

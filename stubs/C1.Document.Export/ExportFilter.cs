// Stand-in for the outside document library's C1.Document.Export.ExportFilter: not a rebuilt renderer; whatever the format, it writes what the pages hold as a plain listing (page, kind, bounds, text) to its file or stream.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace C1.Document.Export
{
    /// <summary>
    /// Exports pages of a document. The document source sets <see cref="Pages"/>, <see cref="Document"/> and
    /// <see cref="PageSettings"/> and calls <see cref="Export(IExecutionContext)"/>; the output goes to the file
    /// <see cref="FileName"/>. The output is a CSV listing:
    /// the header <c>Page,Kind,X,Y,Width,Height,Text</c>, then one row per fragment showing text, page by page,
    /// top to bottom and left to right, with its bounds on the page.
    /// </summary>
    public class ExportFilter
    {
        private readonly bool _paginated;
        private readonly string _defaultExtension;

        internal ExportFilter(bool paginated, string defaultExtension)
        {
            _paginated = paginated;
            _defaultExtension = defaultExtension;
        }

        /// <summary>The file written.</summary>
        public string FileName { get; set; }

        /// <summary>The stream written when no <see cref="FileName"/> is set.</summary>
        public Stream Stream { get; set; }

        /// <summary>At most this many pages are exported (null: all).</summary>
        public int? MaxPageNumber { get; set; }

        /// <summary>The pages to export.</summary>
        public IList<C1Page> Pages { get; set; }

        /// <summary>The document the pages belong to.</summary>
        public C1Document Document { get; set; }

        public C1PageSettings PageSettings { get; set; }

        /// <summary>The usual file extension of the format (without the dot).</summary>
        public string DefaultExtension { get { return _defaultExtension; } }

        /// <summary>Whether the filter exports the paginated pages (else the document laid out as one flow).</summary>
        public bool IsPaginated()
        {
            return _paginated;
        }

        /// <summary>Writes the pages (at most <see cref="MaxPageNumber"/>) to <see cref="FileName"/> or <see cref="Stream"/>.</summary>
        public void Export(IExecutionContext context)
        {
            if (Pages == null)
                throw new InvalidOperationException("No pages to export.");
            if (string.IsNullOrEmpty(FileName) && Stream == null)
                throw new InvalidOperationException("Neither FileName nor Stream is set.");
            int pageCount = Pages.Count;
            if (MaxPageNumber.HasValue && MaxPageNumber.Value < pageCount)
                pageCount = Math.Max(0, MaxPageNumber.Value);
            using (StreamWriter w = string.IsNullOrEmpty(FileName) ? new StreamWriter(Stream, new UTF8Encoding(false), 1024, true)
                : new StreamWriter(FileName, false, new UTF8Encoding(false)))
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

// Stand-in for the outside document library's PDF export drawing: a drawing surface writing PDF page content (standard fonts, lines, rectangles, images) and the PDF file around it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using C1.Document.Util;
using SkiaSharp;

namespace C1.Document.Export
{
    /// <summary>Draws one page into a PDF content stream (units: points, 72 dpi; y down as on the page).</summary>
    public class PdfExportGraphics : C1ExportGraphics
    {
        private readonly StringBuilder _content = new StringBuilder();
        private readonly PdfDocumentWriter _writer;
        private readonly double _height;
        private readonly HashSet<string> _fonts = new HashSet<string>();
        private readonly Dictionary<string, int> _images = new Dictionary<string, int>();

        internal PdfExportGraphics(PdfDocumentWriter writer, double pageHeightPoints)
        {
            _writer = writer;
            _height = pageHeightPoints;
        }

        public override double DpiX { get { return 72d; } }

        public override double DpiY { get { return 72d; } }

        internal string Content { get { return _content.ToString(); } }

        internal IEnumerable<string> Fonts { get { return _fonts; } }

        internal IDictionary<string, int> Images { get { return _images; } }

        private static string N(double v)
        {
            return Math.Round(v, 3).ToString("0.###", CultureInfo.InvariantCulture);
        }

        private double Y(double y) { return _height - y; }

        private static string Rgb(Color c)
        {
            return N(c.R / 255d) + " " + N(c.G / 255d) + " " + N(c.B / 255d);
        }

        private void SetStroke(Color c, float width, DashStyle dash)
        {
            float w = Math.Max(width, 0.5f);
            _content.Append(Rgb(c)).Append(" RG ").Append(N(w)).Append(" w ");
            switch (dash)
            {
                case DashStyle.Dash: _content.Append("[" + N(3 * w) + " " + N(w) + "] 0 d "); break;
                case DashStyle.Dot:
                case DashStyle.Circle: _content.Append("[" + N(w) + " " + N(w) + "] 0 d "); break;
                case DashStyle.DashDot: _content.Append("[" + N(3 * w) + " " + N(w) + " " + N(w) + " " + N(w) + "] 0 d "); break;
                case DashStyle.DashDotDot: _content.Append("[" + N(3 * w) + " " + N(w) + " " + N(w) + " " + N(w) + " " + N(w) + " " + N(w) + "] 0 d "); break;
                default: _content.Append("[] 0 d "); break;
            }
        }

        private string Rect(RectangleF r)
        {
            return N(r.X) + " " + N(Y(r.Bottom)) + " " + N(r.Width) + " " + N(r.Height) + " re ";
        }

        public override void FillRectangle(RectangleF r, Color color)
        {
            if (color.A == 0) return;
            _content.Append("q ").Append(Rgb(color)).Append(" rg ").Append(Rect(r)).Append("f Q\n");
        }

        public override void DrawRectangle(RectangleF r, Color color, float width, DashStyle dash)
        {
            if (color.A == 0) return;
            _content.Append("q ");
            SetStroke(color, width, dash);
            _content.Append(Rect(r)).Append("S Q\n");
        }

        public override void DrawRoundRectangle(RectangleF r, float rx, float ry, Color fill, Color stroke, float width, DashStyle dash)
        {
            FillRectangle(r, fill);
            DrawRectangle(r, stroke, width, dash);
        }

        public override void DrawEllipse(RectangleF r, Color fill, Color stroke, float width, DashStyle dash)
        {
            const double k = 0.5523;
            double cx = r.X + r.Width / 2d, cy = Y(r.Y + r.Height / 2d), a = r.Width / 2d, b = r.Height / 2d;
            string path = N(cx + a) + " " + N(cy) + " m "
                + N(cx + a) + " " + N(cy + b * k) + " " + N(cx + a * k) + " " + N(cy + b) + " " + N(cx) + " " + N(cy + b) + " c "
                + N(cx - a * k) + " " + N(cy + b) + " " + N(cx - a) + " " + N(cy + b * k) + " " + N(cx - a) + " " + N(cy) + " c "
                + N(cx - a) + " " + N(cy - b * k) + " " + N(cx - a * k) + " " + N(cy - b) + " " + N(cx) + " " + N(cy - b) + " c "
                + N(cx + a * k) + " " + N(cy - b) + " " + N(cx + a) + " " + N(cy - b * k) + " " + N(cx + a) + " " + N(cy) + " c ";
            if (fill.A != 0)
                _content.Append("q ").Append(Rgb(fill)).Append(" rg ").Append(path).Append("f Q\n");
            if (stroke.A != 0)
            {
                _content.Append("q ");
                SetStroke(stroke, width, dash);
                _content.Append(path).Append("S Q\n");
            }
        }

        public override void DrawLine(float x1, float y1, float x2, float y2, Color color, float width, DashStyle dash)
        {
            if (color.A == 0) return;
            _content.Append("q ");
            SetStroke(color, width, dash);
            _content.Append(N(x1)).Append(' ').Append(N(Y(y1))).Append(" m ").Append(N(x2)).Append(' ').Append(N(Y(y2))).Append(" l S Q\n");
        }

        private static string FontKey(bool bold, bool italic)
        {
            return bold ? (italic ? "F4" : "F2") : (italic ? "F3" : "F1");
        }

        /// <summary>PDF string literal in WinAnsi (characters outside it become '?').</summary>
        internal static string PdfString(string s)
        {
            StringBuilder sb = new StringBuilder("(");
            foreach (char c in s)
            {
                char ch = c;
                if (ch == '(' || ch == ')' || ch == '\\')
                    sb.Append('\\').Append(ch);
                else if (ch < 32)
                    sb.Append(' ');
                else if (ch < 127)
                    sb.Append(ch);
                else if (ch >= 160 && ch <= 255)
                    sb.Append('\\').Append(Convert.ToString(ch, 8).PadLeft(3, '0'));
                else
                    sb.Append('?');
            }
            return sb.Append(')').ToString();
        }

        public override void DrawString(string text, string fontName, float fontSizePoints, bool bold, bool italic, Color color, float x, float y, float angle, RectangleF clip, float width)
        {
            if (string.IsNullOrEmpty(text) || color.A == 0)
                return;
            string f = FontKey(bold, italic);
            _fonts.Add(f);
            _content.Append("q ");
            if (clip.Width > 0 && clip.Height > 0)
                _content.Append(Rect(clip)).Append("W n ");
            _content.Append("BT /").Append(f).Append(' ').Append(N(fontSizePoints)).Append(" Tf ").Append(Rgb(color)).Append(" rg ");
            if (angle != 0)
            {
                double rad = angle * Math.PI / 180d;
                _content.Append(N(Math.Cos(rad))).Append(' ').Append(N(Math.Sin(rad))).Append(' ').Append(N(-Math.Sin(rad))).Append(' ')
                    .Append(N(Math.Cos(rad))).Append(' ').Append(N(x)).Append(' ').Append(N(Y(y))).Append(" Tm ");
            }
            else
                _content.Append(N(x)).Append(' ').Append(N(Y(y))).Append(" Td ");
            _content.Append(PdfString(text)).Append(" Tj ET Q\n");
        }

        public override void DrawImage(GrapeCity.Documents.Drawing.IImage image, RectangleF r, RectangleF clip)
        {
            byte[] data = GetImageData(image);
            int obj = data != null ? _writer.AddImage(data) : 0;
            if (obj == 0)
            {
                DrawRectangle(r, Color.Gray, 0.5f, DashStyle.Dot);
                return;
            }
            string name = "Im" + obj.ToString(CultureInfo.InvariantCulture);
            _images[name] = obj;
            _content.Append("q ");
            if (clip.Width > 0 && clip.Height > 0)
                _content.Append(Rect(clip)).Append("W n ");
            _content.Append(N(r.Width)).Append(" 0 0 ").Append(N(r.Height)).Append(' ').Append(N(r.X)).Append(' ').Append(N(Y(r.Bottom)))
                .Append(" cm /").Append(name).Append(" Do Q\n");
        }
    }

    /// <summary>Writes a PDF file: pages drawn by <see cref="PdfExportGraphics"/>, document information and the outline.</summary>
    public class PdfDocumentWriter
    {
        private readonly List<byte[]> _objects = new List<byte[]>();  // object n is at index n-1
        private readonly List<int> _pageObjects = new List<int>();
        private readonly Dictionary<byte[], int> _imageCache = new Dictionary<byte[], int>();
        private readonly int _pagesObj;
        private readonly int[] _fontObjs = new int[4];

        public PdfDocumentWriter()
        {
            _pagesObj = Reserve();
            string[] names = { "Helvetica", "Helvetica-Bold", "Helvetica-Oblique", "Helvetica-BoldOblique" };
            for (int i = 0; i < 4; i++)
                _fontObjs[i] = Add("<< /Type /Font /Subtype /Type1 /BaseFont /" + names[i] + " /Encoding /WinAnsiEncoding >>");
        }

        private static byte[] Latin1(string s) { return Encoding.Latin1.GetBytes(s); }

        private int Reserve()
        {
            _objects.Add(null);
            return _objects.Count;
        }

        private int Add(string body)
        {
            _objects.Add(Latin1(body));
            return _objects.Count;
        }

        private int AddStream(string dict, byte[] data)
        {
            MemoryStream ms = new MemoryStream();
            byte[] head = Latin1(dict.Substring(0, dict.Length - 2) + " /Length " + data.Length.ToString(CultureInfo.InvariantCulture) + " >>\nstream\n");
            ms.Write(head, 0, head.Length);
            ms.Write(data, 0, data.Length);
            byte[] tail = Latin1("\nendstream");
            ms.Write(tail, 0, tail.Length);
            _objects.Add(ms.ToArray());
            return _objects.Count;
        }

        private static byte[] Deflate(byte[] data)
        {
            MemoryStream ms = new MemoryStream();
            using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true))
                z.Write(data, 0, data.Length);
            return ms.ToArray();
        }

        /// <summary>Adds an image XObject from encoded picture bytes; 0 when the picture cannot be read.</summary>
        internal int AddImage(byte[] encoded)
        {
            int obj;
            if (_imageCache.TryGetValue(encoded, out obj))
                return obj;
            using (SKBitmap bmp = SKBitmap.Decode(encoded))
            {
                if (bmp == null)
                    return 0;
                int w = bmp.Width, h = bmp.Height;
                bool jpeg = encoded.Length > 2 && encoded[0] == 0xFF && encoded[1] == 0xD8;
                if (jpeg)
                    obj = AddStream("<< /Type /XObject /Subtype /Image /Width " + w + " /Height " + h
                        + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode >>", encoded);
                else
                {
                    byte[] rgb = new byte[w * h * 3];
                    for (int y = 0; y < h; y++)
                        for (int x = 0; x < w; x++)
                        {
                            SKColor c = bmp.GetPixel(x, y);
                            int a = c.Alpha, o = (y * w + x) * 3;
                            rgb[o] = (byte)((c.Red * a + 255 * (255 - a)) / 255);
                            rgb[o + 1] = (byte)((c.Green * a + 255 * (255 - a)) / 255);
                            rgb[o + 2] = (byte)((c.Blue * a + 255 * (255 - a)) / 255);
                        }
                    obj = AddStream("<< /Type /XObject /Subtype /Image /Width " + w + " /Height " + h
                        + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /FlateDecode >>", Deflate(rgb));
                }
            }
            _imageCache[encoded] = obj;
            return obj;
        }

        /// <summary>Adds a page of the size (document units) drawn by the page's Draw.</summary>
        public void AddPage(C1Page page)
        {
            UnitTypeEnum units = page.Document != null ? page.Document.MeasurementUnits : UnitTypeEnum.Document;
            double w = Unit.Convert(page.FullWidth, units, UnitTypeEnum.Point);
            double h = Unit.Convert(page.FullHeight, units, UnitTypeEnum.Point);
            PdfExportGraphics g = new PdfExportGraphics(this, h);
            page.Draw(g, new C1.Interop.Point(0, 0), null, null, DrawAttrs.None);
            byte[] content = Deflate(Latin1(g.Content));
            int contentObj = AddStream("<< /Filter /FlateDecode >>", content);
            StringBuilder res = new StringBuilder("<< /Font << ");
            for (int i = 0; i < 4; i++)
                res.Append("/F" + (i + 1) + " " + _fontObjs[i] + " 0 R ");
            res.Append(">> /XObject << ");
            foreach (KeyValuePair<string, int> im in g.Images)
                res.Append("/" + im.Key + " " + im.Value + " 0 R ");
            res.Append(">> >>");
            int pageObj = Add("<< /Type /Page /Parent " + _pagesObj + " 0 R /MediaBox [0 0 " + N(w) + " " + N(h) + "] /Resources "
                + res + " /Contents " + contentObj + " 0 R >>");
            _pageObjects.Add(pageObj);
        }

        private static string N(double v)
        {
            return Math.Round(v, 3).ToString("0.###", CultureInfo.InvariantCulture);
        }

        private static string Text(string s)
        {
            return PdfExportGraphics.PdfString(s ?? "");
        }

        /// <summary>Writes the file: pages, information and (when given) an outline whose entries lead to pages.</summary>
        public void Save(Stream output, DocumentInfo info, IList<C1.Document.Toc.TocItem> outline)
        {
            StringBuilder kids = new StringBuilder();
            foreach (int p in _pageObjects)
                kids.Append(p).Append(" 0 R ");
            _objects[_pagesObj - 1] = Latin1("<< /Type /Pages /Kids [" + kids + "] /Count " + _pageObjects.Count + " >>");

            int infoObj = 0;
            if (info != null)
                infoObj = Add("<< /Title " + Text(info.Title) + " /Author " + Text(info.Author) + " /Subject " + Text(info.Subject)
                    + " /Creator " + Text(info.Creator) + " /Keywords " + Text(info.GetKeywordsAsText()) + " >>");

            int outlinesObj = 0;
            List<C1.Document.Toc.TocItem> items = new List<C1.Document.Toc.TocItem>();
            if (outline != null)
                foreach (C1.Document.Toc.TocItem t in outline)
                    if (t.Level == 0)
                        items.Add(t);
            if (items.Count > 0)
            {
                // top-level entries only, each leading to its page
                outlinesObj = Reserve();
                int first = _objects.Count + 1;
                for (int i = 0; i < items.Count; i++)
                {
                    int self = first + i;
                    int page = items[i].PageIndex >= 0 && items[i].PageIndex < _pageObjects.Count ? _pageObjects[items[i].PageIndex] : 0;
                    string dest = page != 0 ? " /Dest [" + page + " 0 R /XYZ null null null]" : "";
                    Add("<< /Title " + Text(items[i].Caption) + " /Parent " + outlinesObj + " 0 R"
                        + (i > 0 ? " /Prev " + (self - 1) + " 0 R" : "") + (i < items.Count - 1 ? " /Next " + (self + 1) + " 0 R" : "") + dest + " >>");
                }
                _objects[outlinesObj - 1] = Latin1("<< /Type /Outlines /First " + first + " 0 R /Last " + (first + items.Count - 1) + " 0 R /Count " + items.Count + " >>");
            }
            int catalog = Add("<< /Type /Catalog /Pages " + _pagesObj + " 0 R" + (outlinesObj != 0 ? " /Outlines " + outlinesObj + " 0 R /PageMode /UseOutlines" : "") + " >>");

            MemoryStream ms = new MemoryStream();
            byte[] header = Latin1("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
            ms.Write(header, 0, header.Length);
            long[] offsets = new long[_objects.Count];
            for (int i = 0; i < _objects.Count; i++)
            {
                offsets[i] = ms.Position;
                byte[] start = Latin1((i + 1) + " 0 obj\n");
                ms.Write(start, 0, start.Length);
                byte[] body = _objects[i] ?? Latin1("null");
                ms.Write(body, 0, body.Length);
                byte[] end = Latin1("\nendobj\n");
                ms.Write(end, 0, end.Length);
            }
            long xref = ms.Position;
            StringBuilder sb = new StringBuilder();
            sb.Append("xref\n0 ").Append(_objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (long o in offsets)
                sb.Append(o.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            sb.Append("trailer\n<< /Size ").Append(_objects.Count + 1).Append(" /Root ").Append(catalog).Append(" 0 R");
            if (infoObj != 0)
                sb.Append(" /Info ").Append(infoObj).Append(" 0 R");
            sb.Append(" >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            byte[] tailBytes = Latin1(sb.ToString());
            ms.Write(tailBytes, 0, tailBytes.Length);
            ms.Position = 0;
            ms.CopyTo(output);
        }
    }
}

// Stand-in for the outside imaging library's GrapeCity.Documents.Svg: GcSvgGraphics (draws into SVG elements) and GcSvgDocument (the SVG picture).
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace GrapeCity.Documents.Svg
{
    /// <summary>A drawing surface that writes SVG elements; sizes are in pixels (96 dpi).</summary>
    public class GcSvgGraphics
    {
        private readonly StringBuilder _body = new StringBuilder();
        private int _clipCount;

        public GcSvgGraphics(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; private set; }

        public float Height { get; private set; }

        private static string N(double v)
        {
            return Math.Round(v, 2).ToString(CultureInfo.InvariantCulture);
        }

        private static string C(Color c)
        {
            if (c.A == 0)
                return "none";
            return string.Format(CultureInfo.InvariantCulture, "#{0:x2}{1:x2}{2:x2}", c.R, c.G, c.B);
        }

        private static string Opacity(string attr, Color c)
        {
            return c.A == 255 || c.A == 0 ? "" : string.Format(CultureInfo.InvariantCulture, " {0}=\"{1}\"", attr, N(c.A / 255d));
        }

        private static string Dash(int dashStyle, float width)
        {
            // 0 solid, 1 dash, 2 dot, 3 dash-dot, 4 dash-dot-dot, 5 round dots
            float w = Math.Max(width, 1f);
            switch (dashStyle)
            {
                case 1: return " stroke-dasharray=\"" + N(3 * w) + "," + N(w) + "\"";
                case 2: return " stroke-dasharray=\"" + N(w) + "," + N(w) + "\"";
                case 3: return " stroke-dasharray=\"" + N(3 * w) + "," + N(w) + "," + N(w) + "," + N(w) + "\"";
                case 4: return " stroke-dasharray=\"" + N(3 * w) + "," + N(w) + "," + N(w) + "," + N(w) + "," + N(w) + "," + N(w) + "\"";
                case 5: return " stroke-dasharray=\"0," + N(2 * w) + "\" stroke-linecap=\"round\"";
                default: return "";
            }
        }

        internal static string Escape(string s)
        {
            if (s == null)
                return "";
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char ch in s)
            {
                switch (ch)
                {
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '&': sb.Append("&amp;"); break;
                    case '"': sb.Append("&quot;"); break;
                    default:
                        if (ch < ' ' && ch != '\t')
                            sb.Append(' ');
                        else
                            sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }

        public void FillRectangle(RectangleF r, Color color)
        {
            _body.AppendFormat("<rect x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" fill=\"{4}\"{5}/>\n",
                N(r.X), N(r.Y), N(r.Width), N(r.Height), C(color), Opacity("fill-opacity", color));
        }

        public void DrawRectangle(RectangleF r, Color color, float width, int dashStyle)
        {
            _body.AppendFormat("<rect x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" fill=\"none\" stroke=\"{4}\" stroke-width=\"{5}\"{6}{7}/>\n",
                N(r.X), N(r.Y), N(r.Width), N(r.Height), C(color), N(width), Opacity("stroke-opacity", color), Dash(dashStyle, width));
        }

        public void DrawRoundRectangle(RectangleF r, float rx, float ry, Color fill, Color stroke, float width, int dashStyle)
        {
            _body.AppendFormat("<rect x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" rx=\"{4}\" ry=\"{5}\" fill=\"{6}\"{7} stroke=\"{8}\" stroke-width=\"{9}\"{10}/>\n",
                N(r.X), N(r.Y), N(r.Width), N(r.Height), N(rx), N(ry), C(fill), Opacity("fill-opacity", fill), C(stroke), N(width), Dash(dashStyle, width));
        }

        public void DrawEllipse(RectangleF r, Color fill, Color stroke, float width, int dashStyle)
        {
            _body.AppendFormat("<ellipse cx=\"{0}\" cy=\"{1}\" rx=\"{2}\" ry=\"{3}\" fill=\"{4}\"{5} stroke=\"{6}\" stroke-width=\"{7}\"{8}/>\n",
                N(r.X + r.Width / 2), N(r.Y + r.Height / 2), N(r.Width / 2), N(r.Height / 2), C(fill), Opacity("fill-opacity", fill), C(stroke), N(width), Dash(dashStyle, width));
        }

        public void DrawLine(float x1, float y1, float x2, float y2, Color color, float width, int dashStyle)
        {
            _body.AppendFormat("<line x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\" stroke=\"{4}\" stroke-width=\"{5}\"{6}{7}/>\n",
                N(x1), N(y1), N(x2), N(y2), C(color), N(width), Opacity("stroke-opacity", color), Dash(dashStyle, width));
        }

        /// <summary>
        /// Writes a line of text with its baseline at (x, y); rotated by angle degrees (counter-clockwise) around that point;
        /// clipped to clip when given; fitted to width when above 0.
        /// </summary>
        public void DrawString(string text, string fontName, float fontSizePoints, bool bold, bool italic, Color color, float x, float y, float angle, RectangleF? clip, float width)
        {
            string clipAttr = "";
            if (clip.HasValue && clip.Value.Width > 0 && clip.Value.Height > 0)
            {
                string id = "c" + (++_clipCount).ToString(CultureInfo.InvariantCulture);
                RectangleF c = clip.Value;
                _body.AppendFormat("<clipPath id=\"{0}\"><rect x=\"{1}\" y=\"{2}\" width=\"{3}\" height=\"{4}\"/></clipPath>\n",
                    id, N(c.X), N(c.Y), N(c.Width), N(c.Height));
                clipAttr = " clip-path=\"url(#" + id + ")\"";
            }
            string transform = angle != 0 ? string.Format(" transform=\"rotate({0} {1} {2})\"", N(-angle), N(x), N(y)) : "";
            string length = width > 0 ? " textLength=\"" + N(width) + "\" lengthAdjust=\"spacingAndGlyphs\"" : "";
            _body.AppendFormat("<text x=\"{0}\" y=\"{1}\" font-family=\"{2}\" font-size=\"{3}pt\"{4}{5} fill=\"{6}\"{7}{8}{9}{10} xml:space=\"preserve\">{11}</text>\n",
                N(x), N(y), Escape(fontName ?? "Arial"), N(fontSizePoints),
                bold ? " font-weight=\"bold\"" : "", italic ? " font-style=\"italic\"" : "",
                C(color), Opacity("fill-opacity", color), transform, clipAttr, length, Escape(text));
        }

        /// <summary>Draws an encoded picture (PNG, JPEG, GIF, BMP ...) stretched to r.</summary>
        public void DrawImage(byte[] encoded, RectangleF r)
        {
            _body.AppendFormat("<image x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" preserveAspectRatio=\"none\" href=\"data:{4};base64,{5}\"/>\n",
                N(r.X), N(r.Y), N(r.Width), N(r.Height), MimeType(encoded), Convert.ToBase64String(encoded));
        }

        private static string MimeType(byte[] d)
        {
            if (d.Length > 3 && d[0] == 0x89 && d[1] == (byte)'P') return "image/png";
            if (d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8) return "image/jpeg";
            if (d.Length > 3 && d[0] == (byte)'G' && d[1] == (byte)'I') return "image/gif";
            if (d.Length > 3 && d[0] == (byte)'B' && d[1] == (byte)'M') return "image/bmp";
            if (d.Length > 12 && d[8] == (byte)'W' && d[9] == (byte)'E') return "image/webp";
            return "application/octet-stream";
        }

        /// <summary>The picture drawn so far as an SVG document.</summary>
        public GcSvgDocument ToSvgDocument()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
            sb.AppendFormat("<svg xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\" width=\"{0}\" height=\"{1}\" viewBox=\"0 0 {0} {1}\">\n", N(Width), N(Height));
            sb.Append(_body);
            sb.Append("</svg>\n");
            return new GcSvgDocument(sb.ToString());
        }
    }

    /// <summary>An SVG picture.</summary>
    public class GcSvgDocument
    {
        private readonly string _xml;

        internal GcSvgDocument(string xml)
        {
            _xml = xml;
        }

        /// <summary>The SVG text.</summary>
        public string GetXml()
        {
            return _xml;
        }
    }
}

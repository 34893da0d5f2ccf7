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

        /// <summary>Draws the outline of r, dotted.</summary>
        public void DrawRectangle(RectangleF r, Color color, float width)
        {
            _body.AppendFormat("<rect x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" fill=\"none\" stroke=\"{4}\" stroke-width=\"{5}\"{6} stroke-dasharray=\"1,1\"/>\n",
                N(r.X), N(r.Y), N(r.Width), N(r.Height), C(color), N(width), Opacity("stroke-opacity", color));
        }

        /// <summary>Writes a line of text with its baseline at (x, y), clipped to clip.</summary>
        public void DrawString(string text, string fontName, float fontSizePoints, Color color, float x, float y, RectangleF clip)
        {
            string id = "c" + (++_clipCount).ToString(CultureInfo.InvariantCulture);
            _body.AppendFormat("<clipPath id=\"{0}\"><rect x=\"{1}\" y=\"{2}\" width=\"{3}\" height=\"{4}\"/></clipPath>\n",
                id, N(clip.X), N(clip.Y), N(clip.Width), N(clip.Height));
            _body.AppendFormat("<text x=\"{0}\" y=\"{1}\" font-family=\"{2}\" font-size=\"{3}pt\" fill=\"{4}\"{5} clip-path=\"url(#{6})\" xml:space=\"preserve\">{7}</text>\n",
                N(x), N(y), Escape(fontName ?? "Arial"), N(fontSizePoints), C(color), Opacity("fill-opacity", color), id, Escape(text));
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

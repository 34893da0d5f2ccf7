// Stand-in for the outside document library's C1.Document.Text.Rtf: writes what pages hold as an RTF document, one paragraph per text object, a page break between pages.
using System.Collections.Generic;
using System.IO;
using System.Text;
using C1.Document.ObjectModel;

namespace C1.Document.Text.Rtf
{
    public static class RtfPageWriter
    {
        /// <summary>Escapes text for RTF (non-ASCII as \uN?).</summary>
        public static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s ?? "")
            {
                if (c == '\\' || c == '{' || c == '}')
                    sb.Append('\\').Append(c);
                else if (c == '\n')
                    sb.Append("\\line ");
                else if (c == '\r')
                    continue;
                else if (c == '\t')
                    sb.Append("\\tab ");
                else if (c > 127)
                    sb.Append("\\u").Append(((int)(short)c).ToString(System.Globalization.CultureInfo.InvariantCulture)).Append('?');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        public static void Write(TextWriter w, IList<C1Page> pages, int count, bool paged)
        {
            w.WriteLine("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Arial;}}");
            for (int p = 0; p < count; p++)
            {
                if (p > 0)
                    w.WriteLine(paged ? "\\page" : "\\par");
                w.WriteLine("{\\pard\\b " + Escape(PageTextFormatter.PageHeading(p, count)) + "\\b0\\par}");
                foreach (PageObjectInfo i in PageObjectWalker.CollectTexts(pages[p], p))
                {
                    Style s = i.Fragment.RenderObject != null ? i.Fragment.RenderObject.Style : new Style();
                    int halfPoints = (int)System.Math.Round(s.FontSize * 2);
                    string align = s.TextAlignHorz == AlignHorzEnum.Center ? "\\qc" : s.TextAlignHorz == AlignHorzEnum.Right ? "\\qr" : "\\ql";
                    w.WriteLine("{\\pard" + align + "\\fs" + halfPoints + (s.FontWeight == C1FontWeight.Bold ? "\\b" : "")
                        + (s.FontStyle == C1FontStyle.Italic ? "\\i" : "") + " " + Escape(i.Text) + "\\par}");
                }
            }
            w.WriteLine("}");
        }
    }
}

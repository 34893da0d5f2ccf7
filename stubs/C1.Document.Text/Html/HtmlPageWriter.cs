// Stand-in for the outside document library's C1.Document.Text.Html: writes pages as HTML, each text object as a box placed where it stands on its page.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using C1.Document.ObjectModel;
using C1.Document.Toc;

namespace C1.Document.Text.Html
{
    /// <summary>Writes pages as one HTML document: an outline list, then each page as a box with its texts placed at their bounds.</summary>
    public static class HtmlPageWriter
    {
        private static string Px(double v, UnitTypeEnum units)
        {
            return Unit.Convert(v, units, UnitTypeEnum.Pixel).ToString("0.##", CultureInfo.InvariantCulture) + "px";
        }

        public static void Write(TextWriter w, IList<C1Page> pages, int count, C1Document document, bool paged)
        {
            UnitTypeEnum units = document != null ? document.MeasurementUnits : UnitTypeEnum.Document;
            string title = document != null && document.DocumentInfo != null ? document.DocumentInfo.Title : null;
            w.WriteLine("<!DOCTYPE html>");
            w.WriteLine("<html><head><meta charset=\"utf-8\"/>");
            w.WriteLine("<title>" + WebUtility.HtmlEncode(title ?? "Document") + "</title>");
            w.WriteLine("<style>.page{position:relative;border:1px solid #999;margin:8px;background:#fff;overflow:hidden}" +
                ".o{position:absolute;white-space:pre-wrap;overflow:hidden;font-family:Arial,sans-serif}</style>");
            w.WriteLine("</head><body>");
            if (document != null && document.Outlines.Count > 0)
            {
                w.WriteLine("<ul class=\"toc\">");
                foreach (TocItem t in TocBuilder.Build(document.Outlines, pages))
                {
                    string target = t.PageIndex >= 0 && t.PageIndex < count ? "#page" + (t.PageIndex + 1).ToString(CultureInfo.InvariantCulture) : "#";
                    w.WriteLine("<li style=\"margin-left:{0}em\"><a href=\"{1}\">{2}</a></li>",
                        t.Level * 1.5, target, WebUtility.HtmlEncode(t.Caption ?? ""));
                }
                w.WriteLine("</ul>");
            }
            for (int p = 0; p < count; p++)
            {
                C1Page page = pages[p];
                w.WriteLine("<div class=\"page\" id=\"page{0}\" style=\"width:{1};height:{2}\">",
                    (p + 1).ToString(CultureInfo.InvariantCulture), Px(page.FullWidth, units), Px(page.FullHeight, units));
                // anchors of the bookmarked objects that show no text (sections, areas ...)
                foreach (PageObjectInfo i in PageObjectWalker.Collect(page, p))
                {
                    if (!string.IsNullOrEmpty(i.Bookmark) && string.IsNullOrEmpty(i.Text))
                        w.WriteLine("<a class=\"o\" id=\"{0}\" style=\"left:{1};top:{2}\"></a>",
                            WebUtility.HtmlEncode(i.Bookmark), Px(i.Bounds.X, units), Px(i.Bounds.Y, units));
                }
                foreach (PageObjectInfo i in PageObjectWalker.CollectTexts(page, p))
                {
                    Style s = i.Fragment.RenderObject != null ? i.Fragment.RenderObject.Style : new Style();
                    string align = s.TextAlignHorz == AlignHorzEnum.Center ? "center" : s.TextAlignHorz == AlignHorzEnum.Right ? "right" : "left";
                    string text = WebUtility.HtmlEncode(i.Text);
                    if (i.Hyperlink != null && i.Hyperlink.LinkTarget is C1LinkTargetFile)
                        text = "<a href=\"" + WebUtility.HtmlEncode(((C1LinkTargetFile)i.Hyperlink.LinkTarget).FileName) + "\">" + text + "</a>";
                    else if (i.Hyperlink != null && i.Hyperlink.LinkTarget is C1LinkTarget
                        && ((C1LinkTarget)i.Hyperlink.LinkTarget).Action == null && !string.IsNullOrEmpty(((C1LinkTarget)i.Hyperlink.LinkTarget).Bookmark))
                        text = "<a href=\"#" + WebUtility.HtmlEncode(((C1LinkTarget)i.Hyperlink.LinkTarget).Bookmark) + "\">" + text + "</a>";
                    w.WriteLine("<div class=\"o\" data-kind=\"{0}\"{1} style=\"left:{2};top:{3};width:{4};height:{5};font-size:{6}pt;text-align:{7};color:#{8:x2}{9:x2}{10:x2}{11}{12}\">{13}</div>",
                        i.Kind, string.IsNullOrEmpty(i.Bookmark) ? "" : " id=\"" + WebUtility.HtmlEncode(i.Bookmark) + "\"",
                        Px(i.Bounds.X, units), Px(i.Bounds.Y, units), Px(i.Bounds.Width, units), Px(i.Bounds.Height, units),
                        s.FontSize.ToString("0.##", CultureInfo.InvariantCulture), align, s.ForeColor.R, s.ForeColor.G, s.ForeColor.B,
                        s.FontWeight == C1FontWeight.Bold ? ";font-weight:bold" : "", s.FontStyle == C1FontStyle.Italic ? ";font-style:italic" : "",
                        text);
                }
                w.WriteLine("</div>");
                if (!paged)
                    w.WriteLine("<hr/>");
            }
            w.WriteLine("</body></html>");
        }
    }
}

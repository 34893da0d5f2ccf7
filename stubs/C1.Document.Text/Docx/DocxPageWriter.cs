// Stand-in for the outside document library's C1.Document.Text.Docx: writes what pages hold as a Word document, one paragraph per text object, a page break between pages.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using C1.Document.ObjectModel;
using C1.Document.Text.Wdp;

namespace C1.Document.Text.Docx
{
    public static class DocxPageWriter
    {
        private const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        private static string Run(string text, Style s)
        {
            StringBuilder sb = new StringBuilder("<w:r><w:rPr>");
            if (s != null)
            {
                if (s.FontWeight == C1FontWeight.Bold) sb.Append("<w:b/>");
                if (s.FontStyle == C1FontStyle.Italic) sb.Append("<w:i/>");
                sb.Append("<w:sz w:val=\"" + ((int)System.Math.Round(s.FontSize * 2)).ToString(CultureInfo.InvariantCulture) + "\"/>");
            }
            sb.Append("</w:rPr>");
            string[] lines = (text ?? "").Replace("\r", "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) sb.Append("<w:br/>");
                sb.Append("<w:t xml:space=\"preserve\">" + OpcPackageWriter.XmlEscape(lines[i]) + "</w:t>");
            }
            sb.Append("</w:r>");
            return sb.ToString();
        }

        public static void Write(Stream output, IList<C1Page> pages, int count, bool paged)
        {
            StringBuilder body = new StringBuilder();
            body.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            body.Append("<w:document xmlns:w=\"" + W + "\"><w:body>");
            for (int p = 0; p < count; p++)
            {
                if (p > 0 && paged)
                    body.Append("<w:p><w:r><w:br w:type=\"page\"/></w:r></w:p>");
                body.Append("<w:p><w:r><w:rPr><w:b/></w:rPr><w:t>" + OpcPackageWriter.XmlEscape(PageTextFormatter.PageHeading(p, count)) + "</w:t></w:r></w:p>");
                foreach (PageObjectInfo i in PageObjectWalker.CollectTexts(pages[p], p))
                {
                    Style s = i.Fragment.RenderObject != null ? i.Fragment.RenderObject.Style : null;
                    string jc = s == null ? "left" : s.TextAlignHorz == AlignHorzEnum.Center ? "center" : s.TextAlignHorz == AlignHorzEnum.Right ? "right" : "left";
                    body.Append("<w:p><w:pPr><w:jc w:val=\"" + jc + "\"/></w:pPr>" + Run(i.Text, s) + "</w:p>");
                }
            }
            body.Append("</w:body></w:document>");

            OpcPackageWriter pkg = new OpcPackageWriter();
            pkg.AddPart("word/document.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml", body.ToString());
            pkg.AddRootRelationship("rId1", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument", "word/document.xml");
            pkg.Save(output);
        }
    }
}

// Stand-in for the outside document library's C1.Document.Text.Xlsx: writes the table of what pages hold as an Excel workbook (xlsx) or as an Excel 2003 XML spreadsheet (xls).
using System.Collections.Generic;
using System.IO;
using System.Text;
using C1.Document.Tables;
using C1.Document.Text.Wdp;

namespace C1.Document.Text.Xlsx
{
    public static class XlsxPageWriter
    {
        private static string ColumnName(int c)
        {
            string s = "";
            c++;
            while (c > 0)
            {
                int m = (c - 1) % 26;
                s = (char)('A' + m) + s;
                c = (c - 1) / 26;
            }
            return s;
        }

        private static string[] Header { get { return PageObjectTable.Columns; } }

        /// <summary>Writes an xlsx workbook with one sheet: a header row and one row per object showing text.</summary>
        public static void WriteXlsx(Stream output, PageObjectTable table)
        {
            StringBuilder sheet = new StringBuilder();
            sheet.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            sheet.Append("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            List<string[]> rows = new List<string[]>();
            rows.Add(Header);
            rows.AddRange(table.Rows);
            for (int r = 0; r < rows.Count; r++)
            {
                sheet.Append("<row r=\"" + (r + 1) + "\">");
                for (int c = 0; c < rows[r].Length; c++)
                {
                    string cell = ColumnName(c) + (r + 1);
                    string v = rows[r][c] ?? "";
                    if (r > 0 && PageObjectTable.IsNumeric(c))
                        sheet.Append("<c r=\"" + cell + "\"><v>" + OpcPackageWriter.XmlEscape(v) + "</v></c>");
                    else
                        sheet.Append("<c r=\"" + cell + "\" t=\"inlineStr\"><is><t xml:space=\"preserve\">" + OpcPackageWriter.XmlEscape(v) + "</t></is></c>");
                }
                sheet.Append("</row>");
            }
            sheet.Append("</sheetData></worksheet>");

            string workbook = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" +
                "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">" +
                "<sheets><sheet name=\"Pages\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>";
            string wbRels = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" +
                "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/>" +
                "</Relationships>";

            OpcPackageWriter pkg = new OpcPackageWriter();
            pkg.AddPart("xl/workbook.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml", workbook);
            pkg.AddPart("xl/_rels/workbook.xml.rels", null, wbRels);
            pkg.AddPart("xl/worksheets/sheet1.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml", sheet.ToString());
            pkg.AddRootRelationship("rId1", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument", "xl/workbook.xml");
            pkg.Save(output);
        }

        /// <summary>Writes an Excel 2003 XML spreadsheet (opened by Excel as .xls).</summary>
        public static void WriteXml2003(TextWriter w, PageObjectTable table)
        {
            w.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            w.WriteLine("<?mso-application progid=\"Excel.Sheet\"?>");
            w.WriteLine("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">");
            w.WriteLine("<Worksheet ss:Name=\"Pages\"><Table>");
            List<string[]> rows = new List<string[]>();
            rows.Add(Header);
            rows.AddRange(table.Rows);
            for (int r = 0; r < rows.Count; r++)
            {
                StringBuilder sb = new StringBuilder("<Row>");
                for (int c = 0; c < rows[r].Length; c++)
                {
                    string type = r > 0 && PageObjectTable.IsNumeric(c) ? "Number" : "String";
                    sb.Append("<Cell><Data ss:Type=\"" + type + "\">" + OpcPackageWriter.XmlEscape(rows[r][c] ?? "") + "</Data></Cell>");
                }
                sb.Append("</Row>");
                w.WriteLine(sb.ToString());
            }
            w.WriteLine("</Table></Worksheet></Workbook>");
        }
    }
}

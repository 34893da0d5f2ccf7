// Stand-in for the outside document library's C1.Document.Tables: the table of what pages hold (page, kind, bounds, text), as the tabular exporters write it.
using System.Collections.Generic;
using System.Globalization;
using C1.Document.ObjectModel;

namespace C1.Document.Tables
{
    /// <summary>A table of strings: a header row and one row per object showing text.</summary>
    public class PageObjectTable
    {
        public static readonly string[] Columns = new string[] { "Page", "Kind", "X", "Y", "Width", "Height", "Text" };

        private readonly List<string[]> _rows = new List<string[]>();

        public IList<string[]> Rows { get { return _rows; } }

        /// <summary>Adds a row for each fragment of the page that shows text (top to bottom, left to right).</summary>
        public void AddPage(C1Page page, int pageIndex)
        {
            foreach (PageObjectInfo i in PageObjectWalker.CollectTexts(page, pageIndex))
            {
                _rows.Add(new string[]
                {
                    (pageIndex + 1).ToString(CultureInfo.InvariantCulture),
                    i.Kind,
                    Num(i.Bounds.X), Num(i.Bounds.Y), Num(i.Bounds.Width), Num(i.Bounds.Height),
                    i.Text,
                });
            }
        }

        /// <summary>Whether the column holds numbers.</summary>
        public static bool IsNumeric(int column)
        {
            return column != 1 && column != 6;
        }

        private static string Num(double v)
        {
            return System.Math.Round(v, 2).ToString(CultureInfo.InvariantCulture);
        }
    }
}

// Stand-in for the outside document library's C1.Document.Text: text shared by the text exports (the page headings).
using System.Globalization;

namespace C1.Document.Text
{
    /// <summary>Text the text exports write around what a page holds.</summary>
    public static class PageTextFormatter
    {
        /// <summary>"Page N of M" heading of a page (M: the number of pages written).</summary>
        public static string PageHeading(int pageIndex, int pageCount)
        {
            return string.Format(CultureInfo.InvariantCulture, "Page {0} of {1}", pageIndex + 1, pageCount);
        }
    }
}

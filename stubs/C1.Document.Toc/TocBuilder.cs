// Stand-in for the outside document library's C1.Document.Toc: a table of contents from a document's outline, each entry with the page its link leads to.
using System.Collections.Generic;

namespace C1.Document.Toc
{
    /// <summary>An entry of a table of contents.</summary>
    public class TocItem
    {
        /// <summary>Nesting level (0: top).</summary>
        public int Level { get; internal set; }

        public string Caption { get; internal set; }

        /// <summary>Index of the page the entry leads to, -1 when not found.</summary>
        public int PageIndex { get; internal set; }

        public string Bookmark { get; internal set; }

        public override string ToString()
        {
            return new string(' ', Level * 2) + Caption + (PageIndex >= 0 ? " ... " + (PageIndex + 1) : "");
        }
    }

    /// <summary>Builds the table of contents of a document's outline.</summary>
    public static class TocBuilder
    {
        /// <summary>The outline entries in order, each with the index of the page holding its bookmark.</summary>
        public static List<TocItem> Build(IList<OutlineNode> outlines, IList<C1Page> pages)
        {
            List<TocItem> res = new List<TocItem>();
            if (outlines != null)
                foreach (OutlineNode n in outlines)
                    Add(res, n, 0, pages);
            return res;
        }

        /// <summary>The index of the first page holding the bookmark, or -1.</summary>
        public static int FindPage(IList<C1Page> pages, string bookmark)
        {
            if (pages == null || string.IsNullOrEmpty(bookmark))
                return -1;
            for (int i = 0; i < pages.Count; i++)
                if (pages[i] != null && pages[i].Fragments.FindBookmark(bookmark) != null)
                    return i;
            return -1;
        }

        private static void Add(List<TocItem> res, OutlineNode n, int level, IList<C1Page> pages)
        {
            TocItem item = new TocItem();
            item.Level = level;
            item.Caption = n.Caption;
            C1LinkTarget lt = n.LinkTarget as C1LinkTarget;
            item.Bookmark = lt != null ? lt.Bookmark : null;
            item.PageIndex = FindPage(pages, item.Bookmark);
            res.Add(item);
            foreach (OutlineNode c in n.Children)
                Add(res, c, level + 1, pages);
        }
    }
}

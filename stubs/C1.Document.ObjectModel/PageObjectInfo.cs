// Stand-in for the outside document library's C1.Document.ObjectModel: a flat view of what a page holds (each object's kind, page bounds and text), as exporters read it.
using System.Collections.Generic;
using C1.Interop;

namespace C1.Document.ObjectModel
{
    /// <summary>One fragment of a page: its kind, its bounds on the page (document units) and its text.</summary>
    public class PageObjectInfo
    {
        /// <summary>Index of the page (from 0).</summary>
        public int PageIndex { get; internal set; }

        /// <summary>Depth in the fragment tree (0: top-level fragment of the page).</summary>
        public int Depth { get; internal set; }

        /// <summary>Kind of the object ("Area", "Section", "Value", "Text", "Paragraph", "Image", "BarCode", "Shape" ...).</summary>
        public string Kind { get; internal set; }

        /// <summary>Bounds relative to the page.</summary>
        public Rect Bounds { get; internal set; }

        /// <summary>Text shown by the fragment (null: none).</summary>
        public string Text { get; internal set; }

        public string Bookmark { get; internal set; }

        public C1Hyperlink Hyperlink { get; internal set; }

        /// <summary>The fragment itself.</summary>
        public RenderFragment Fragment { get; internal set; }

        public override string ToString()
        {
            return Kind + " " + Bounds + (Text == null ? "" : " \"" + Text + "\"");
        }
    }

    /// <summary>Lists what pages hold.</summary>
    public static class PageObjectWalker
    {
        /// <summary>Every fragment of the page, parents before their children.</summary>
        public static List<PageObjectInfo> Collect(C1Page page, int pageIndex)
        {
            List<PageObjectInfo> res = new List<PageObjectInfo>();
            foreach (RenderFragment f in page.Fragments)
                Add(res, f, pageIndex, 0, 0, 0);
            return res;
        }

        /// <summary>Only the fragments that show text, top to bottom and left to right.</summary>
        public static List<PageObjectInfo> CollectTexts(C1Page page, int pageIndex)
        {
            List<PageObjectInfo> res = Collect(page, pageIndex).FindAll(i => !string.IsNullOrEmpty(i.Text));
            // stable sort by position
            List<KeyValuePair<int, PageObjectInfo>> idx = new List<KeyValuePair<int, PageObjectInfo>>();
            for (int i = 0; i < res.Count; i++)
                idx.Add(new KeyValuePair<int, PageObjectInfo>(i, res[i]));
            idx.Sort((a, b) =>
            {
                int c = a.Value.Bounds.Y.CompareTo(b.Value.Bounds.Y);
                if (c == 0) c = a.Value.Bounds.X.CompareTo(b.Value.Bounds.X);
                return c != 0 ? c : a.Key.CompareTo(b.Key);
            });
            res.Clear();
            foreach (KeyValuePair<int, PageObjectInfo> p in idx)
                res.Add(p.Value);
            return res;
        }

        private static void Add(List<PageObjectInfo> res, RenderFragment f, int pageIndex, int depth, double ox, double oy)
        {
            if (f == null)
                return;
            Rect b = f.Bounds;
            Rect r = new Rect(ox + b.X, oy + b.Y, b.Width, b.Height);
            PageObjectInfo info = new PageObjectInfo();
            info.PageIndex = pageIndex;
            info.Depth = depth;
            info.Kind = f.KindName;
            info.Bounds = r;
            info.Text = f.GetText();
            info.Fragment = f;
            if (f.RenderObject != null)
            {
                info.Bookmark = f.RenderObject.Bookmark;
                info.Hyperlink = f.RenderObject.Hyperlink;
            }
            res.Add(info);
            if (f.HasChildFragments)
                foreach (RenderFragment c in f.ChildFragments)
                    Add(res, c, pageIndex, depth + 1, r.X, r.Y);
        }
    }
}

// Stand-in for the outside document library's C1.Document.C1Page: a page of a rendered document with its placed fragments, and drawing it onto export graphics.
using System;
using System.Collections.Generic;
using System.Drawing;
using C1.Document.Util;
using C1.Interop;
using Point = C1.Interop.Point;

namespace C1.Document
{
    /// <summary>Options for drawing a page.</summary>
    [Flags]
    public enum DrawAttrs
    {
        None = 0,
        /// <summary>Fill the page white before drawing.</summary>
        Whiten = 1,
    }

    /// <summary>
    /// A page of a document: its size and margins (in the document's units) and the fragments placed on it.
    /// Read what a page holds through <see cref="Fragments"/>: each fragment's page bounds (<see cref="RenderFragment.GetPageBounds"/>)
    /// and text (<see cref="RenderFragment.GetText"/>); <see cref="GetAllFragments"/> walks them all.
    /// </summary>
    public class C1Page
    {
        private readonly C1Document _document;
        private readonly RenderFragmentCollection _fragments;

        public C1Page(C1Document document)
        {
            _document = document;
            _fragments = new RenderFragmentCollection(this);
            PageNo = 1;
            PageCount = 1;
        }

        /// <summary>The document source that made the page.</summary>
        public object Owner { get; set; }

        public C1Document Document { get { return _document; } }

        /// <summary>Index of the page among the document's pages (from 0).</summary>
        public int PageIndex { get; set; }

        /// <summary>Horizontal position of the page in a grid of pages split across.</summary>
        public int X { get; set; }

        /// <summary>Vertical position of the page in a grid of pages split down.</summary>
        public int Y { get; set; }

        /// <summary>The page number shown (from 1).</summary>
        public int PageNo { get; set; }

        /// <summary>The page count shown.</summary>
        public int PageCount { get; set; }

        public double FullWidth { get; set; }

        public double FullHeight { get; set; }

        public Thickness Margins { get; set; }

        /// <summary>The top-level fragments of the page.</summary>
        public RenderFragmentCollection Fragments { get { return _fragments; } }

        public bool HasFragments { get { return _fragments.Count > 0; } }

        /// <summary>Every fragment of the page, parents before their children.</summary>
        public IEnumerable<RenderFragment> GetAllFragments()
        {
            return _fragments.Flatten();
        }

        public override string ToString()
        {
            return string.Format("Page {0} ({1}x{2})", PageNo, FullWidth, FullHeight);
        }

        #region drawing

        /// <summary>
        /// Draws the page onto <paramref name="g"/> plainly: each fragment as a dotted box holding its text (a picture,
        /// shape or chart as its bare box, a bar code as a box with its text). <paramref name="origin"/> is where the page's
        /// top-left goes (document units); the whole page is drawn, whatever <paramref name="clip"/> says.
        /// </summary>
        public void Draw(C1ExportGraphics g, Point origin, Rect? clip, object options, DrawAttrs attrs)
        {
            UnitTypeEnum units = _document != null ? _document.MeasurementUnits : UnitTypeEnum.Document;
            double scale = g.DpiX / Unit.UnitsPerInch(units);
            if ((attrs & DrawAttrs.Whiten) != 0)
                g.FillRectangle(ToDevice(new Rect(origin.X, origin.Y, FullWidth, FullHeight), scale), Color.White);
            foreach (RenderFragment f in _fragments)
                DrawFragment(g, scale, f, origin.X, origin.Y);
        }

        private static RectangleF ToDevice(Rect r, double scale)
        {
            return new RectangleF((float)(r.X * scale), (float)(r.Y * scale), (float)(r.Width * scale), (float)(r.Height * scale));
        }

        /// <summary>Draws a fragment whose parent's top-left is at (ox, oy), then its children.</summary>
        private static void DrawFragment(C1ExportGraphics g, double scale, RenderFragment f, double ox, double oy)
        {
            if (f == null)
                return;
            Rect r = new Rect(ox + f.Bounds.X, oy + f.Bounds.Y, f.Bounds.Width, f.Bounds.Height);
            Style s = f.RenderObject != null ? f.RenderObject.Style : new Style();
            RectangleF box = ToDevice(r, scale);
            g.DrawRectangle(box, Color.Gray, 0.5f);
            string text = f.GetText();
            if (!string.IsNullOrEmpty(text))
                g.DrawString(text, s.FontName, s.FontSize, s.ForeColor, box.X, (float)(box.Y + s.FontSize * g.DpiY / 72d), box);
            if (f.HasChildFragments)
                foreach (RenderFragment c in f.ChildFragments)
                    DrawFragment(g, scale, c, r.X, r.Y);
        }

        #endregion
    }
}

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
        /// Draws the page onto <paramref name="g"/>: each fragment's background, border, text, image or shape.
        /// <paramref name="origin"/> is where the page's top-left goes (document units); <paramref name="clip"/>,
        /// when given, limits drawing to fragments that meet it.
        /// </summary>
        public void Draw(C1ExportGraphics g, Point origin, Rect? clip, object options, DrawAttrs attrs)
        {
            UnitTypeEnum units = _document != null ? _document.MeasurementUnits : UnitTypeEnum.Document;
            double scale = g.DpiX / Unit.UnitsPerInch(units);
            PageDrawer d = new PageDrawer(g, scale, _document, units);
            if ((attrs & DrawAttrs.Whiten) != 0)
                g.FillRectangle(d.ToDevice(new Rect(origin.X, origin.Y, FullWidth, FullHeight)), Color.White);
            foreach (RenderFragment f in _fragments)
                d.DrawFragment(f, origin.X, origin.Y, clip);
        }

        /// <summary>Draws fragments (document units) onto export graphics (device units).</summary>
        private sealed class PageDrawer
        {
            private readonly C1ExportGraphics _g;
            private readonly double _scale;
            private readonly C1Document _document;
            private readonly C1TextMeasurementContext _measure = new C1TextMeasurementContext();
            private readonly UnitTypeEnum _units;
            private Rect? _clip;

            public PageDrawer(C1ExportGraphics g, double scale, C1Document document, UnitTypeEnum units)
            {
                _g = g;
                _scale = scale;
                _document = document;
                _units = units;
            }

            public RectangleF ToDevice(Rect r)
            {
                return new RectangleF((float)(r.X * _scale), (float)(r.Y * _scale), (float)(r.Width * _scale), (float)(r.Height * _scale));
            }

            /// <summary>Draws a fragment whose parent's top-left is at (ox, oy); only what meets <paramref name="clip"/> (absolute, null: all).</summary>
            public void DrawFragment(RenderFragment f, double ox, double oy, Rect? clip)
            {
                if (f == null)
                    return;
                Rect b = f.Bounds;
                Rect r = new Rect(ox + b.X, oy + b.Y, b.Width, b.Height);
                if (clip.HasValue && !clip.Value.IntersectsWith(r))
                    return;
                _clip = clip;
                RenderObject ro = f.RenderObject;
                Style s = ro != null ? ro.Style : new Style();

                DrawBackground(s, r);
                Rect content = DrawBorder(s, r, f);
                Thickness p = s.Padding;
                content = new Rect(content.X + p.Left, content.Y + p.Top,
                    Math.Max(0, content.Width - p.Left - p.Right), Math.Max(0, content.Height - p.Top - p.Bottom));

                RenderTextFragment tf = f as RenderTextFragment;
                if (tf != null && ro is RenderTextBase)
                    DrawText(tf, s, WithOffset(content, f.ContentOffset), content);
                else if (ro is RenderImage)
                    DrawImage((RenderImage)ro, s, WithOffset(content, f.ContentOffset));
                else if (ro is RenderShape)
                    DrawShape((RenderShape)ro, s, r);
                else if (ro is RenderBarCode)
                    DrawBarCode((RenderBarCode)ro, s, content);
                else if (ro is RenderFlexChart || ro is RenderChart)
                    DrawLabeledBox("chart", s, content);

                RenderAreaFragment area = f as RenderAreaFragment;
                if (area != null && area.ClipRectangle.HasValue)
                {
                    Rect cr = area.ClipRectangle.Value;
                    Rect abs = new Rect(ox + cr.X, oy + cr.Y, cr.Width, cr.Height);
                    clip = clip.HasValue ? Rect.Intersect(clip.Value, abs) : abs;
                }
                if (f.HasChildFragments)
                {
                    List<RenderFragment> children = new List<RenderFragment>(f.ChildFragments);
                    // lower z-order first; equal z-orders keep their order
                    List<KeyValuePair<int, RenderFragment>> ordered = new List<KeyValuePair<int, RenderFragment>>();
                    for (int i = 0; i < children.Count; i++)
                        ordered.Add(new KeyValuePair<int, RenderFragment>(i, children[i]));
                    ordered.Sort((x, y) =>
                    {
                        int zx = x.Value != null && x.Value.RenderObject != null ? x.Value.RenderObject.ZOrder : 0;
                        int zy = y.Value != null && y.Value.RenderObject != null ? y.Value.RenderObject.ZOrder : 0;
                        return zx != zy ? zx.CompareTo(zy) : x.Key.CompareTo(y.Key);
                    });
                    foreach (KeyValuePair<int, RenderFragment> c in ordered)
                        DrawFragment(c.Value, r.X, r.Y, clip);
                }
            }

            private void DrawBackground(Style s, Rect r)
            {
                C1Brush brush = s.Brush;
                Color c = brush != null ? brush.MainColor : s.BackColor;
                if (c.A != 0 && r.Width > 0 && r.Height > 0)
                    _g.FillRectangle(ToDevice(r), c);
            }

            // draws the border lines, centred on the edges (a side at a split only when the split mode draws it);
            // returns the area inside them
            private Rect DrawBorder(Style s, Rect r, RenderFragment f)
            {
                Border bd = s.Borders;
                if (bd == null)
                    return r;
                RenderObject ro = f.RenderObject;
                bool vertSplitSides = ro == null || ro.BordersSplitVertMode != BordersSplitMode.None;
                bool horzSplitSides = ro == null || ro.BordersSplitHorzMode != BordersSplitMode.None;
                if (f.IsTopEdge || vertSplitSides)
                    DrawSide(bd.Top, r.Left, r.Top, r.Right, r.Top);
                if (f.IsBottomEdge || vertSplitSides)
                    DrawSide(bd.Bottom, r.Left, r.Bottom, r.Right, r.Bottom);
                if (f.IsLeftEdge || horzSplitSides)
                    DrawSide(bd.Left, r.Left, r.Top, r.Left, r.Bottom);
                if (f.IsRightEdge || horzSplitSides)
                    DrawSide(bd.Right, r.Right, r.Top, r.Right, r.Bottom);
                double l = bd.Left.ActualWidth / 2, t = bd.Top.ActualWidth / 2, rt = bd.Right.ActualWidth / 2, bt = bd.Bottom.ActualWidth / 2;
                return new Rect(r.X + l, r.Y + t, Math.Max(0, r.Width - l - rt), Math.Max(0, r.Height - t - bt));
            }

            private void DrawSide(Line line, double x1, double y1, double x2, double y2)
            {
                if (line == null || !line.IsVisible)
                    return;
                _g.DrawLine((float)(x1 * _scale), (float)(y1 * _scale), (float)(x2 * _scale), (float)(y2 * _scale),
                    line.Color, (float)Math.Max(line.Width * _scale, 0.5), line.Style);
            }

            // the whole content of an object split into pieces: a piece's content offset tells how far the
            // content reaches beyond the piece (Top/Left 0 or less, Bottom/Right 0 or more)
            private static Rect WithOffset(Rect content, Thickness offset)
            {
                return new Rect(content.X + offset.Left, content.Y + offset.Top,
                    Math.Max(0, content.Width - offset.Left + offset.Right), Math.Max(0, content.Height - offset.Top + offset.Bottom));
            }

            private RectangleF VisibleBox(Rect visible)
            {
                RectangleF box = ToDevice(visible);
                return _clip.HasValue ? RectangleF.Intersect(box, ToDevice(_clip.Value)) : box;
            }

            private void DrawText(RenderTextFragment tf, Style s, Rect content, Rect visible)
            {
                if (!tf.HasText())
                    return;
                // the text is laid out at the measurement context's resolution, then scaled to the device
                double toLayout = _measure.DpiX / Unit.UnitsPerInch(_units);
                double k = _scale / toLayout;
                C1TextLayout layout = _measure.TextLayout;
                bool vertical = s.WritingMode == WritingMode.VerticalFromLeft || s.WritingMode == WritingMode.VerticalFromRight;
                tf.BuildTextLayout(_measure, layout, vertical ? (double?)null : content.Width * toLayout,
                    vertical ? content.Height * toLayout : (double?)null, null, true, UnitTypeEnum.Pixel);
                layout.TextAngle = 0f;
                layout.MeasureAutoSize();
                float size = s.FontSize;
                bool bold = s.FontWeight == C1FontWeight.Bold;
                bool italic = s.FontStyle == C1FontStyle.Italic;
                RectangleF box = ToDevice(content);
                RectangleF textClip = VisibleBox(visible);
                double total = 0;
                foreach (C1TextLine l in layout.Lines)
                    total += l.Height * k;
                double y = box.Y;
                if (!vertical)
                {
                    if (s.TextAlignVert == AlignVertEnum.Center)
                        y += (box.Height - total) / 2;
                    else if (s.TextAlignVert == AlignVertEnum.Bottom)
                        y += box.Height - total;
                }
                foreach (C1TextLine l in layout.Lines)
                {
                    double lineHeight = l.Height * k;
                    if (l.Text.Length > 0)
                    {
                        double x = box.X;
                        double lineWidth = l.Width * k;
                        if (s.TextAlignHorz == AlignHorzEnum.Center)
                            x += (box.Width - lineWidth) / 2;
                        else if (s.TextAlignHorz == AlignHorzEnum.Right)
                            x += box.Width - lineWidth;
                        // baseline at about 80% of the line height
                        _g.DrawString(l.Text, s.FontName, size, bold, italic, s.ForeColor, (float)x, (float)(y + lineHeight * 0.8), s.TextAngle, textClip, (float)lineWidth);
                    }
                    y += lineHeight;
                }
            }

            private void DrawImage(RenderImage ri, Style s, Rect content)
            {
                GrapeCity.Documents.Drawing.IImage img = ri.GetImage(_document);
                RectangleF box = ToDevice(content);
                if (img == null || img.Width <= 0 || img.Height <= 0)
                {
                    _g.DrawRectangle(box, Color.Gray, 0.5f, DashStyle.Dot);
                    return;
                }
                ImageAlign a = s.ImageAlign;
                double dpiX = img.HorizontalResolution > 0 ? img.HorizontalResolution : 96;
                double dpiY = img.VerticalResolution > 0 ? img.VerticalResolution : 96;
                double w = img.Width * _g.DpiX / dpiX, h = img.Height * _g.DpiY / dpiY;
                if (a.StretchHorz || a.StretchVert)
                {
                    if (a.KeepAspectRatio)
                    {
                        double k = Math.Min(box.Width / w, box.Height / h);
                        w *= k;
                        h *= k;
                    }
                    else
                    {
                        if (a.StretchHorz) w = box.Width;
                        if (a.StretchVert) h = box.Height;
                    }
                }
                double x = box.X, y = box.Y;
                if (a.AlignHorz == ImageAlignHorzEnum.Center) x += (box.Width - w) / 2;
                else if (a.AlignHorz == ImageAlignHorzEnum.Right) x += box.Width - w;
                if (a.AlignVert == ImageAlignVertEnum.Center) y += (box.Height - h) / 2;
                else if (a.AlignVert == ImageAlignVertEnum.Bottom) y += box.Height - h;
                _g.DrawImage(img, new RectangleF((float)x, (float)y, (float)w, (float)h));
            }

            private void DrawShape(RenderShape rs, Style s, Rect r)
            {
                Line line = s.ShapeLine;
                C1Brush fillBrush = s.ShapeFillBrush;
                Color fill = fillBrush != null ? fillBrush.MainColor : s.ShapeFillColor;
                Color stroke = line != null ? line.Color : Color.Black;
                float width = line != null ? (float)Math.Max(line.Width * _scale, 0.5) : 1f;
                DashStyle dash = line != null ? line.Style : DashStyle.Solid;
                bool visibleLine = line == null || line.IsVisible;
                RectangleF box = ToDevice(r);
                ShapeType type = rs.Shape != null ? rs.Shape.ShapeType : ShapeType.Rectangle;
                switch (type)
                {
                    case ShapeType.Ellipse:
                        _g.DrawEllipse(box, fill, visibleLine ? stroke : Color.Transparent, width, dash);
                        break;
                    case ShapeType.Line:
                        bool slant = rs.Shape is LineShape && ((LineShape)rs.Shape).Slant;
                        if (visibleLine)
                        {
                            if (slant)
                                _g.DrawLine(box.Left, box.Bottom, box.Right, box.Top, stroke, width, dash);
                            else
                                _g.DrawLine(box.Left, box.Top, box.Right, box.Bottom, stroke, width, dash);
                        }
                        break;
                    case ShapeType.RoundRectangle:
                        RoundRectangleShape rr = rs.Shape as RoundRectangleShape;
                        float rx = rr != null ? (float)(rr.RadiusX * box.Width) : 0f, ry = rr != null ? (float)(rr.RadiusY * box.Height) : 0f;
                        _g.DrawRoundRectangle(box, rx, ry, fill, visibleLine ? stroke : Color.Transparent, width, dash);
                        break;
                    default:
                        if (fill.A != 0)
                            _g.FillRectangle(box, fill);
                        if (visibleLine)
                            _g.DrawRectangle(box, stroke, width, dash);
                        break;
                }
            }

            private static ZXing.BarcodeFormat? ToZXing(BarCodeEnum type)
            {
                switch (type)
                {
                    case BarCodeEnum.Qrcode: return ZXing.BarcodeFormat.QR_CODE;
                    case BarCodeEnum.Code128_Alpha:
                    case BarCodeEnum.Code_128_A:
                    case BarCodeEnum.Code_128_B:
                    case BarCodeEnum.Code_128_C:
                    case BarCodeEnum.Code_128auto: return ZXing.BarcodeFormat.CODE_128;
                    case BarCodeEnum.Code39:
                    case BarCodeEnum.Code39x:
                    case BarCodeEnum.Ansi39:
                    case BarCodeEnum.Ansi39x: return ZXing.BarcodeFormat.CODE_39;
                    case BarCodeEnum.Code_93:
                    case BarCodeEnum.Code93x: return ZXing.BarcodeFormat.CODE_93;
                    case BarCodeEnum.Code25intlv: return ZXing.BarcodeFormat.ITF;
                    case BarCodeEnum.Codabar: return ZXing.BarcodeFormat.CODABAR;
                    case BarCodeEnum.EAN_8: return ZXing.BarcodeFormat.EAN_8;
                    case BarCodeEnum.EAN_13: return ZXing.BarcodeFormat.EAN_13;
                    case BarCodeEnum.UPC_A: return ZXing.BarcodeFormat.UPC_A;
                    case BarCodeEnum.UPC_E0:
                    case BarCodeEnum.UPC_E1: return ZXing.BarcodeFormat.UPC_E;
                    case BarCodeEnum.MSI: return ZXing.BarcodeFormat.MSI;
                    case BarCodeEnum.Pdf417: return ZXing.BarcodeFormat.PDF_417;
                    case BarCodeEnum.DataMatrix: return ZXing.BarcodeFormat.DATA_MATRIX;
                    default: return null;
                }
            }

            // the bars or modules of the code (encoded by ZXing), scaled into the content area; a labeled box when it cannot be encoded
            private void DrawBarCode(RenderBarCode bc, Style s, Rect content)
            {
                ZXing.BarcodeFormat? format = ToZXing(bc.BarCodeType);
                ZXing.Common.BitMatrix m = null;
                if (format.HasValue && !string.IsNullOrEmpty(bc.Text))
                {
                    try
                    {
                        m = new ZXing.MultiFormatWriter().encode(bc.Text, format.Value, 0, 0);
                    }
                    catch (Exception)
                    {
                        m = null;
                    }
                }
                if (m == null || m.Width <= 0 || m.Height <= 0)
                {
                    DrawLabeledBox(bc.Text, s, content);
                    return;
                }
                RectangleF box = ToDevice(content);
                bool linear = m.Height == 1;
                float mw = box.Width / m.Width;
                float mh = linear ? box.Height : box.Height / m.Height;
                float x0 = box.X, y0 = box.Y;
                if (!linear)
                {
                    // square modules, centred
                    float side = Math.Min(mw, mh);
                    x0 += (box.Width - side * m.Width) / 2;
                    y0 += (box.Height - side * m.Height) / 2;
                    mw = mh = side;
                }
                Color fore = s.ForeColor;
                for (int y = 0; y < m.Height; y++)
                {
                    int x = 0;
                    while (x < m.Width)
                    {
                        if (!m[x, y]) { x++; continue; }
                        int start = x;
                        while (x < m.Width && m[x, y]) x++;
                        _g.FillRectangle(new RectangleF(x0 + start * mw, y0 + y * mh, (x - start) * mw, mh), fore);
                    }
                }
            }

            private void DrawLabeledBox(string text, Style s, Rect content)
            {
                RectangleF box = ToDevice(content);
                _g.DrawRectangle(box, Color.Gray, 0.5f, DashStyle.Dot);
                if (!string.IsNullOrEmpty(text))
                {
                    float size = s.FontSize;
                    _g.DrawString(text, s.FontName, size, false, false, s.ForeColor, box.X, (float)(box.Y + size * _g.DpiY / 72d), 0f, box, 0f);
                }
            }
        }

        #endregion
    }
}

// Stand-in for the outside document library's C1.Document.Util.C1ExportGraphics: the drawing surface pages are drawn onto (SVG here; the picture and PDF exports derive from it).
using System;
using System.Drawing;
using C1.Document;
using GrapeCity.Documents.Svg;

namespace C1.Document.Util
{
    /// <summary>
    /// Drawing surface for pages, in device pixels at <see cref="DpiX"/>/<see cref="DpiY"/>. Created over a
    /// <see cref="GcSvgGraphics"/> it draws SVG; derived surfaces draw elsewhere.
    /// </summary>
    public class C1ExportGraphics : IDisposable
    {
        private GcSvgGraphics _svg;

        public C1ExportGraphics(GcSvgGraphics graphics)
        {
            if (graphics == null)
                throw new ArgumentNullException("graphics");
            _svg = graphics;
        }

        /// <summary>For derived surfaces, which override every drawing method.</summary>
        protected C1ExportGraphics()
        {
        }

        public virtual double DpiX { get { return 96d; } }

        public virtual double DpiY { get { return 96d; } }

        private GcSvgGraphics G
        {
            get
            {
                if (_svg == null)
                    throw new ObjectDisposedException("C1ExportGraphics");
                return _svg;
            }
        }

        public virtual void FillRectangle(RectangleF r, Color color)
        {
            G.FillRectangle(r, color);
        }

        public virtual void DrawRectangle(RectangleF r, Color color, float width, DashStyle dash)
        {
            G.DrawRectangle(r, color, width, (int)dash);
        }

        public virtual void DrawRoundRectangle(RectangleF r, float rx, float ry, Color fill, Color stroke, float width, DashStyle dash)
        {
            G.DrawRoundRectangle(r, rx, ry, fill, stroke, width, (int)dash);
        }

        public virtual void DrawEllipse(RectangleF r, Color fill, Color stroke, float width, DashStyle dash)
        {
            G.DrawEllipse(r, fill, stroke, width, (int)dash);
        }

        public virtual void DrawLine(float x1, float y1, float x2, float y2, Color color, float width, DashStyle dash)
        {
            G.DrawLine(x1, y1, x2, y2, color, width, (int)dash);
        }

        /// <summary>
        /// The width (device pixels) the surface draws the text with, or null when it draws with the width of the
        /// text measurement model (then that width is used to align the text).
        /// </summary>
        public virtual double? MeasureString(string text, string fontName, float fontSizePoints, bool bold, bool italic)
        {
            return null;
        }

        /// <summary>
        /// Draws one line of text with its baseline at (x, y), rotated by angle degrees around it, clipped to clip;
        /// <paramref name="width"/> (when above 0) is the width the text measurement model gives it, which the surface keeps to.
        /// </summary>
        public virtual void DrawString(string text, string fontName, float fontSizePoints, bool bold, bool italic, Color color, float x, float y, float angle, RectangleF clip, float width)
        {
            G.DrawString(text, fontName, fontSizePoints, bold, italic, color, x, y, angle, clip, width);
        }

        /// <summary>Draws an image into r (clipped to clip); an image whose encoded data is not known is drawn as a framed box.</summary>
        public virtual void DrawImage(GrapeCity.Documents.Drawing.IImage image, RectangleF r, RectangleF clip)
        {
            byte[] data = GetImageData(image);
            if (data != null)
                G.DrawImage(data, r);
            else
                G.DrawRectangle(r, Color.Gray, 0.5f, (int)DashStyle.Dot);
        }

        /// <summary>The encoded bytes of an image, or null when not known.</summary>
        protected static byte[] GetImageData(GrapeCity.Documents.Drawing.IImage image)
        {
            GrapeCity.Documents.Drawing.Image img = image as GrapeCity.Documents.Drawing.Image;
            return img != null && img.Data != null && img.Data.Length > 0 ? img.Data : null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            _svg = null;
        }
    }
}

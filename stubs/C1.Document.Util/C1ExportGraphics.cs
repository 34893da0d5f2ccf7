// Stand-in for the outside document library's C1.Document.Util.C1ExportGraphics: the drawing surface pages are drawn onto, here an SVG picture.
using System;
using System.Drawing;
using C1.Document;
using GrapeCity.Documents.Svg;

namespace C1.Document.Util
{
    /// <summary>Drawing surface for pages over a <see cref="GcSvgGraphics"/>, in device pixels at <see cref="DpiX"/>/<see cref="DpiY"/>.</summary>
    public class C1ExportGraphics : IDisposable
    {
        private GcSvgGraphics _svg;

        public C1ExportGraphics(GcSvgGraphics graphics)
        {
            if (graphics == null)
                throw new ArgumentNullException("graphics");
            _svg = graphics;
        }

        public double DpiX { get { return 96d; } }

        public double DpiY { get { return 96d; } }

        private GcSvgGraphics G
        {
            get
            {
                if (_svg == null)
                    throw new ObjectDisposedException("C1ExportGraphics");
                return _svg;
            }
        }

        public void FillRectangle(RectangleF r, Color color)
        {
            G.FillRectangle(r, color);
        }

        public void DrawRectangle(RectangleF r, Color color, float width, DashStyle dash)
        {
            G.DrawRectangle(r, color, width, (int)dash);
        }

        public void DrawRoundRectangle(RectangleF r, float rx, float ry, Color fill, Color stroke, float width, DashStyle dash)
        {
            G.DrawRoundRectangle(r, rx, ry, fill, stroke, width, (int)dash);
        }

        public void DrawEllipse(RectangleF r, Color fill, Color stroke, float width, DashStyle dash)
        {
            G.DrawEllipse(r, fill, stroke, width, (int)dash);
        }

        public void DrawLine(float x1, float y1, float x2, float y2, Color color, float width, DashStyle dash)
        {
            G.DrawLine(x1, y1, x2, y2, color, width, (int)dash);
        }

        /// <summary>
        /// Draws one line of text with its baseline at (x, y), rotated by angle degrees around it, clipped to clip;
        /// <paramref name="width"/> (when above 0) is the width the text measurement model gives it, which the surface keeps to.
        /// </summary>
        public void DrawString(string text, string fontName, float fontSizePoints, bool bold, bool italic, Color color, float x, float y, float angle, RectangleF clip, float width)
        {
            G.DrawString(text, fontName, fontSizePoints, bold, italic, color, x, y, angle, clip, width);
        }

        /// <summary>Draws an image into r; an image whose encoded data is not known is drawn as a framed box.</summary>
        public void DrawImage(GrapeCity.Documents.Drawing.IImage image, RectangleF r)
        {
            GrapeCity.Documents.Drawing.Image img = image as GrapeCity.Documents.Drawing.Image;
            if (img != null && img.Data != null && img.Data.Length > 0)
                G.DrawImage(img.Data, r);
            else
                G.DrawRectangle(r, Color.Gray, 0.5f, (int)DashStyle.Dot);
        }

        public void Dispose()
        {
            _svg = null;
        }
    }
}

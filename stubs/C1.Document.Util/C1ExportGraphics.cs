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

        /// <summary>Draws the outline of r, dotted.</summary>
        public void DrawRectangle(RectangleF r, Color color, float width)
        {
            G.DrawRectangle(r, color, width);
        }

        /// <summary>Draws one line of text with its baseline at (x, y), clipped to clip.</summary>
        public void DrawString(string text, string fontName, float fontSizePoints, Color color, float x, float y, RectangleF clip)
        {
            G.DrawString(text, fontName, fontSizePoints, color, x, y, clip);
        }

        public void Dispose()
        {
            _svg = null;
        }
    }
}

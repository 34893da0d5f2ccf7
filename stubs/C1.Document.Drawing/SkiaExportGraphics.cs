// Stand-in for the outside document library's C1.Document.Drawing: draws pages into pictures (SkiaSharp) and encodes them as PNG, JPEG, BMP or GIF.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using C1.Document.Util;
using SkiaSharp;

namespace C1.Document.Drawing
{
    /// <summary>Picture formats the page pictures are written in.</summary>
    public enum PageImageFormat
    {
        Png,
        Jpeg,
        Bmp,
        Gif,
    }

    /// <summary>A drawing surface over a SkiaSharp canvas.</summary>
    public class SkiaExportGraphics : C1ExportGraphics
    {
        private readonly SKCanvas _canvas;
        private readonly double _dpi;

        public SkiaExportGraphics(SKCanvas canvas, double dpi)
        {
            _canvas = canvas;
            _dpi = dpi;
        }

        public override double DpiX { get { return _dpi; } }

        public override double DpiY { get { return _dpi; } }

        private static SKColor C(Color c)
        {
            return new SKColor(c.R, c.G, c.B, c.A);
        }

        private static SKRect R(RectangleF r)
        {
            return new SKRect(r.Left, r.Top, r.Right, r.Bottom);
        }

        private static SKPaint Stroke(Color c, float width, DashStyle dash)
        {
            SKPaint p = new SKPaint { Color = C(c), IsStroke = true, StrokeWidth = Math.Max(width, 0.5f), IsAntialias = true };
            float w = Math.Max(width, 1f);
            switch (dash)
            {
                case DashStyle.Dash: p.PathEffect = SKPathEffect.CreateDash(new float[] { 3 * w, w }, 0); break;
                case DashStyle.Dot:
                case DashStyle.Circle: p.PathEffect = SKPathEffect.CreateDash(new float[] { w, w }, 0); break;
                case DashStyle.DashDot: p.PathEffect = SKPathEffect.CreateDash(new float[] { 3 * w, w, w, w }, 0); break;
                case DashStyle.DashDotDot: p.PathEffect = SKPathEffect.CreateDash(new float[] { 3 * w, w, w, w, w, w }, 0); break;
            }
            return p;
        }

        private static SKPaint Fill(Color c)
        {
            return new SKPaint { Color = C(c), IsStroke = false, IsAntialias = true };
        }

        public override void FillRectangle(RectangleF r, Color color)
        {
            if (color.A == 0) return;
            using (SKPaint p = Fill(color))
                _canvas.DrawRect(R(r), p);
        }

        public override void DrawRectangle(RectangleF r, Color color, float width, DashStyle dash)
        {
            if (color.A == 0) return;
            using (SKPaint p = Stroke(color, width, dash))
                _canvas.DrawRect(R(r), p);
        }

        public override void DrawRoundRectangle(RectangleF r, float rx, float ry, Color fill, Color stroke, float width, DashStyle dash)
        {
            if (fill.A != 0)
                using (SKPaint p = Fill(fill))
                    _canvas.DrawRoundRect(R(r), rx, ry, p);
            if (stroke.A != 0)
                using (SKPaint p = Stroke(stroke, width, dash))
                    _canvas.DrawRoundRect(R(r), rx, ry, p);
        }

        public override void DrawEllipse(RectangleF r, Color fill, Color stroke, float width, DashStyle dash)
        {
            if (fill.A != 0)
                using (SKPaint p = Fill(fill))
                    _canvas.DrawOval(R(r), p);
            if (stroke.A != 0)
                using (SKPaint p = Stroke(stroke, width, dash))
                    _canvas.DrawOval(R(r), p);
        }

        public override void DrawLine(float x1, float y1, float x2, float y2, Color color, float width, DashStyle dash)
        {
            if (color.A == 0) return;
            using (SKPaint p = Stroke(color, width, dash))
                _canvas.DrawLine(x1, y1, x2, y2, p);
        }

        private SKFont CreateFont(string fontName, float fontSizePoints, bool bold, bool italic)
        {
            SKFontStyle style = bold ? (italic ? SKFontStyle.BoldItalic : SKFontStyle.Bold) : (italic ? SKFontStyle.Italic : SKFontStyle.Normal);
            SKTypeface tf = SKTypeface.FromFamilyName(fontName, style) ?? SKTypeface.Default;
            return new SKFont(tf, (float)(fontSizePoints * _dpi / 72d));
        }

        public override double? MeasureString(string text, string fontName, float fontSizePoints, bool bold, bool italic)
        {
            if (string.IsNullOrEmpty(text))
                return 0d;
            using (SKFont font = CreateFont(fontName, fontSizePoints, bold, italic))
                return font.MeasureText(text);
        }

        public override void DrawString(string text, string fontName, float fontSizePoints, bool bold, bool italic, Color color, float x, float y, float angle, RectangleF clip, float width)
        {
            if (string.IsNullOrEmpty(text) || color.A == 0)
                return;
            using (SKFont font = CreateFont(fontName, fontSizePoints, bold, italic))
            using (SKPaint p = Fill(color))
            {
                _canvas.Save();
                if (clip.Width > 0 && clip.Height > 0)
                    _canvas.ClipRect(R(clip));
                if (angle != 0)
                    _canvas.RotateDegrees(-angle, x, y);
                // keep to the model's width when the font at hand is wider
                if (width > 0)
                {
                    float drawn = font.MeasureText(text);
                    if (drawn > width)
                        font.ScaleX = width / drawn;
                }
                _canvas.DrawText(text, x, y, font, p);
                _canvas.Restore();
            }
        }

        public override void DrawImage(GrapeCity.Documents.Drawing.IImage image, RectangleF r, RectangleF clip)
        {
            byte[] data = GetImageData(image);
            if (data == null)
            {
                DrawRectangle(r, Color.Gray, 0.5f, DashStyle.Dot);
                return;
            }
            using (SKBitmap bmp = SKBitmap.Decode(data))
            {
                if (bmp == null)
                {
                    DrawRectangle(r, Color.Gray, 0.5f, DashStyle.Dot);
                    return;
                }
                _canvas.Save();
                if (clip.Width > 0 && clip.Height > 0)
                    _canvas.ClipRect(R(clip));
                _canvas.DrawBitmap(bmp, R(r));
                _canvas.Restore();
            }
        }
    }

    /// <summary>Draws pages into pictures.</summary>
    public static class PageRasterizer
    {
        /// <summary>Draws the page at the resolution (dots per inch) into a new bitmap.</summary>
        public static SKBitmap Render(C1Page page, double dpi)
        {
            UnitTypeEnum units = page.Document != null ? page.Document.MeasurementUnits : UnitTypeEnum.Document;
            int w = Math.Max(1, (int)Math.Ceiling(Unit.Convert(page.FullWidth, units, dpi)));
            int h = Math.Max(1, (int)Math.Ceiling(Unit.Convert(page.FullHeight, units, dpi)));
            SKBitmap bmp = new SKBitmap(new SKImageInfo(w, h, SKColorType.Rgba8888, SKAlphaType.Premul));
            using (SKCanvas canvas = new SKCanvas(bmp))
            {
                canvas.Clear(SKColors.White);
                using (SkiaExportGraphics g = new SkiaExportGraphics(canvas, dpi))
                    page.Draw(g, new C1.Interop.Point(0, 0), null, null, DrawAttrs.Whiten);
                canvas.Flush();
            }
            return bmp;
        }

        /// <summary>Writes the page as a picture in the format.</summary>
        public static void Write(C1Page page, double dpi, PageImageFormat format, Stream output)
        {
            using (SKBitmap bmp = Render(page, dpi))
            {
                switch (format)
                {
                    case PageImageFormat.Png:
                    case PageImageFormat.Jpeg:
                        using (SKImage img = SKImage.FromBitmap(bmp))
                        using (SKData data = img.Encode(format == PageImageFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 90))
                            data.SaveTo(output);
                        break;
                    case PageImageFormat.Bmp:
                        WriteBmp(bmp, output);
                        break;
                    case PageImageFormat.Gif:
                        WriteGif(bmp, output);
                        break;
                }
            }
        }

        private static void Pixel(SKBitmap bmp, int x, int y, out byte r, out byte g, out byte b)
        {
            SKColor c = bmp.GetPixel(x, y);
            // blend onto white
            int a = c.Alpha;
            r = (byte)((c.Red * a + 255 * (255 - a)) / 255);
            g = (byte)((c.Green * a + 255 * (255 - a)) / 255);
            b = (byte)((c.Blue * a + 255 * (255 - a)) / 255);
        }

        /// <summary>24-bit uncompressed BMP.</summary>
        private static void WriteBmp(SKBitmap bmp, Stream output)
        {
            int w = bmp.Width, h = bmp.Height;
            int stride = (w * 3 + 3) & ~3;
            int size = 54 + stride * h;
            BinaryWriter bw = new BinaryWriter(output);
            bw.Write((byte)'B'); bw.Write((byte)'M');
            bw.Write(size); bw.Write(0); bw.Write(54);
            bw.Write(40); bw.Write(w); bw.Write(h); bw.Write((short)1); bw.Write((short)24);
            bw.Write(0); bw.Write(stride * h);
            bw.Write(3780); bw.Write(3780); // 96 dpi in pixels per metre
            bw.Write(0); bw.Write(0);
            byte[] row = new byte[stride];
            for (int y = h - 1; y >= 0; y--)
            {
                for (int x = 0; x < w; x++)
                {
                    byte r, g, b;
                    Pixel(bmp, x, y, out r, out g, out b);
                    row[x * 3] = b; row[x * 3 + 1] = g; row[x * 3 + 2] = r;
                }
                bw.Write(row);
            }
            bw.Flush();
        }

        /// <summary>GIF with a fixed 6x6x6 color cube plus grays, LZW compressed.</summary>
        private static void WriteGif(SKBitmap bmp, Stream output)
        {
            int w = bmp.Width, h = bmp.Height;
            byte[] palette = new byte[256 * 3];
            for (int i = 0; i < 216; i++)
            {
                palette[i * 3] = (byte)(i / 36 * 51);
                palette[i * 3 + 1] = (byte)(i / 6 % 6 * 51);
                palette[i * 3 + 2] = (byte)(i % 6 * 51);
            }
            for (int i = 216; i < 256; i++)
            {
                byte v = (byte)((i - 216) * 255 / 39);
                palette[i * 3] = palette[i * 3 + 1] = palette[i * 3 + 2] = v;
            }
            byte[] indices = new byte[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    byte r, g, b;
                    Pixel(bmp, x, y, out r, out g, out b);
                    int idx;
                    if (Math.Abs(r - g) < 8 && Math.Abs(g - b) < 8)
                        idx = 216 + (r + g + b) / 3 * 39 / 255;
                    else
                        idx = (r + 25) / 51 * 36 + (g + 25) / 51 * 6 + (b + 25) / 51;
                    indices[y * w + x] = (byte)idx;
                }
            BinaryWriter bw = new BinaryWriter(output);
            bw.Write(new byte[] { (byte)'G', (byte)'I', (byte)'F', (byte)'8', (byte)'9', (byte)'a' });
            bw.Write((short)w); bw.Write((short)h);
            bw.Write((byte)0xF7); bw.Write((byte)0); bw.Write((byte)0);
            bw.Write(palette);
            bw.Write((byte)0x2C); bw.Write((short)0); bw.Write((short)0); bw.Write((short)w); bw.Write((short)h); bw.Write((byte)0);
            bw.Write((byte)8);
            byte[] lzw = Lzw(indices, 8);
            for (int pos = 0; pos < lzw.Length; pos += 255)
            {
                int n = Math.Min(255, lzw.Length - pos);
                bw.Write((byte)n);
                bw.Write(lzw, pos, n);
            }
            bw.Write((byte)0);
            bw.Write((byte)0x3B);
            bw.Flush();
        }

        private static byte[] Lzw(byte[] data, int minCodeSize)
        {
            int clear = 1 << minCodeSize, eoi = clear + 1;
            MemoryStream ms = new MemoryStream();
            int bitBuf = 0, bitCount = 0;
            int codeSize = minCodeSize + 1;
            Action<int> emit = code =>
            {
                bitBuf |= code << bitCount;
                bitCount += codeSize;
                while (bitCount >= 8)
                {
                    ms.WriteByte((byte)(bitBuf & 0xFF));
                    bitBuf >>= 8;
                    bitCount -= 8;
                }
            };
            Dictionary<int, int> table = new Dictionary<int, int>();
            int next = eoi + 1;
            emit(clear);
            int prefix = data.Length > 0 ? data[0] : 0;
            for (int i = 1; i < data.Length; i++)
            {
                int k = data[i];
                int key = (prefix << 8) | k;
                int code;
                if (table.TryGetValue(key, out code))
                {
                    prefix = code;
                    continue;
                }
                emit(prefix);
                if (next < 4096)
                {
                    table[key] = next++;
                    if (next > (1 << codeSize) && codeSize < 12)
                        codeSize++;
                }
                else
                {
                    emit(clear);
                    table.Clear();
                    next = eoi + 1;
                    codeSize = minCodeSize + 1;
                }
                prefix = k;
            }
            emit(prefix);
            emit(eoi);
            if (bitCount > 0)
                ms.WriteByte((byte)(bitBuf & 0xFF));
            return ms.ToArray();
        }
    }
}

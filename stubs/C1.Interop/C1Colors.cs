// Stand-in for the outside library's C1.Interop.C1Colors: colour constants and conversions over System.Drawing.Color.
using System;
using System.Drawing;

namespace C1.Interop
{
    /// <summary>
    /// Colour helpers. OLE colours pack red in the low byte, then green, then blue (0x00BBGGRR); the "alpha" OLE form
    /// carries the alpha in the high byte.
    /// </summary>
    public static class C1Colors
    {
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return Color.FromArgb(a, r, g, b);
        }

        public static Color FromRgb(byte r, byte g, byte b)
        {
            return Color.FromArgb(255, r, g, b);
        }

        /// <summary>An opaque colour from a packed 0xRRGGBB value (the high byte is ignored).</summary>
        public static Color FromRgb(int rgb)
        {
            return Color.FromArgb(255, (rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
        }

        /// <summary>Packs an opaque colour as an OLE colour (0x00BBGGRR).</summary>
        public static int ToOle(byte r, byte g, byte b)
        {
            return r | (g << 8) | (b << 16);
        }

        /// <summary>An opaque colour from an OLE colour (0x00BBGGRR); the high byte is ignored.</summary>
        public static Color FromOle(int ole)
        {
            return Color.FromArgb(255, ole & 0xFF, (ole >> 8) & 0xFF, (ole >> 16) & 0xFF);
        }

        /// <summary>A colour from an OLE colour with alpha (0xAABBGGRR).</summary>
        public static Color FromOleAlpha(int ole)
        {
            return Color.FromArgb((ole >> 24) & 0xFF, ole & 0xFF, (ole >> 8) & 0xFF, (ole >> 16) & 0xFF);
        }

        /// <summary>Compares the ARGB values only (a named colour equals the same unnamed value).</summary>
        public static bool AreColorsEqual(Color a, Color b)
        {
            return a.ToArgb() == b.ToArgb();
        }

        public static bool IsTransparent(Color c)
        {
            return c.A == 0;
        }

        /// <summary>True when something would be painted with the colour (alpha above zero).</summary>
        public static bool IsVisible(Color c)
        {
            return c.A != 0;
        }

        /// <summary>Looks a known colour name up, ignoring case (e.g. "Red", "transparent"); leaves <paramref name="color"/> alone when unknown.</summary>
        public static bool TryGetColorByName(string name, ref Color color)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            Color c = Color.FromName(name.Trim());
            if (!c.IsKnownColor)
                return false;
            color = c;
            return true;
        }
    }
}

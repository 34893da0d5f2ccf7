// Stand-in for the outside library's C1.Util.Font and C1.Util.FontStyle: a font description (name, size in points, style) with value equality.
using System;
using System.Globalization;

namespace C1.Util
{
    /// <summary>Font style flags.</summary>
    [Flags]
    public enum FontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikethrough = 8,
    }

    /// <summary>
    /// An immutable font description. Two fonts are equal when name (ignoring case), size and style are equal, so
    /// fonts can be parts of style keys.
    /// </summary>
    public sealed class Font : IEquatable<Font>
    {
        public Font(string name, float size) : this(name, size, FontStyle.Regular) { }

        public Font(string name, float size, FontStyle style)
        {
            Name = name;
            Size = size;
            Style = style;
        }

        /// <summary>The family name.</summary>
        public string Name { get; private set; }

        /// <summary>The size in points.</summary>
        public float Size { get; private set; }

        public FontStyle Style { get; private set; }

        public bool Bold { get { return (Style & FontStyle.Bold) != 0; } }
        public bool Italic { get { return (Style & FontStyle.Italic) != 0; } }
        public bool Underline { get { return (Style & FontStyle.Underline) != 0; } }
        public bool Strikeout { get { return (Style & FontStyle.Strikethrough) != 0; } }

        public Font Clone()
        {
            return new Font(Name, Size, Style);
        }

        public bool Equals(Font other)
        {
            if (ReferenceEquals(other, null))
                return false;
            return string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) && Size == other.Size && Style == other.Style;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Font);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name), Size, Style);
        }

        public static bool operator ==(Font a, Font b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Font a, Font b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}, {1}pt, {2}", Name, Size, Style);
        }
    }
}

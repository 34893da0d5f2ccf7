// Stand-in for the outside document library's C1.Document.C1TextFormat: the font of a run of text.
using System.Globalization;

namespace C1.Document
{
    /// <summary>The font and direction of a run of text.</summary>
    public struct C1TextFormat
    {
        public string FontName { get; set; }

        /// <summary>Font size in points (0: the default, 10).</summary>
        public float FontSize { get; set; }

        public C1FontWeight FontWeight { get; set; }

        public C1FontStyle FontStyle { get; set; }

        public C1FontStretch FontStretch { get; set; }

        public CultureInfo Culture { get; set; }

        public bool? RightToLeft { get; set; }

        /// <summary>The size actually used (the default 10 points when none is set).</summary>
        public float ActualFontSize
        {
            get { return FontSize > 0 ? FontSize : 10f; }
        }

        public bool IsBold
        {
            get { return FontWeight != 0 && (int)FontWeight >= (int)C1FontWeight.Bold; }
        }

        /// <summary>The format a style gives its text.</summary>
        public static C1TextFormat FromStyle(Style style)
        {
            C1TextFormat f = new C1TextFormat();
            f.FontName = style.FontName;
            f.FontSize = style.FontSize;
            f.FontWeight = style.FontWeight;
            f.FontStyle = style.FontStyle;
            f.FontStretch = C1FontStretch.Medium;
            f.Culture = style.Culture;
            f.RightToLeft = style.RightToLeft;
            return f;
        }
    }
}

// Stand-in for the outside document library's C1.Document enumerations (units, alignment, writing mode, borders, fonts, page breaks).
using System;

namespace C1.Document
{
    /// <summary>Units of measurement. Twip and Twips are the same unit; Document units are twips.</summary>
    public enum UnitTypeEnum
    {
        Document = 0,
        Twip = 1,
        Twips = Twip,
        Point = 2,
        Pixel = 3,
        WPF = 4,
        Inch = 5,
        Mm = 6,
        Cm = 7,
    }

    public enum AlignHorzEnum
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Justify = 3,
    }

    public enum AlignVertEnum
    {
        Top = 0,
        Center = 1,
        Bottom = 2,
    }

    public enum ImageAlignHorzEnum
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }

    public enum ImageAlignVertEnum
    {
        Top = 0,
        Center = 1,
        Bottom = 2,
    }

    /// <summary>Direction of text; the default is horizontal text.</summary>
    public enum WritingMode
    {
        Horizontal = 0,
        Default = Horizontal,
        VerticalFromLeft = 1,
        VerticalFromRight = 2,
    }

    public enum TextFitMode
    {
        None = 0,
        ShrinkToFit = 1,
    }

    /// <summary>
    /// How borders are drawn where an object is split between pages. None (also named Default and NoSplit): the
    /// border is drawn only on the object's own edges, not at the split; Single: a single line at the split;
    /// Block: each piece gets the whole border.
    /// </summary>
    public enum BordersSplitMode
    {
        None = 0,
        Default = None,
        NoSplit = None,
        Single = 1,
        Block = 2,
    }

    public enum BordersModeEnum
    {
        Default = 0,
        Word = 1,
    }

    public enum DashStyle
    {
        Solid = 0,
        Dash = 1,
        Dot = 2,
        DashDot = 3,
        DashDotDot = 4,
        Circle = 5,
    }

    public enum C1FontWeight
    {
        Normal = 400,
        Bold = 700,
    }

    public enum C1FontStyle
    {
        Normal = 0,
        Italic = 1,
    }

    public enum C1FontStretch
    {
        Medium = 5,
    }

    [Flags]
    public enum C1TextDecoration
    {
        None = 0,
        Underline = 1,
        Strikeout = 2,
    }

    /// <summary>Forced page breaks before and/or after an object (flags).</summary>
    [Flags]
    public enum ForcePageBreakEnum
    {
        None = 0,
        Before = 1,
        After = 2,
        BeforeAndAfter = Before | After,
    }

    /// <summary>Direction in which the lines of a text layout follow each other.</summary>
    [Flags]
    public enum LinesFlowDirection
    {
        /// <summary>Lines follow each other downwards (horizontal text).</summary>
        Down = 0,
        /// <summary>Set when lines follow each other across (vertical text).</summary>
        Vert = 1,
        Left = Vert | 2,
        Right = Vert | 4,
    }
}

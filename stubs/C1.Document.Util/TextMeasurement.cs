// Stand-in for the outside document library's C1.Document.Util text measurement: C1TextMeasurementContext and C1TextLayout, a plain word-wrap model from the font size (96 dpi).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using C1.Document;

namespace C1.Document.Util
{
    /// <summary>Measures text; works in pixels at 96 dpi.</summary>
    public interface IC1TextMeasurementContext : IDisposable
    {
        /// <summary>The layout engine of the context (shared: clear it before use).</summary>
        C1TextLayout TextLayout { get; }

        double ToPixelsX(double value, UnitTypeEnum units);

        double ToPixelsY(double value, UnitTypeEnum units);

        double FromPixelsX(double value, UnitTypeEnum units);

        double FromPixelsY(double value, UnitTypeEnum units);
    }

    /// <summary>Conversions of a measurement context, as static helpers.</summary>
    public static class C1TextMeasurementContextExt
    {
        public static double ToPixelsX(IC1TextMeasurementContext context, double value, UnitTypeEnum units)
        {
            return context.ToPixelsX(value, units);
        }

        public static double ToPixelsY(IC1TextMeasurementContext context, double value, UnitTypeEnum units)
        {
            return context.ToPixelsY(value, units);
        }

        public static double FromPixelsX(IC1TextMeasurementContext context, double value, UnitTypeEnum units)
        {
            return context.FromPixelsX(value, units);
        }

        public static double FromPixelsY(IC1TextMeasurementContext context, double value, UnitTypeEnum units)
        {
            return context.FromPixelsY(value, units);
        }
    }

    /// <summary>A text measurement context at 96 dpi.</summary>
    public class C1TextMeasurementContext : IC1TextMeasurementContext
    {
        public const double DefaultDpi = 96d;

        private C1TextLayout _textLayout;
        private bool _disposed;

        public C1TextMeasurementContext()
        {
        }

        public C1TextLayout TextLayout
        {
            get
            {
                if (_disposed)
                    throw new ObjectDisposedException("C1TextMeasurementContext");
                if (_textLayout == null)
                    _textLayout = new C1TextLayout(this);
                return _textLayout;
            }
        }

        public double ToPixelsX(double value, UnitTypeEnum units) { return Unit.Convert(value, units, DefaultDpi); }

        public double ToPixelsY(double value, UnitTypeEnum units) { return Unit.Convert(value, units, DefaultDpi); }

        public double FromPixelsX(double value, UnitTypeEnum units) { return Unit.Convert(value, DefaultDpi, units); }

        public double FromPixelsY(double value, UnitTypeEnum units) { return Unit.Convert(value, DefaultDpi, units); }

        public void Dispose()
        {
            _disposed = true;
            _textLayout = null;
        }
    }

    /// <summary>A line of a measured text: characters [FirstCharIndex, FirstCharIndex + Length), sizes in pixels.</summary>
    public class C1TextLine
    {
        /// <summary>Index of the first character of the line in the layout's text.</summary>
        public int FirstCharIndex { get; internal set; }

        /// <summary>Characters of the line, including the blanks or line break ending it.</summary>
        public int Length { get; internal set; }

        /// <summary>Length of the line along the writing direction.</summary>
        public double Width { get; internal set; }

        /// <summary>Size of the line across the writing direction (the line advance).</summary>
        public double Height { get; internal set; }

        /// <summary>The visible text of the line.</summary>
        public string Text { get; internal set; }

        public override string ToString() { return Text; }
    }

    /// <summary>
    /// Lays out text in lines. A plain model: each character has the width of the standard Helvetica metrics
    /// (a little more in bold; other scripts half an em, ideographs a full em), a line is 1.2 em high times
    /// <see cref="LineSpacing"/>; words wrap at <see cref="MaxWidth"/> (<see cref="MaxHeight"/> for vertical
    /// writing). Sizes are in pixels at the context's dpi.
    /// </summary>
    public class C1TextLayout
    {
        private const double CharWidthEm = 0.556;
        private const double BoldFactor = 1.07;

        // Helvetica advance widths (thousandths of an em) of the characters 32..126.
        private static readonly short[] s_widths =
        {
            278, 278, 355, 556, 556, 889, 667, 191, 333, 333, 389, 584, 278, 333, 278, 278,
            556, 556, 556, 556, 556, 556, 556, 556, 556, 556, 278, 278, 584, 584, 584, 556,
            1015, 667, 667, 722, 722, 667, 611, 778, 722, 278, 500, 667, 556, 833, 722, 778,
            667, 778, 722, 667, 611, 722, 667, 944, 667, 667, 611, 278, 278, 278, 469, 556,
            333, 556, 556, 500, 556, 556, 278, 556, 556, 222, 222, 500, 222, 833, 556, 556,
            556, 556, 333, 500, 278, 556, 500, 722, 500, 500, 500, 334, 260, 334, 584,
        };

        /// <summary>Width of a character in ems.</summary>
        public static double CharWidth(char c)
        {
            if (c >= 32 && c <= 126)
                return s_widths[c - 32] / 1000d;
            if (c == '\t')
                return 4 * 0.278;
            if (c < 32)
                return 0d;
            if (c >= 0x2E80 && c <= 0xFFEF)
                return 1d;
            return CharWidthEm;
        }
        private const double LineHeightEm = 1.2;
        private const double PointsPerInch = 72d;

        private readonly StringBuilder _text = new StringBuilder();
        private readonly List<C1TextFormat> _charFormats = new List<C1TextFormat>();
        private readonly List<C1TextLine> _lines = new List<C1TextLine>();
        private C1TextFormat _lastFormat;
        private bool _hasFormat;
        private string _measured = string.Empty;

        /// <summary>A layout for <paramref name="context"/>; every context here measures at 96 dpi.</summary>
        public C1TextLayout(IC1TextMeasurementContext context)
        {
            Reset();
        }

        #region settings

        public double? MaxWidth { get; set; }

        public double? MaxHeight { get; set; }

        public bool GdiCompatible { get; set; }

        public bool WordWrap { get; set; }

        public bool RightToLeft { get; set; }

        public bool NewParagraph { get; set; }

        public bool JustifyLastLine { get; set; }

        public AlignVertEnum LinesAlign { get; set; }

        public AlignHorzEnum TextAlign { get; set; }

        /// <summary>Line spacing factor (1: normal).</summary>
        public double LineSpacing { get; set; }

        /// <summary>Rotation in degrees (counter-clockwise).</summary>
        public float TextAngle { get; set; }

        /// <summary>Indent of the first line, in pixels.</summary>
        public double TextIndent { get; set; }

        public WritingMode WritingMode { get; set; }

        #endregion

        #region results

        /// <summary>Measured width in pixels.</summary>
        public double Width { get; private set; }

        /// <summary>Measured height in pixels.</summary>
        public double Height { get; private set; }

        /// <summary>The lines of the last measurement.</summary>
        public ReadOnlyCollection<C1TextLine> Lines { get { return _lines.AsReadOnly(); } }

        /// <summary>How lines follow each other: down for horizontal text, across (Vert) for vertical text.</summary>
        public LinesFlowDirection LinesFlowDirection
        {
            get
            {
                switch (WritingMode)
                {
                    case WritingMode.VerticalFromLeft: return LinesFlowDirection.Right;
                    case WritingMode.VerticalFromRight: return LinesFlowDirection.Left;
                    default: return LinesFlowDirection.Down;
                }
            }
        }

        #endregion

        private bool IsVertical
        {
            get { return WritingMode == WritingMode.VerticalFromLeft || WritingMode == WritingMode.VerticalFromRight; }
        }

        private void Reset()
        {
            MaxWidth = null;
            MaxHeight = null;
            WordWrap = true;
            RightToLeft = false;
            NewParagraph = true;
            JustifyLastLine = false;
            LinesAlign = AlignVertEnum.Top;
            TextAlign = AlignHorzEnum.Left;
            LineSpacing = 1d;
            TextAngle = 0f;
            TextIndent = 0d;
            WritingMode = WritingMode.Horizontal;
        }

        /// <summary>Removes the text and the results and sets the settings back to their defaults.</summary>
        public void Clear()
        {
            _text.Clear();
            _charFormats.Clear();
            _lines.Clear();
            _hasFormat = false;
            Width = 0;
            Height = 0;
            Reset();
        }

        /// <summary>Adds a run of text in the format (null: the format of the previous run, else Arial 10).</summary>
        public void AddText(string text, C1TextFormat? format)
        {
            if (format.HasValue)
            {
                _lastFormat = format.Value;
                _hasFormat = true;
            }
            else if (!_hasFormat)
            {
                _lastFormat = new C1TextFormat { FontName = "Arial", FontSize = 10f };
                _hasFormat = true;
            }
            if (string.IsNullOrEmpty(text))
                return;
            _text.Append(text);
            for (int i = 0; i < text.Length; i++)
                _charFormats.Add(_lastFormat);
        }

        private double EmPixels(C1TextFormat f)
        {
            return f.ActualFontSize * C1TextMeasurementContext.DefaultDpi / PointsPerInch;
        }

        private double CharAdvance(int i)
        {
            C1TextFormat f = _charFormats[i];
            double w = EmPixels(f) * CharWidth(_measured[i]);
            if (f.IsBold)
                w *= BoldFactor;
            return w;
        }

        private double LineAdvance(C1TextFormat f)
        {
            double ls = LineSpacing > 0 ? LineSpacing : 1d;
            return EmPixels(f) * LineHeightEm * ls;
        }

        /// <summary>Lays the text out in lines and sets <see cref="Width"/>, <see cref="Height"/> and <see cref="Lines"/>.</summary>
        public void MeasureAutoSize()
        {
            _lines.Clear();
            string text = _text.ToString();
            _measured = text;
            double? limit = IsVertical ? MaxHeight : MaxWidth;
            bool wrap = WordWrap && limit.HasValue && limit.Value > 0;
            C1TextFormat defFormat = _hasFormat ? _lastFormat : new C1TextFormat { FontName = "Arial", FontSize = 10f };

            int pos = 0;
            int n = text.Length;
            bool first = true;
            do
            {
                // one paragraph: up to a line break
                int end = pos;
                while (end < n && text[end] != '\n' && text[end] != '\r')
                    end++;
                int breakLen = 0;
                if (end < n)
                    breakLen = (text[end] == '\r' && end + 1 < n && text[end + 1] == '\n') ? 2 : 1;
                LayoutParagraph(text, pos, end, breakLen, wrap, limit.HasValue ? limit.Value : 0, first, defFormat);
                first = false;
                pos = end + breakLen;
            }
            while (pos < n);

            double along = 0, across = 0;
            foreach (C1TextLine l in _lines)
            {
                along = Math.Max(along, l.Width);
                across += l.Height;
            }
            double w = IsVertical ? across : along;
            double h = IsVertical ? along : across;
            double a = TextAngle % 360;
            if (a != 0)
            {
                double rad = a * Math.PI / 180d;
                double c = Math.Abs(Math.Cos(rad)), s = Math.Abs(Math.Sin(rad));
                double rw = w * c + h * s, rh = w * s + h * c;
                w = rw;
                h = rh;
            }
            Width = w;
            Height = h;
        }

        private void LayoutParagraph(string text, int start, int end, int breakLen, bool wrap, double limit, bool firstParagraph, C1TextFormat defFormat)
        {
            int lineStart = start;
            double indent = (firstParagraph || NewParagraph) ? TextIndent : 0d;
            if (start == end)
            {
                AddLine(text, start, 0, breakLen, 0, start < _charFormats.Count ? _charFormats[start] : defFormat, start, end);
                return;
            }
            while (lineStart < end)
            {
                double width = indent;
                int i = lineStart;
                int lastBreak = -1;          // index after the last blank run seen on this line
                double widthAtBreak = 0;
                while (i < end)
                {
                    double cw = CharAdvance(i);
                    if (wrap && i > lineStart && width + cw > limit && !char.IsWhiteSpace(text[i]))
                        break;
                    width += cw;
                    if (char.IsWhiteSpace(text[i]) && (i + 1 >= end || !char.IsWhiteSpace(text[i + 1])))
                    {
                        lastBreak = i + 1;
                        widthAtBreak = width;
                    }
                    i++;
                }
                int lineEnd;
                if (i >= end)
                    lineEnd = end;
                else if (lastBreak > lineStart && lastBreak <= i)
                    lineEnd = lastBreak;
                else
                    lineEnd = i;  // a word longer than the line is broken
                // the visible width leaves out trailing blanks
                int visEnd = lineEnd;
                while (visEnd > lineStart && char.IsWhiteSpace(text[visEnd - 1]))
                    visEnd--;
                double visWidth = indent;
                C1TextFormat biggest = _charFormats[lineStart];
                for (int k = lineStart; k < lineEnd; k++)
                {
                    if (k < visEnd)
                        visWidth += CharAdvance(k);
                    if (_charFormats[k].ActualFontSize > biggest.ActualFontSize)
                        biggest = _charFormats[k];
                }
                bool last = lineEnd >= end;
                AddLine(text, lineStart, lineEnd - lineStart, last ? breakLen : 0, visWidth, biggest, lineStart, visEnd);
                lineStart = lineEnd;
                indent = 0d;
            }
        }

        private void AddLine(string text, int first, int length, int breakLen, double width, C1TextFormat format, int visStart, int visEnd)
        {
            C1TextLine line = new C1TextLine();
            line.FirstCharIndex = first;
            line.Length = length + breakLen;
            line.Width = width;
            line.Height = LineAdvance(format);
            line.Text = visEnd > visStart ? text.Substring(visStart, visEnd - visStart) : string.Empty;
            _lines.Add(line);
        }

        /// <summary>One side of a split: its characters and its size (pixels, across the lines).</summary>
        public struct SplitPart
        {
            public int FirstCharIndex;
            public int Length;
            public double Size;
        }

        /// <summary>Where a measured text is split: the part before and the part after.</summary>
        public struct SplitPositionInfo
        {
            public SplitPart Before;
            public SplitPart After;
        }

        /// <summary>
        /// Finds the last line break at or before <paramref name="position"/> (pixels across the lines) keeping at
        /// least <paramref name="minOrphanLines"/> lines on each side. False when there is none.
        /// </summary>
        public bool GetSplitPosition(double position, int minOrphanLines, ref SplitPositionInfo info)
        {
            if (minOrphanLines < 1)
                minOrphanLines = 1;
            int count = _lines.Count;
            if (count < 2)
                return false;
            int fit = 0;
            double size = 0;
            while (fit < count && size + _lines[fit].Height <= position + 1e-6)
            {
                size += _lines[fit].Height;
                fit++;
            }
            if (fit > count - minOrphanLines)
                fit = count - minOrphanLines;
            if (fit < minOrphanLines)
                return false;
            size = 0;
            for (int k = 0; k < fit; k++)
                size += _lines[k].Height;
            int splitChar = _lines[fit].FirstCharIndex;
            int total = _text.Length;
            info.Before.FirstCharIndex = 0;
            info.Before.Length = splitChar;
            info.Before.Size = size;
            info.After.FirstCharIndex = splitChar;
            info.After.Length = total - splitChar;
            double rest = 0;
            for (int k = fit; k < count; k++)
                rest += _lines[k].Height;
            info.After.Size = rest;
            return true;
        }
    }
}

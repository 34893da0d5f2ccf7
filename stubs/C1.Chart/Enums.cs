// Stand-in for the outside chart library's C1.Chart enumerations used by the chart field (plain value lists; the default member is 0).
namespace C1.Chart
{
    /// <summary>The colour set the series are drawn with.</summary>
    public enum Palette
    {
        Standard = 0,
        Light,
        Dark,
        HighContrast,
    }

    /// <summary>How series are drawn.</summary>
    public enum ChartType
    {
        Column = 0,
        Bar,
        Scatter,
        Line,
        LineSymbols,
        Area,
        Spline,
        SplineSymbols,
        SplineArea,
        Bubble,
        HighLowOpenClose,
        Candlestick,
    }

    /// <summary>Whether and how series values are stacked.</summary>
    public enum Stacking
    {
        None = 0,
        Stacked,
        Stacked100pc,
    }

    /// <summary>The kind of values a series column holds.</summary>
    public enum DataType
    {
        Number = 0,
        Date,
    }

    /// <summary>The function a trend line is fitted with.</summary>
    public enum FitType
    {
        /// <summary>y = a + b x</summary>
        Linear = 0,
        /// <summary>y = a e^(b x)</summary>
        Exponential,
        /// <summary>y = a + b ln x</summary>
        Logarithmic,
        /// <summary>y = a x^b</summary>
        Power,
        /// <summary>y = c0 + c1 x + ... (Order terms)</summary>
        Polynomial,
        /// <summary>y = c0 + c1 cos x + c2 sin x + c3 cos 2x + ... (Order terms)</summary>
        Fourier,
        MinX,
        MinY,
        MaxX,
        MaxY,
        AverageX,
        AverageY,
    }

    /// <summary>Where an axis draws its tick marks.</summary>
    public enum TickMark
    {
        None = 0,
        Outside,
        Inside,
        Cross,
    }

    /// <summary>Where an axis or the legend is placed.</summary>
    public enum Position
    {
        None = 0,
        Left,
        Top,
        Right,
        Bottom,
        Auto,
    }

    /// <summary>How legend items are laid out.</summary>
    public enum Orientation
    {
        Auto = 0,
        Vertical,
        Horizontal,
    }

    /// <summary>What happens to axis labels that would overlap.</summary>
    public enum OverlappingLabels
    {
        Auto = 0,
        Show,
    }

    /// <summary>Alignment of axis labels against their tick.</summary>
    public enum AxisLabelAlignment
    {
        Center = 0,
        Left,
        Right,
    }

    /// <summary>Where a data label stands against its point.</summary>
    public enum LabelPosition
    {
        None = 0,
        Left,
        Top,
        Right,
        Bottom,
        Center,
    }

    /// <summary>The shape of a series' data point symbols.</summary>
    public enum SymbolMarker
    {
        Dot = 0,
        Box,
    }

    /// <summary>Where a series is shown.</summary>
    public enum SeriesVisibility
    {
        Visible = 0,
        Plot,
        Legend,
        Hidden,
    }
}

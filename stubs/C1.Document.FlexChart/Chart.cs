// Stand-in for the outside document library's C1.Document.FlexChart chart model: plain holders of what the report's chart field sets (no chart engine; a trend series fits its trend line when its data columns are added).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using C1.Chart;

namespace C1.Document.FlexChart
{
    /// <summary>Horizontal alignment of a chart title.</summary>
    public enum HorizontalAlignment
    {
        Left = 0,
        Center,
        Right,
    }

    /// <summary>Look of a chart part: its font.</summary>
    public class ChartStyle
    {
        public C1.Util.Font Font { get; set; }
    }

    /// <summary>A chart header or footer.</summary>
    public class ChartTitle
    {
        private readonly ChartStyle _style = new ChartStyle();
        private readonly ChartStyle _borderStyle = new ChartStyle();

        public string Content { get; set; }
        public bool Border { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public ChartStyle Style { get { return _style; } }
        public ChartStyle BorderStyle { get { return _borderStyle; } }
    }

    /// <summary>The chart legend.</summary>
    public class Legend
    {
        private readonly ChartStyle _style = new ChartStyle();
        private readonly ChartStyle _titleStyle = new ChartStyle();

        public string Title { get; set; }
        public Position Position { get; set; }
        public Orientation Orientation { get; set; }
        public ChartStyle Style { get { return _style; } }
        public ChartStyle TitleStyle { get { return _titleStyle; } }
    }

    /// <summary>Labels shown at the data points.</summary>
    public class DataLabelBase
    {
        private readonly ChartStyle _style = new ChartStyle();
        private readonly ChartStyle _borderStyle = new ChartStyle();

        public string Content { get; set; }
        public bool Border { get; set; }
        public bool ConnectingLine { get; set; }
        public double Offset { get; set; }
        public ChartStyle Style { get { return _style; } }
        public ChartStyle BorderStyle { get { return _borderStyle; } }
    }

    /// <summary>Data labels of a Cartesian chart.</summary>
    public class DataLabel : DataLabelBase
    {
        public LabelPosition Position { get; set; }
    }

    /// <summary>A chart axis.</summary>
    public class Axis
    {
        private readonly ChartStyle _style = new ChartStyle();
        private readonly ChartStyle _majorGridStyle = new ChartStyle();
        private readonly ChartStyle _minorGridStyle = new ChartStyle();
        private readonly ChartStyle _titleStyle = new ChartStyle();

        public double Origin { get; set; } = double.NaN;
        public double Min { get; set; } = double.NaN;
        public double Max { get; set; } = double.NaN;
        public double MajorUnit { get; set; } = double.NaN;
        public double MinorUnit { get; set; } = double.NaN;
        public double LogBase { get; set; } = double.NaN;
        public double LabelAngle { get; set; }
        public bool Reversed { get; set; }
        public bool AxisLine { get; set; }
        public bool Labels { get; set; }
        public bool MajorGrid { get; set; }
        public bool MinorGrid { get; set; }
        public string Format { get; set; }
        public string Title { get; set; }
        public AxisLabelAlignment LabelAlignment { get; set; }
        public TickMark MajorTickMarks { get; set; }
        public TickMark MinorTickMarks { get; set; }
        public Position Position { get; set; }
        public OverlappingLabels OverlappingLabels { get; set; }
        public ChartStyle Style { get { return _style; } }
        public ChartStyle MajorGridStyle { get { return _majorGridStyle; } }
        public ChartStyle MinorGridStyle { get { return _minorGridStyle; } }
        public ChartStyle TitleStyle { get { return _titleStyle; } }
    }

    /// <summary>Further chart settings.</summary>
    public class ChartOptions
    {
    }

    /// <summary>One column of a series' data: the values and their kind.</summary>
    public class SeriesColumn
    {
        public DataType DataType { get; set; }
        public double[] Values { get; set; }
    }

    /// <summary>A chart series: its data columns (column 0: Y values, column 1: X values when present) and its look.</summary>
    public class Series
    {
        private readonly ChartStyle _style = new ChartStyle();
        private readonly ChartStyle _altStyle = new ChartStyle();
        private readonly ChartStyle _symbolStyle = new ChartStyle();
        private readonly ColumnCollection _columns;
        private TrendLineCalculator _trendLineCalculator;

        public Series()
        {
            _columns = new ColumnCollection(this);
        }

        /// <summary>The series' name shown in the legend.</summary>
        public string Text { get; set; }
        public C1Hyperlink Hyperlink { get; set; }
        public ChartType? ChartType { get; set; }
        public SeriesVisibility Visibility { get; set; }
        public SymbolMarker SymbolMarker { get; set; }
        public double SymbolSize { get; set; }
        public ChartStyle Style { get { return _style; } }
        public ChartStyle AltStyle { get { return _altStyle; } }
        public ChartStyle SymbolStyle { get { return _symbolStyle; } }

        /// <summary>Set for a trend line series: the line is fitted to this series' data.</summary>
        public TrendLineCalculator TrendLineCalculator
        {
            get { return _trendLineCalculator; }
            set
            {
                _trendLineCalculator = value;
                FitTrendLine();
            }
        }

        public Collection<SeriesColumn> Columns { get { return _columns; } }

        // Fits the trend line to the Y values (column 0) against the X values (column 1) or, without X values, against
        // the point indices 0, 1, 2 ...
        private void FitTrendLine()
        {
            if (_trendLineCalculator == null || _columns.Count == 0 || _columns[0] == null || _columns[0].Values == null)
                return;
            double[] y = _columns[0].Values;
            double[] x = _columns.Count > 1 && _columns[1] != null ? _columns[1].Values : null;
            if (x == null)
            {
                x = new double[y.Length];
                for (int i = 0; i < x.Length; i++)
                    x[i] = i;
            }
            _trendLineCalculator.Calculate(x, y);
        }

        private sealed class ColumnCollection : Collection<SeriesColumn>
        {
            private readonly Series _owner;

            public ColumnCollection(Series owner)
            {
                _owner = owner;
            }

            protected override void InsertItem(int index, SeriesColumn item)
            {
                base.InsertItem(index, item);
                _owner.FitTrendLine();
            }

            protected override void SetItem(int index, SeriesColumn item)
            {
                base.SetItem(index, item);
                _owner.FitTrendLine();
            }
        }
    }

    /// <summary>What every chart has: titles, legend, plot area style and palette.</summary>
    public abstract class ChartBase
    {
        private readonly ChartTitle _header = new ChartTitle();
        private readonly ChartTitle _footer = new ChartTitle();
        private readonly Legend _legend = new Legend();
        private readonly ChartStyle _plotStyle = new ChartStyle();

        public ChartTitle Header { get { return _header; } }
        public ChartTitle Footer { get { return _footer; } }
        public Legend Legend { get { return _legend; } }
        public ChartStyle PlotStyle { get { return _plotStyle; } }
        public Palette Palette { get; set; }
    }

    /// <summary>A Cartesian chart: X items (category labels), series, axes and options.</summary>
    public class Chart : ChartBase
    {
        private readonly List<Series> _series = new List<Series>();
        private readonly Axis _axisX = new Axis();
        private readonly Axis _axisY = new Axis();
        private readonly ChartOptions _options = new ChartOptions();
        private readonly DataLabel _dataLabel = new DataLabel();

        /// <summary>The X values or category labels, one for each point.</summary>
        public IList<object> XItems { get; set; }
        public List<Series> Series { get { return _series; } }
        public Axis AxisX { get { return _axisX; } }
        public Axis AxisY { get { return _axisY; } }
        public ChartOptions Options { get { return _options; } }
        public DataLabel DataLabel { get { return _dataLabel; } }
        public C1.Interop.Thickness PlotMargin { get; set; }
        public Stacking Stacking { get; set; }
        public bool Rotated { get; set; }
        public ChartType ChartType { get; set; }
    }
}

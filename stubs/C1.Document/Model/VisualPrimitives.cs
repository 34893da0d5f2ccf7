// Stand-in for the outside document library's C1.Document visual primitives: VisualPrimitive, Line, Border, CornerRadius, brushes, ImageAlign, BorderStyleEnum.
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using C1.Document.Serialization;
using C1.Interop;
using Point = C1.Interop.Point;

namespace C1.Document
{
    /// <summary>Legacy border styles (as read from old report definitions).</summary>
    public enum BorderStyleEnum
    {
        None = 0,
        Transparent = None,
        Solid = 1,
        Dash = 2,
        Dot = 3,
        DashDot = 4,
        DashDotDot = 5,
    }

    /// <summary>Base of the small value-like drawing objects (lines, borders, brushes): clone, compare, change notification.</summary>
    public abstract class VisualPrimitive : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>Creates a copy (without the change subscribers).</summary>
        public virtual object Clone()
        {
            VisualPrimitive res = (VisualPrimitive)MemberwiseClone();
            res.PropertyChanged = null;
            return res;
        }

        /// <summary>Value comparison with another primitive of the same kind.</summary>
        public abstract bool Compare(VisualPrimitive other);

        /// <summary>Hash code consistent with <see cref="Compare(VisualPrimitive)"/>.</summary>
        public abstract int GetHashCodeInt();

        /// <summary>Compares two primitives by value; two nulls are equal.</summary>
        public static bool Compare(VisualPrimitive a, VisualPrimitive b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (a == null || b == null)
                return false;
            if (a.GetType() != b.GetType())
                return false;
            return a.Compare(b);
        }

        internal static bool SameColor(Color a, Color b)
        {
            return a.ToArgb() == b.ToArgb();
        }
    }

    /// <summary>A line: width (document units), color and dash style.</summary>
    public class Line : VisualPrimitive, IC1Serializable
    {
        private double _width;
        private Color _color;
        private DashStyle _style;

        public Line()
        {
            _color = Color.Black;
        }

        public Line(double width, Color color, DashStyle style)
        {
            _width = width;
            _color = color;
            _style = style;
        }

        public double Width
        {
            get { return _width; }
            set { if (_width != value) { _width = value; OnPropertyChanged("Width"); } }
        }

        public Color Color
        {
            get { return _color; }
            set { if (!SameColor(_color, value)) { _color = value; OnPropertyChanged("Color"); } }
        }

        public DashStyle Style
        {
            get { return _style; }
            set { if (_style != value) { _style = value; OnPropertyChanged("Style"); } }
        }

        /// <summary>The width actually drawn: 0 when the line is invisible (transparent).</summary>
        public double ActualWidth
        {
            get { return IsVisible ? _width : 0d; }
        }

        public bool IsVisible
        {
            get { return _width > 0 && _color.A != 0; }
        }

        /// <summary>Sets the line from legacy border properties.</summary>
        public void SetProperties(BorderStyleEnum style, double width, Color color)
        {
            switch (style)
            {
                case BorderStyleEnum.None:
                    Width = 0;
                    Style = DashStyle.Solid;
                    Color = color;
                    return;
                case BorderStyleEnum.Dash: Style = DashStyle.Dash; break;
                case BorderStyleEnum.Dot: Style = DashStyle.Dot; break;
                case BorderStyleEnum.DashDot: Style = DashStyle.DashDot; break;
                case BorderStyleEnum.DashDotDot: Style = DashStyle.DashDotDot; break;
                default: Style = DashStyle.Solid; break;
            }
            Width = width;
            Color = color;
        }

        public void AssignFrom(Line source)
        {
            Width = source._width;
            Color = source._color;
            Style = source._style;
        }

        public bool Compare(Line other)
        {
            return other != null && _width == other._width && SameColor(_color, other._color) && _style == other._style;
        }

        public override bool Compare(VisualPrimitive other)
        {
            return Compare(other as Line);
        }

        public override int GetHashCodeInt()
        {
            return _width.GetHashCode() ^ _color.ToArgb() ^ ((int)_style << 24);
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", _width, _style, _color.Name);
        }

        #region serialization (Width, Color, Style; values equal to an empty line's are not written)

        void IC1Serializable.Serialize(C1WriterBase w)
        {
            w.WriteDouble("Width", _width, 0d);
            w.WriteColor("Color", _color, Color.Black);
            w.WriteEnum("Style", _style, DashStyle.Solid);
        }

        void IC1Serializable.Deserialize(C1ReaderBase r)
        {
            while (r.ReadProp())
                ((IC1Serializable)this).ReadProp(r);
        }

        void IC1Serializable.ReadProp(C1ReaderBase r)
        {
            switch (r.PropName)
            {
                case "Width": Width = r.ReadDouble(); break;
                case "Color": Color = r.ReadColor(); break;
                case "Style": Style = r.ReadEnum<DashStyle>(); break;
            }
        }

        #endregion

        /// <summary>Defaults used when a line is written or read (overridden where a line has other defaults).</summary>
        public class PropsTable
        {
            public virtual DashStyle GetDefStyle() { return DashStyle.Solid; }

            public virtual double GetDefWidth() { return 0d; }

            public virtual Color GetDefColor() { return Color.Black; }
        }
    }

    /// <summary>Corner radii of a rectangle: x and y radius for each corner.</summary>
    public struct CornerRadius : IEquatable<CornerRadius>
    {
        public static readonly CornerRadius Default = new CornerRadius();

        public CornerRadius(double topLeftX, double topLeftY, double topRightX, double topRightY,
            double bottomRightX, double bottomRightY, double bottomLeftX, double bottomLeftY)
        {
            TopLeftX = topLeftX;
            TopLeftY = topLeftY;
            TopRightX = topRightX;
            TopRightY = topRightY;
            BottomRightX = bottomRightX;
            BottomRightY = bottomRightY;
            BottomLeftX = bottomLeftX;
            BottomLeftY = bottomLeftY;
        }

        public double TopLeftX;
        public double TopLeftY;
        public double TopRightX;
        public double TopRightY;
        public double BottomRightX;
        public double BottomRightY;
        public double BottomLeftX;
        public double BottomLeftY;

        public bool IsEmpty
        {
            get { return TopLeftX == 0 && TopLeftY == 0 && TopRightX == 0 && TopRightY == 0 && BottomRightX == 0 && BottomRightY == 0 && BottomLeftX == 0 && BottomLeftY == 0; }
        }

        public bool Equals(CornerRadius o)
        {
            return TopLeftX == o.TopLeftX && TopLeftY == o.TopLeftY && TopRightX == o.TopRightX && TopRightY == o.TopRightY
                && BottomRightX == o.BottomRightX && BottomRightY == o.BottomRightY && BottomLeftX == o.BottomLeftX && BottomLeftY == o.BottomLeftY;
        }

        public override bool Equals(object obj) { return obj is CornerRadius && Equals((CornerRadius)obj); }

        public override int GetHashCode()
        {
            return TopLeftX.GetHashCode() ^ TopRightX.GetHashCode() ^ BottomRightX.GetHashCode() ^ BottomLeftX.GetHashCode();
        }

        public static bool operator ==(CornerRadius a, CornerRadius b) { return a.Equals(b); }

        public static bool operator !=(CornerRadius a, CornerRadius b) { return !a.Equals(b); }
    }

    /// <summary>The four border lines of an object, and its corner radius.</summary>
    public class Border : VisualPrimitive, IC1Serializable
    {
        private Line _left, _top, _right, _bottom;
        private CornerRadius _cornerRadius;

        public Border()
            : this(0d, Color.Black, DashStyle.Solid)
        {
        }

        public Border(double width, Color color, DashStyle style)
        {
            _left = new Line(width, color, style);
            _top = new Line(width, color, style);
            _right = new Line(width, color, style);
            _bottom = new Line(width, color, style);
            Subscribe();
        }

        public Border(Line left, Line top, Line right, Line bottom)
        {
            _left = left;
            _top = top;
            _right = right;
            _bottom = bottom;
            Subscribe();
        }

        private void Subscribe()
        {
            _left.PropertyChanged += LineChanged;
            _top.PropertyChanged += LineChanged;
            _right.PropertyChanged += LineChanged;
            _bottom.PropertyChanged += LineChanged;
        }

        private void LineChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(sender == _left ? "Left" : sender == _top ? "Top" : sender == _right ? "Right" : "Bottom");
        }

        public Line Left { get { return _left; } }

        public Line Top { get { return _top; } }

        public Line Right { get { return _right; } }

        public Line Bottom { get { return _bottom; } }

        /// <summary>The width of all four sides, null when the sides differ; setting it sets every side.</summary>
        public double? Width
        {
            get
            {
                double w = _left.Width;
                return _top.Width == w && _right.Width == w && _bottom.Width == w ? w : (double?)null;
            }
            set
            {
                if (!value.HasValue)
                    return;
                _left.Width = _top.Width = _right.Width = _bottom.Width = value.Value;
            }
        }

        /// <summary>The dash style of all four sides, null when the sides differ; setting it sets every side.</summary>
        public DashStyle? Style
        {
            get
            {
                DashStyle d = _left.Style;
                return _top.Style == d && _right.Style == d && _bottom.Style == d ? d : (DashStyle?)null;
            }
            set
            {
                if (!value.HasValue)
                    return;
                _left.Style = _top.Style = _right.Style = _bottom.Style = value.Value;
            }
        }

        public CornerRadius CornerRadius
        {
            get { return _cornerRadius; }
            set { if (_cornerRadius != value) { _cornerRadius = value; OnPropertyChanged("CornerRadius"); } }
        }

        /// <summary>True when the border differs from an empty one.</summary>
        public bool ShouldSerialize()
        {
            return !Compare(new Border());
        }

        /// <summary>Sets every side back to an empty line.</summary>
        public void Reset()
        {
            foreach (Line l in new Line[] { _left, _top, _right, _bottom })
                l.AssignFrom(new Line(0d, Color.Black, DashStyle.Solid));
            CornerRadius = CornerRadius.Default;
        }

        public void AssignFrom(Border source)
        {
            _left.AssignFrom(source._left);
            _top.AssignFrom(source._top);
            _right.AssignFrom(source._right);
            _bottom.AssignFrom(source._bottom);
            CornerRadius = source._cornerRadius;
        }

        public override object Clone()
        {
            Border res = new Border((Line)_left.Clone(), (Line)_top.Clone(), (Line)_right.Clone(), (Line)_bottom.Clone());
            res._cornerRadius = _cornerRadius;
            return res;
        }

        public bool Compare(Border other)
        {
            return other != null && _left.Compare(other._left) && _top.Compare(other._top) && _right.Compare(other._right)
                && _bottom.Compare(other._bottom) && _cornerRadius == other._cornerRadius;
        }

        public override bool Compare(VisualPrimitive other)
        {
            return Compare(other as Border);
        }

        public override int GetHashCodeInt()
        {
            return _left.GetHashCodeInt() ^ (_top.GetHashCodeInt() << 1) ^ (_right.GetHashCodeInt() << 2) ^ (_bottom.GetHashCodeInt() << 3);
        }

        #region serialization (the sides that are not empty lines, and the corner radius when set)

        private static readonly Line s_emptyLine = new Line(0d, Color.Black, DashStyle.Solid);

        void IC1Serializable.Serialize(C1WriterBase w)
        {
            if (!_left.Compare(s_emptyLine)) w.WriteObject("Left", _left);
            if (!_top.Compare(s_emptyLine)) w.WriteObject("Top", _top);
            if (!_right.Compare(s_emptyLine)) w.WriteObject("Right", _right);
            if (!_bottom.Compare(s_emptyLine)) w.WriteObject("Bottom", _bottom);
            if (!_cornerRadius.IsEmpty)
            {
                CornerRadius c = _cornerRadius;
                w.WriteObject("CornerRadius", string.Join(",", new double[] { c.TopLeftX, c.TopLeftY, c.TopRightX, c.TopRightY,
                    c.BottomRightX, c.BottomRightY, c.BottomLeftX, c.BottomLeftY }.Select(v => v.ToString(CultureInfo.InvariantCulture))));
            }
        }

        void IC1Serializable.Deserialize(C1ReaderBase r)
        {
            while (r.ReadProp())
                ((IC1Serializable)this).ReadProp(r);
        }

        void IC1Serializable.ReadProp(C1ReaderBase r)
        {
            switch (r.PropName)
            {
                case "Left": r.ReadObject(_left); break;
                case "Top": r.ReadObject(_top); break;
                case "Right": r.ReadObject(_right); break;
                case "Bottom": r.ReadObject(_bottom); break;
                case "CornerRadius":
                    string[] p = (r.ReadString() ?? "").Split(',');
                    if (p.Length == 8)
                    {
                        double[] v = p.Select(x => double.Parse(x.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
                        CornerRadius = new CornerRadius(v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7]);
                    }
                    break;
            }
        }

        #endregion
    }

    /// <summary>Base of the brushes that fill backgrounds.</summary>
    public abstract class C1Brush : VisualPrimitive
    {
    }

    /// <summary>A brush of one color.</summary>
    public class C1SolidBrush : C1Brush
    {
        private Color _color;

        public C1SolidBrush()
        {
            _color = Color.Transparent;
        }

        public C1SolidBrush(Color color)
        {
            _color = color;
        }

        public Color Color
        {
            get { return _color; }
            set { SetColor(value); }
        }

        public void SetColor(Color color)
        {
            if (!SameColor(_color, color))
            {
                _color = color;
                OnPropertyChanged("Color");
            }
        }

        public override bool Compare(VisualPrimitive other)
        {
            C1SolidBrush b = other as C1SolidBrush;
            return b != null && SameColor(_color, b._color);
        }

        public override int GetHashCodeInt()
        {
            return _color.ToArgb();
        }
    }

    /// <summary>A brush going from one color to another between two points (relative to the filled area, 0..1).</summary>
    public class C1LinearBrush : C1Brush
    {
        private Color _startColor = Color.White;
        private Color _endColor = Color.Black;
        private Point _startPoint = new Point(0, 0);
        private Point _endPoint = new Point(1, 0);

        public Color StartColor
        {
            get { return _startColor; }
            set { _startColor = value; OnPropertyChanged("StartColor"); }
        }

        public Color EndColor
        {
            get { return _endColor; }
            set { _endColor = value; OnPropertyChanged("EndColor"); }
        }

        public Point StartPoint
        {
            get { return _startPoint; }
            set { _startPoint = value; OnPropertyChanged("StartPoint"); }
        }

        public Point EndPoint
        {
            get { return _endPoint; }
            set { _endPoint = value; OnPropertyChanged("EndPoint"); }
        }

        public override bool Compare(VisualPrimitive other)
        {
            C1LinearBrush b = other as C1LinearBrush;
            return b != null && SameColor(_startColor, b._startColor) && SameColor(_endColor, b._endColor)
                && _startPoint.X == b._startPoint.X && _startPoint.Y == b._startPoint.Y
                && _endPoint.X == b._endPoint.X && _endPoint.Y == b._endPoint.Y;
        }

        public override int GetHashCodeInt()
        {
            return _startColor.ToArgb() ^ (_endColor.ToArgb() << 1) ^ _startPoint.X.GetHashCode() ^ _endPoint.Y.GetHashCode();
        }
    }

    /// <summary>How an image is placed in its area.</summary>
    public struct ImageAlign : IEquatable<ImageAlign>
    {
        public ImageAlign(ImageAlignHorzEnum alignHorz, ImageAlignVertEnum alignVert, bool splitLeft, bool splitRight, bool splitTop, bool splitBottom, bool stretch)
        {
            AlignHorz = alignHorz;
            AlignVert = alignVert;
            StretchHorz = stretch;
            StretchVert = stretch;
            KeepAspectRatio = !stretch;
            TileHorz = false;
            TileVert = false;
        }

        public ImageAlignHorzEnum AlignHorz;
        public ImageAlignVertEnum AlignVert;
        public bool StretchHorz;
        public bool StretchVert;
        public bool KeepAspectRatio;
        public bool TileHorz;
        public bool TileVert;

        public bool Equals(ImageAlign o)
        {
            return AlignHorz == o.AlignHorz && AlignVert == o.AlignVert && StretchHorz == o.StretchHorz && StretchVert == o.StretchVert
                && KeepAspectRatio == o.KeepAspectRatio && TileHorz == o.TileHorz && TileVert == o.TileVert;
        }

        public override bool Equals(object obj) { return obj is ImageAlign && Equals((ImageAlign)obj); }

        public override int GetHashCode() { return ((int)AlignHorz << 4) ^ (int)AlignVert ^ (StretchHorz ? 256 : 0) ^ (StretchVert ? 512 : 0) ^ (KeepAspectRatio ? 1024 : 0); }
    }
}

// Stand-in for the outside library's C1.Interop geometry values: Point, Size, Rect and Thickness (doubles, in the caller's units).
using System;
using System.Globalization;

namespace C1.Interop
{
    /// <summary>A point.</summary>
    public struct Point : IEquatable<Point>
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public bool Equals(Point other) { return X == other.X && Y == other.Y; }
        public override bool Equals(object obj) { return obj is Point && Equals((Point)obj); }
        public override int GetHashCode() { return HashCode.Combine(X, Y); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y); }
    }

    /// <summary>A size; negative sizes are kept as given.</summary>
    public struct Size : IEquatable<Size>
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }

        public bool Equals(Size other) { return Width == other.Width && Height == other.Height; }
        public override bool Equals(object obj) { return obj is Size && Equals((Size)obj); }
        public override int GetHashCode() { return HashCode.Combine(Width, Height); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Width, Height); }
    }

    /// <summary>An axis-aligned rectangle: X/Y of the top-left corner, Width and Height.</summary>
    public struct Rect : IEquatable<Rect>
    {
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rect(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height) { }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }

        public Point Location
        {
            get { return new Point(X, Y); }
        }

        public Point TopLeft { get { return new Point(Left, Top); } }

        /// <summary>Grows the rectangle by the given amount on each side (negative values shrink it).</summary>
        public void Inflate(double left, double top, double right, double bottom)
        {
            X -= left;
            Y -= top;
            Width += left + right;
            Height += top + bottom;
        }

        /// <summary>True when the two rectangles overlap by more than a shared edge.</summary>
        public bool IntersectsWith(Rect r)
        {
            return r.Left < Right && Left < r.Right && r.Top < Bottom && Top < r.Bottom;
        }

        public bool Equals(Rect other) { return X == other.X && Y == other.Y && Width == other.Width && Height == other.Height; }
        public override bool Equals(object obj) { return obj is Rect && Equals((Rect)obj); }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Width, Height); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", X, Y, Width, Height); }
    }

    /// <summary>Widths of the four sides of a frame (margins, paddings, borders).</summary>
    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public bool Equals(Thickness other) { return Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom; }
        public override bool Equals(object obj) { return obj is Thickness && Equals((Thickness)obj); }
        public override int GetHashCode() { return HashCode.Combine(Left, Top, Right, Bottom); }
        public static bool operator ==(Thickness a, Thickness b) { return a.Equals(b); }
        public static bool operator !=(Thickness a, Thickness b) { return !a.Equals(b); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom); }
    }
}

// Stand-in for the outside chart library's C1.Chart.TrendLineCalculator: the trend line settings and a least-squares fit of the series' points.
using System;
using System.Collections.Generic;

namespace C1.Chart
{
    /// <summary>
    /// Holds a trend line's settings (fit type, order, sample count, x range) and, once Calculate has been given the
    /// series' points, the fitted coefficients. Coefficients are in the order of the fit type's terms (see FitType).
    /// </summary>
    public class TrendLineCalculator
    {
        private FitType _fitType = FitType.Linear;
        private int _order = 2;
        private int _sampleCount = 200;
        private double _minX = double.NaN;
        private double _maxX = double.NaN;
        private double[] _coeffs;

        public FitType FitType
        {
            get { return _fitType; }
            set { _fitType = value; }
        }

        /// <summary>Number of terms of a polynomial or Fourier fit.</summary>
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }

        /// <summary>Number of points the line is drawn with.</summary>
        public int SampleCount
        {
            get { return _sampleCount; }
            set { _sampleCount = value; }
        }

        /// <summary>Start of the drawn line (NaN: the smallest x of the data).</summary>
        public double MinX
        {
            get { return _minX; }
            set { _minX = value; }
        }

        /// <summary>End of the drawn line (NaN: the largest x of the data).</summary>
        public double MaxX
        {
            get { return _maxX; }
            set { _maxX = value; }
        }

        /// <summary>The fitted coefficients; null until Calculate has had at least one usable point.</summary>
        public double[] Coeffs
        {
            get { return _coeffs; }
        }

        /// <summary>
        /// Fits the points (x[i], y[i]) by least squares; pairs holding NaN, and points outside the domain of the fit
        /// (x &lt;= 0 for Logarithmic and Power, y &lt;= 0 for Exponential and Power) are skipped.
        /// </summary>
        public void Calculate(IList<double> x, IList<double> y)
        {
            var xs = new List<double>();
            var ys = new List<double>();
            int n = Math.Min(x.Count, y.Count);
            for (int i = 0; i < n; i++)
            {
                double xi = x[i], yi = y[i];
                if (double.IsNaN(xi) || double.IsNaN(yi) || double.IsInfinity(xi) || double.IsInfinity(yi))
                    continue;
                if ((_fitType == FitType.Logarithmic || _fitType == FitType.Power) && xi <= 0)
                    continue;
                if ((_fitType == FitType.Exponential || _fitType == FitType.Power) && yi <= 0)
                    continue;
                xs.Add(xi);
                ys.Add(yi);
            }
            if (xs.Count == 0)
            {
                _coeffs = null;
                return;
            }

            switch (_fitType)
            {
                case FitType.MinX: _coeffs = new[] { Min(xs) }; return;
                case FitType.MaxX: _coeffs = new[] { Max(xs) }; return;
                case FitType.MinY: _coeffs = new[] { Min(ys) }; return;
                case FitType.MaxY: _coeffs = new[] { Max(ys) }; return;
                case FitType.AverageX: _coeffs = new[] { Average(xs) }; return;
                case FitType.AverageY: _coeffs = new[] { Average(ys) }; return;
                case FitType.Linear:
                    _coeffs = LeastSquares(xs, ys, 2, (v, k) => k == 0 ? 1 : v);
                    return;
                case FitType.Polynomial:
                    _coeffs = LeastSquares(xs, ys, Math.Max(1, _order), (v, k) => Math.Pow(v, k));
                    return;
                case FitType.Logarithmic:
                    _coeffs = LeastSquares(xs, ys, 2, (v, k) => k == 0 ? 1 : Math.Log(v));
                    return;
                case FitType.Fourier:
                    _coeffs = LeastSquares(xs, ys, Math.Max(1, _order), FourierTerm);
                    return;
                case FitType.Exponential:
                case FitType.Power:
                    {
                        // ln y = ln a + b x  (exponential)  or  ln y = ln a + b ln x  (power)
                        var lx = new List<double>(xs.Count);
                        var ly = new List<double>(ys.Count);
                        for (int i = 0; i < xs.Count; i++)
                        {
                            lx.Add(_fitType == FitType.Power ? Math.Log(xs[i]) : xs[i]);
                            ly.Add(Math.Log(ys[i]));
                        }
                        double[] c = LeastSquares(lx, ly, 2, (v, k) => k == 0 ? 1 : v);
                        _coeffs = new[] { Math.Exp(c[0]), c[1] };
                        return;
                    }
                default:
                    throw new NotSupportedException("Fit type " + _fitType + ".");
            }
        }

        // Term k of a Fourier series: 1, cos x, sin x, cos 2x, sin 2x, ...
        private static double FourierTerm(double x, int k)
        {
            if (k == 0)
                return 1;
            int m = (k + 1) / 2;
            return k % 2 == 1 ? Math.Cos(m * x) : Math.Sin(m * x);
        }

        // Solves the normal equations (A^T A) c = A^T y for the basis functions term(x, 0..terms-1) by Gaussian
        // elimination with partial pivoting; more terms than points are cut to the number of points.
        private static double[] LeastSquares(IList<double> xs, IList<double> ys, int terms, Func<double, int, double> term)
        {
            terms = Math.Min(terms, xs.Count);
            var a = new double[terms, terms + 1];
            var row = new double[terms];
            for (int i = 0; i < xs.Count; i++)
            {
                for (int k = 0; k < terms; k++)
                    row[k] = term(xs[i], k);
                for (int r = 0; r < terms; r++)
                {
                    for (int c = 0; c < terms; c++)
                        a[r, c] += row[r] * row[c];
                    a[r, terms] += row[r] * ys[i];
                }
            }
            for (int col = 0; col < terms; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < terms; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                        pivot = r;
                if (pivot != col)
                    for (int c = 0; c <= terms; c++)
                    {
                        double t = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = t;
                    }
                double p = a[col, col];
                if (p == 0)
                    continue; // singular: this term stays 0
                for (int r = 0; r < terms; r++)
                {
                    if (r == col)
                        continue;
                    double f = a[r, col] / p;
                    if (f == 0)
                        continue;
                    for (int c = col; c <= terms; c++)
                        a[r, c] -= f * a[col, c];
                }
            }
            var result = new double[terms];
            for (int k = 0; k < terms; k++)
                result[k] = a[k, k] == 0 ? 0 : a[k, terms] / a[k, k];
            return result;
        }

        private static double Min(List<double> v) { double m = v[0]; foreach (var d in v) if (d < m) m = d; return m; }

        private static double Max(List<double> v) { double m = v[0]; foreach (var d in v) if (d > m) m = d; return m; }

        private static double Average(List<double> v) { double s = 0; foreach (var d in v) s += d; return s / v.Count; }
    }
}

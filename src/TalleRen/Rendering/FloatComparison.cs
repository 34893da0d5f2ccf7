using System.ComponentModel;
using C1.Document;
using TalleRen.Rendering;

namespace TalleRen.Rendering
{
  /// <summary>
  /// Floating-point compare class.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public static class FloatComparison
	{
		/// <summary>
		/// Absolute tolerance for layout measurements. Two values within 0.01 of each other count
		/// as equal, for example 10.004 and 10.012.
		/// </summary>
		internal const double Tolerance = 0.01;

		/// <summary>
    /// Returns <span class="keyword">true</span> if the two doubles should be considered equal.
    /// </summary>
    /// <param name="v1">first double.</param>
    /// <param name="v2">second double.</param>
    /// <returns>true if two doubles can be considered equal, otherwise false.</returns>
    public static bool AlmostEquals(this double v1, double v2)
    {
      return System.Math.Abs(v1 - v2) <= Tolerance;
    }

    /// <summary>
    /// Returns <span class="keyword">true</span> if the second floating point value should be considered equal
    /// or greater.
    /// </summary>
    /// <param name="v1">first double.</param>
    /// <param name="v2">second double.</param>
    /// <returns>true whether second floating point value is equal or greater, otherwise false.</returns>
    public static bool LessOrEqual(this double v1, double v2)
    {
      // Unlike a plain <=, a value up to 0.01 above v2 also passes, for example 5.008 LessOrEqual
      // 5.0 is true.
      return v1 < v2 || System.Math.Abs(v1 - v2) <= Tolerance;
    }

    /// <summary>
    /// Returns <span class="keyword">true</span> if the second floating point value should be considered equal
    /// or lesser.
    /// </summary>
    /// <param name="v1">first double.</param>
    /// <param name="v2">second double.</param>
    /// <returns>true if second floating point value is equal or lesser, otherwise false.</returns>
    public static bool GreaterOrEqual(this double v1, double v2)
    {
      // A value up to 0.01 below v2 also passes, for example 4.995 GreaterOrEqual 5.0 is true.
      return v1 > v2 || System.Math.Abs(v1 - v2) <= Tolerance;
    }

    /// <summary>
    /// Returns <span class="keyword">true</span> if the second floating point value should be considered greater.
    /// </summary>
    /// <param name="v1">first double.</param>
    /// <param name="v2">second double.</param>
    /// <returns><span class="keyword">true</span> if the second floating point value should be
    /// considered greater, otherwise <span class="keyword">false</span>.</returns>
    public static bool LessThan(this double v1, double v2)
    {
      // Strict less-than that needs a gap larger than the tolerance. 4.995 LessThan 5.0 is false,
      // so it is always the exact negation of GreaterOrEqual.
      return v1 < v2 && System.Math.Abs(v1 - v2) > Tolerance;
    }

    /// <summary>
    /// Returns <span class="keyword">true</span> if the second floating point value should be considered less.
    /// </summary>
    /// <param name="v1">first double.</param>
    /// <param name="v2">second double.</param>
    /// <returns><span class="keyword">true</span> if the second floating point value should be
    /// considered less, otherwise <span class="keyword">false</span>.</returns>
    public static bool GreaterThan(this double v1, double v2)
    {
      // Exact negation of LessOrEqual. 5.008 GreaterThan 5.0 is false because the gap is within
      // the tolerance.
      return v1 > v2 && System.Math.Abs(v1 - v2) > Tolerance;
    }
  }
}

	/// <summary>
	/// Outline tree node. Parent is the upward link and PreviousCurrent the entry that was current
	/// before this one began; Children starts empty, never null.
	/// </summary>
	internal class OutlineEntry
	{
		public OutlineEntry Parent;
		public OutlineEntry PreviousCurrent;
		public OutlineNode Node;
		public OutlineInfo Info;
		public C1LinkTargetBase Target;
		public OutlineEntryList Children = new OutlineEntryList();
	}

	internal class OutlineEntryList : System.Collections.Generic.List<OutlineEntry>
	{
	}

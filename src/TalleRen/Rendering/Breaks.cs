using System.Collections.Generic;
using C1.Document;

namespace TalleRen.Rendering
{
	/// <summary>
	/// The breaks of a brick, kept in order of position. Bricks add them in
	/// <see cref="BrickBase.VBuildBreaks"/> and <see cref="BrickBase.HBuildBreaks"/>; the report
	/// then tries to split the brick at them.
	/// </summary>
	public class Breaks
	{
		private readonly List<Break> _items = new List<Break>();

		/// <summary>
		/// Gets the number of breaks.
		/// </summary>
		public int Count
		{
			get { return _items.Count; }
		}

		/// <summary>
		/// Gets the break at the specified index, in order of position.
		/// </summary>
		public Break this[int index]
		{
			get { return _items[index]; }
		}

		/// <summary>
		/// Removes all breaks.
		/// </summary>
		public void Clear()
		{
			_items.Clear();
		}

		/// <summary>
		/// Removes the break at the specified index.
		/// </summary>
		public void RemoveAt(int index)
		{
			_items.RemoveAt(index);
		}

		/// <summary>
		/// Adds a break, keeping the list in order of position; breaks at the same position are
		/// kept in the order they were added. A break at the same position and on the same side as
		/// an existing one is merged into it, a page break winning over a column break.
		/// </summary>
		/// <param name="position">position of the break</param>
		/// <param name="breakType">kind of the break</param>
		/// <param name="before">true if the break comes before the content at the position</param>
		public void Add(double position, BreakType breakType, bool before)
		{
			int index = 0;
			for (; index < _items.Count; index++)
			{
				Break item = _items[index];
				if (FloatComparison.AlmostEquals(item.Position, position) && item.Before == before)
				{
					if (breakType == BreakType.Page)
					{
						item.BreakType = BreakType.Page;
					}
					return;
				}
				if (FloatComparison.GreaterThan(item.Position, position))
				{
					break;
				}
			}
			_items.Insert(index, new Break(position, breakType, before));
		}

		/// <summary>
		/// Adds the forced page breaks of a brick. A break before the brick is placed at its top,
		/// a break after it at its bottom. A break that falls on the top (bottom) bound of the
		/// top-level brick's content is moved to the top-level brick's edge, 0
		/// (<paramref name="topParentHeight"/>), so that it breaks before (after) the whole
		/// top-level brick.
		/// </summary>
		/// <param name="forcePageBreak">forced page breaks of the brick</param>
		/// <param name="topParentHeight">size of the top-level brick</param>
		/// <param name="offset">position of the brick in the top-level brick</param>
		/// <param name="parentTopBound">top bound of the content of the top-level brick</param>
		/// <param name="parentBottomBound">bottom bound of the content of the top-level brick</param>
		/// <param name="height">size of the brick</param>
		public void AddForcePageBreak(ForcePageBreakEnum forcePageBreak, double topParentHeight, double offset, double parentTopBound, double parentBottomBound, double height)
		{
			if ((forcePageBreak & ForcePageBreakEnum.Before) != 0)
			{
				double position = offset;
				if (FloatComparison.LessOrEqual(position, parentTopBound))
				{
					position = 0;
				}
				Add(position, BreakType.Page, true);
			}
			if ((forcePageBreak & ForcePageBreakEnum.After) != 0)
			{
				double position = offset + height;
				if (FloatComparison.GreaterOrEqual(position, parentBottomBound))
				{
					position = topParentHeight;
				}
				Add(position, BreakType.Page, false);
			}
		}

		/// <summary>
		/// Removes the breaks at or before the start (0) and at or after the end
		/// (<paramref name="size"/>) of a brick: they would split off an empty piece.
		/// </summary>
		/// <param name="size">size of the brick</param>
		public void RemoveMinAndMax(double size)
		{
			for (int i = _items.Count - 1; i >= 0; i--)
			{
				double position = _items[i].Position;
				if (FloatComparison.LessOrEqual(position, 0) || FloatComparison.GreaterOrEqual(position, size))
				{
					_items.RemoveAt(i);
				}
			}
		}
	}
}

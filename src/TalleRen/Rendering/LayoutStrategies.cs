/*
 * Supplies the axis-specific halves of brick splitting behind BrickLayoutStrategy, so shared
 * splitting code can run once per direction. HorizontalLayout maps every size, position, edge
 * flag, split call and field setting onto widths and X; VerticalLayout maps them onto heights and
 * Y. Both size the two pieces of a split the same way: the first piece is the split position long
 * and the second takes the rest. When the brick's borders are split, each piece is widened by the
 * offset on its newly cut side. SplitContext travels with a split and records which render objects
 * asked to be kept together and which of those requests are now ignored.
 */
using System;
using System.Collections.ObjectModel;
using C1.Document;
using C1.Interop;
using TalleRen;
using TalleRen.Rendering;

/// <summary>
/// Horizontal split strategy: size is width, position is X, the near and far sides are left and
/// right, and the first and last pieces are the left and right edges.
/// </summary>
internal class HorizontalLayout : BrickLayoutStrategy
{
	public override void ApplyTextBrickFlag(TextBrick textBrick, bool value)
	{
		textBrick.HSplitAsImage = value;
	}

	public override void ApplyBrickFlag(BrickBase brick, bool value)
	{
		brick.HUseContentOffset = value;
	}

	public override bool IsBrickSplittable(BrickBase brick)
	{
		return brick.HUseContentOffset;
	}

	public override BordersSplitMode GetBordersSplitMode(BrickBase brick)
	{
		return brick.RenderObject.BordersSplitHorzMode;
	}

	public override double GetSize(BrickBase brick)
	{
		return brick.RenderFragment.Bounds.Width;
	}

	/// <summary>
	/// The client size leaves out both offsets: a width of 100 with a left offset of 2 and a right
	/// offset of 3 gives 95.
	/// </summary>
	public override double GetClientSize(BrickBase brick)
	{
		return brick.RenderFragment.Bounds.Width - brick.LeftOffset - brick.RightOffset;
	}

	public override double GetNearOffset(BrickBase brick)
	{
		return brick.LeftOffset;
	}

	public override double GetNearEdge(BrickBase brick)
	{
		return brick.RenderFragment.Bounds.X;
	}

	public override double GetFarOffset(BrickBase brick)
	{
		return brick.RightOffset;
	}

	public override double GetFarEdge(BrickBase brick)
	{
		return brick.RenderFragment.Bounds.Right;
	}

	public override bool IsFirstPieceVisible(BrickBase brick)
	{
		return brick.IsLeftEdge;
	}

	public override bool IsLastPieceVisible(BrickBase brick)
	{
		return brick.IsRightEdge;
	}

	public override void SetFirstPieceVisible(BrickBase brick, bool value)
	{
		brick.IsLeftEdge = value;
	}

	public override void SetLastPieceVisible(BrickBase brick, bool value)
	{
		brick.IsRightEdge = value;
	}

	public override void SetPosition(BrickBase brick, double value)
	{
		brick.X = value;
	}

	public override void SetSize(BrickBase brick, double value)
	{
		brick.Width = value;
	}

	/// <summary>
	/// The first piece starts at X 0 and is sp.Position wide. With split borders the right offset
	/// is added, so a position of 60 with a right offset of 3 gives a width of 63.
	/// </summary>
	public override Rect GetSplitBounds(BrickBase brick, SplitPositionBase sp)
	{
		Rect r = brick.Bounds;
		r.X = 0;
		r.Width = sp.Position;

		if (brick.RenderObject.BordersSplitHorzMode != BordersSplitMode.NoSplit)
			r.Width += brick.RightOffset;

		return r;
	}

	/// <summary>
	/// With split borders the left offset is added to what remains: a width of 100, a position of
	/// 60 and a left offset of 2 give 42, or 40 without split borders.
	/// </summary>
	public override double GetRemainderSize(BrickBase brick, SplitPositionBase sp)
	{
		if (brick.RenderObject.BordersSplitHorzMode != BordersSplitMode.NoSplit)
			return brick.Width - sp.Position + brick.LeftOffset;
		else
			return brick.Width - sp.Position;
	}

	/// <summary>
	/// The two fragments count as mergeable only when their X ranges overlap, as judged by
	/// FloatComparison on both ends.
	/// </summary>
	public override bool CanMergeWith(BrickBase brick1, BrickBase brick2)
	{
		Rect r1 = brick1.RenderFragment.Bounds;
		Rect r2 = brick2.RenderFragment.Bounds;
		return FloatComparison.GreaterThan(r1.Right, r2.Left) && FloatComparison.LessThan(r1.Left, r2.Right);
	}

	public override BrickBase SplitBrickAt(BrickBase brick, SplitPositionBase sp)
	{
		return brick.HSplit(sp);
	}

	/// <summary>
	/// r is read from the original fragment before either Bounds is reassigned, so both pieces keep
	/// its X and Y. With a width of 100, a position of 60 and offsets of 2 and 3, newBrick gets 63
	/// and origBrick 42 when borders are split, or 60 and 40 otherwise.
	/// </summary>
	public override void ApplySplit(BrickBase origBrick, BrickBase newBrick, SplitPositionBase sp)
	{
		Rect r = origBrick.RenderFragment.Bounds;
		if (origBrick.RenderObject.BordersSplitHorzMode != BordersSplitMode.NoSplit)
		{
			newBrick.Bounds = new Rect(r.X, r.Y, sp.Position + origBrick.RightOffset, r.Height);
			origBrick.Bounds = new Rect(r.X, r.Y, (r.Width - sp.Position) + origBrick.LeftOffset, r.Height);
		}
		else
		{
			newBrick.Bounds = new Rect(r.X, r.Y, sp.Position, r.Height);
			origBrick.Bounds = new Rect(r.X, r.Y, r.Width - sp.Position, r.Height);
		}
	}

	public override SplitPositionBase ComputeSplitPosition(BrickBase brick, RequestedSplitPosition rsp, SplitContext splitContext)
	{
		return brick.HFindSplitPosition(rsp, splitContext);
	}
	public override FieldBrickBase SplitFieldBrick(FieldBrickBase brick, FieldBrickBase.FieldSplitPositionBase fsp)
	{
		return brick.HSplitContent(fsp);
	}
	public override SplitBehavior GetSplitBehavior(FieldBrickBase brick)
	{
		return brick.SplitHorzBehavior;
	}

	public override FieldBrickBase.FieldSplitPositionBase ComputeFieldSplitPosition(FieldBrickBase brick, double requestedPos, RequestedSplitPosition rsp, SplitContext splitContext)
	{
		return brick.HFindSplitPositionContent(requestedPos, rsp, splitContext);
	}

	/// <summary>
	/// Horizontally, the subsection's own split behaviour is not read; a split is always allowed
	/// when needed.
	/// </summary>
	public override SplitBehavior GetSplitBehavior(SubSectionBrick brick)
	{
		return SplitBehavior.SplitIfNeeded;
	}

	/// <summary>
	/// Horizontally, a field's anchor settings are not used: the anchor is always Top and both
	/// anchor offsets are 0.
	/// </summary>
	public override AnchorEnum GetFieldAnchor(FieldBrickBase brick)
	{
		return AnchorEnum.Top;
	}

	public override double GetFieldTopAnchorOffset(FieldBrickBase brick)
	{
		return 0;
	}

	public override double GetFieldBottomAnchorOffset(FieldBrickBase brick)
	{
		return 0;
	}

}

/// <summary>
/// Vertical split strategy, mirroring HorizontalLayout with heights, Y and top and bottom offsets.
/// </summary>
internal class VerticalLayout : BrickLayoutStrategy
{
	public override void ApplyTextBrickFlag(TextBrick textBrick, bool value)
	{
		textBrick.VSplitAsImage = value;
	}

	public override void ApplyBrickFlag(BrickBase brick, bool value)
	{
		brick.VUseContentOffset = value;
	}

	public override bool IsBrickSplittable(BrickBase brick)
	{
		return brick.VUseContentOffset;
	}

	public override BordersSplitMode GetBordersSplitMode(BrickBase brick)
	{
		return brick.RenderObject.BordersSplitVertMode;
	}

	public override double GetSize(BrickBase brick)
	{
		return brick.RenderFragment.Bounds.Height;
	}

	public override double GetClientSize(BrickBase brick)
	{
		return brick.RenderFragment.Bounds.Height - brick.TopOffset - brick.BottomOffset;
	}

	public override double GetNearOffset(BrickBase brick)
	{
		return brick.TopOffset;
	}

	public override double GetNearEdge(BrickBase brick)
	{
		return brick.RenderFragment.Bounds.Y;
	}

	public override double GetFarOffset(BrickBase brick)
	{
		return brick.BottomOffset;
	}

	public override double GetFarEdge(BrickBase brick)
	{
		return brick.RenderFragment.Bounds.Bottom;
	}

	public override bool IsFirstPieceVisible(BrickBase brick)
	{
		return brick.IsTopEdge;
	}

	public override bool IsLastPieceVisible(BrickBase brick)
	{
		return brick.IsBottomEdge;
	}

	public override void SetFirstPieceVisible(BrickBase brick, bool value)
	{
		brick.IsTopEdge = value;
	}

	public override void SetLastPieceVisible(BrickBase brick, bool value)
	{
		brick.IsBottomEdge = value;
	}

	public override void SetPosition(BrickBase brick, double value)
	{
		brick.Y = value;
	}

	public override void SetSize(BrickBase brick, double value)
	{
		brick.Height = value;
	}

	/// <summary>
	/// The first piece starts at Y 0 and is sp.Position high, plus the bottom offset when borders
	/// are split: a position of 150 with a bottom offset of 5 gives 155.
	/// </summary>
	public override Rect GetSplitBounds(BrickBase brick, SplitPositionBase sp)
	{
		Rect r = brick.Bounds;
		r.Y = 0;
		r.Height = sp.Position;

		if (brick.RenderObject.BordersSplitVertMode != BordersSplitMode.NoSplit)
			r.Height += brick.BottomOffset;

		return r;
	}

	/// <summary>
	/// A height of 200, a position of 150 and a top offset of 4 leave 54 with split borders, or 50
	/// without.
	/// </summary>
	public override double GetRemainderSize(BrickBase brick, SplitPositionBase sp)
	{
		if (brick.RenderObject.BordersSplitVertMode != BordersSplitMode.NoSplit)
			return brick.Height - sp.Position + brick.TopOffset;
		else
			return brick.Height - sp.Position;
	}

	public override bool CanMergeWith(BrickBase brick1, BrickBase brick2)
	{
		Rect r1 = brick1.RenderFragment.Bounds;
		Rect r2 = brick2.RenderFragment.Bounds;
		return FloatComparison.GreaterThan(r1.Bottom, r2.Top) && FloatComparison.LessThan(r1.Top, r2.Bottom);
	}

	public override BrickBase SplitBrickAt(BrickBase brick, SplitPositionBase sp)
	{
		return brick.VSplit(sp);
	}

	/// <summary>
	/// Same sizing as GetSplitBounds and GetRemainderSize: with a height of 200, a position of 150
	/// and offsets of 4 and 5, newBrick gets 155 and origBrick 54. Both pieces keep the original X
	/// and Y.
	/// </summary>
	public override void ApplySplit(BrickBase origBrick, BrickBase newBrick, SplitPositionBase sp)
	{
		Rect r = origBrick.RenderFragment.Bounds;
		if (origBrick.RenderObject.BordersSplitVertMode != BordersSplitMode.NoSplit)
		{
			newBrick.Bounds = new Rect(r.X, r.Y, r.Width, sp.Position + origBrick.BottomOffset);
			origBrick.Bounds = new Rect(r.X, r.Y, r.Width, (r.Height - sp.Position) + origBrick.TopOffset);
		}
		else
		{
			newBrick.Bounds = new Rect(r.X, r.Y, r.Width, sp.Position);
			origBrick.Bounds = new Rect(r.X, r.Y, r.Width, r.Height - sp.Position);
		}
	}


	public override FieldBrickBase SplitFieldBrick(FieldBrickBase brick, FieldBrickBase.FieldSplitPositionBase fsp)
	{
		return brick.VSplitContent(fsp);
	}

	public override SplitPositionBase ComputeSplitPosition(BrickBase brick, RequestedSplitPosition rsp, SplitContext splitContext)
	{
		return brick.VFindSplitPosition(rsp, splitContext);
	}

	public override SplitBehavior GetSplitBehavior(FieldBrickBase brick)
	{
		return brick.SplitVertBehavior;
	}

	public override FieldBrickBase.FieldSplitPositionBase ComputeFieldSplitPosition(FieldBrickBase brick, double requestedPos, RequestedSplitPosition rsp, SplitContext splitContext)
	{
		return brick.VFindSplitPositionContent(requestedPos, rsp, splitContext);
	}

	/// <summary>
	/// Unlike the horizontal strategy, the vertical one reads the subsection's SplitBehavior and
	/// the field's anchor and anchor offsets.
	/// </summary>
	public override SplitBehavior GetSplitBehavior(SubSectionBrick brick)
	{
		return brick.SplitBehavior;
	}

	public override AnchorEnum GetFieldAnchor(FieldBrickBase brick)
	{
		return brick.Anchor;
	}

	public override double GetFieldTopAnchorOffset(FieldBrickBase brick)
	{
		return brick.TopAnchorOffset;
	}

	public override double GetFieldBottomAnchorOffset(FieldBrickBase brick)
	{
		return brick.BottomAnchorOffset;
	}
}

namespace TalleRen.Rendering
{
	/// <summary>
	/// A registry of keep-together requests keyed by render object. Items are never removed, only
	/// flagged as ignored, so an ignore outlasts later requests for the same object.
	/// </summary>
	public class SplitContext
	{
		private class KeepTogetherItem
		{
			public RenderObject Target;
			public bool IsIgnored;
		}

		/// <summary>
		/// Keyed by Target, so the collection holds at most one item per render object.
		/// </summary>
		private class KeepTogetherCollection : KeyedCollection<RenderObject, KeepTogetherItem>
		{
			protected override RenderObject GetKeyForItem(KeepTogetherItem item)
			{
				return item.Target;
			}
			/// <summary>
			/// The base collection's lookup Dictionary is created lazily and can be null while no
			/// item has been added. In that case this returns false instead of reading it.
			/// </summary>
			public bool TryGetItem(RenderObject id, out KeepTogetherItem item)
			{
				if (Dictionary == null)
				{
					item = null;
					return false;
				}
				return Dictionary.TryGetValue(id, out item);
			}
		}

		private KeepTogetherCollection keepTogetherItems;

		public FlexReport Report;

		public SplitContext(FlexReport report)
		{
			this.Report = report;
			this.keepTogetherItems = new KeepTogetherCollection();
		}

		/// <summary>
		/// Returns true when at least one request is still honoured. It returns false for an empty
		/// registry or when every item is ignored.
		/// </summary>
		public bool HasKeepTogether()
		{
			foreach (KeepTogetherItem item in keepTogetherItems)
			{
				if (!item.IsIgnored)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The items stay in the collection, so a later AddKeepTogether for any of them finds it
		/// already present and does not re-enable it.
		/// </summary>
		public void DisableKeepTogether()
		{
			foreach (KeepTogetherItem item in keepTogetherItems)
			{
				item.IsIgnored = true;
			}
		}

		/// <summary>
		/// An object that was never registered reports false; only an explicit ignore makes this
		/// true.
		/// </summary>
		public bool IsKeepTogetherIgnored(RenderObject id)
		{
			KeepTogetherItem item;
			return keepTogetherItems.TryGetItem(id, out item) && item.IsIgnored;
		}

		/// <summary>
		/// Duplicates are skipped, so an existing item keeps its IsIgnored flag, including one set
		/// by DisableKeepTogether or IgnoreKeepTogetherFor.
		/// </summary>
		public void AddKeepTogether(RenderObject id)
		{
			if (!keepTogetherItems.Contains(id))
			{
				keepTogetherItems.Add(new KeepTogetherItem
				{
					Target = id,
					IsIgnored = false
				});
			}
		}

		/// <summary>
		/// Registers the object if it is absent, so the ignore is recorded even before any
		/// keep-together request for it, and a later AddKeepTogether cannot clear it.
		/// </summary>
		public void IgnoreKeepTogetherFor(RenderObject id)
		{
			KeepTogetherItem item;
			if (!keepTogetherItems.TryGetItem(id, out item))
			{
				item = new KeepTogetherItem
				{
					Target = id
				};
				keepTogetherItems.Add(item);
			}
			item.IsIgnored = true;
		}

	}
}

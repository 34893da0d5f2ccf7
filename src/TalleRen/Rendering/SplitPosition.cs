/*
 * Describes where a brick should be split, and declares the per-axis strategy that layout code
 * uses to measure, split and merge bricks. A requested position carries a target coordinate, an
 * after-position and an optional Break. ComputeSplitPosition turns that request into a
 * SplitPositionBase, which the other split members accept. Field bricks have a parallel path with
 * their own split-position type. The two strategy instances are static and shared by all callers.
 */
using C1.Interop;
using C1.Document;
using TalleRen;
using TalleRen.Rendering;

namespace TalleRen.Rendering
{
	public struct RequestedSplitPosition
	{
		public RequestedSplitPosition(Break brk, double afterPosition)
		{
			Break = brk;
			// This reads the field assigned just above, so brk must not be null or this line
			// throws.
			Position = Break.Position;
			AfterPosition = afterPosition;
		}
		public RequestedSplitPosition(double position, double afterPosition)
		{
			Position = position;
			// A null Break marks a request made from a bare coordinate rather than from a break.
			Break = null;
			AfterPosition = afterPosition;
		}

		public double Position;
		public double AfterPosition;
		public Break Break;
	}
	public class SplitPositionBase
	{
		/// <summary>
		/// Only derived types can create instances, so every split position has a more specific
		/// type.
		/// </summary>
		protected SplitPositionBase() { }
		public double Position;
	}
}

/// <summary>
/// A pair of singleton strategies, horizontal and vertical, that answer the same questions about a
/// brick along the two axes.
/// </summary>
abstract class BrickLayoutStrategy
{
	public static readonly HorizontalLayout Horizontal = new HorizontalLayout();
	public static readonly VerticalLayout Vertical = new VerticalLayout();

	/// <summary>
	/// The peers are linked after both field initializers have run, so Horizontal.Peer is Vertical
	/// and Vertical.Peer is Horizontal.
	/// </summary>
	static BrickLayoutStrategy()
	{
		Horizontal.Peer = Vertical;
		Vertical.Peer = Horizontal;
	}
	public BrickLayoutStrategy Peer;
	public abstract void ApplyTextBrickFlag(TextBrick brick, bool value);
	public abstract void ApplyBrickFlag(BrickBase brick, bool value);
	public abstract bool IsBrickSplittable(BrickBase brick);
	public abstract BordersSplitMode GetBordersSplitMode(BrickBase brick);
	public abstract double GetSize(BrickBase brick);
	public abstract double GetClientSize(BrickBase brick);
	public abstract double GetNearOffset(BrickBase brick);
	public abstract double GetNearEdge(BrickBase brick);
	public abstract double GetFarOffset(BrickBase brick);
	public abstract double GetFarEdge(BrickBase brick);
	public abstract bool IsFirstPieceVisible(BrickBase brick);
	public abstract bool IsLastPieceVisible(BrickBase brick);
	public abstract void SetFirstPieceVisible(BrickBase brick, bool visible);
	public abstract void SetLastPieceVisible(BrickBase brick, bool visible);
	public abstract void SetPosition(BrickBase brick, double position);
	public abstract void SetSize(BrickBase brick, double size);
	public abstract bool CanMergeWith(BrickBase brick, BrickBase other);
	public abstract BrickBase SplitBrickAt(BrickBase brick, SplitPositionBase splitPosition);
	public abstract Rect GetSplitBounds(BrickBase brick, SplitPositionBase splitPosition);
	public abstract double GetRemainderSize(BrickBase brick, SplitPositionBase splitPosition);
	public abstract void ApplySplit(BrickBase brick, BrickBase piece, SplitPositionBase splitPosition);
	/// <summary>
	/// The result is the object that SplitBrickAt, GetSplitBounds, GetRemainderSize and ApplySplit
	/// take for the same brick.
	/// </summary>
	public abstract SplitPositionBase ComputeSplitPosition(BrickBase brick, RequestedSplitPosition requested, SplitContext context);
	public abstract FieldBrickBase SplitFieldBrick(FieldBrickBase field, FieldBrickBase.FieldSplitPositionBase splitPosition);
	public abstract SplitBehavior GetSplitBehavior(FieldBrickBase field);
	public abstract FieldBrickBase.FieldSplitPositionBase ComputeFieldSplitPosition(FieldBrickBase field, double offset, RequestedSplitPosition requested, SplitContext context);
	public abstract SplitBehavior GetSplitBehavior(SubSectionBrick subSection);
	public abstract AnchorEnum GetFieldAnchor(FieldBrickBase field);
	public abstract double GetFieldTopAnchorOffset(FieldBrickBase field);
	public abstract double GetFieldBottomAnchorOffset(FieldBrickBase field);
}

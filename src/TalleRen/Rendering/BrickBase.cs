using System.Collections.Generic;
using C1.Document;
using C1.Interop;

namespace TalleRen.Rendering
{
    /// <summary>
    /// Represents the base class for all bricks.
    /// </summary>
    public abstract class BrickBase
    {
        /// <summary>
        /// Distance moved back from the far edge when a split is requested beyond it.
        /// </summary>
        protected const double c_MinSplitDelta = 15d;
        /// <summary>
        /// These are bit masks in _flags. Derived classes must start their own masks at c_flgMax so
        /// they do not overlap these.
        /// </summary>
        private const int flgVUseContentOffset = 1;
        private const int flgHUseContentOffset = 2;
        /// <summary>
        /// First flag mask free for use by derived classes.
        /// </summary>
        protected const int c_flgMax = 4;

        /// <summary>
        /// The render object is shared by every piece split from one brick. Only the fragment is
        /// per piece, as AssignFrom shows.
        /// </summary>
        private RenderObject _renderObject;
        private int _flags;

        /// <summary>
        /// Parent brick.
        /// </summary>
        public BrickBase Parent;
        /// <summary>
        /// Outline information.
        /// </summary>
        public OutlineInfo Outline;
        /// <summary>
        /// Information shared by the bricks created by splitting one brick.
        /// </summary>
        public BrickCommonInfo CommonInfo;
        /// <summary>
        /// Column of this brick in the matrix of split bricks.
        /// </summary>
        public int LX;
        /// <summary>
        /// Row of this brick in the matrix of split bricks.
        /// </summary>
        public int LY;
        /// <summary>
        /// Fragment rendered by this brick.
        /// </summary>
        public RenderFragment RenderFragment;
        /// <summary>
        /// Border thickness.
        /// </summary>
        public Thickness Border;
        /// <summary>
        /// Padding.
        /// </summary>
        public Thickness Padding;

        /// <summary>
        /// Splits off a part of this brick vertically.
        /// </summary>
        /// <param name="sp">split position</param>
        /// <returns>split off part of this brick</returns>
        protected abstract BrickBase VSplitInt(SplitPositionBase sp);

        /// <summary>
        /// Creates a new instance of the same type.
        /// </summary>
        /// <returns>new brick</returns>
        public abstract BrickBase CreateSame();

        /// <summary>
        /// Finds the vertical split position.
        /// </summary>
        /// <param name="rsp">requested split position</param>
        /// <param name="splitContext">split context</param>
        /// <returns>split position information</returns>
        public abstract SplitPositionBase VFindSplitPosition(RequestedSplitPosition rsp, SplitContext splitContext);

        /// <summary>
        /// Gets a value indicating whether this brick has children.
        /// </summary>
        public abstract bool HasChildren { get; }

        /// <summary>
        /// Gets the children of this brick.
        /// </summary>
        public abstract IList<BrickBase> Children { get; }

        /// <summary>
        /// Gets or sets the render object of this brick.
        /// </summary>
        public RenderObject RenderObject
        {
            get { return _renderObject; }
            set { _renderObject = value; }
        }

        /// <summary>
        /// Gets a flag.
        /// </summary>
        /// <param name="mask">flag mask</param>
        /// <returns>flag value</returns>
        protected bool GetFlag(int mask)
        {
            return C1.Document.Utils.GetFlag(_flags, mask);
        }

        /// <summary>
        /// Sets a flag.
        /// </summary>
        /// <param name="mask">flag mask</param>
        /// <param name="value">flag value</param>
        protected void SetFlag(int mask, bool value)
        {
            C1.Document.Utils.SetFlag(ref _flags, mask, value);
        }

        /// <summary>
        /// Returns preparation info for split. 
        /// </summary>
        /// <param name="rsp">requested split position</param>
        /// <param name="splitContext">split context</param>
        /// <param name="splitBehavior">split behaviour, one of <see cref="SplitBehavior"/></param>
        /// <param name="bordersSplitMode">borders split mode, one of <see cref="BordersSplitMode"/></param>
        /// <param name="size">brick size in splitting direction</param>
        /// <param name="nearOffset">border/padding thickness in direction from the origin</param>
        /// <param name="farOffset">border/padding thickness in direction to the origin</param>
        /// <param name="splitPosition">split position relative to the brick</param>
        /// <param name="contentSplitPosition">split position relative to the content</param>
        /// <returns><b>True</b> if it is possible to split</returns>
        /// <remarks>
        /// <para><paramref name="splitPosition"/> and <paramref name="contentSplitPosition"/> are
        /// always <b>out-</b> parameters, even if the function returns <b>false</b>.</para>
        /// </remarks>
        protected bool PrepareSplit(
            RequestedSplitPosition rsp, SplitContext splitContext, SplitBehavior splitBehavior,
            BordersSplitMode bordersSplitMode, double size, double nearOffset, double farOffset,
            out double splitPosition, out double contentSplitPosition)
        {
            // Both out values are set before any early return, so callers may read them even when
            // false is returned.
            splitPosition = rsp.Position;
            contentSplitPosition = splitPosition;
            // SplitBehavior.Never means the brick can never be split at this level.
            if (splitBehavior == SplitBehavior.Never) return false;
            //
            if (rsp.Break == null && splitBehavior == SplitBehavior.KeepTogether)
            {
                // When no forced break is pending, a keep-together brick is recorded in the
                // context instead of being split. A later pass may then ignore the rule for this
                // render object and allow the split.
                if (!splitContext.IsKeepTogetherIgnored(this.RenderObject))
                {
                    splitContext.AddKeepTogether(RenderObject);
                    return false;
                }
            }
            //
            if (FloatComparison.LessOrEqual(splitPosition, nearOffset))
            {
                // A split at or above the near border/padding would leave the first piece with no
                // content.
                return false;
            }
            // A split inside the far border/padding is pulled back by c_MinSplitDelta. For
            // example, size 100, far 5 and request 98 give 100 - 5 - 15 = 80. A forced break
            // cannot be moved, so it fails instead.
            if (FloatComparison.GreaterOrEqual(splitPosition, size - farOffset))
            {
                // possibly not enough place in portion, suggested 15 units
                if (rsp.Break != null)
                    return false;
                splitPosition = size - farOffset - c_MinSplitDelta;
            }
            // brick will not be split, if PB escape area less then off after the brick
            if (rsp.Break != null && bordersSplitMode != BordersSplitMode.None
                && FloatComparison.GreaterThan(farOffset, rsp.AfterPosition))
            {
                // With a forced break and split borders, the far border/padding must fit into the
                // space left after the break.
                return false;
            }
            //
            contentSplitPosition = splitPosition - nearOffset;
            // Only a non-forced split with split borders draws the far border on the first piece,
            // so that border also takes space from the content. For example, split 80, near 5, far
            // 5 gives content 80 - 5 - 5 = 70. A content position of 0 or less leaves nothing to
            // render.
            if (bordersSplitMode != BordersSplitMode.None && rsp.Break == null)
            {
                contentSplitPosition -= farOffset;
                if (FloatComparison.LessOrEqual(contentSplitPosition, 0))
                    return false;
            }

            return true;
        }
        /// <summary>
        /// <see cref="PrepareSplit"/> in vertical direction.
        /// </summary>
        /// <param name="rsp">requested split position</param>
        /// <param name="splitContext">split context</param>
        /// <param name="splitBehavior">split behaviour</param>
        /// <param name="splitPosition">split position relative to the brick</param>
        /// <param name="contentSplitPosition">split position relative to the content</param>
        /// <returns><b>True</b> if it is possible to split</returns>
        protected bool VPrepareSplit(RequestedSplitPosition rsp, SplitContext splitContext,
          SplitBehavior splitBehavior, out double splitPosition, out double contentSplitPosition)
        {
            // Vertical direction: size is Height, near is top, far is bottom.
            return PrepareSplit(rsp, splitContext, splitBehavior, RenderObject.BordersSplitVertMode,
                this.Height, this.TopOffset, this.BottomOffset, out splitPosition, out contentSplitPosition);
        }
        /// <summary>
        /// <see cref="PrepareSplit"/> in horizontal direction.
        /// </summary>
        /// <param name="rsp">requested split position</param>
        /// <param name="splitContext">split context</param>
        /// <param name="splitBehavior">split behaviour</param>
        /// <param name="splitPosition">split position relative to the brick</param>
        /// <param name="contentSplitPosition">split position relative to the content</param>
        /// <returns><b>True</b> if it is possible to split</returns>
        protected bool HPrepareSplit(RequestedSplitPosition rsp, SplitContext splitContext,
            SplitBehavior splitBehavior, out double splitPosition, out double contentSplitPosition)
        {
            // Horizontal direction: size is Width, near is left, far is right.
            return PrepareSplit(rsp, splitContext, splitBehavior, RenderObject.BordersSplitHorzMode,
                this.Width, this.LeftOffset, this.RightOffset, out splitPosition, out contentSplitPosition);
        }

        /// <summary>
        /// Splits off a part of this brick horizontally.
        /// </summary>
        /// <param name="sp">split position</param>
        /// <returns>split off part of this brick</returns>
        protected virtual BrickBase HSplitInt(SplitPositionBase sp)
        {
            // Bricks that do not override this cannot be split horizontally. HFindSplitPosition
            // returns null for them, so this is never reached through a found position.
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Copies data from another instance.
        /// </summary>
        /// <param name="source">another instance</param>
        public virtual void AssignFrom(BrickBase source)
        {
            // Flags, render object, border and padding are copied. The fragment is rebuilt through
            // CreateSame and AssignFrom, so the copy gets its own fragment. Parent, CommonInfo, LX
            // and LY are not copied.
            _flags = source._flags;
            RenderObject = source.RenderObject;
            RenderFragment = source.RenderFragment.CreateSame();
            RenderFragment.AssignFrom(source.RenderFragment);
            Border = source.Border;
            Padding = source.Padding;
        }

        /// <summary>
        /// Creates a copy of this brick.
        /// </summary>
        /// <returns>clone</returns>
        public BrickBase Clone()
        {
            // CreateSame gives the concrete type, and AssignFrom then fills it through the virtual
            // chain.
            BrickBase result = CreateSame();
            result.AssignFrom(this);
            return result;
        }

        /// <summary>
        /// Sets <see cref="Border"/> from the widths of a border.
        /// </summary>
        /// <param name="border">border</param>
        public void SetBorder(C1.Document.Border border)
        {
            // Thickness takes its values in the order left, top, right, bottom.
            Border = new Thickness(border.Left.ActualWidth, border.Top.ActualWidth, border.Right.ActualWidth, border.Bottom.ActualWidth);
        }

        /// <summary>
        /// Collects horizontal break points.
        /// </summary>
        public virtual void HBuildBreaks(FlexReport report, Breaks breaks, double topParentWidth, double offset, double parentLeftBound, double parentRightBound)
        {
        }

        /// <summary>
        /// Collects vertical break points.
        /// </summary>
        public virtual void VBuildBreaks(FlexReport report, Breaks breaks, double topParentHeight, double offset, double parentTopBound, double parentBottomBound)
        {
        }

        /// <summary>
        /// Finds the horizontal split position.
        /// </summary>
        /// <param name="rsp">requested split position</param>
        /// <param name="splitContext">split context</param>
        /// <returns>split position information</returns>
        public virtual SplitPositionBase HFindSplitPosition(RequestedSplitPosition rsp, SplitContext splitContext)
        {
            // A null result means no horizontal split is possible here.
            return null;
        }

        /// <summary>
        /// Splits off a part of this brick horizontally and registers it in <see cref="CommonInfo"/>.
        /// </summary>
        /// <param name="sp">split position</param>
        /// <returns>split off part of this brick</returns>
        public BrickBase HSplit(SplitPositionBase sp)
        {
            // The piece split off takes this brick's old matrix cell, and this brick moves one
            // column to the right. A matrix created on the first split starts as a single null
            // cell, which the new piece fills.
            BrickBase result = HSplitInt(sp);
            if (CommonInfo == null)
            {
                CommonInfo = new BrickCommonInfo();
                CommonInfo.AddRow().Add(null);
            }
            result.CommonInfo = CommonInfo;
            result.LX = LX;
            result.LY = LY;
            LX++;
            CommonInfo.Rows[result.LY][result.LX] = result;
            CommonInfo.Rows[LY].Add(this);
            return result;
        }

        /// <summary>
        /// Splits off a part of this brick vertically and registers it in <see cref="CommonInfo"/>.
        /// </summary>
        /// <param name="sp">split position</param>
        /// <returns>split off part of this brick</returns>
        public BrickBase VSplit(SplitPositionBase sp)
        {
            // Border and padding are copied to the new piece here, in the vertical path only.
            BrickBase result = VSplitInt(sp);
            result.Border = Border;
            result.Padding = Padding;
            if (CommonInfo == null)
            {
                CommonInfo = new BrickCommonInfo();
                CommonInfo.AddRow().Add(null);
            }
            result.CommonInfo = CommonInfo;
            result.LX = LX;
            result.LY = LY;
            // The split-off piece takes the current cell, and this brick moves down into a newly
            // added row. The rows therefore follow the order of the pieces from top to bottom.
            LY++;
            CommonInfo.Rows[result.LY][result.LX] = result;
            CommonInfo.AddRow().Add(this);
            return result;
        }

        /// <summary>
        /// Gets or sets the forced page break of the render object.
        /// </summary>
        public ForcePageBreakEnum ForcePageBreak
        {
            // This reads and writes the shared render object, so setting it on one piece affects
            // every piece of that object.
            get { return RenderObject.LayoutBreak; }
            set { RenderObject.LayoutBreak = value; }
        }

        /// <summary>
        /// Gets or sets the bounds of the fragment.
        /// </summary>
        public Rect Bounds
        {
            // All geometry properties go through RenderFragment, so each one needs a fragment to
            // be assigned.
            get { return RenderFragment.Bounds; }
            set { RenderFragment.Bounds = value; }
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public double Width
        {
            get { return RenderFragment.Bounds.Width; }
            set
            {
                Rect bounds = RenderFragment.Bounds;
                // Rect is rebuilt because only whole bounds are assigned to the fragment.
                RenderFragment.Bounds = new Rect(bounds.X, bounds.Y, value, bounds.Height);
            }
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public double Height
        {
            get { return RenderFragment.Bounds.Height; }
            set
            {
                Rect bounds = RenderFragment.Bounds;
                RenderFragment.Bounds = new Rect(bounds.X, bounds.Y, bounds.Width, value);
            }
        }

        /// <summary>
        /// Gets or sets the X coordinate.
        /// </summary>
        public double X
        {
            get { return RenderFragment.Bounds.X; }
            set
            {
                Rect bounds = RenderFragment.Bounds;
                RenderFragment.Bounds = new Rect(value, bounds.Y, bounds.Width, bounds.Height);
            }
        }

        /// <summary>
        /// Gets the right coordinate.
        /// </summary>
        public double Right
        {
            get { return RenderFragment.Bounds.Right; }
        }

        /// <summary>
        /// Gets or sets the Y coordinate.
        /// </summary>
        public double Y
        {
            get { return RenderFragment.Bounds.Y; }
            set
            {
                Rect bounds = RenderFragment.Bounds;
                RenderFragment.Bounds = new Rect(bounds.X, value, bounds.Width, bounds.Height);
            }
        }

        /// <summary>
        /// Gets the bottom coordinate.
        /// </summary>
        public double Bottom
        {
            get { return RenderFragment.Bounds.Bottom; }
        }

        /// <summary>
        /// Gets or sets the edge flags of the fragment.
        /// </summary>
        public int EdgeFlags
        {
            get { return RenderFragment.EdgeFlags; }
            set { RenderFragment.EdgeFlags = value; }
        }

        /// <summary>
        /// Gets or sets whether the fragment is at the left edge.
        /// </summary>
        public bool IsLeftEdge
        {
            get { return RenderFragment.IsLeftEdge; }
            set { RenderFragment.IsLeftEdge = value; }
        }

        /// <summary>
        /// Gets or sets whether the fragment is at the top edge.
        /// </summary>
        public bool IsTopEdge
        {
            get { return RenderFragment.IsTopEdge; }
            set { RenderFragment.IsTopEdge = value; }
        }

        /// <summary>
        /// Gets or sets whether the fragment is at the right edge.
        /// </summary>
        public bool IsRightEdge
        {
            get { return RenderFragment.IsRightEdge; }
            set { RenderFragment.IsRightEdge = value; }
        }

        /// <summary>
        /// Gets or sets whether the fragment is at the bottom edge.
        /// </summary>
        public bool IsBottomEdge
        {
            get { return RenderFragment.IsBottomEdge; }
            set { RenderFragment.IsBottomEdge = value; }
        }

        /// <summary>
        /// Gets or sets whether the vertical content offset is used.
        /// </summary>
        public bool VUseContentOffset
        {
            get { return GetFlag(flgVUseContentOffset); }
            set { SetFlag(flgVUseContentOffset, value); }
        }

        /// <summary>
        /// Gets or sets whether the horizontal content offset is used.
        /// </summary>
        public bool HUseContentOffset
        {
            get { return GetFlag(flgHUseContentOffset); }
            set { SetFlag(flgHUseContentOffset, value); }
        }

        /// <summary>
        /// Gets the width without offsets.
        /// </summary>
        public double ClientWidth
        {
            // Client sizes subtract the edge offsets, which become 0 on inner edges when borders
            // are not split.
            get { return Bounds.Width - LeftOffset - RightOffset; }
        }

        /// <summary>
        /// Gets the height without offsets.
        /// </summary>
        public double ClientHeight
        {
            get { return Bounds.Height - TopOffset - BottomOffset; }
        }

        /// <summary>
        /// Gets the left offset (half the border and the padding).
        /// </summary>
        public double LeftOffset
        {
            get
            {
                // Inner edges of a piece that does not repeat borders take up no border/padding
                // space. Only half the border width counts, because the border line is centred on
                // the edge.
                if (!IsLeftEdge && RenderObject.BordersSplitHorzMode == BordersSplitMode.None)
                    return 0d;
                return Border.Left / 2d + Padding.Left;
            }
        }

        /// <summary>
        /// Gets the top offset (half the border and the padding).
        /// </summary>
        public double TopOffset
        {
            get
            {
                if (!IsTopEdge && RenderObject.BordersSplitVertMode == BordersSplitMode.None)
                    return 0d;
                return Border.Top / 2d + Padding.Top;
            }
        }

        /// <summary>
        /// Gets the right offset (half the border and the padding).
        /// </summary>
        public double RightOffset
        {
            get
            {
                if (!IsRightEdge && RenderObject.BordersSplitHorzMode == BordersSplitMode.None)
                    return 0d;
                return Border.Right / 2d + Padding.Right;
            }
        }

        /// <summary>
        /// Gets the bottom offset (half the border and the padding).
        /// </summary>
        public double BottomOffset
        {
            get
            {
                if (!IsBottomEdge && RenderObject.BordersSplitVertMode == BordersSplitMode.None)
                    return 0d;
                return Border.Bottom / 2d + Padding.Bottom;
            }
        }
    }
}

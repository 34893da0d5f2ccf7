/// <summary>
/// Bricks that hold child bricks stacked vertically and split them across page breaks. GroupBrick
/// keeps its children in a BrickCollection, and CreateRoot builds a root brick backed by a new
/// render area and fragment. SectionBrickBase finds where a vertical break falls among its
/// children, skipping zero-height ones. It returns a ContainerSplitPosition naming a child index
/// and, when a child straddles the break, that child's own split position. VSplitInt then moves the
/// leading children, plus the leading piece of a straddling child, into a new brick, restacks both
/// sets from zero and recomputes both heights from the top and bottom offsets. VBuildBreaks passes
/// breaks down to each child with the page limits narrowed by those offsets.
/// </summary>
internal class GroupBrick : SectionBrickBase
{
    /// <summary>
    /// HasChildren and Children read this list directly, so it must be non-null before they are
    /// used; CreateSame and CreateRoot give an empty list, while AssignFrom sets it to null when
    /// the source's list is null.
    /// </summary>
    public TalleRen.Rendering.BrickCollection<TalleRen.Rendering.BrickBase> Bricks; // children

    protected GroupBrick()
    {
    }

    public override TalleRen.Rendering.BrickBase CreateSame()
    {
        return new GroupBrick()
        {
            Bricks = new TalleRen.Rendering.BrickCollection<TalleRen.Rendering.BrickBase>(),
        };
    }

    public override void AssignFrom(TalleRen.Rendering.BrickBase source)
    {
        base.AssignFrom(source);

        GroupBrick _bbFrom = source as GroupBrick;
        if (_bbFrom != null)
        {
            this.Bricks = _bbFrom.Bricks == null
                ? null
                : _bbFrom.Bricks.Clone(this);
        }
    }

    public override void VBuildBreaks(TalleRen.FlexReport report, TalleRen.Rendering.Breaks breaks, double pageSize, double y, double top, double bottom)
    {
        // The base walks the children. Child Y is relative to the area inside the top offset, and
        // the page limits are narrowed by both offsets before descending.
        base.VBuildBreaks(report, breaks, pageSize, y, top, bottom);
    }

    public override bool HasChildren
    {
        get
        {
            return this.Bricks.Count > 0;
        }
    }

    public override System.Collections.Generic.IList<TalleRen.Rendering.BrickBase> Children
    {
        get
        {
            return this.Bricks;
        }
    }

    public static GroupBrick CreateRoot()
    {
        GroupBrick bb = new GroupBrick()
        {
            Bricks = new TalleRen.Rendering.BrickCollection<TalleRen.Rendering.BrickBase>(),

            RenderObject = new C1.Document.RenderArea(),
        };
        // The fragment wraps the render area just created, so the root's fragment tree starts from
        // that area; VSplitInt builds the fragment of a new piece the same way.
        bb.RenderFragment = new C1.Document.RenderAreaFragment(bb.RenderObject);

        return bb;
    }
}
internal abstract class SectionBrickBase : TalleRen.Rendering.ContainerBrickBase
{
    public TalleRen.SplitBehavior SplitMode;

    /// <summary>
    /// Always steps at least once, then keeps stepping past bricks whose height is almost zero, and
    /// returns whether the index stopped inside the list; starting from -1 finds the first
    /// non-empty brick. Example: heights 20, 0, 0, 30 from index 0 stop at 3 and return true; from
    /// 3 they stop at 4 and return false.
    /// </summary>
    public static bool AdvanceToNonEmpty(System.Collections.Generic.IList<TalleRen.Rendering.BrickBase> bricks, ref int index)
    {
        do
        {
            ++index;
        }
        while (index < bricks.Count && TalleRen.Rendering.FloatComparison.AlmostEquals(bricks[index].Height, 0));

        return index < bricks.Count;
    }

    /// <summary>
    /// Scans from index as given, without skipping first. On an exact bottom match split is false
    /// and index ends just before the next non-empty brick, so trailing zero-height bricks count as
    /// above the break; false is returned when nothing non-empty follows. When a brick crosses
    /// bottom, split is true and index is that brick. If every brick ends above bottom, the result
    /// is false with split false.
    /// </summary>
    public static bool FindIndexAtBottom(System.Collections.Generic.IList<TalleRen.Rendering.BrickBase> bricks, double bottom, ref int index, out bool split)
    {
        while (index < bricks.Count)
        {
            TalleRen.Rendering.BrickBase i = bricks[index];
            if (TalleRen.Rendering.FloatComparison.AlmostEquals(i.Bottom, bottom))
            {
                split = false;
                if (!SectionBrickBase.AdvanceToNonEmpty(bricks, ref index))
                    return false;

                --index;
                return true;
            }
            else if (TalleRen.Rendering.FloatComparison.GreaterThan(i.Bottom, bottom))
            {
                split = true;
                return true;
            }

            SectionBrickBase.AdvanceToNonEmpty(bricks, ref index);
        }

        split = false;
        return false;
    }

    /// <summary>
    /// Both pieces share the render object but get separate fragments, and this brick's offsets and
    /// border split mode decide both new heights.
    /// </summary>
    protected override TalleRen.Rendering.BrickBase VSplitInt(TalleRen.Rendering.SplitPositionBase splitPosition)
    {
        ContainerSplitPosition sp = (ContainerSplitPosition)splitPosition;

        SectionBrickBase result = (SectionBrickBase)this.CreateSame();
        result.RenderObject = this.RenderObject;
        result.RenderFragment = new C1.Document.RenderAreaFragment(result.RenderObject);

        result.SplitMode = this.SplitMode;
        result.ForcePageBreak = this.ForcePageBreak;
        result.IsTopEdge = IsTopEdge;
        result.IsBottomEdge = IsBottomEdge;

        double y = 0;

        System.Collections.Generic.IList<TalleRen.Rendering.BrickBase> children = this.Children;
        System.Collections.Generic.IList<TalleRen.Rendering.BrickBase> resChildren = result.Children;

        // Children are always taken from the front, so i only counts moves: with Index 2 and no
        // Child, children 0, 1 and 2 move; with a Child, only 0 and 1 move and the third is split
        // below.
        for (int i = 0; i < sp.Index || (i == sp.Index && sp.Child == null); ++i)
        {
            TalleRen.Rendering.BrickBase child = children[0];
            children.RemoveAt(0);
            // The fragment is detached from its old parent before it is added to the new one, so
            // it is never listed under both.
            child.RenderFragment.ParentFragment.ChildFragments.Remove(child.RenderFragment);

            resChildren.Add(child);
            child.Parent = result;
            result.RenderFragment.ChildFragments.Add(child.RenderFragment);
            child.Y = y;
            y += child.Height;
        }
        if (sp.Child != null)
        {
            // VSplit returns the leading piece of the straddling child and leaves the rest in
            // children[0], which stays in this brick.
            TalleRen.Rendering.BrickBase child = children[0].VSplit(sp.Child);
            resChildren.Add(child);
            child.Parent = result;
            result.RenderFragment.ChildFragments.Add(child.RenderFragment);
            child.Y = y;
            y += child.Height;
        }

        // borders
        y += this.TopOffset;
        // With TopOffset 10, BottomOffset 5 and moved heights 100 and 50, the new brick is 165
        // high, or 160 when the mode is Single and only the top offset is added.
        if (RenderObject.BordersSplitVertMode != C1.Document.BordersSplitMode.Single)
            y += this.BottomOffset;
        
        result.Bounds = new C1.Interop.Rect(this.X, 0, this.Width, y);

        // The remaining children restart at zero; this piece always adds the bottom offset and
        // adds the top offset only outside Single mode.
        y = 0;
        foreach (TalleRen.Rendering.BrickBase child in children)
        {
            child.Y = y;
            y += child.Height;
        }
        // borders
        if (RenderObject.BordersSplitVertMode != C1.Document.BordersSplitMode.Single)
            y += this.TopOffset;
        y += this.BottomOffset;

        this.Height = y;

        // The break now lies between the pieces, so the leading piece no longer ends at the bottom
        // edge and this brick no longer starts at the top edge.
        result.IsBottomEdge = false;
        IsTopEdge = false;

        return result;
    }

    #region object model

    public override void AssignFrom(TalleRen.Rendering.BrickBase source)
    {
        base.AssignFrom(source);

        SectionBrickBase _bb = source as SectionBrickBase;
        if (_bb != null)
        {
            this.SplitMode = _bb.SplitMode;
        }
    }

    #endregion

    #region overrides

    public override TalleRen.Rendering.SplitPositionBase VFindSplitPosition(TalleRen.Rendering.RequestedSplitPosition rsp, TalleRen.Rendering.SplitContext splitContext)
    {
        double position, contentPosition;
        // VPrepareSplit yields the position in brick coordinates and in content coordinates;
        // children are compared against the content one.
        if (!this.VPrepareSplit(rsp, splitContext, this.SplitMode, out position, out contentPosition))
            return null;
        if (!this.HasChildren)
            return null;

        System.Collections.Generic.IList<TalleRen.Rendering.BrickBase> children = this.Children;

        int i = -1;
        if (!SectionBrickBase.AdvanceToNonEmpty(children, ref i)) // skip zero size children
            return null;

        TalleRen.Rendering.BrickBase child = null;
        while (i < children.Count)
        {
            child = children[i];
            // A break on a child's bottom needs no child split. For heights 100, 0, 50 and content
            // position 100, i moves from 0 to 2 and is stepped back to 1, so VSplitInt moves
            // children 0 and 1 and the zero-height child stays above the break; a match on the
            // last non-empty child returns null.
            if (TalleRen.Rendering.FloatComparison.AlmostEquals(child.Bottom, contentPosition))
            {
                if (!SectionBrickBase.AdvanceToNonEmpty(children, ref i)) // skip zero size children
                    return null;

                --i;
                return new ContainerSplitPosition() { Position = position, Index = i };
            }
            else if (TalleRen.Rendering.FloatComparison.GreaterThan(child.Bottom, contentPosition))
            {
                break;
            }

            SectionBrickBase.AdvanceToNonEmpty(children, ref i);
        }

        // Reached when every child ends above the content position.
        if (i >= children.Count)
            return null;

        TalleRen.Rendering.RequestedSplitPosition childRsp = new TalleRen.Rendering.RequestedSplitPosition();
        // The child gets the position relative to its own top; outside Single mode its
        // AfterPosition is reduced by the bottom offset the leading piece will add.
        childRsp.Position = contentPosition - child.Y;
        childRsp.Break = rsp.Break;
        childRsp.AfterPosition = rsp.AfterPosition;

        // borders
        if (RenderObject.BordersSplitVertMode != C1.Document.BordersSplitMode.Single)
            childRsp.AfterPosition -= this.BottomOffset;

        TalleRen.Rendering.SplitPositionBase spChild = child.VFindSplitPosition(childRsp, splitContext);
        if (spChild == null)
        {
            // If the child cannot split, a requested break gives no position; otherwise the break
            // moves to the child's top, unless the child starts at or above the top offset.
            if (rsp.Break != null)
                return null;

            if (TalleRen.Rendering.FloatComparison.LessOrEqual(child.Y, this.TopOffset))
                return null;

            // Index i - 1 makes VSplitInt move every child before this one whole, including
            // zero-height children just before it.
            return new ContainerSplitPosition() { Position = child.Y + this.TopOffset, Index = i - 1 };
        }

        // The child's position is shifted by its Y and the top offset into this brick's
        // coordinates.
        return new ContainerSplitPosition() { Position = spChild.Position + child.Y + this.TopOffset, Index = i, Child = spChild };
    }

    public override void VBuildBreaks(TalleRen.FlexReport report, TalleRen.Rendering.Breaks breaks, double pageSize, double y, double top, double bottom)
    {
        base.VBuildBreaks(report, breaks, pageSize, y, top, bottom);
        if (this.HasChildren == false)
            return;

        foreach (TalleRen.Rendering.BrickBase i in this.Children)
        {
            // Each child gets its absolute position and a page range shrunk by this brick's top
            // and bottom offsets.
            i.VBuildBreaks(report, breaks, pageSize, y + this.TopOffset + i.Y, top + this.TopOffset, bottom - this.BottomOffset);
        }
    }

    /// <summary>
    /// Index is the last child moved whole when Child is null, or the child to split when Child is
    /// set; Child is that child's own split position.
    /// </summary>
    protected class ContainerSplitPosition : TalleRen.Rendering.SplitPositionBase
    {
        public int Index;
        public TalleRen.Rendering.SplitPositionBase Child;
    }

    #endregion
}

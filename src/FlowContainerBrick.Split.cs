/*
 * Splits a flow container vertically across pages. VFindSplitPosition starts at the requested
 * position and walks up through the children. On the way it respects keep-together groups,
 * children with a positive Slot, and hidden children that have to be carried along. It returns a
 * FlowSplitPosition. VSplitInt then moves everything above that position into a new brick of the
 * same type and restacks what remains. VBuildBreaks and ApplyWidth pass work down to every child,
 * and each child is cast to FlowChildBrick.
 */
using System.Collections.Generic;
using C1.Document;
using C1.Interop;
using TalleRen;
using TalleRen.Rendering;

internal abstract partial class FlowContainerBrick : ContainerBrickBase
{
    /// <summary>
    /// Produced by VFindSplitPosition and consumed by VSplitInt. Position is in brick coordinates,
    /// meaning the content position plus TopOffset. When ChildSplit is null, children 0 through
    /// Index all go to the upper part. When ChildSplit is set, it is the nested split inside child
    /// Index. CarriedBricks are hidden children that get cloned into the upper part.
    /// </summary>
    protected class FlowSplitPosition : SplitPositionBase
    {
        public int Index;
        public SplitPositionBase ChildSplit;
        public List<BrickBase> CarriedBricks;
    }

    /// <summary>
    /// A child i is treated as hidden under the child at index when its Slot reaches back to it,
    /// that is when i + Slot &lt;= index.
    /// </summary>
    private List<BrickBase> GetHiddenBricks(IList<BrickBase> children, int index)
    {
        // Always returns a list, which is empty when nothing qualifies. A Slot of 0 or more never
        // matches, because the scan starts after index. Example: with index 3, child 5 with Slot
        // -2 gives 3 <= 3, so it is hidden.
        List<BrickBase> hiddenContent = new List<BrickBase>();
        for (int i = index + 1; i < children.Count; i++)
        {
            if ((((FlowChildBrick)children[i]).Slot + i) <= index)
            {
                hiddenContent.Add(children[i]);
            }
        }
        return hiddenContent;
    }

    /// <summary>
    /// Splits off a part of this brick.
    /// </summary>
    /// <param name="spBase">split position</param>
    /// <returns>split off part of this brick</returns>
    protected override BrickBase VSplitInt(SplitPositionBase spBase)
    {
        FlowSplitPosition sp = (FlowSplitPosition)spBase;
        // The new brick becomes the upper part and shares this RenderObject but gets its own
        // fragment. This brick keeps the lower part.
        FlowContainerBrick newArea = (FlowContainerBrick)CreateSame();
        newArea.RenderObject = RenderObject;
        newArea.RenderFragment = new RenderAreaFragment(newArea.RenderObject);
        newArea.ForcePageBreak = ForcePageBreak;
        newArea.IsTopEdge = IsTopEdge;
        newArea.IsBottomEdge = IsBottomEdge;
        double pos = 0;
        IList<BrickBase> newAreaContent = newArea.Children;
        IList<BrickBase> children = this.Children;
        int childIndex = 0;
        List<FlowChildBrick> stubbedBricks = new List<FlowChildBrick>();
        // childIndex is a position in the shrinking Children list, and overLapIdx counts the
        // children moved out. The current child's original index is therefore childIndex +
        // overLapIdx.
        int overLapIdx = 0;
        for (int i = 0; i < sp.Index || (i == sp.Index && sp.ChildSplit == null); i++)
        {
            BrickBase ch = children[childIndex];
            FlowChildBrick rbch = (FlowChildBrick)ch;

            BrickBase newCh;
            // A child whose Slot span reaches past the split is cloned and stays in this brick
            // as well. All other children are moved out. The Slot of bricks cloned earlier is
            // lowered by one for each child moved, keeping each span relative to the shrinking
            // list.
            if (childIndex + rbch.Slot + 1 > (sp.Index - overLapIdx + 1))
            {
                stubbedBricks.Add(rbch);
                newCh = ch.Clone();
                childIndex++;
            }
            else
            {
                foreach (FlowChildBrick r in stubbedBricks)
                {
                    r.Slot--;
                }
                overLapIdx++;

                newCh = ch;
                children.RemoveAt(childIndex);
                // The moved fragment is removed from its old parent's list before it is added to
                // the new area's list, so it is never listed under both.
                newCh.RenderFragment.ParentFragment.ChildFragments.Remove(newCh.RenderFragment);
            }
            newAreaContent.Add(newCh);
            newCh.Parent = newArea;
            newArea.RenderFragment.ChildFragments.Add(newCh.RenderFragment);
            newCh.Y = pos;
            pos += newCh.Height;
        }
        if (sp.ChildSplit != null)
        {
            foreach (FlowChildBrick r in stubbedBricks)
            {
                r.Slot++;
            }

            // childIndex now points at the original child Index. Its VSplit returns the top piece
            // and leaves the remainder in this list.
            BrickBase newCh = children[childIndex].VSplit(sp.ChildSplit);
            newAreaContent.Add(newCh);

            newCh.Parent = newArea;
            
            newArea.RenderFragment.ChildFragments.Add(newCh.RenderFragment);
            newCh.Y = pos;
            pos += newCh.Height;
        }
        if (sp.CarriedBricks != null)
        {
            foreach (BrickBase b in sp.CarriedBricks)
            {
                // Carried bricks are cloned, so the originals remain in this brick as well.
                BrickBase newCh = b.Clone();
                newAreaContent.Add(newCh);
                
                newCh.Parent = newArea;
                
                newArea.RenderFragment.ChildFragments.Add(newCh.RenderFragment);
                newCh.Y = pos;
                pos += newCh.Height;
            }
        }

        // Example: children of 40 and 60, with TopOffset 5 and BottomOffset 5, give 110 when
        // borders are split and 105 when they are not.
        pos += TopOffset;
        if (RenderObject.BordersSplitVertMode != BordersSplitMode.None)
        {
            pos += BottomOffset;
        }
        newArea.Bounds = new Rect(X, 0, Width, pos);

        // The remaining children are restacked from 0, because the ones above were removed or the
        // split child shrank.
        pos = 0;
        foreach (BrickBase child in children)
        {
            child.Y = pos;
            pos += child.Height;
        }
        if (RenderObject.BordersSplitVertMode != BordersSplitMode.None)
        {
            pos += TopOffset;
        }
        pos += BottomOffset;
        Height = pos;
        // The edge flags are cleared only after the offsets above have been computed from the old
        // flags.
        newArea.IsBottomEdge = false;
        IsTopEdge = false;
        return newArea;
    }

    /// <summary>
    /// Find split position.
    /// </summary>
    /// <param name="rsp">requested split position</param>
    /// <param name="splitContext">split context</param>
    /// <returns>split position information</returns>
    public override SplitPositionBase VFindSplitPosition(RequestedSplitPosition rsp, SplitContext splitContext)
    {
        double splitPosition;
        double adjSplitPosition;
        //
        if (!VPrepareSplit(rsp, splitContext, SplitBehavior, out splitPosition, out adjSplitPosition))
            return null;
        //
        if (!HasChildren)
        {
            return null;
        }
        IList<BrickBase> children = this.Children;
        int childIndex = -1;

        {
            if (!SectionBrickBase.AdvanceToNonEmpty(children, ref childIndex))
            {
                return null;
            }
        }

        bool pageBreaking;
        if (!SectionBrickBase.FindIndexAtBottom(children, adjSplitPosition, ref childIndex, out pageBreaking))
        {
            return null;
        }

        // newHeight totals the content pushed below the split so far. keepTogethers records the
        // group heads that moved the split.
        double newHeight = 0;
        List<BrickBase> keepTogethers = new List<BrickBase>();
        while(childIndex >= 0)
        {
            if (rsp.Break == null)
            {
                while (childIndex >= 0)
                {
                    int k = childIndex;
                    // Looks for a child k whose group k .. k + KeepTogetherCount - 1 covers
                    // childIndex. Example: child 2 with a count of 3 covers 4, so the split moves
                    // to child 2's top and the search continues from child 1.
                    for (; k >= 0; --k)
                    {
                        FlowChildBrick child = (FlowChildBrick)children[k];
                        if (splitContext.IsKeepTogetherIgnored(children[k].RenderObject))
                        {
                            //it means IgnoreKeepTogetherAllContent is valid. So, the contents under container-object are ignored.
                        }
                        else if ((k + child.KeepTogetherCount - 1) >= childIndex)
                        {
                            keepTogethers.Add(children[k]);
                            break;
                        }
                    }
                    if (k < 0)
                    {
                        break;
                    }
                    pageBreaking = false;
                    newHeight += adjSplitPosition - children[k].Y;
                    adjSplitPosition = children[k].Y;
                    childIndex = k - 1;
                }
                if (!pageBreaking)
                {
                    // Children with a positive Slot are not split before. The split moves up
                    // past them.
                    for (; childIndex >= 0 && ((FlowChildBrick)children[childIndex]).Slot > 0; --childIndex)
                    {
                        newHeight += adjSplitPosition - children[childIndex].Y;
                        adjSplitPosition = children[childIndex].Y;
                    }
                }
            }
            if (childIndex < 0)
            {
                break;
            }

            // The split is accepted only once newHeight reaches the total height of the children
            // hidden under childIndex.
            List<BrickBase> stubBricks = GetHiddenBricks(children, childIndex);
            double stubbedHeight = 0;
            if (stubBricks != null)
            {
                foreach (BrickBase stubBrick in stubBricks)
                {
                    stubbedHeight += stubBrick.Height;
                }
            }

            if (pageBreaking)
            {
                BrickBase child = children[childIndex];
                while (pageBreaking)
                {
                    // The nested request uses the child's coordinates. AfterPosition is reduced by
                    // the carried height, and also by BottomOffset when borders are split.
                    RequestedSplitPosition rspNested = new RequestedSplitPosition
                    {
                        Position = (adjSplitPosition - child.Y),
                        Break = rsp.Break,
                        AfterPosition = rsp.AfterPosition - stubbedHeight
                    };
                    if (RenderObject.BordersSplitVertMode != BordersSplitMode.None)
                    {
                        rspNested.AfterPosition -= BottomOffset;
                    }

                    SplitPositionBase sp = child.VFindSplitPosition(rspNested, splitContext);
                    if (sp == null)
                    {
                        // If the child cannot split, a forced break makes the whole search fail.
                        // Otherwise the split moves to the child's top.
                        if (rsp.Break != null)
                        {
                            return null;
                        }
                        newHeight += adjSplitPosition - children[childIndex].Y;
                        adjSplitPosition = children[childIndex].Y;
                        childIndex--;
                        pageBreaking = false;
                    }
                    else
                    {
                        // Example: stubbedHeight 50, newHeight 0, adjSplitPosition 200, child Y
                        // 100. The child returns 80, so newHeight becomes 20. Since 20 < 50 and 80
                        // > 30, adjSplitPosition drops to 170 and the same child is asked again.
                        double newPosition = (sp.Position + child.Y);
                        newHeight += (adjSplitPosition - newPosition);
                        if (FloatComparison.GreaterOrEqual(newHeight, stubbedHeight))
                        {
                            return new FlowSplitPosition
                            {
                                Position = (newPosition + TopOffset),
                                Index = childIndex,
                                ChildSplit = sp,
                                CarriedBricks = stubBricks
                            };
                        }
                        if (FloatComparison.GreaterThan(sp.Position, stubbedHeight - newHeight))
                        {
                            adjSplitPosition -= stubbedHeight - newHeight;
                        }
                        else
                        {
                            // The child cannot give up enough, so the part above its own split is
                            // also counted below, and the search moves up one child.
                            newHeight += (newPosition - child.Y);
                            childIndex--;
                            pageBreaking = false;
                        }
                    }
                }
            }
            else
            {
                if (FloatComparison.GreaterOrEqual(newHeight, stubbedHeight))
                {
                    // At or above the content top, nothing would fit above the split, so the
                    // keep-together objects are handed to the context instead.
                    if (FloatComparison.LessOrEqual(adjSplitPosition, 0))
                    {
                        foreach (BrickBase stubBrick in keepTogethers)
                        {
                            splitContext.AddKeepTogether(stubBrick.RenderObject);
                        }
                        return null;
                    }
                    return new FlowSplitPosition { Position = adjSplitPosition + TopOffset, Index = childIndex, CarriedBricks = stubBricks }; // it could be split here
                }
                else
                {
                    if (rsp.Break != null)
                    {
                        return null;
                    }
                    pageBreaking = true;
                    // Retries inside child childIndex at c_MinSplitDelta above its bottom.
                    // Example: a Bottom of 300 gives 285.
                    adjSplitPosition = children[childIndex].Bottom - c_MinSplitDelta;
                }
            }
        }
        if (childIndex <= 0)
        {
            // The loop ends only with childIndex below 0, so all collected keep-together objects
            // are registered before giving up.
            foreach (BrickBase stubBrick in keepTogethers)
            {
                splitContext.AddKeepTogether(stubBrick.RenderObject);
            }
        }
        // can't split
        return null;
    }

    public override void VBuildBreaks(FlexReport report, Breaks breaks, double topParentHeight, double offset, double parentTopBound, double parentBottomBound)
    {
        base.VBuildBreaks(report, breaks, topParentHeight, offset, parentTopBound, parentBottomBound);
        if (HasChildren)
        {
            // Each child's offset adds TopOffset and its own Y. The parent bounds are narrowed by
            // this brick's offsets.
            foreach (BrickBase brick in this.Children)
            {
                ((FlowChildBrick)brick).VBuildBreaks(report, breaks, topParentHeight, offset + TopOffset + brick.Y, parentTopBound + TopOffset, parentBottomBound - BottomOffset);
            }
        }
    }

    /// <summary>
    /// Changes width of this brick.
    /// </summary>
    /// <param name="newWidth">new width</param>
    public void ApplyWidth(double newWidth)
    {
        Width = newWidth;
        if (HasChildren)
        {
            // Width is set first so that ClientWidth reflects it. Example: a width of 200 with
            // left and right offsets of 5 each passes 190 to every child.
            double newClientWidth = ClientWidth;
            foreach (BrickBase brick in this.Children)
            {
                ((FlowChildBrick)brick).ApplyWidth(newClientWidth);
            }
        }
    }
}

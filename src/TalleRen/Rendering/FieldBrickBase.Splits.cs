using C1.Document;

namespace TalleRen.Rendering
{
    public abstract partial class FieldBrickBase
    {
        /// <summary>
        /// <see cref="BrickBase.VSplitInt(SplitPositionBase)"/> или <see cref="BrickBase.HSplitInt(SplitPositionBase)"/>.
        /// </summary>
        /// <param name="sp">позиции разреза</param>
        /// <param name="operation">операция разреза</param>
        /// <returns>отрезанная часть блока</returns>
        private FieldBrickBase CommonSplit(FieldSplitPositionBase sp, BrickLayoutStrategy operation)
        {
            // The split-off piece inherits the split rules, anchoring and edge flags. After that,
            // the strategy hides the inner edge on both pieces: the last edge of the new piece and
            // the first edge of this brick.
            FieldBrickBase result = operation.SplitFieldBrick(this, sp);
            result.SplitVertBehavior = this.SplitVertBehavior;
            result.SplitHorzBehavior = this.SplitHorzBehavior;
            result.Anchor = this.Anchor;
            result.TopAnchorOffset = this.TopAnchorOffset;
            result.BottomAnchorOffset = this.BottomAnchorOffset;
            result.EdgeFlags = this.EdgeFlags;
            operation.ApplySplit(this, result, sp);
            operation.SetLastPieceVisible(result, false);
            operation.SetFirstPieceVisible(this, false);
            return result;
        }

        private SplitPositionBase CommonFindSplitPosition(RequestedSplitPosition rsp, SplitContext splitContext, BrickLayoutStrategy operation)
        {
            double splitPosition;
            double contentSplitPosition;
            double offsetBefore = operation.GetNearOffset(this);
            double offsetAfter = operation.GetFarOffset(this);
            BordersSplitMode mode = operation.GetBordersSplitMode(this);
            if (!PrepareSplit(rsp, splitContext, operation.GetSplitBehavior(this), mode, operation.GetSize(this),
                    offsetBefore, operation.GetFarOffset(this), out splitPosition, out contentSplitPosition))
                return null;

            FieldSplitPositionBase sp = operation.ComputeFieldSplitPosition(this, contentSplitPosition, rsp, splitContext);
            if (sp == null)
                return null;
            // A content split that moved away from the requested place is accepted only when there
            // is no forced break.
            if (!FloatComparison.AlmostEquals(sp.ContentSplitPosition, contentSplitPosition))
            {
                // any split is possible, if the field has not content only
                if (rsp.Break != null)
                    return null;
            }
            // Position is measured from the brick's origin. NewFragmentSize also includes the far
            // offset when split borders are drawn on the first piece.
            sp.Position = sp.ContentSplitPosition + offsetBefore;
            sp.NewFragmentSize = sp.Position;
            if (mode != BordersSplitMode.None && rsp.Break == null)
                sp.NewFragmentSize += offsetAfter;
            return sp;
        }

        /// <summary>
        /// <see cref="BrickBase.VFindSplitPosition(RequestedSplitPosition, SplitContext)"/>.
        /// </summary>
        /// <param name="splitPosition">позиция разреза (абсолютная в этом блоке)</param>
        /// <param name="rsp">запросы бумаги</param>
        /// <param name="splitContext">контекст</param>
        /// <returns>информация о положении разреза</returns>
        protected internal abstract FieldSplitPositionBase VFindSplitPositionContent(double splitPosition, RequestedSplitPosition rsp, SplitContext splitContext);

        /// <summary>
        /// <see cref="BrickBase.HFindSplitPosition(RequestedSplitPosition, SplitContext)"/>.
        /// </summary>
        /// <param name="splitPosition">позиция разреза (абсолютная в этом блоке)</param>
        /// <param name="rsp">запросы бумаги</param>
        /// <param name="splitContext">контекст</param>
        /// <returns>информация о положении разреза</returns>
        protected internal virtual FieldSplitPositionBase HFindSplitPositionContent(double splitPosition, RequestedSplitPosition rsp, SplitContext splitContext)
        {
            return null;
        }

        /// <summary>
        /// <see cref="BrickBase.HSplitInt(SplitPositionBase)"/>.
        /// </summary>
        /// <param name="sp">информация о положении разреза</param>
        /// <returns>отрезанный блок</returns>
        protected internal virtual FieldBrickBase HSplitContent(FieldSplitPositionBase sp)
        {
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// <see cref="BrickBase.VSplitInt(SplitPositionBase)"/>.
        /// </summary>
        /// <param name="sp">информация о положении разреза</param>
        /// <returns>отрезанный блок</returns>
        protected internal abstract FieldBrickBase VSplitContent(FieldSplitPositionBase sp);

        /// <summary>
        /// <see cref="BrickBase.VSplitInt(SplitPositionBase)"/>.
        /// </summary>
        /// <param name="sp">информация о позиции разреза</param>
        /// <returns>отрезанная часть блока</returns>
        protected override BrickBase VSplitInt(SplitPositionBase sp)
        {
            return CommonSplit((FieldSplitPositionBase)sp, BrickLayoutStrategy.Vertical);
        }

        /// <summary>
        /// <see cref="BrickBase.HSplitInt(SplitPositionBase)"/>.
        /// </summary>
        /// <param name="sp">информация о позиции разреза</param>
        /// <returns>отрезанная часть блока</returns>
        protected override BrickBase HSplitInt(SplitPositionBase sp)
        {
            return CommonSplit((FieldSplitPositionBase)sp, BrickLayoutStrategy.Horizontal);
        }

        public override void AssignFrom(BrickBase source)
        {
            base.AssignFrom(source);
            // Field-specific settings are copied only from a FieldBrickBase source. Field itself
            // is not copied here.
            FieldBrickBase sourceFieldBrick = source as FieldBrickBase;
            if (sourceFieldBrick != null)
            {
                this.SplitHorzBehavior = sourceFieldBrick.SplitHorzBehavior;
                this.SplitVertBehavior = sourceFieldBrick.SplitVertBehavior;
                this.Anchor = sourceFieldBrick.Anchor;
                this.TopAnchorOffset = sourceFieldBrick.TopAnchorOffset;
                this.BottomAnchorOffset = sourceFieldBrick.BottomAnchorOffset;
            }
        }

        /// <summary>
        /// <see cref="BrickBase.VBuildBreaks(FlexReport, Breaks, double, double, double, double)"/>.
        /// </summary>
        /// <param name="breaks">накопитель точек разрыва</param>
        /// <param name="topParentHeight">высота родительского блока внешней ячейки</param>
        /// <param name="parentTopBound">верхняя граница логической области родительского блока, относительная в этом блоке</param>
        /// <param name="parentBottomBound">нижняя граница логической области родительского блока, относительная в этом блоке</param>
        /// <remarks>
        /// <para><paramref name="topParentHeight"/>,
        /// <paramref name="parentTopBound"/> и <paramref name="parentBottomBound"/> всегда
        /// относятся к видимой области. То есть, если родитель содержит свойство разрезания
        /// границ, они уже скорректированы.</para>
        /// </remarks>
        public override void VBuildBreaks(FlexReport report, Breaks breaks, double topParentHeight, double offset, double parentTopBound, double parentBottomBound)
        {
            // Only a brick that has a forced page break registers one. Fields do not add any other
            // break points.
            if (ForcePageBreak != ForcePageBreakEnum.None)
                breaks.AddForcePageBreak(ForcePageBreak, topParentHeight, offset, parentTopBound, parentBottomBound, Height);
        }

        public override SplitPositionBase VFindSplitPosition(RequestedSplitPosition rsp, SplitContext splitContext)
        {
            return CommonFindSplitPosition(rsp, splitContext, BrickLayoutStrategy.Vertical);
        }

        public override SplitPositionBase HFindSplitPosition(RequestedSplitPosition rsp, SplitContext splitContext)
        {
            return CommonFindSplitPosition(rsp, splitContext, BrickLayoutStrategy.Horizontal);
        }
    }
}

/*
 * Text bricks that split a text field at page breaks, either as a whole image or between lines of
 * text. The vertical and horizontal overrides route to one shared pair of methods with the
 * matching split-as-image flag and layout strategy. FindSplitPositionContent lays the text out
 * with the report's measurement context and asks the text layout where to break, returning a
 * SplitPosition. SplitContent then creates the leading brick and divides the character range
 * between it and this brick. The split-as-image flags are bits kept through GetFlag and SetFlag,
 * and SetVSplitAsImage and SetHSplitAsImage choose them from alignment, auto sizing and writing
 * mode.
 */
using System;
using C1.Document;
using C1.Document.Util;

namespace TalleRen.Rendering
{
    /// <summary>
    /// Defines the TextBrick class that represents pagination brick of a fixed text or text of report fields.
    /// </summary>
    public class TextBrick : FieldBrickBase
    {
        #region constants

        /// <summary>
        /// Bit values for the two split-as-image properties; c_flgMax hides the base value and is
        /// the next bit after them.
        /// </summary>
        private const int c_flgVSplitAsImage = 4;
        private const int c_flgHSplitAsImage = 8;
        protected new const int c_flgMax = 16;

        #endregion

        #region fields

        /// <summary>
        /// Lines each piece must keep when text is split between lines; a layout with fewer than
        /// twice this many lines is not split there.
        /// </summary>
        public int MinOrphanLines;

        #endregion

        #region constructor

        public TextBrick(FieldBase field) 
            : base(field)
        {
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns the content split position in twips, plus the character ranges of both pieces
        /// for a line split; image splitting and a fragment without text just accept the requested
        /// position, and null means no split.
        /// </summary>
        private FieldBrickBase.FieldSplitPositionBase FindSplitPositionContent(double splitPosition, RequestedSplitPosition rsp, SplitContext splitContext, bool splitAsImage, BrickLayoutStrategy layout)
        {
            if (splitAsImage)
            {
                SplitPosition  _sp = new SplitPosition();
                _sp.ContentSplitPosition = splitPosition;
                return _sp;
            }

            RenderTextFragment text = this.RenderFragment;
            if (!text.HasText())
            {
                SplitPosition _sp = new SplitPosition();
                _sp.ContentSplitPosition = splitPosition;
                return _sp;
            }

            IC1TextMeasurementContext textContext = splitContext.Report.MeasureContext;
            var textLayoutEngine = textContext.TextLayout;

            double? width, height;
            double splitPositionPixel;
            // A vertical split fixes the width and leaves the height open so lines wrap to the
            // client width; a horizontal split does the reverse, and the requested position is
            // converted to pixels along the split axis.
            if (layout == BrickLayoutStrategy.Vertical)
            {
                width = C1TextMeasurementContextExt.ToPixelsX(textContext, this.ClientWidth, UnitTypeEnum.Twips);
                height = null;
                splitPositionPixel = C1TextMeasurementContextExt.ToPixelsY(textContext, splitPosition, UnitTypeEnum.Twips);
            }
            else
            {
                width = null;
                height = C1TextMeasurementContextExt.ToPixelsY(textContext, this.ClientHeight, UnitTypeEnum.Twips);
                splitPositionPixel = C1TextMeasurementContextExt.ToPixelsX(textContext, splitPosition, UnitTypeEnum.Twips);
            }

            text.BuildTextLayout(textContext, textLayoutEngine, width, height, null, false, UnitTypeEnum.Twips);
            textLayoutEngine.MeasureAutoSize();
            text.VerticalLines = (textLayoutEngine.LinesFlowDirection & LinesFlowDirection.Vert) == 0;

            // With MinOrphanLines 2, a layout of 3 lines returns null, because each piece could
            // not keep two lines.
            if (textLayoutEngine.Lines.Count <= 0 || textLayoutEngine.Lines.Count < MinOrphanLines * 2)
                return null;

            C1TextLayout.SplitPositionInfo info = new C1TextLayout.SplitPositionInfo();
            if (!textLayoutEngine.GetSplitPosition(splitPositionPixel, MinOrphanLines, ref info))
                return null;


            SplitPosition newSP = new SplitPosition();
            // Layout indexes are relative to this fragment's text, so FirstCharIndex is added:
            // with FirstCharIndex 40 and a piece starting at layout index 0, the new brick starts
            // at character 40.
            newSP.NewFirstCharIndex = info.Before.FirstCharIndex + text.FirstCharIndex;
            newSP.NewLength = info.Before.Length;
            newSP.RemainingFirstCharIndex = info.After.FirstCharIndex + text.FirstCharIndex;
            newSP.RemainingLength = info.After.Length;
            // A Before length of -1 keeps the requested position; otherwise the position becomes
            // the measured size of the leading lines, converted back from pixels to twips on the
            // split axis.
            if (info.Before.Length == -1)
            {
                newSP.ContentSplitPosition = splitPosition;
            }
            else if (layout == BrickLayoutStrategy.Vertical)
            {
                newSP.ContentSplitPosition = C1TextMeasurementContextExt.FromPixelsY(textContext, info.Before.Size, UnitTypeEnum.Twips);
            }
            else
            {
                newSP.ContentSplitPosition = C1TextMeasurementContextExt.FromPixelsX(textContext, info.Before.Size, UnitTypeEnum.Twips);
            }

            return newSP;
        }

        /// <summary>
        /// The leading brick gets a fresh fragment of the same kind on the shared render object and
        /// copies the line direction and both split-as-image flags.
        /// </summary>
        private FieldBrickBase SplitContent(FieldBrickBase.FieldSplitPositionBase sp, bool splitAsImage, BrickLayoutStrategy layout)
        {
            SplitPosition newSP = (SplitPosition)sp;

            TextBrick newText = new TextBrick(this.Field);

            newText.RenderObject = this.RenderObject;
            newText.RenderFragment = (RenderTextFragment)this.RenderFragment.CreateSame();

            newText.VerticalLines = this.VerticalLines;
            newText.HSplitAsImage = this.HSplitAsImage;
            newText.VSplitAsImage = this.VSplitAsImage;

            if (splitAsImage)
            {
                // For an image split the peer direction's flag on the new brick takes whether this
                // brick is splittable, this direction's flag is applied as true on both bricks,
                // and both keep the whole character range.
                layout.Peer.ApplyBrickFlag(newText, layout.Peer.IsBrickSplittable(this));
                layout.ApplyBrickFlag(newText, true);
                layout.ApplyBrickFlag(this, true);

                newText.RenderFragment.FirstCharIndex = this.RenderFragment.FirstCharIndex;
                newText.RenderFragment.Length = this.RenderFragment.Length;
            }
            else
            {
                // For a line split the flag is applied as false on both bricks, the new brick
                // takes the leading characters and this brick keeps only the characters after the
                // break.
                layout.ApplyBrickFlag(newText, false);
                layout.ApplyBrickFlag(this, false);

                newText.RenderFragment.FirstCharIndex = newSP.NewFirstCharIndex;
                newText.RenderFragment.Length = newSP.NewLength;

                this.RenderFragment.FirstCharIndex = newSP.RemainingFirstCharIndex;
                this.RenderFragment.Length = newSP.RemainingLength;
            }

            return newText;
        }

        #endregion

        #region overrides

        /// <summary>
        /// Vertical overrides pass VSplitAsImage and the vertical strategy; the horizontal
        /// overrides below pass HSplitAsImage and the horizontal one.
        /// </summary>
        protected internal override FieldBrickBase VSplitContent(FieldBrickBase.FieldSplitPositionBase sp)
        {
            return this.SplitContent(sp, this.VSplitAsImage, BrickLayoutStrategy.Vertical);
        }

        protected internal override FieldBrickBase.FieldSplitPositionBase VFindSplitPositionContent(double splitPosition, RequestedSplitPosition rsp, SplitContext splitContext)
        {
            return this.FindSplitPositionContent(splitPosition, rsp, splitContext, this.VSplitAsImage, BrickLayoutStrategy.Vertical);
        }

        protected internal override FieldBrickBase HSplitContent(FieldBrickBase.FieldSplitPositionBase sp)
        {
            return this.SplitContent(sp, this.HSplitAsImage, BrickLayoutStrategy.Horizontal);
        }

        protected internal override FieldBrickBase.FieldSplitPositionBase HFindSplitPositionContent(double splitPosition, RequestedSplitPosition rsp, SplitContext splitContext)
        {
            return this.FindSplitPositionContent(splitPosition, rsp, splitContext, this.HSplitAsImage, BrickLayoutStrategy.Horizontal);
        }

        public override BrickBase CreateSame()
        {
            return new TextBrick(this.Field);
        }

        public override void AssignFrom(BrickBase source)
        {
            base.AssignFrom(source);
            TextBrick target = source as TextBrick;
            if (target != null)
            {
                // MinOrphanLines is copied only from another TextBrick; other sources leave it
                // unchanged.
                this.MinOrphanLines = target.MinOrphanLines;
            }
        }
        #endregion

        #region interface

        /// <summary>
        /// Any non-horizontal writing mode splits as an image, and auto-sized horizontal text
        /// splits between lines; fixed-size horizontal text splits between lines only for General
        /// or top alignments, so LeftBottom gives true.
        /// </summary>
        public void SetVSplitAsImage(FieldAlignEnum align, bool sizeAutoCalculated, WritingMode writingMode)
        {
            if (writingMode != WritingMode.Horizontal)
            {
                this.VSplitAsImage = true;
            }
            else if (sizeAutoCalculated)
            {
                this.VSplitAsImage = false;
            }
            else
            {
                this.VSplitAsImage = align != FieldAlignEnum.General && align != FieldAlignEnum.LeftTop &&
                                     align != FieldAlignEnum.CenterTop && align != FieldAlignEnum.RightTop;
            }
        }
        
        /// <summary>
        /// Horizontal writing mode always splits as an image; with fixed size, VerticalFromLeft
        /// does so for General or top alignments and any other vertical mode only for bottom
        /// alignments, while auto size gives line splitting in both.
        /// </summary>
        public void SetHSplitAsImage(FieldAlignEnum align, bool sizeAutoCalculated, WritingMode writingMode)
        {
            switch (writingMode)
            {
                case WritingMode.Horizontal:
                    this.HSplitAsImage = true;
                    break;
                case WritingMode.VerticalFromLeft:
                    if (sizeAutoCalculated)
                    {
                        this.HSplitAsImage = false;
                    }
                    else
                    {
                        this.HSplitAsImage = align == FieldAlignEnum.General || align == FieldAlignEnum.LeftTop ||
                                            align == FieldAlignEnum.CenterTop || align == FieldAlignEnum.RightTop;
                    }
                    break;
                default:
                    if (sizeAutoCalculated)
                    {
                        this.HSplitAsImage = false;
                    }
                    else
                    {
                        this.HSplitAsImage = align == FieldAlignEnum.LeftBottom ||
                                             align == FieldAlignEnum.CenterBottom ||
                                             align == FieldAlignEnum.RightBottom;
                    }
                    break;
            }
        }
        #endregion

        #region object model

        /// <summary>
        /// The getters cast the base values, so reading throws InvalidCastException if the base
        /// holds a different type.
        /// </summary>
        public new C1.Document.RenderTextBase RenderObject
        {
            get { return (C1.Document.RenderTextBase)base.RenderObject; }
            set { base.RenderObject = value; }
        }

        public new C1.Document.RenderTextFragment RenderFragment
        {
            get { return (C1.Document.RenderTextFragment)base.RenderFragment; }
            set { base.RenderFragment = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the vertical pagination should be applied as image splitting.
        /// </summary>
        public bool VSplitAsImage
        {
            get { return this.GetFlag(c_flgVSplitAsImage); }
            set { this.SetFlag(c_flgVSplitAsImage, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the horizontal pagination should be applied as image splitting.
        /// </summary>
        public bool HSplitAsImage
        {
            get { return this.GetFlag(c_flgHSplitAsImage); }
            set { this.SetFlag(c_flgHSplitAsImage, value); }
        }

        /// <summary>
        /// Reads and writes the fragment's value, so a RenderFragment must be set before this is
        /// used.
        /// </summary>
        public bool? VerticalLines
        {
            get { return this.RenderFragment.VerticalLines; }
            set { this.RenderFragment.VerticalLines = value; }
        }

        #endregion

        #region classes

        /// <summary>
        /// The New fields describe the leading brick's characters and the Remaining fields those
        /// this brick keeps; all stay zero when only ContentSplitPosition is set.
        /// </summary>
        public class SplitPosition : FieldBrickBase.FieldSplitPositionBase
        {
            public int NewFirstCharIndex;
            public int NewLength;
            public int RemainingFirstCharIndex;
            public int RemainingLength;
        }
        #endregion
    }
}

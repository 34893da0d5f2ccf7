/*
 * Defines the layout bricks that wrap C1.Document render objects and fragments, and shows how each
 * brick type is cut when it crosses a page or column edge. Splitting is done in two steps: a Find
 * method returns a split position, and the matching Split method casts that position to its own
 * subclass and builds the new fragment brick. Field bricks for images, charts, values and shapes
 * cut exactly where they are asked to. Their halves share one render object and each half gets its
 * own fragment. SectionBrick cuts every subsection at its own column position, and
 * FieldContainerBrick either hands its single ContentBrick to the fragment or splits it
 * recursively. SectionGroupBrick places sections side by side in fixed-width columns and never
 * splits vertically.
 */
namespace TalleRen.Rendering
{  
  public class ImageBrick : TalleRen.Rendering.FieldBrickBase
  {
    
    
    public ImageBrick(TalleRen.FieldBase field) : 
            base(field)
    {
    }
    
    /// <summary>
    /// Takes the suggested position as it is and never returns null, so an image never refuses a
    /// vertical cut; a suggestion of 120 gives a ContentSplitPosition of 120.
    /// </summary>
    protected internal override TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase VFindSplitPositionContent(double splitPosition, TalleRen.Rendering.RequestedSplitPosition rsp, TalleRen.Rendering.SplitContext splitContext)
    {
      return new TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase {
                ContentSplitPosition = splitPosition
            };
    }
    
    protected internal override TalleRen.Rendering.FieldBrickBase VSplitContent(TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase sp)
    {
      // The new brick gets this brick's RenderImage rather than a copy, and only the
      // RenderImageFragment is new.
      TalleRen.Rendering.ImageBrick fragment = new TalleRen.Rendering.ImageBrick(this.Field);
      fragment.RenderObject = this.RenderObject;
      fragment.RenderFragment = new C1.Document.RenderImageFragment(fragment.RenderObject);
      // The horizontal flag is copied from this brick, while the vertical flag is forced on for
      // both halves. A brick that has been split once keeps VUseContentOffset for any later split.
      fragment.HUseContentOffset = this.HUseContentOffset;
      fragment.VUseContentOffset = true;
      this.VUseContentOffset = true;
      return fragment;
    }
    
    /// <summary>
    /// This is the horizontal mirror of VFindSplitPositionContent: the suggested position is
    /// returned unchanged and the result is never null.
    /// </summary>
    protected internal override FieldBrickBase.FieldSplitPositionBase HFindSplitPositionContent(double splitPosition, RequestedSplitPosition rsp, SplitContext splitContext)
    {
      return new TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase {
                ContentSplitPosition = splitPosition
            };
    }
    
    protected internal override FieldBrickBase HSplitContent(FieldBrickBase.FieldSplitPositionBase sp)
    {
      TalleRen.Rendering.ImageBrick fragment = new TalleRen.Rendering.ImageBrick(this.Field);
      fragment.RenderObject = this.RenderObject;
      fragment.RenderFragment = new C1.Document.RenderImageFragment(fragment.RenderObject);
      // This mirrors VSplitContent with the axes swapped: the vertical flag is carried over and
      // the horizontal flag is set on both halves.
      fragment.VUseContentOffset = this.VUseContentOffset;
      fragment.HUseContentOffset = true;
      this.HUseContentOffset = true;
      return fragment;
    }
    
    public override TalleRen.Rendering.BrickBase CreateSame()
    {
      // Only the field is passed here; no render object or fragment is set on the new brick.
      return new TalleRen.Rendering.ImageBrick(this.Field);
    }
    
    /// <summary>
    /// The getter casts base.RenderObject, so a render object of any other type stored in the base
    /// would throw InvalidCastException here.
    /// </summary>
    public C1.Document.RenderImage RenderObject
    {
      get
      {
        return ((C1.Document.RenderImage)(base.RenderObject));
      }
      set
      {
        base.RenderObject = value;
      }
    }
    
    public C1.Document.RenderImageFragment RenderFragment
    {
      get
      {
        return ((C1.Document.RenderImageFragment)(base.RenderFragment));
      }
      set
      {
        base.RenderFragment = value;
      }
    }
  }
}

/// <summary>
/// A section brick holds one SubSectionBrick per subsection. It can be cut horizontally subsection
/// by subsection and vertically through the base split. It also takes part in flow layout through
/// FlowChildBrick.
/// </summary>
internal class SectionBrick : SectionBrickBase, FlowChildBrick
{
  
  /// <summary>
  /// This is the section the brick was built from; CreateSame and HSplitInt pass it on to the
  /// bricks they create.
  /// </summary>
  public TalleRen.Section Source;
  
  public TalleRen.SectionTypeEnum SectionType;
  
  /// <summary>
  /// The collection is readonly and is filled in place, either by AssignFrom with this brick as
  /// owner or by the caller.
  /// </summary>
  public readonly TalleRen.Rendering.BrickCollection<TalleRen.Rendering.SubSectionBrick> SubSections;
  
  public ColumnLayoutMode ColumnMode;
  
  public int KeepTogetherCount;
  /// <summary>
  /// These values are bit masks passed to GetFlag and SetFlag. Because 4 and 8 are separate bits,
  /// PrintAtPageBottom and Repeat can be set independently.
  /// </summary>
  private const int FlagPrintAtPageBottom = 4;
  private const int FlagRepeat = 8;
  /// <summary>
  /// The Slot value can be read and written through FlowChildBrick.Slot, and AssignFrom and
  /// HSplitInt both copy it.
  /// </summary>
  public int Slot;
  internal const int ExtraFlag = 16;
  
  public SectionBrick(TalleRen.Section section)
  {
    this.Source = section;
    this.SubSections = new TalleRen.Rendering.BrickCollection<TalleRen.Rendering.SubSectionBrick>();
  }

  public override TalleRen.Rendering.BrickBase CreateSame()
  {
    return new SectionBrick(this.Source);
  }
  
  /// <summary>
  /// The base copy runs first. Section fields are copied only when the source is also a
  /// SectionBrick; any other source gets just the base copy.
  /// </summary>
  public override void AssignFrom(TalleRen.Rendering.BrickBase source)
  {
    base.AssignFrom(source);
    SectionBrick s = source as SectionBrick;
    if (s != null)
          {
              this.SectionType = s.SectionType;
              // Subsection bricks are rebuilt with this brick as their owner rather than shared
              // with the source.
              this.SubSections.AssignFrom(s.SubSections, this);
              this.ColumnMode = s.ColumnMode;
              this.KeepTogetherCount = s.KeepTogetherCount;
              this.Slot = s.Slot;
    }
  }
  
  protected override TalleRen.Rendering.BrickBase HSplitInt(TalleRen.Rendering.SplitPositionBase sp)
  {
    // The cast needs a position built by HFindSplitPosition; any other SplitPositionBase throws
    // InvalidCastException here.
    SectionBrick.SectionSplitPosition p = (SectionBrick.SectionSplitPosition)(sp);
    SectionBrick fragment = new SectionBrick(this.Source);
    fragment.RenderObject = this.RenderObject;
    // The fragment shares the render object but gets a fresh RenderAreaFragment, and the
    // subsection fragments are attached to it below.
    fragment.RenderFragment = new C1.Document.RenderAreaFragment(fragment.RenderObject);
    fragment.SplitMode = this.SplitMode;
    fragment.SectionType = this.SectionType;
    fragment.Repeat = this.Repeat;
    fragment.PrintAtPageBottom = this.PrintAtPageBottom;
    fragment.ForcePageBreak = this.ForcePageBreak;
    fragment.ColumnMode = this.ColumnMode;
    fragment.KeepTogetherCount = this.KeepTogetherCount;
    fragment.Slot = this.Slot;
    fragment.IsLeftEdge = this.IsLeftEdge;
    fragment.IsRightEdge = this.IsRightEdge;
    // HFindSplitPosition builds exactly one column split per subsection in the same order, so
    // index i pairs each position with its own subsection.
    for (int i = 0; (i < p.ColumnSplits.Length); i++)
          {
              TalleRen.Rendering.SubSectionBrick.SplitPosition position = p.ColumnSplits[i];
              // Each subsection is cut at its own column position, not at the section-wide
              // minimum. Each returned piece is moved under the fragment in both the brick tree
              // and the render fragment tree.
              TalleRen.Rendering.SubSectionBrick brick = ((TalleRen.Rendering.SubSectionBrick)(this.SubSections[i].HSplit(position)));
              fragment.SubSections.Add(brick);
              brick.Parent = fragment;
              fragment.RenderFragment.ChildFragments.Add(brick.RenderFragment);
          }
    // The fragment is given the width up to the cut and this brick keeps the rest. When borders
    // repeat across a horizontal split, each side gains room for one border. Example: Width 300,
    // Position 120, LeftOffset 5 and RightOffset 5 give this brick 185 and the fragment 125.
    double remainingWidth = (this.Width - p.Position);
    C1.Interop.Rect bounds = this.Bounds;
    bounds.Width = p.Position;
    if ((this.RenderObject.BordersSplitHorzMode != C1.Document.BordersSplitMode.None))
          {
              remainingWidth = (remainingWidth + this.LeftOffset);
              bounds.Width = (bounds.Width + this.RightOffset);
    }
    fragment.Bounds = bounds;
    this.Width = remainingWidth;
    // The fragment becomes the left piece and this brick remains as the right piece, so the inner
    // edges lose their edge status.
    fragment.IsRightEdge = false;
    this.IsLeftEdge = false;
    return fragment;
  }
  
  /// <summary>
  /// The base split makes the fragment; the section settings are copied here so both halves keep
  /// the same repeat, print-at-page-bottom, forced-break and owner values.
  /// </summary>
  protected override TalleRen.Rendering.BrickBase VSplitInt(TalleRen.Rendering.SplitPositionBase p)
  {
    // The cast relies on the base split returning a SectionBrick. ColumnMode is copied as well as
    // the settings named in the summary.
    SectionBrick fragment = ((SectionBrick)(base.VSplitInt(p)));
    fragment.SectionType = this.SectionType;
    fragment.Repeat = this.Repeat;
    fragment.PrintAtPageBottom = this.PrintAtPageBottom;
    fragment.ForcePageBreak = this.ForcePageBreak;
    fragment.ColumnMode = this.ColumnMode;
    return fragment;
  }
  
  /// <summary>
  /// Uses FloatComparison instead of &gt;=, so a width that matches Bounds.Width within its
  /// tolerance counts as fitting.
  /// </summary>
  public bool FitsWidth(double s)
  {
    return TalleRen.Rendering.FloatComparison.GreaterOrEqual(s, this.Bounds.Width);
  }
  
  public bool FitsHeight(double s)
  {
    return TalleRen.Rendering.FloatComparison.GreaterOrEqual(s, this.Bounds.Height);
  }
  
  /// <summary>
  /// Forced breaks for the section are added before those of its subsections. Each subsection then
  /// gets offsets shifted by TopOffset plus its own Y, with the available band narrowed by
  /// TopOffset and BottomOffset.
  /// </summary>
  public override void VBuildBreaks(TalleRen.FlexReport report, TalleRen.Rendering.Breaks breaks, double topParentHeight, double yOffset, double availTop, double availBottom)
  {
    if ((this.ForcePageBreak != C1.Document.ForcePageBreakEnum.None))
          {
              breaks.AddForcePageBreak(this.ForcePageBreak, topParentHeight, yOffset, availTop, availBottom, this.Height);
    }
    foreach (TalleRen.Rendering.SubSectionBrick subSectionBrick in this.SubSections)
          {
              subSectionBrick.VBuildBreaks(report, breaks, topParentHeight, (yOffset + (this.TopOffset + subSectionBrick.Y)), (availTop + this.TopOffset), (availBottom - this.BottomOffset));
              // A subsection that prints at the page bottom ends a column at its own bottom when
              // that point lies above availBottom. Example: yOffset 100, TopOffset 10 and a
              // subsection Bottom of 50 add a column break at 160 if availBottom is greater than
              // 160.
              if ((subSectionBrick.PrintAtPageBottom && TalleRen.Rendering.FloatComparison.LessThan((yOffset + (this.TopOffset + subSectionBrick.Bottom)), availBottom)))
              {
                  breaks.Add((yOffset + (this.TopOffset + subSectionBrick.Bottom)), TalleRen.Rendering.BreakType.Column, true);
              }
          }
  }
  
  public override TalleRen.Rendering.SplitPositionBase HFindSplitPosition(TalleRen.Rendering.RequestedSplitPosition rsp, TalleRen.Rendering.SplitContext splitContext)
  {
    double num;
    double position;
    // When HPrepareSplit declines under SplitIfNeeded, null is returned and no horizontal cut is
    // made.
    if ((this.HPrepareSplit(rsp, splitContext, TalleRen.SplitBehavior.SplitIfNeeded, out num, out position) == false))
      {
          return null;
    }
    TalleRen.Rendering.RequestedSplitPosition requestedPosition = new TalleRen.Rendering.RequestedSplitPosition();
    requestedPosition.Position = position;
    requestedPosition.Break = rsp.Break;
    requestedPosition.AfterPosition = rsp.AfterPosition;
    // With repeated horizontal borders, the right border is taken off AfterPosition so subsections
    // do not claim the space it needs.
    if ((this.RenderObject.BordersSplitHorzMode != C1.Document.BordersSplitMode.None))
      {
          requestedPosition.AfterPosition = (requestedPosition.AfterPosition - this.RightOffset);
    }
    TalleRen.Rendering.SubSectionBrick.SplitPosition[] splitPositions = new TalleRen.Rendering.SubSectionBrick.SplitPosition[this.SubSections.Count];
    // Starting at double.MaxValue lets the first subsection set the minimum. With no subsections
    // the loop does nothing and pos stays at double.MaxValue.
    double pos = double.MaxValue;
    for (int i = 0; (i < this.SubSections.Count); i++)
          {
              splitPositions[i] = ((TalleRen.Rendering.SubSectionBrick.SplitPosition)(this.SubSections[i].HFindSplitPosition(requestedPosition, splitContext)));
              if ((splitPositions[i] == null))
              {
                  // If any single subsection cannot split, the whole section cannot split either.
                  return null;
              }
              pos = System.Math.Min(pos, splitPositions[i].Position);
          }
    // The section cuts at the leftmost subsection position plus LeftOffset. Example: column
    // positions 80 and 95 with LeftOffset 5 give 85, while ColumnSplits keeps 80 and 95 for
    // HSplitInt.
    return new SectionBrick.SectionSplitPosition {
              Position = (pos + this.LeftOffset),
              ColumnSplits = splitPositions
          };
  }
  
  public override bool HasChildren
  {
    get
    {
      return (this.SubSections.Count > 0);
    }
  }
  
  public override System.Collections.Generic.IList<TalleRen.Rendering.BrickBase> Children
  {
    get
    {
      return this.SubSections;
    }
  }
  
  /// <summary>
  /// This value is stored as bit 4 of the base flag word, not as a field, so it is copied only by
  /// code that copies the flags or sets it directly, as the split methods do.
  /// </summary>
  public bool PrintAtPageBottom
  {
    get
    {
      return this.GetFlag(FlagPrintAtPageBottom);
    }
    set
    {
      this.SetFlag(FlagPrintAtPageBottom, value);
    }
  }
  
  public bool Repeat
  {
    get
    {
      return this.GetFlag(FlagRepeat);
    }
    set
    {
      this.SetFlag(FlagRepeat, value);
    }
  }
  
  /// <summary>
  /// A section keeps together the children its KeepTogetherCount counts.
  /// </summary>
  int FlowChildBrick.KeepTogetherCount
  {
    get
    {
      return this.KeepTogetherCount;
    }
  }
  
  int FlowChildBrick.Slot
  {
    get
    {
      return this.Slot;
    }
    set
    {
      this.Slot = value;
    }
  }
  
  /// <summary>
  /// After the new Width is stored, ClientWidth is read once and given to every subsection, so all
  /// columns take the section's client width.
  /// </summary>
  void FlowChildBrick.ApplyWidth(double width)
  {
    this.Width = width;
    double clientWidth = this.ClientWidth;
    foreach (TalleRen.Rendering.SubSectionBrick brick in this.SubSections)
          {
              brick.Width = clientWidth;
          }
  }
  
  void FlowChildBrick.VBuildBreaks(TalleRen.FlexReport report, TalleRen.Rendering.Breaks breaks, double topParentHeight, double yOffset, double availTop, double availBottom)
  {
    // The interface call is forwarded to the public override, so flow layout and direct callers
    // build the same breaks.
    this.VBuildBreaks(report, breaks, topParentHeight, yOffset, availTop, availBottom);
  }
  
  /// <summary>
  /// The inherited Position is the section-wide cut. ColumnSplits holds one position per
  /// subsection, in SubSections order.
  /// </summary>
  public class SectionSplitPosition : TalleRen.Rendering.SplitPositionBase
  {
    
    public TalleRen.Rendering.SubSectionBrick.SplitPosition[] ColumnSplits;
    
    public SectionSplitPosition()
    {
    }
  }
}

/// <summary>Chart brick for a field.</summary>
internal class FlexChartBrick : TalleRen.Rendering.FieldBrickBase
{
  
  
  #region ** ctor

  /// <summary>Initializes a new instance of FlexChartBrick.</summary>
  /// <param name="field">Associated field.</param>
  public FlexChartBrick(TalleRen.FieldBase field) : 
          base(field)
  {
  }
  #endregion

  #region ** FieldBrickBase overridables

  /// <summary>Finds split position in field content.</summary>
  /// <param name="splitPosition">Suggested split position.</param>
  /// <param name="rsp">Requested split position.</param>
  /// <param name="splitContext">Split context.</param>
  /// <returns>Split position.</returns>
  protected internal override TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase VFindSplitPositionContent(double splitPosition, TalleRen.Rendering.RequestedSplitPosition rsp, TalleRen.Rendering.SplitContext splitContext)
  {
    // The suggested position is accepted unchanged and null is never returned, so a chart is cut
    // exactly where requested.
    return new TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase {
              ContentSplitPosition = splitPosition
          };
  }
  
  /// <summary>Splits field content.</summary>
  /// <param name="sp">Split position.</param>
  /// <returns>Split result.</returns>
  protected internal override TalleRen.Rendering.FieldBrickBase VSplitContent(TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase sp)
  {
    // Both halves share one RenderFlexChart and differ only in their fragment. The vertical offset
    // flag is forced on for both halves and the horizontal flag is copied from this brick.
    FlexChartBrick fragment = new FlexChartBrick(this.Field);
    fragment.Chart = this.Chart;
    fragment.ChartFragment = new C1.Document.RenderFlexChartFragment(fragment.Chart);
    fragment.HUseContentOffset = this.HUseContentOffset;
    fragment.VUseContentOffset = true;
    this.VUseContentOffset = true;
    return fragment;
  }
  
  /// <summary>Finds split position in field content.</summary>
  /// <param name="splitPosition">Suggested split position.</param>
  /// <param name="rsp">Requested split position.</param>
  /// <param name="splitContext">Split context.</param>
  /// <returns>Split position.</returns>
  protected internal override TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase HFindSplitPositionContent(double splitPosition, TalleRen.Rendering.RequestedSplitPosition rsp, TalleRen.Rendering.SplitContext splitContext)
  {
    // The horizontal cut also keeps the suggested position unchanged.
    return new TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase {
              ContentSplitPosition = splitPosition
          };
  }
  
  /// <summary>Splits field content.</summary>
  /// <param name="sp">Split position.</param>
  /// <returns>Split result.</returns>
  protected internal override TalleRen.Rendering.FieldBrickBase HSplitContent(TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase sp)
  {
    // This mirrors VSplitContent: the vertical flag is copied and the horizontal flag is set on
    // both halves.
    FlexChartBrick fragment = new FlexChartBrick(this.Field);
    fragment.Chart = this.Chart;
    fragment.ChartFragment = new C1.Document.RenderFlexChartFragment(fragment.Chart);
    fragment.VUseContentOffset = this.VUseContentOffset;
    fragment.HUseContentOffset = true;
    this.HUseContentOffset = true;
    return fragment;
  }
  #endregion

  #region ** brick overidables
  /// <summary>Creates brick of the same type.</summary>
  /// <returns>New brick.</returns>
  public override TalleRen.Rendering.BrickBase CreateSame()
  {
    return new FlexChartBrick(this.Field);
  }
  #endregion
  #region ** properties
  /// <summary>Content RenderFlexChart object.</summary>
  public C1.Document.RenderFlexChart Chart
  {
    get
    {
      return ((C1.Document.RenderFlexChart)(base.RenderObject));
    }
    set
    {
      base.RenderObject = value;
    }
  }
  /// <summary>Content RenderFlexChartFragment object.</summary>
  public C1.Document.RenderFlexChartFragment ChartFragment
  {
    get
    {
      return ((C1.Document.RenderFlexChartFragment)(base.RenderFragment));
    }
    set
    {
      base.RenderFragment = value;
    }
  }
  #endregion
}

/// <summary>Value brick for a field.</summary>
internal class ValueBrick : TalleRen.Rendering.FieldBrickBase
{
  
  
  #region ** ctor

  /// <summary>Initializes a new instance of ValueBrick.</summary>
  /// <param name="field">Associated field.</param>
  public ValueBrick(TalleRen.FieldBase field) : 
          base(field)
  {
  }
  #endregion

  #region ** FieldBrickBase overridables

  /// <summary>Finds split position in field content.</summary>
  /// <param name="splitPosition">Suggested split position.</param>
  /// <param name="rsp">Requested split position.</param>
  /// <param name="splitContext">Split context.</param>
  /// <returns>Split position.</returns>
  protected internal override TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase VFindSplitPositionContent(double splitPosition, TalleRen.Rendering.RequestedSplitPosition rsp, TalleRen.Rendering.SplitContext splitContext)
  {
    // Only the vertical content split is overridden here; the suggested position is returned
    // unchanged and never null.
    return new TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase {
              ContentSplitPosition = splitPosition
          };
  }
  
  /// <summary>Splits field content.</summary>
  /// <param name="sp">Split position.</param>
  /// <returns>Split result.</returns>
  protected internal override TalleRen.Rendering.FieldBrickBase VSplitContent(TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase sp)
  {
    // The halves share one RenderValue. Only VUseContentOffset is set, and HUseContentOffset is
    // not copied from this brick.
    ValueBrick fragment = new ValueBrick(this.Field);
    fragment.Value = this.Value;
    fragment.ValueFragment = new C1.Document.RenderValueFragment(fragment.Value);
    fragment.VUseContentOffset = true;
    this.VUseContentOffset = true;
    return fragment;
  }
  #endregion

  #region ** brick overidables
  /// <summary>Creates brick of the same type.</summary>
  /// <returns>New brick.</returns>
  public override TalleRen.Rendering.BrickBase CreateSame()
  {
    return new ValueBrick(this.Field);
  }
  #endregion
  #region ** properties
  /// <summary>Content RenderValue object.</summary>
  public C1.Document.RenderValue Value
  {
    get
    {
      return ((C1.Document.RenderValue)(base.RenderObject));
    }
    set
    {
      base.RenderObject = value;
    }
  }
  /// <summary>Content RenderValueFragment object.</summary>
  public C1.Document.RenderValueFragment ValueFragment
  {
    get
    {
      return ((C1.Document.RenderValueFragment)(base.RenderFragment));
    }
    set
    {
      base.RenderFragment = value;
    }
  }
  #endregion
}

/// <summary>
/// A group brick lays a row of SectionBricks side by side. Outside this class it can only be built
/// through Create, because the constructor is private.
/// </summary>
internal class SectionGroupBrick : TalleRen.Rendering.ContainerBrickBase, FlowChildBrick
{
  
  /// <summary>
  /// This field is null after AssignFrom from a group whose Sections is null; otherwise it holds a
  /// clone owned by this brick.
  /// </summary>
  private TalleRen.Rendering.BrickCollection<SectionBrick> Sections;
  
  private SectionGroupBrick()
  {
  }
  
  public override TalleRen.Rendering.BrickBase CreateSame()
  {
    return new SectionGroupBrick();
  }
  
  public override void AssignFrom(TalleRen.Rendering.BrickBase source)
  {
    base.AssignFrom(source);
    SectionGroupBrick s = source as SectionGroupBrick;
    if (s != null)
          {
              // Sections are cloned with this brick as owner rather than shared with the source.
              this.Sections = (s.Sections == null ? null : s.Sections.Clone(this));
    }
  }
  
  /// <summary>
  /// Returning null means a section group never offers a vertical cut.
  /// </summary>
  public override TalleRen.Rendering.SplitPositionBase VFindSplitPosition(TalleRen.Rendering.RequestedSplitPosition rsp, TalleRen.Rendering.SplitContext splitContext)
  {
    return null;
  }

  /// <summary>
  /// Never reached: VFindSplitPosition finds no split position for a section group.
  /// </summary>
  protected override TalleRen.Rendering.BrickBase VSplitInt(TalleRen.Rendering.SplitPositionBase sp)
  {
    throw new System.InvalidOperationException();
  }
  
  public override bool HasChildren
  {
    get
    {
      // Sections can be null after AssignFrom from a group without bricks.
      return ((this.Sections != null) && (this.Sections.Count > 0));
    }
  }
  
  public override System.Collections.Generic.IList<TalleRen.Rendering.BrickBase> Children
  {
    get
    {
      return this.Sections;
    }
  }
  
  /// <summary>
  /// Each brick is placed in its own column at x = index × columnWidth, and the row takes the
  /// height of the tallest brick. Example: heights 40, 60 and 30 with columnWidth 100 give x values
  /// of 0, 100 and 200 and a row height of 60.
  /// </summary>
  public static SectionGroupBrick Create(TalleRen.Rendering.BrickCollection<SectionBrick> bricks, double columnWidth)
  {
    SectionGroupBrick fragment = new SectionGroupBrick();
    fragment.Sections = bricks;
    fragment.RenderObject = new C1.Document.RenderArea();
    fragment.RenderFragment = new C1.Document.RenderAreaFragment(fragment.RenderObject);
    double rowHeight = 0f;
    double x = 0f;
    foreach (SectionBrick brick in bricks)
          {
              // Each brick is reparented, and its render object and fragment join the group's
              // render area, so the group's render trees follow the brick order.
              brick.Parent = fragment;
              fragment.RenderObject.ChildObjects.Add(brick.RenderObject);
              fragment.RenderFragment.ChildFragments.Add(brick.RenderFragment);
              rowHeight = System.Math.Max(rowHeight, brick.Height);
              // Each brick keeps its own height but is given the column width, whatever its width
              // was before.
              brick.Bounds = new C1.Interop.Rect(x, 0f, columnWidth, brick.Height);
              x = (x + columnWidth);
          }
    // The width stays 0 until FlowChildBrick.ApplyWidth assigns it.
    fragment.Bounds = new C1.Interop.Rect(0f, 0f, 0f, rowHeight);
    return fragment;
  }
  
  /// <summary>
  /// A group asks flow layout to keep no following children together with it.
  /// </summary>
  int FlowChildBrick.KeepTogetherCount
  {
    get
    {
      return 0;
    }
  }
  
  /// <summary>
  /// The slot is always 0, and the setter discards any value it is given.
  /// </summary>
  int FlowChildBrick.Slot
  {
    get
    {
      return 0;
    }
    set
    {
    }
  }
  
  /// <summary>
  /// Only the group's own width changes; the sections keep the columnWidth given in Create.
  /// </summary>
  void FlowChildBrick.ApplyWidth(double width)
  {
    this.Width = width;
  }
  
  /// <summary>
  /// A group adds no breaks, either for itself or for its sections.
  /// </summary>
  void FlowChildBrick.VBuildBreaks(TalleRen.FlexReport report, TalleRen.Rendering.Breaks breaks, double topParentHeight, double yOffset, double availTop, double availBottom)
  {
  }
}

/// <summary>Shape brick for a field.</summary>
internal class ShapeBrick : TalleRen.Rendering.FieldBrickBase
{
  
  /// <summary>Initializes a new instance of ShapeBrick.</summary>
  /// <param name="field">Associated field.</param>
  public ShapeBrick(TalleRen.FieldBase field) : 
          base(field)
  {
  }
  
  /// <summary>Finds split position in field content.</summary>
  /// <param name="splitPosition">Suggested split position.</param>
  /// <param name="rsp">Requested split position.</param>
  /// <param name="splitContext">Split context.</param>
  /// <returns>Split position.</returns>
  protected internal override TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase VFindSplitPositionContent(double splitPosition, TalleRen.Rendering.RequestedSplitPosition rsp, TalleRen.Rendering.SplitContext splitContext)
  {
    // Shape bricks override only the vertical content split; the suggested position is returned
    // unchanged and never null.
    return new TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase {
              ContentSplitPosition = splitPosition
          };
  }
  
  /// <summary>Splits field content.</summary>
  /// <param name="sp">Split position.</param>
  /// <returns>Split result.</returns>
  protected internal override TalleRen.Rendering.FieldBrickBase VSplitContent(TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase sp)
  {
    // The halves share one RenderShape and each gets its own RenderShapeFragment. Only the
    // vertical offset flag is set on them.
    ShapeBrick fragment = new ShapeBrick(this.Field);
    fragment.Shape = this.Shape;
    fragment.ShapeFragment = new C1.Document.RenderShapeFragment(fragment.Shape);
    fragment.VUseContentOffset = true;
    this.VUseContentOffset = true;
    return fragment;
  }
  
  /// <summary>Creates brick of the same type.</summary>
  /// <returns>New brick.</returns>
  public override TalleRen.Rendering.BrickBase CreateSame()
  {
    return new ShapeBrick(this.Field);
  }
  
  /// <summary>Content RenderShape object.</summary>
  public C1.Document.RenderShape Shape
  {
    get
    {
      return ((C1.Document.RenderShape)(base.RenderObject));
    }
    set
    {
      base.RenderObject = value;
    }
  }
  
  /// <summary>Content RenderShapeFragment object.</summary>
  public C1.Document.RenderShapeFragment ShapeFragment
  {
    get
    {
      return ((C1.Document.RenderShapeFragment)(base.RenderFragment));
    }
    set
    {
      base.RenderFragment = value;
    }
  }
}

/// <summary>
/// A field brick that holds at most one ContentBrick. It splits vertically through its own
/// VSplitInt and passes vertical break building down to that content.
/// </summary>
internal class FieldContainerBrick : TalleRen.Rendering.FieldBrickBase
{
  
  /// <summary>
  /// This is null when the field was never given content, or after a split has moved the whole
  /// content into the fragment.
  /// </summary>
  public ContentBrick Content;
  
  /// <summary>
  /// Create fills this in from the master report of the field's parent report.
  /// </summary>
  public MasterReportContext MasterContext;
  
  protected FieldContainerBrick(TalleRen.FieldBase field) : 
          base(field)
  {
  }

  protected override TalleRen.Rendering.BrickBase VSplitInt(TalleRen.Rendering.SplitPositionBase p)
  {
    // The cast needs a position built by VFindSplitPositionContent. The fragment becomes the upper
    // piece, because its bottom edge and this brick's top edge are cleared below.
    FieldContainerBrick.ChildSplitPosition childSplit = ((FieldContainerBrick.ChildSplitPosition)(p));
    FieldContainerBrick fragment = new FieldContainerBrick(this.Field);
    fragment.RenderObject = this.RenderObject;
    // The fragment shares the render object but gets a new render fragment of the same type
    // through CreateSame.
    fragment.RenderFragment = this.RenderFragment.CreateSame();
    fragment.IsTopEdge = this.IsTopEdge;
    fragment.IsBottomEdge = this.IsBottomEdge;
    double spaceBelow;
    // spaceBelow is the client space below the content, or below the split position when there is no
    // content. It is kept under the remainder. Example: ClientHeight 200 and Content.Bottom 150
    // give 50.
    if ((this.Content != null))
          {
              spaceBelow = (this.ClientHeight - this.Content.Bottom);
    }
    else
              {
                  spaceBelow = (this.ClientHeight - p.Position);
    }
    double contentHeight;
    // A null child position means the content lies entirely above the cut. Its render fragment is
    // detached from its current parent before being added to the fragment's, so it sits under a
    // single parent. The remainder is then left with no content and zero content height.
    if ((childSplit.ChildPosition == null))
          {
              if ((this.Content != null))
              {
                  this.Content.RenderFragment.ParentFragment.ChildFragments.Remove(this.Content.RenderFragment);
                  fragment.RenderFragment.ChildFragments.Add(this.Content.RenderFragment);
                  fragment.Content = this.Content;
                  fragment.Content.Parent = fragment;
                  this.Content = null;
      }
      contentHeight = 0;
          }
      else
          {
              // Here the content is cut recursively, and the cut-off piece moves to the fragment.
              // The remaining content is moved up to Y 0, and its Bottom sets the remainder's
              // content height.
              fragment.Content = ((ContentBrick)(this.Content.VSplit(childSplit.ChildPosition)));
              fragment.Content.Parent = fragment;
              fragment.RenderFragment.ChildFragments.Add(fragment.Content.RenderFragment);
              this.Content.Y = 0;
              contentHeight = this.Content.Bottom;
    }
    // When borders repeat on a vertical split, both halves reserve room for them: the fragment
    // adds a bottom border and the remainder adds both top and bottom. Example: content bottom 60,
    // spaceBelow 50, offsets 4 and 4 give a remainder of 118.
    if ((this.RenderObject.BordersSplitVertMode != C1.Document.BordersSplitMode.None))
      {
          fragment.Bounds = new C1.Interop.Rect(this.X, this.Y, this.Width, (p.Position + this.BottomOffset));
          this.Bounds = new C1.Interop.Rect(this.X, this.Y, this.Width, (contentHeight + (spaceBelow + (this.TopOffset + this.BottomOffset))));
    }
      else
      {
          // Without repeated borders, only the remainder reserves a bottom border. Example:
          // content bottom 60, spaceBelow 50 and BottomOffset 4 give 114, while the fragment is
          // exactly p.Position tall.
          fragment.Bounds = new C1.Interop.Rect(this.X, this.Y, this.Width, p.Position);
          this.Bounds = new C1.Interop.Rect(this.X, this.Y, this.Width, (contentHeight + (spaceBelow + this.BottomOffset)));
    }
    fragment.IsBottomEdge = false;
    this.IsTopEdge = false;
    return fragment;
  }
  
  protected internal override TalleRen.Rendering.FieldBrickBase VSplitContent(TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase sp)
  {
    // Content splitting for this brick is done by the VSplitInt override above, which does not
    // call this method.
    throw new System.InvalidOperationException();
  }
  
  protected internal override TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase VFindSplitPositionContent(double splitPosition, TalleRen.Rendering.RequestedSplitPosition rsp, TalleRen.Rendering.SplitContext splitContext)
  {
    // When there is no content or the cut falls at or below the content's bottom, the content is
    // not split; the null ChildPosition tells VSplitInt to move it whole.
    if (((this.Content == null) || TalleRen.Rendering.FloatComparison.GreaterOrEqual(splitPosition, this.Content.Bottom)))
      {
          return new FieldContainerBrick.ChildSplitPosition {
              ContentSplitPosition = splitPosition,
              ChildPosition = null
          };
    }
    TalleRen.Rendering.RequestedSplitPosition requestedPosition = new TalleRen.Rendering.RequestedSplitPosition();
    // The cut is translated into content coordinates, and the result is translated back below.
    // Example: a cut at 150 with Content.Y 10 requests 140; if the content answers 130,
    // ContentSplitPosition becomes 140.
    requestedPosition.Position = (splitPosition - this.Content.Y);
    requestedPosition.Break = rsp.Break;
    requestedPosition.AfterPosition = rsp.AfterPosition;
    if ((this.RenderObject.BordersSplitVertMode != C1.Document.BordersSplitMode.None))
      {
          // With repeated vertical borders, the bottom border is taken off AfterPosition so the
          // content leaves room for it.
          requestedPosition.AfterPosition = (requestedPosition.AfterPosition - this.BottomOffset);
    }
    TalleRen.Rendering.SplitPositionBase split = this.Content.VFindSplitPosition(requestedPosition, splitContext);
    if ((split == null))
      {
          // If the content refuses to split, this brick refuses as well.
          return null;
    }
    return new FieldContainerBrick.ChildSplitPosition {
              ContentSplitPosition = (split.Position + this.Content.Y),
              ChildPosition = split
          };
  }

  public override bool HasChildren
  {
    get
    {
      return (this.Content != null);
    }
  }
  
  public override System.Collections.Generic.IList<TalleRen.Rendering.BrickBase> Children
  {
    get
    {
      // A new one-element array is built on each call. Null is returned when there is no content,
      // which matches HasChildren being false.
      if ((this.Content != null))
              {
                  return new TalleRen.Rendering.BrickBase[] { 
                              this.Content};
      }
      return null;
    }
  }

  public override TalleRen.Rendering.BrickBase CreateSame()
  {
    return new FieldContainerBrick(this.Field);
  }
  
  public override void AssignFrom(TalleRen.Rendering.BrickBase source)
  {
    base.AssignFrom(source);
    FieldContainerBrick s = source as FieldContainerBrick;
    if ((s != null))
          {
              // The content is cloned rather than shared, so splitting the copy leaves the
              // source's content alone.
              this.Content = ((s.Content == null) ? null : ((ContentBrick)(s.Content.Clone())));
    }
  }
  
  public void ResizeContent(double availableWidth)
  {
    // This does nothing when there is no content.
    if ((this.Content == null))
      {
          return;
    }
    // The content width is the available width minus the field's bordered left and right margins.
    // Example: 300 with margins of 10 and 15 gives 275.
    C1.Interop.Thickness margins = this.Field.GetBorderedMargin();
    double fragmentAvail = ((availableWidth - margins.Left) 
                - margins.Right);
    this.Content.ApplyWidth(fragmentAvail);
  }
  
  public override void VBuildBreaks(TalleRen.FlexReport report, TalleRen.Rendering.Breaks breaks, double topParentHeight, double yOffset, double availTop, double availBottom)
  {
    // The field's own breaks are added first. The content's breaks follow, shifted by TopOffset
    // plus Content.Y, inside a band narrowed by the top and bottom offsets.
    base.VBuildBreaks(report, breaks, topParentHeight, yOffset, availTop, availBottom);
    if ((this.Content != null))
      {
          this.Content.VBuildBreaks(report, breaks, topParentHeight, (yOffset + (this.TopOffset + this.Content.Y)), (availTop + this.TopOffset), (availBottom - this.BottomOffset));
    }
  }
  
  /// <summary>Creates new instance with a content area and its render objects.</summary>
  /// <param name="field">Associated field.</param>
  /// <returns>New instance.</returns>
  public static FieldContainerBrick Create(TalleRen.FieldBase field)
  {
    // The protected constructor makes this the way to build a container from outside the class.
    // The single ContentBrick is added to the brick tree, the render object tree and the render
    // fragment tree together.
    FieldContainerBrick result = new FieldContainerBrick(field);
    result.MasterContext = new MasterReportContext(field.ParentReport.MasterReport);
    result.RenderObject = new C1.Document.RenderArea();
    result.RenderFragment = new C1.Document.RenderAreaFragment(((C1.Document.RenderArea)(result.RenderObject)));
    result.Content = ContentBrick.Create();
    result.Content.Parent = result;
    result.RenderObject.ChildObjects.Add(result.Content.RenderObject);
    result.RenderFragment.ChildFragments.Add(result.Content.RenderFragment);
    return result;
  }

  /// <summary>Split position for field content brick.</summary>
  private class ChildSplitPosition : TalleRen.Rendering.FieldBrickBase.FieldSplitPositionBase
  {
    
    /// <summary>
    /// A null value means the content moves whole; otherwise this is the content's own split
    /// position, in content coordinates.
    /// </summary>
    public TalleRen.Rendering.SplitPositionBase ChildPosition;
  }
}

/// <summary>Fragment brick for content area.</summary>
internal class ContentBrick : FlowContainerBrick
{
  
  
  /// <summary>
  /// These are the child bricks of the content area; AssignFrom refills them in place with this
  /// brick as owner.
  /// </summary>
  public readonly TalleRen.Rendering.BrickCollection<TalleRen.Rendering.BrickBase> Bricks;
  
  /// <summary>Initializes an instance of the ContentBrick class.</summary>
  protected ContentBrick()
  {
    this.Bricks = new TalleRen.Rendering.BrickCollection<TalleRen.Rendering.BrickBase>();
  }
  
  public override TalleRen.SplitBehavior SplitBehavior
  {
    get
    {
      // The cast requires the parent to be a FieldContainerBrick. Any other parent type throws
      // InvalidCastException, and a null parent throws NullReferenceException.
      return ((FieldContainerBrick)(this.Parent)).SplitVertBehavior;
    }
  }
  
  public override bool HasChildren
  {
    get
    {
      return (this.Bricks.Count > 0);
    }
  }
  
  public override System.Collections.Generic.IList<TalleRen.Rendering.BrickBase> Children
  {
    get
    {
      return this.Bricks;
    }
  }

  public override TalleRen.Rendering.BrickBase CreateSame()
  {
    return new ContentBrick();
  }
  
  public override void AssignFrom(TalleRen.Rendering.BrickBase source)
  {
    base.AssignFrom(source);
    ContentBrick s = source as ContentBrick;
    if ((s != null))
          {
              // The source's bricks are rebuilt under this brick instead of being shared.
              this.Bricks.AssignFrom(s.Bricks, this);
    }
  }
  
  /// <summary>Creates new instance and initializes RenderObject and RenderFragment.</summary>
  /// <returns>New instance.</returns>
  public static ContentBrick Create()
  {
    // This builds the paired RenderArea and RenderAreaFragment, which FieldContainerBrick.Create
    // then attaches to its own render trees.
    ContentBrick result = new ContentBrick();
    result.RenderObject = new C1.Document.RenderArea();
    result.RenderFragment = new C1.Document.RenderAreaFragment(result.RenderObject);
    return result;
  }
}

using System;
using TalleRen;
using TalleRen.Rendering;
using Utils = TalleRen.Legacy.Utils;
using C1.Document;
using C1.Document.Serialization;
using C1.Interop;
using System.ComponentModel;

namespace TalleRen
{
    public partial class Section : VisualReportObject
    {
        // constants for the bit flags used in this class
        const int sfVisible = 0x01;
        const int sfRepeat = 0x02;
        const int sfPrintAtPageBottom = 0x04;
        internal const int UseColumnLayoutFlag = 0x8;
        // constants for internal values
        const SectionTypeEnum sectTypeDflt = SectionTypeEnum.Undefined;
        const ForcePageBreakEnum forcePageBrkDflt = ForcePageBreakEnum.None;
        const SplitBehavior splitBehaviorDflt = SplitBehavior.KeepTogether;
        const AutoSizeBehavior autoHeightDflt = AutoSizeBehavior.CanGrow;
        const bool visibleDflt = true;
        const bool repeatDflt = false;
        const bool printAtBottomDflt = false;
        const bool useColumnLayoutDflt = true;

        /// <summary>
        /// The default bits are visible and column layout on, repeat and bottom printing off,
        /// matching the DefaultValue constants below.
        /// </summary>
        const int flags_default = sfVisible | UseColumnLayoutFlag;

        // internal values
        private SectionTypeEnum _type = sectTypeDflt;
        private int _flags = flags_default;
        private FlexReport _rpt;
        private SubSectionCollection _subsects;
        private SectionFieldFilter _fields;
        private AutoSizeBehavior _autoSizeBehavior = AutoSizeBehavior.CanGrow;
        private ForcePageBreakEnum _forcePageBreak = ForcePageBreakEnum.None;
        private double? _calculatedHeight;
        private string _scriptFormat;
        private string _scriptPrint;
        private SplitBehavior _splitBehavior = SplitBehavior.KeepTogether;

        // c'tor
        private Section()
        {
            _subsects = new SubSectionCollection(this);
            _fields = new SectionFieldFilter(this);
        }

        /// <summary>
        /// Internally creates section used by this report for the specified type.
        /// </summary>
        internal Section(FlexReport rpt, 
                         SectionTypeEnum type, 
                         string name, 
                         bool visible)
            : this()
        {
            _rpt = rpt;
            _type = type;
            Name = name;
            SetFlag(sfVisible, visible);

            // every section has at least one subsection
            var ss = new SubSection() { ParentSection = this };
            // Index 0 must always exist. Import, the Height getter and the Height setter all read
            // SubSections[0] without checking the count.
            _subsects.Items.Add(ss);
        }

        protected internal override void Import(XmlNodeWrapperBase node)
        {
            Name = Legacy.Utils.ReadString(node, "Name", null);
            _type = Legacy.Utils.ReadEnum(node, "Type", _type);

            // Older layouts describe a single block, so height, split and auto-height settings go
            // only to the first subsection.
            _subsects[0].Height = Legacy.Utils.ReadDouble(node, "Height", 0.0);
            _subsects[0].Name = _subsects.GetUniqueName();

            // A missing KeepTogether attribute counts as true. Only an explicit false lets the
            // section split.
            var keepTogether = Legacy.Utils.ReadBool(node, "KeepTogether", true);
            if (keepTogether)
            {
                _splitBehavior = SplitBehavior.KeepTogether;
            }
            else
            {
                _splitBehavior = SplitBehavior.SplitIfNeeded;
            }
            // The section-level value is copied into the first subsection so both levels agree
            // after an import.
            _subsects[0].SplitBehavior = _splitBehavior;

            // use bit-flags
            Legacy.Utils.ReadFlag(ref _flags, sfPrintAtPageBottom, node, "PrintAtPageBottom", false);
            // A missing Visible attribute leaves the section visible; missing PrintAtPageBottom
            // and Repeat attributes clear those bits.
            Legacy.Utils.ReadFlag(ref _flags, sfVisible, node, "Visible", true);

            _forcePageBreak = Legacy.Utils.ReadEnum(node, "ForcePageBreak", ForcePageBreakEnum.None);
            _autoSizeBehavior = Legacy.Utils.ReadAutoHeight(node, AutoSizeBehavior.CanGrow);
            // The imported auto-height is likewise mirrored into the first subsection.
            _subsects[0].AutoHeight = _autoSizeBehavior;

            ((C1SolidBrush)Background).SetColor(FlexReport.LegacyUtils.ReadColor(node, "BackColor", C1Colors.Transparent));
            Legacy.Utils.ReadFlag(ref _flags, sfRepeat, node, "Repeat", false);
            Tag = Legacy.Utils.ReadTag(node, "Tag", null);

            _scriptFormat = Legacy.Utils.ReadString(node, "OnFormat", null);
            _scriptPrint = Legacy.Utils.ReadString(node, "OnPrint", null);
        }

        /// <summary>
        /// All sections share one static table, so it must hold no per-instance state.
        /// </summary>
        protected override IC1PropsTable GetPropsTable()
        {
            return _propsTable;
        }

        // flag property accessors (and mutators... ;)
        private bool GetFlag(int nFlag)
        {
            return C1.Document.Utils.GetFlag(_flags, nFlag);
        }

        internal void SetFlag(int nFlag, bool val)
        {
            C1.Document.Utils.SetFlag(ref _flags, nFlag, val);
        }

        /// <summary>
        /// Returns a bare section; AssignFrom must follow before the copy is used.
        /// </summary>
        protected internal override ReportObject CreateSame()
        {
            return new Section();
        }

        protected internal override void BeforeRender()
        {
            base.BeforeRender();

            foreach (var subsect in _subsects)
            {
                subsect.BeforeRender();
            }
        }

        protected internal override void AfterRender()
        {
            base.AfterRender();

            foreach (var subsect in _subsects)
            {
                subsect.AfterRender();
            }
        }

        internal void PrecalculateFieldValues()
        {
            foreach (FieldBase fld in ParentReport.FieldList)
            {
                // Fields are matched by section type, so every field in the report is scanned on
                // each call.
                if (fld.Section == Type)
                    fld.PrecalculateValues();
            }
        }

        internal void ResetValues()
        {
            OutlineLabel.ResetValue();
            Bookmark.ResetValue();

            foreach (var subsect in _subsects)
                subsect.ResetRenderState();
        }

        internal void LayoutSection(bool keepTogether, bool updateObsoleteFieldProps = true)
        {
            ResetValues();

            // The StartSection event and the OnFormat script run before the cached text is
            // reset, so the values they set take part in the measurement.
            if (updateObsoleteFieldProps)
                ParentReport.FormatSection(this);
            foreach (FieldBase fld in ParentReport.FieldList)
            {
                if (fld.Section == Type)
                {
                    Field f = fld as Field;
                    if (f != null) f.ResetCachedText(keepTogether);
                }
            }
            // Setting the height to 0 rather than null makes Calculated true from here on. Only
            // visible subsections add to the total, so a section whose subsections are all hidden
            // measures just its border halves.
            _calculatedHeight = 0.0;
            foreach (var subsect in _subsects)
            {
                if (subsect.Visible)
                {
                    subsect.ArrangeFieldsForRender();
                    _calculatedHeight += subsect.RenderHeight;
                }
            }
            // Half of the top and bottom border widths is added to the height, since each border
            // straddles the section edge. For example, a top border of 2 and a bottom border of 4
            // add 1 + 2 = 3 to the summed subsection heights.
            _calculatedHeight += Border.Top.ActualWidth/2 + Border.Bottom.ActualWidth/2;
        }

        internal SectionBrick CreateBrick()
        {
            var rsec = new SectionBrick(this);
            rsec.SectionType = Type;
            rsec.SplitMode = SplitBehavior;
            rsec.Repeat = Repeat;
            rsec.PrintAtPageBottom = PrintAtPageBottom;
            // Report and page headers and footers never take part in the multi-column layout,
            // whatever UseColumnLayout says.
            if (_type == SectionTypeEnum.Footer || _type == SectionTypeEnum.Header || _type == SectionTypeEnum.PageFooter || _type == SectionTypeEnum.PageHeader)
            {
                rsec.ColumnMode = ColumnLayoutMode.None;
            }
            else if (UseColumnLayout)
            {
                // Down maps to Row; AcrossDown and Labels map to Col.
                rsec.ColumnMode = (ParentReport.Layout.ColumnLayout != ColumnLayoutEnum.Down ? ColumnLayoutMode.Col : ColumnLayoutMode.Row);
            }
            else
                rsec.ColumnMode = ColumnLayoutMode.None;

            rsec.RenderObject = new RenderArea();
            rsec.RenderObject.Tag = (int)Type;
            rsec.RenderFragment = new RenderAreaFragment(rsec.RenderObject);
            rsec.RenderObject.BordersSplitVertMode = BordersSplitVertMode;
            rsec.RenderObject.BordersSplitHorzMode = BordersSplitHorzMode;
            rsec.SetBorder(Border);
            // A repeated section drops a Before page break, but any other ForcePageBreak value
            // passes through unchanged. A non-repeated section always keeps its own value.
            rsec.ForcePageBreak = Repeat ? (_forcePageBreak  == ForcePageBreakEnum.Before ? ForcePageBreakEnum.None : _forcePageBreak) : _forcePageBreak;

            // create rendering subsections
            double y = 0;
            double w = 0;
            foreach (var subsect in _subsects)
            {
                if (subsect.Visible)
                {
                    var rss = subsect.CreateBrick(rsec);
                    rsec.SubSections.Add(rss);
                    // adjust y to the bottom
                    var bounds = rss.Bounds;
                    // Visible subsections are stacked top to bottom, each keeping its own size.
                    // For example, heights 1.0 and 0.5 are placed at y = 0 and y = 1.0, giving y =
                    // 1.5.
                    rss.Bounds = new Rect(0, y, bounds.Width, bounds.Height);
                    y += bounds.Height;
                    w = Math.Max(w, bounds.Width);
                }
            }
            foreach (var rss in rsec.SubSections)
            {
                // Every subsection is widened to the widest one, so the stacked blocks share one
                // right edge.
                rss.Width = w;
            }
            // The brick height is the stacked subsection heights plus the brick's top and bottom
            // offsets; the width is the widest subsection.
            rsec.Bounds = new Rect(0, 0, w, y + rsec.TopOffset + rsec.BottomOffset);
            rsec.Outline = OutlineInfo.Build(OutlineLabel, Name, OutlineParent);
            rsec.RenderObject.Bookmark = Bookmark.Value;

            return rsec;
        }

        // note: we only need to cache specific properties (we don't want to cache EVERYTHING, yuk...)
        internal void ApplyStyle(SectionBrick rsec)
        {
            // The style is built once from Border and Background and reused on every later call.
            if (m_StyleCache.Style == null)
            {
                StyleKey skey = new StyleKey();
                skey.Border = Border;
                skey.Background = Background;
                m_StyleCache.BuildStyle(skey);
            }
            // The shared style becomes a parent of the render object's style, so the object
            // inherits from it rather than owning a copy.
            rsec.RenderObject.Style.Parents = m_StyleCache.Style;

            // render the subsections
            foreach (SubSectionBrick rss in rsec.SubSections)
                rss.SubSection.ApplyRenderStyle(rss);

            // Source is cleared only after the subsections have rendered their styles.
            rsec.Source = null;
        }

        /// <summary>
        /// Calculates height of the section (including all sub sections), without 
        /// actually rendering the section.
        /// </summary>
        public void CalculateSize()
        {
            // Passes false twice: cached text is reset without keep-together handling, and
            // the StartSection event and the OnFormat script do not run.
            LayoutSection(false, false);
        }

        public override void AssignFrom(ReportObject source, bool assignName)
        {
            base.AssignFrom(source, assignName);
            var src = source as Section;
            if (src != null)
            {
                _forcePageBreak = src._forcePageBreak;
                // All flag bits, visibility included, are copied as one value. Type and the parent
                // report are not copied here.
                _flags = src._flags;
                _scriptFormat = src._scriptFormat;
                _scriptPrint = src._scriptPrint;
                _splitBehavior = src._splitBehavior;
                _autoSizeBehavior = src._autoSizeBehavior;

                // Subsections are copied through the collection, not shared with the source.
                _subsects.AssignItems(src._subsects);
            }
        }

        #region ** overrides

        public override FlexReport ParentReport
        {
            get { return _rpt; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            set { _rpt = value; }
        }

        public override string Name
        {
            get { return base.Name; }
            set 
            {    
                base.Name = value;
            }
        }

        #endregion

        #region ** object model

        /// <summary>
        /// Gets or sets the type of this <see cref="Section"/> object.
        /// </summary>
        [Browsable(false)]
        public SectionTypeEnum Type
        {
            get { return _type; }
            internal set { _type = value; }
        }

        /// <summary>
        /// Gets a <see cref="FieldCollection"/> -- the list of all fields in this Section.
        /// </summary>
        [Browsable(false)]
        public FieldCollection Fields
        {
            get { return _fields; }
        }

        /// <summary>
        /// Gets a <see cref="SubSectionCollection"/> -- the list of all subsections 
        /// contained in this Section.
        /// </summary>
        [Browsable(false)]
        public SubSectionCollection SubSections
        {
            get { return _subsects; }
        }

        /// <summary>
        /// Gets or sets whether the section will be rendered.
        /// </summary>
        [DefaultValue(visibleDflt)]
        [C1Category("Behavior")]
        [C1Description("Section.Visible", "Specifies whether the section will be rendered in the report.")]
        public bool Visible
        {
            get { return GetFlag(sfVisible); }
            set
            {
                // Setting an equal value returns early and raises no change notification. The
                // other setters follow the same rule.
                if (Visible == value)
                    return;

                SetFlag(sfVisible, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the height of the section.
        /// </summary>
        [Browsable(false)]
        public double Height
        {
            get
            {
                // The height is the plain sum of the stored subsection heights; it ignores
                // visibility and auto-sizing.
                var h = SubSections[0].Height;

                for (int i = 1; i < _subsects.Count; i++)
                    h += SubSections[i].Height;

                return h;
            }
            set
            {
                // setting the height of the section is only possible if
                // the section has only one subsection
                if (SubSections.Count > 1)
                    throw new Exception(Strings.SectionHeightCanNotBeSet);

                SubSections[0].Height = value;
            }
        }

        /// <summary>
        /// Determines how the height of the section changes depending on 
        /// its content.
        /// </summary>
        /// <remarks>
        /// If the section has more than one subsection, this property
        /// is ignored and the height of the section is exactly the
        /// same as returned by the <see cref="Height"/> property.
        /// </remarks>
        [DefaultValue(AutoSizeBehavior.CanGrow)]
        [C1Category("Layout")]
        [C1Description("Section.AutoHeight", "Determines how the height of the section changes depending on its content.")]
        public AutoSizeBehavior AutoHeight
        {
            get { return _autoSizeBehavior; }
            set
            {
                if (_autoSizeBehavior == value)
                    return;

                _autoSizeBehavior = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether the section can grow from its height.
        /// </summary>
        [Browsable(false), Obsolete("Use AutoHeight instead.")]
        public bool CanGrow
        {
            // This reads only the CanGrow bit of AutoHeight; the other bits are left alone.
            get { return (AutoHeight & AutoSizeBehavior.CanGrow) != 0; }
            set
            {
                // Sets or clears only the CanGrow bit, so a CanShrink setting survives.
                if (value)
                    AutoHeight |= AutoSizeBehavior.CanGrow;
                else
                    AutoHeight &= ~AutoSizeBehavior.CanGrow;
            }
        }

        /// <summary>
        /// Gets or sets whether the section can shrink from its height.
        /// </summary>
        [Browsable(false), Obsolete("Use AutoHeight instead.")]
        public bool CanShrink
        {
            get { return (AutoHeight & AutoSizeBehavior.CanShrink) != 0; }
            set
            {
                // Sets or clears only the CanShrink bit, so a CanGrow setting survives.
                if (value)
                    AutoHeight |= AutoSizeBehavior.CanShrink;
                else
                    AutoHeight &= ~AutoSizeBehavior.CanShrink;
            }
        }

        /// <summary>
        /// Gets or sets whether the section should try to stay on the same page 
        /// when it is all being printed (<b>True</b>), or whether it can be 
        /// split between pages (<b>False</b>).
        /// </summary>
        /// <seealso cref="SplitBehavior"/>
        [Browsable(false), Obsolete("Use SplitBehavior instead.")]
        public bool KeepTogether
        {
            // KeepTogetherPreventOrphans reads as false here, even though it also tries to keep
            // the section together.
            get { return _splitBehavior == SplitBehavior.KeepTogether; }
            set
            {
                // True maps to KeepTogether and false to SplitIfNeeded, so writing through this
                // property loses KeepTogetherPreventOrphans.
                SplitBehavior = value ? SplitBehavior.KeepTogether : SplitBehavior.SplitIfNeeded;
            }
        }

        /// <summary>
        /// Gets or sets whether the section may split between page barriers.
        /// </summary>
        /// <remarks>
        /// There are three possible values (<see cref="TalleRen.SplitBehavior"/>):
        ///  - <see cref="TalleRen.SplitBehavior.KeepTogether"/> - default value; section will try to 
        /// stay on the same page when it is all being printed.<br/>
        ///  - <see cref="TalleRen.SplitBehavior.SplitIfNeeded"/> - It never tries to stay together, 
        /// so there is no possible backtracking and bad space filling issue.<br/>
        ///  - <see cref="TalleRen.SplitBehavior.KeepTogetherPreventOrphans"/> - 
        /// tries to keep together but prevents widows and orphans when the section is split between pages.<br/>
        /// </remarks>
        [DefaultValue(SplitBehavior.KeepTogether)]
        [C1Category("Behavior")]
        [C1Description("Section.SplitBehavior", "Determines how the section behaves when it is too high to fit in the vertical space available on the current page.")]
        public SplitBehavior SplitBehavior
        {
            get { return _splitBehavior; }
            set
            {
                if (_splitBehavior == value)
                    return;

                _splitBehavior = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether a page break will be inserted before or/and after the section.
        /// </summary>
        [DefaultValue(ForcePageBreakEnum.None)]
        [C1Category("Behavior")]
        [C1Description("Section.ForcePageBreak", "Determines whether page breaks should be inserted before and/or after the section.")]
        public ForcePageBreakEnum ForcePageBreak
        {
            get { return _forcePageBreak; }
            set
            {
                if (_forcePageBreak == value)
                    return;

                _forcePageBreak = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether a header and footer section should repeat at the top and 
        /// bottom of each page.
        /// </summary>
        /// <remarks>
        /// For this property to take effect on a group header or group footer section, 
        /// you must right click on the section and select <b>Repeat</b> on the context 
        /// menu, or set the report's <see cref="FlexReport">RepeatGroupHeaders</see> or 
        /// <see cref="FlexReport">RepeatGroupFooters</see> property to <b>True</b>.
        /// Once a group header or group footer section has been set to repeat the following
        /// will occur:
        ///<list type="bullet">
        ///<item><description>When a page break occurs within the group, an "empty" group header or group footer
        /// is placed in the normal footer or header position.
        /// </description></item>
        ///<item><description>There is no minimum height restriction on the repeat group header and footer 
        /// sections, so you can visually merge multiple sections at the top and bottom of 
        /// the page, for example, to make it look like the group hierarchy is displayed 
        /// successively without any page breaks.
        /// </description></item>
        ///<item><description>If controls within the repeated group headers and footers have expressions or 
        /// pseudo-tags in their <see cref="Label.Text">Text</see> or 
        /// <see cref="Field.DataField">DataField</see> properties,
        /// the expressions or pseudo-tags will be reevaluated.  So the repeated group header will show the 
        /// value for the last printed record.  The repeated group footer will show values 
        /// for the first printed record on the new page.
        /// </description></item>
        ///</list>
        /// This property does not apply if the section is defined to <see cref="Section.UseColumnLayout">
        /// UseColumnLayout</see>.
        /// </remarks>
        [DefaultValue(repeatDflt)]
        [C1Category("Layout")]
        [C1Description("Section.Repeat", "Determines whether the section is repeated at the top or bottom of each page (for GroupHeader, GroupFooter and ReportFooter sections only).")]
        public bool Repeat
        {
            get { return GetFlag(sfRepeat); }
            set
            {
                if (Repeat == value)
                    return;

                SetFlag(sfRepeat, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether the section should be printed on the bottom of 
        /// each page.
        /// </summary>
        /// <remarks>
        /// This is useful for summary or other information that should
        /// always be printed in a fixed location at the bottom of the page.
        /// </remarks>
        [DefaultValue(printAtBottomDflt)]
        [C1Category("Layout")]
        [C1Description("Section.PrintAtPageBottom", "Determines whether the section prints at the bottom of each page immediately above the page footer (for master report only).")]
        public bool PrintAtPageBottom
        {
            get { return GetFlag(sfPrintAtPageBottom); }
            set
            {
                if (PrintAtPageBottom == value)
                    return;

                SetFlag(sfPrintAtPageBottom, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether the section should take advantage of the 
        /// multi-column page layout offered by <see cref="FlexReport"/> 
        /// (<see cref="FlexReport.Layout"/> property).
        /// </summary>
        /// <remarks>
        /// This property can be changed from <b>True</b> to <b>False</b> 
        /// only in cases where a report has multiple group levels.
        /// </remarks>
        [DefaultValue(useColumnLayoutDflt)]
        [C1Category("Layout")]
        [C1Description("Section.UseColumnLayout", "Determines whether the section uses column layout defined by Layout.Columns and Layout.ColumnLayout properties (for group and detail sections of master report only).")]
        public bool UseColumnLayout
        {
            get { return GetFlag(UseColumnLayoutFlag); }
            set
            {
                if (UseColumnLayout == value)
                    return;

                SetFlag(UseColumnLayoutFlag, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets VBscript code executed before the section is 
        /// formatted.
        /// </summary>
        [DefaultValue(null)]
        [C1Category("Script")]
        [C1Description("Section.OnFormat", "The VBScript code executed before the section is formatted.")]
        public string OnFormat
        {
            get { return _scriptFormat; }
            set
            {
                if (_scriptFormat == value)
                    return;
                
                _scriptFormat = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets VBscript code executed before the section is 
        /// printed (after it is formatted).
        /// </summary>
        [DefaultValue(null)]
        [C1Category("Script")]
        [C1Description("Section.OnPrint", "The VBScript code executed before the section is printed (after it is formatted).")]
        public string OnPrint
        {
            get { return _scriptPrint; }
            set
            {
                if (_scriptPrint == value)
                    return;

                _scriptPrint = value;
                OnPropertyChanged();
            }
        }

        [Browsable(false)]
        public bool Calculated
        {
            // True after any LayoutSection call, including CalculateSize outside rendering.
            get { return _calculatedHeight.HasValue; }
        }

        [Browsable(false)]
        public double RenderHeight
        {
            get
            {
                var mr = ParentReport?.MasterReport;
                // Outside a master report's rendering states this returns -1, even if a height has
                // already been calculated.
                if (mr == null || (mr.BusyState != C1DocumentSourceBusyState.Rendering && mr.BusyState != C1DocumentSourceBusyState.RenderingToMetafile))
                    return -1;

                // Returns -1 when LayoutSection has not run yet.
                if (!_calculatedHeight.HasValue)
                    return -1;

                return _calculatedHeight.Value;
            }
        }
        #endregion

        // ------------------------------------------------------------
        #region ** serialization
        // Records the description of the items to serialize
        private static readonly SectionPropsTable _propsTable = new SectionPropsTable();

        // This class records the description of the items to serialize/deserialize
        private class SectionPropsTable : VisualReportObject.PropsTable<Section>
        {
            // names used to serialize these items
            const string tagSubSects = "SubSections";

            const string tagType = "Type";
            const string tagForcePageBreak = "ForcePageBreak";
            const string tagKeepTogether = "gKeepTogether";
            const string tagVisible = "Visible";
            const string tagRepeat = "Repeat";
            const string tagPrintAtPageBottom = "PrintAtPageBottom";
            const string tagAutoHeight = "AutoHeight";
            const string tagOnFormat = "OnFormat";
            const string tagOnPrint = "OnPrint";
            const string tagSplitBehavior = "SplitBehavior";
            const string tagUseColumnLayout = "UseColumnLayout";

            public SectionPropsTable()
            {
                // register all item to be serialized...
                RegisterProp(
                    tagSubSects, (w, o) => w.WriteCollection(tagSubSects, o._subsects, false, false, false, true),
                    (r, o) => r.ReadCollection(o._subsects, null));
                // Enum values are written only when they differ from the default given here.
                RegisterProp(
                    tagType, (w, o) => w.WriteEnum(tagType, o._type, SectionTypeEnum.Undefined),
                    (r, o) => o._type = r.ReadEnum<SectionTypeEnum>());
                RegisterProp(
                    tagForcePageBreak, (w, o) => w.WriteEnum(tagForcePageBreak, o._forcePageBreak, ForcePageBreakEnum.None),
                    (r, o) => o._forcePageBreak = r.ReadEnum<ForcePageBreakEnum>());
                RegisterProp(
                    tagSplitBehavior, (w, o) => w.WriteEnum(tagSplitBehavior, o._splitBehavior, SplitBehavior.KeepTogether),
                    (r, o) => o._splitBehavior = r.ReadEnum<SplitBehavior>());
                // Flag values are written only when they differ from their defaults, and are read
                // back straight into the matching bits of _flags.
                RegisterProp(
                    tagVisible, (w, o) => w.WriteBool(tagVisible, o.Visible, true),
                    (r, o) => r.ReadFlag(ref o._flags, sfVisible));
                RegisterProp(
                    tagRepeat, (w, o) => w.WriteBool(tagRepeat, o.Repeat, false),
                    (r, o) => r.ReadFlag(ref o._flags, sfRepeat));
                RegisterProp(
                    tagPrintAtPageBottom, (w, o) => w.WriteBool(tagPrintAtPageBottom, o.PrintAtPageBottom, false),
                    (r, o) => r.ReadFlag(ref o._flags, sfPrintAtPageBottom));
                RegisterProp(
                    tagUseColumnLayout, (w, o) => w.WriteBool(tagUseColumnLayout, o.UseColumnLayout, true),
                    (r, o) => r.ReadFlag(ref o._flags, UseColumnLayoutFlag));
                RegisterProp(
                    tagAutoHeight, (w, o) => w.WriteEnum(tagAutoHeight, o._autoSizeBehavior, AutoSizeBehavior.CanGrow),
                    (r, o) => o._autoSizeBehavior = r.ReadEnum<AutoSizeBehavior>());
                // Null and empty scripts are not written, so both read back as the field's initial
                // null.
                RegisterProp(
                    tagOnFormat, (w, o) => w.WriteIfNotNullOrEmpty(tagOnFormat, o._scriptFormat),
                    (r, o) => o._scriptFormat = r.ReadString());
                RegisterProp(
                    tagOnPrint, (w, o) => w.WriteIfNotNullOrEmpty(tagOnPrint, o._scriptPrint),
                    (r, o) => o._scriptPrint = r.ReadString());
            }
        }
        #endregion
    }
}

/*
 * Holds a report's page geometry in twips: detail width, margins, column count and flow, paper
 * size, orientation, header and footer visibility, and label spacing. The property setters check
 * the value, store it, clear the cached page size where it affects paper dimensions, and notify
 * the owning report. PageSize and GetPageSettings both derive the final paper width, height and
 * landscape flag through CalcPaperSettings, and LoadFromPageSettings maps page settings back into
 * the fields. Persistence uses a static table of named writer and reader pairs, plus a legacy XML
 * reader that also fills the report's watermark. AssignFrom, Reset and the loaders write fields
 * directly, so they raise no change notification.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using TalleRen;
using C1.Interop;

using C1.Util;
using System.Globalization;
using C1.Document.Serialization;
using System.Drawing.Imaging;
using C1.Document;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace TalleRen
{
    /// <summary>
    /// Defines the layout and margins for a report. This includes the width of the report, the margins,
    /// the orientation, the paper size, and other page layout settings.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DefaultProperty("Width")]
    public class Layout : IC1Serializable
    {
        /// <summary>
        /// One table is shared by every Layout instance; its constructor registers the property
        /// handlers once, and Serialize and Deserialize pass the instance in.
        /// </summary>
        static readonly LayoutPropsTable _propsTable = new LayoutPropsTable();
        /// <summary>
        /// At 1440 twips per inch, 9360 twips is 6.5 inches; adding two default margins gives 9360
        /// + 1440 + 1440 = 12240, which equals the 8.5-inch width GetDefaultPaperSize sets first.
        /// </summary>
        const double _kDefaultWidth = 9360;
        /// <summary>
        /// Each margin defaults to 1440 twips, which is one inch.
        /// </summary>
        const double _kDefaultMargin = 1 * 1440;
        const int _kDefaultColumns = 1;
        const ColumnLayoutEnum _kDefaultColumnLayout = ColumnLayoutEnum.Down;
        const OrientationEnum _kDefaultOrientation = OrientationEnum.Auto;
        /// <summary>
        /// Custom together with CustomWidth and CustomHeight at 0 makes CalcPaperSettings keep the
        /// dimensions that GetDefaultPaperSize produced.
        /// </summary>
        const C1.Document.C1PaperSize _kDefaultPaperSize = C1.Document.C1PaperSize.Custom;
        const HdrFtrEnum _kPageHeaderDefault = HdrFtrEnum.AllPages;
        const HdrFtrEnum _kPageFooterDefault = HdrFtrEnum.AllPages;
        /// <summary>
        /// The watermark defaults are used only by ReadLegacyXml, which writes them into the
        /// report's Watermark when the legacy XML lacks the matching entries.
        /// </summary>
        const PictureShowEnum _kWatermarkVisibilityDefault = PictureShowEnum.AllPages;
        const PictureAlignEnum _kWatermarkAlignmentDefault = PictureAlignEnum.CenterMiddle;
        const PictureScaleEnum _kWatermarkScalingDefault = PictureScaleEnum.Clip;
        const double _kLabelSpacingDefault = 0;
        const double _kLabelSpacingYDefault = 0;
        const bool _kWatermarkRightToLeftDefault = false;


        #region object model

        /// <summary>
        /// Owning report; it receives change notifications and supplies BehaviorOptions and the
        /// Watermark that the legacy reader fills. AssignFrom does not copy it, so a copied layout
        /// stays tied to its own report.
        /// </summary>
        private FlexReport _rpt;
        /// <summary>
        /// These fields start at their type's zero value, not at the named constants; Reset assigns
        /// the constants explicitly.
        /// </summary>
        private OrientationEnum _orientation;
        private ColumnLayoutEnum _columnLayout;
        private C1.Document.C1PaperSize _paperSize;
        private HdrFtrEnum _headerVisibility;
        private HdrFtrEnum _footerVisibility;
        private double _customWidth;
        private double _customHeight;
        private double _labelSpacingX;
        private double _labelSpacingY;
        /// <summary>
        /// Cached result of CalcPageSize; null means it must be recomputed on the next PageSize
        /// read.
        /// </summary>
        private Size? _pageSize;
        /// <summary>
        /// These fields are initialised to the same constants Reset uses.
        /// </summary>
        private double _width = _kDefaultWidth;
        private double _marginLeft = _kDefaultMargin;
        private double _marginTop = _kDefaultMargin;
        private double _marginRight = _kDefaultMargin;
        private double _marginBottom = _kDefaultMargin;
        private int _columns = _kDefaultColumns;

        /// <summary>
        /// Initializes a new instance of the <see cref="Layout"/> class.
        /// </summary>
        /// <param name="rpt">The report object.</param>
        internal Layout(FlexReport rpt)
        {
            _rpt = rpt;
        }

        internal bool ShouldSerialize()
        {
            // Compares all fifteen persisted settings with their defaults, the custom sizes and
            // label spacings against 0, and returns true as soon as one differs; the cached page
            // size is not considered.
            return _width != _kDefaultWidth || _marginLeft != _kDefaultMargin || _marginTop != _kDefaultMargin ||
                _marginRight != _kDefaultMargin || _marginBottom != _kDefaultMargin ||
                _orientation != _kDefaultOrientation || _columns != _kDefaultColumns || _columnLayout != _kDefaultColumnLayout ||
                _paperSize != _kDefaultPaperSize || _headerVisibility != _kPageHeaderDefault || _footerVisibility != _kPageFooterDefault ||
                _customWidth != 0 || _customHeight != 0 || _labelSpacingX != 0 || _labelSpacingY != 0;
        }

        private void GetDefaultPaperSize(out double customWidth, out double customHeight)
        {
            // 8.5 × 1440 = 12240 and 11 × 1440 = 15840 twips.
            customWidth = Unit.Convert(8.5, UnitTypeEnum.Inch, UnitTypeEnum.Twip);
            customHeight = Unit.Convert(11, UnitTypeEnum.Inch, UnitTypeEnum.Twip);

            string Country;
            Country = (new System.Text.StringBuilder (500).ToString());

            // Every branch below assigns both outputs, so the pair chosen by the switch replaces
            // the values set above.
            switch (Country)
            {
                case "USA":
                case "CAN":
                case "US":
                case "CA":
                case "1":
                    customWidth = Unit.Convert(8.5, UnitTypeEnum.Inch, UnitTypeEnum.Twip);
                    customHeight = Unit.Convert(11, UnitTypeEnum.Inch, UnitTypeEnum.Twip);
                    break;

                // This branch gives the same 8.5 by 11 inch size as the first group and the
                // default.
                case "5":
                    customWidth = Unit.Convert(8.5, UnitTypeEnum.Inch, UnitTypeEnum.Twip);
                    customHeight = Unit.Convert(11, UnitTypeEnum.Inch, UnitTypeEnum.Twip);
                    break;

                case "8":
                    // 297 by 420 mm converts to about 16838 by 23811 twips (mm / 25.4 × 1440).
                    customWidth = Unit.Convert(297, UnitTypeEnum.Mm, UnitTypeEnum.Twip);
                    customHeight = Unit.Convert(420, UnitTypeEnum.Mm, UnitTypeEnum.Twip);
                    break;

                case "9":
                    // 210 by 297 mm converts to about 11906 by 16838 twips.
                    customWidth = Unit.Convert(210, UnitTypeEnum.Mm, UnitTypeEnum.Twip);
                    customHeight = Unit.Convert(297, UnitTypeEnum.Mm, UnitTypeEnum.Twip);
                    break;
                default:
                    customWidth = Unit.Convert(8.5, UnitTypeEnum.Inch, UnitTypeEnum.Twip);
                    customHeight = Unit.Convert(11, UnitTypeEnum.Inch, UnitTypeEnum.Twip);
                    break;

            }
        }

        static string AbsoluteSizeToString(double value)
        {
            // Metric regions get whole millimetres, others inches with two decimals; for example
            // 9360 twips gives "165mm" (165.1 rounded) or "6.50in". string.Format uses the current
            // culture, so the decimal separator follows it.
            if (System.Globalization.RegionInfo.CurrentRegion.IsMetric)
            {
                return string.Format("{0:0}mm", Unit.Convert(value, UnitTypeEnum.Twip, UnitTypeEnum.Mm));
            }
            else
            {
                return string.Format("{0:0.00}in", Unit.Convert(value, UnitTypeEnum.Twip, UnitTypeEnum.Inch));
            }
        }

        void OnChanged()
        {
            // Every setter that changes a value ends here, so the report learns about each edit of
            // its definition.
            _rpt.OnReportDefinitionChanged();
        }

        // returns paper size and settings for the current settings
        void CalcPaperSettings(out double customWidth, out double customHeight, out C1.Document.C1PaperSize paperSize, out bool landscape)
        {
            // Starts from the default size, then replaces it with a named paper's size or the
            // custom size when one applies. It then chooses landscape and swaps width and height
            // if needed, so the outputs describe the page as it is printed. PageSize and
            // GetPageSettings both rely on this method.
            GetDefaultPaperSize(out customWidth, out customHeight);
            C1.Document.C1PaperSizeConverter.Paper p;
            // A named size that FindPaper cannot resolve is reported as Custom, and the default
            // dimensions stay in place.
            if (_paperSize != C1.Document.C1PaperSize.Custom)
            {
                // use named paper size
                p = C1.Document.C1PaperSizeConverter.PaperSizes.FindPaper(_paperSize);
                if (p != null)
                {
                    customWidth = p.Width.Convert(UnitTypeEnum.Twip);
                    customHeight = p.Height.Convert(UnitTypeEnum.Twip);
                    paperSize = p.Size;
                }
                else
                {
                    paperSize = C1.Document.C1PaperSize.Custom;
                }
            }
            else
            {
                // use custom paper size, or printer default if paper size not specified
                paperSize = C1.Document.C1PaperSize.Custom;
                // Both custom dimensions must be positive; a zero or negative value in either one
                // keeps the default dimensions.
                if (CustomWidth > 0 && CustomHeight > 0)
                {
                    customWidth = CustomWidth;
                    customHeight = CustomHeight;
                }
                else if (_rpt.BehaviorOptions.UseDefaultPrinterPaperSize)
                {
                    // use default printer paper size
                }
            }
            landscape = false;
            // Auto compares the total content width, detail width times columns plus both margins,
            // with the paper, allowing 700 twips of slack.
            switch (this._orientation)
            {
                case OrientationEnum.Auto:
                    // auto-detect: swap width/height to ensure fit on page    
                    double width = (_width * _columns) + _marginLeft + _marginRight;
                    // Example: portrait paper 12240 × 15840 with two 9360-twip columns gives 18720
                    // + 2880 = 21600, which exceeds 12240 + 700, so landscape is chosen. With the
                    // defaults, 12240 does not exceed 12940, so the page stays portrait.
                    if (width > customWidth + 700 && customHeight > customWidth)
                        landscape = true;
                    // Handles paper whose stored width is greater than its height. If the content
                    // fits within the height plus 700 (for example 12240 < 15840 + 700), landscape
                    // is set, and the swap below makes the page tall.
                    if (width < customHeight + 700 && customHeight < customWidth)
                        landscape = true;
                    break;
                case OrientationEnum.Portrait:
                default:
                    break;
                case OrientationEnum.Landscape:
                    landscape = true;
                    break;
            }
            // After the swap, customWidth and customHeight are the printed page's dimensions, and
            // landscape records that they were exchanged.
            if (landscape)
                C1.Document.Utils.Swap(ref customWidth, ref customHeight);
        }

        /// <summary>
        /// Keeps only the final, already swapped width and height in the cache; the paper size and
        /// landscape flag are dropped.
        /// </summary>
        private void CalcPageSize()
        {
            double width, height;
            C1.Document.C1PaperSize paperSize;
            bool landscape;
            CalcPaperSettings(out width, out height, out paperSize, out landscape);
            _pageSize = new Size(width, height);
        }

        // Force recalculation of page size, e.g. after CustomWidth or 
        // CustomHeight changed.
        internal void InvalidatePageSize()
        {
            // Clearing the cache is enough, because PageSize recomputes on its next read.
            this._pageSize = null;
        }

        /// <summary>
        /// Gets the current paper settings as a <see cref="C1PageSettings"/> object.
        /// </summary>
        /// <param name="C1PageSettings">Optional <see cref="C1PageSettings"/> object to copy the settings to.</param>
        /// <returns><see cref="C1PageSettings"/>.</returns>
        public C1.Document.C1PageSettings GetPageSettings(C1.Document.C1PageSettings C1PageSettings = null)
        {
            // explictly specify all properties to not rely on printer driver defaults in case CustomWidth or CustomHeight are set to 0
            double width, height;
            C1.Document.C1PaperSize paperSize;
            bool landscape;
            // Width and Height come out of CalcPaperSettings after the landscape swap, and
            // Landscape records whether that swap happened. The margins are copied as stored,
            // since the swap does not affect them.
            CalcPaperSettings(out width, out height, out paperSize, out landscape);
            // When the caller passes an object, it is filled in place and returned; otherwise a
            // new one is made.
            C1.Document.C1PageSettings ret = C1PageSettings ?? new C1.Document.C1PageSettings();
            ret.Width = new C1.Document.Unit(width, UnitTypeEnum.Twip);
            ret.Height = new C1.Document.Unit(height, UnitTypeEnum.Twip);
            ret.PaperSize = paperSize;
            ret.Landscape = landscape;
            ret.LeftMargin = new C1.Document.Unit(MarginLeft, UnitTypeEnum.Twip);
            ret.TopMargin = new C1.Document.Unit(MarginTop, UnitTypeEnum.Twip);
            ret.RightMargin = new C1.Document.Unit(MarginRight, UnitTypeEnum.Twip);
            ret.BottomMargin = new C1.Document.Unit(MarginBottom, UnitTypeEnum.Twip);
            return ret;
        }

        /// <summary>
        /// Writes fields directly, without the setters, so there is no validation and no OnChanged.
        /// It is the reverse of GetPageSettings.
        /// </summary>
        internal void LoadFromPageSettings(C1.Document.C1PageSettings value)
        {
            // copy all properties to avoid deserialization from resetting any properties (defaulting to printer prefs)
            this._marginLeft = value.LeftMargin.Convert(UnitTypeEnum.Twip);
            this._marginTop = value.TopMargin.Convert(UnitTypeEnum.Twip);
            this._marginRight = value.RightMargin.Convert(UnitTypeEnum.Twip);
            this._marginBottom = value.BottomMargin.Convert(UnitTypeEnum.Twip);
            // The paper size is stored as given, even if it is a named size.
            this._paperSize = value.PaperSize;
            // A landscape custom page arrives with its dimensions swapped, and swapping back
            // stores them unswapped. Example: 15840 × 12240 landscape is stored as 12240 × 15840
            // with Orientation Landscape, and CalcPaperSettings swaps it again.
            if (value.PaperSize == C1.Document.C1PaperSize.Custom)
            {
                this._customWidth = value.Width.Convert(UnitTypeEnum.Twip);
                this._customHeight = value.Height.Convert(UnitTypeEnum.Twip);
                if (value.Landscape)
                    C1.Document.Utils.Swap(ref this._customWidth, ref this._customHeight);
            }
            else
            {
                // With a named paper, the custom dimensions are zeroed and the size comes from the
                // paper table.
                this._customWidth = 0;
                this._customHeight = 0;
            }
            // Only Landscape or Portrait can result, so a previous Auto orientation is replaced.
            this._orientation = value.Landscape ? OrientationEnum.Landscape : OrientationEnum.Portrait;
            // The cache is cleared because the paper, margins or orientation may all have changed.
            this._pageSize = null;
        }

        /// <summary>
        /// Gets the size of the page with current layout settings.
        /// </summary>
        [Browsable(false)]
        public Size PageSize
        {
            get
            {
                // Computed lazily on the first read after any invalidation, then served from the
                // cache.
                if (_pageSize == null)
                {
                    CalcPageSize();
                }
                return _pageSize.Value;
            }
        }

        /// <summary>
        /// Gets or sets the width of the Detail section, in twips.
        /// </summary>
        /// <remarks>
        /// In multi-column reports, header and footer sections span all columns, so their width is this value times columns.
        /// </remarks>
        [DefaultValue(_kDefaultWidth)]
        [C1Description("Layout.Width", "The width of the Detail section, in twips. (In multi-column reports, header and footer sections span all columns, so their width is this value times columns.)")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [TypeConverter(typeof(TalleRen.Design.PageUnitConverter))]
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                // Negative widths are clamped to 0 here, whereas the margin setters throw for
                // negative values.
                if (value < 0)
                    value = 0;
                // Setting the same value returns early, so no invalidation or change notification
                // happens.
                if (_width == value)
                    return;
                _width = value;
                // Width feeds the Auto orientation test in CalcPaperSettings, so the cached page
                // size can become stale.
                InvalidatePageSize();
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets the left page margin, in twips.
        /// </summary>
        [DefaultValue(_kDefaultMargin)]
        [C1Description("Layout.MarginLeft", "The left page margin, in twips.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [TypeConverter(typeof(TalleRen.Design.PageUnitConverter))]
        public double MarginLeft
        {
            get
            {
                return _marginLeft;
            }
            set
            {
                // Negative margins are rejected with an exception and the field keeps its old
                // value; zero is allowed.
                if (value < 0)
                    throw new ArgumentException(Strings.MarginsCannotBeNegative);
                if (_marginLeft == value)
                    return;
                _marginLeft = value;
                // Margins enter the Auto orientation width, so the cache is cleared.
                InvalidatePageSize();
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets the right page margin, in twips.
        /// </summary>
        [DefaultValue(_kDefaultMargin)]
        [C1Description("Layout.MarginRight", "The right page margin, in twips.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [TypeConverter(typeof(TalleRen.Design.PageUnitConverter))]
        public double MarginRight
        {
            get
            {
                return _marginRight;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentException(Strings.MarginsCannotBeNegative);
                if (_marginRight == value)
                    return;
                _marginRight = value;
                InvalidatePageSize();
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets the top page margin, in twips.
        /// </summary>
        [DefaultValue(_kDefaultMargin)]
        [C1Description("Layout.MarginTop", "The top page margin, in twips.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [TypeConverter(typeof(TalleRen.Design.PageUnitConverter))]
        public double MarginTop
        {
            get { return _marginTop; }
            set
            {
                if (value < 0)
                    throw new ArgumentException(Strings.MarginsCannotBeNegative);
                if (_marginTop == value)
                    return;
                _marginTop = value;
                InvalidatePageSize();
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets the bottom page margin, in twips.
        /// </summary>
        [DefaultValue(_kDefaultMargin)]
        [C1Description("Layout.MarginBottom", "The bottom page margin, in twips.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [TypeConverter(typeof(TalleRen.Design.PageUnitConverter))]
        public double MarginBottom
        {
            get
            {
                return _marginBottom;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentException(Strings.MarginsCannotBeNegative);
                if (_marginBottom == value)
                    return;
                _marginBottom = value;
                InvalidatePageSize();
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets number of detail columns.
        /// </summary>
        [DefaultValue(_kDefaultColumns)]
        [C1Description("Layout.Columns", "The number of detail columns.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int Columns
        {
            get
            {
                return _columns;
            }
            set
            {
                // Zero or fewer columns throws; at least one column is always stored through this
                // setter.
                if (value <= 0)
                    throw new ArgumentException(Strings.InvalidColumnCount);
                if (_columns == value)
                    return;
                _columns = value;
                // The column count multiplies the width in the Auto orientation test, so the page
                // size can change.
                InvalidatePageSize();
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets the layout for the columns (down or across).
        /// </summary>
        [DefaultValue(_kDefaultColumnLayout)]
        [C1Description("Layout.ColumnLayout", "The layout for the columns (down or across).")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public ColumnLayoutEnum ColumnLayout
        {
            get
            {
                return _columnLayout;
            }
            set
            {
                if (_columnLayout == value)
                    return;
                // Column flow does not enter CalcPaperSettings, so the cached page size is kept
                // and only the report is notified.
                _columnLayout = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets the paper size.
        /// </summary>
        /// <remarks>
        /// If <see cref="C1.Document.C1PaperSize.Custom"/>,
        /// use <see cref="CustomWidth"/> and <see cref="CustomHeight"/> to specify the size.
        /// </remarks>
        [DefaultValue(_kDefaultPaperSize)]
        [C1Description("Layout.PaperSize", "The paper size. If Custom, use CustomWidth/CustomHeight to specify the size.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public C1.Document.C1PaperSize PaperSize
        {
            get { return _paperSize; }
            set
            {
                if (_paperSize == value)
                    return;
                // Changing the paper selects a different FindPaper lookup, so the cache is
                // cleared.
                _paperSize = value;
                InvalidatePageSize();
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets the custom paper width in twips.
        /// </summary>
        /// <remarks>
        /// Used if PaperSize is <see cref="C1.Document.C1PaperSize.Custom"/>. Set to 0 to use the default paper size.
        /// </remarks>
        [DefaultValue(0d)]
        [C1Description("Layout.CustomWidth", "The custom paper width, in twips. Used if PaperSize is Custom. Set to 0 to use the default paper size.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [TypeConverter(typeof(TalleRen.Design.PageUnitConverter))]
        public double CustomWidth
        {
            get { return _customWidth; }
            set
            {
                // Any value is accepted, including negatives; CalcPaperSettings uses the custom
                // size only when both dimensions are positive and PaperSize is Custom.
                if (_customWidth == value)
                    return;
                _customWidth = value;
                InvalidatePageSize();
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets the custom paper height in twips.
        /// </summary>
        /// <remarks>
        /// Used if PaperSize is <see cref="C1.Document.C1PaperSize.Custom" /> . Set to 0 to use the default paper size.
        /// </remarks>
        [DefaultValue(0d)]
        [C1Description("Layout.CustomHeight", "The custom paper height, in twips. Used if PaperSize is Custom. Set to 0 to use the default paper size.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [TypeConverter(typeof(TalleRen.Design.PageUnitConverter))]
        public double CustomHeight
        {
            get { return _customHeight; }
            set
            {
                // Same rules as CustomWidth: any value is stored, and it is used only alongside a
                // positive width.
                if (_customHeight == value)
                    return;
                _customHeight = value;
                InvalidatePageSize();
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets the page orientation.
        /// </summary>
        [DefaultValue(_kDefaultOrientation)]
        [C1Description("Layout.Orientation", "The page orientation.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public OrientationEnum Orientation
        {
            get
            {
                return _orientation;
            }
            set
            {
                if (_orientation == value)
                    return;
                // Orientation decides the swap in CalcPaperSettings, so the cache is cleared.
                _orientation = value;
                this.InvalidatePageSize();
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating on which pages the page header section should be displayed.
        /// </summary>
        [DefaultValue(_kPageHeaderDefault)]
        [C1Description("Layout.PageHeader", "Determines on which pages the page header section should be displayed.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public HdrFtrEnum PageHeader
        {
            get
            {
                return _headerVisibility;
            }
            set
            {
                if (_headerVisibility == value)
                    return;
                // Header visibility does not affect page dimensions, so only the report is
                // notified.
                _headerVisibility = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating on which pages the page footer section should be displayed.
        /// </summary>
        [DefaultValue(_kPageFooterDefault)]
        [C1Description("Layout.PageFooter", "Determines on which pages the page footer section should be displayed.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public HdrFtrEnum PageFooter
        {
            get { return _footerVisibility; }
            set
            {
                if (_footerVisibility == value)
                    return;
                _footerVisibility = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value that stores the horizontal space between label columns, in twips.
        /// </summary>
        /// <remarks>
        /// This can be used to create blank columns between the labels on the page when building labels.
        /// </remarks>
        [DefaultValue(_kLabelSpacingDefault)]
        [Browsable(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [TypeConverter(typeof(TalleRen.Design.PageUnitConverter))]
        public double LabelSpacingX
        {
            get
            {
                return _labelSpacingX;
            }
            set
            {
                if (_labelSpacingX == value)
                    return;
                // Label spacing is not part of the page size calculation, so the cache is kept.
                _labelSpacingX = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value that stores the vertical space between label rows, in twips.
        /// </summary>
        /// <remarks>
        /// This can be used to create blank rows between the labels on the page when building labels.
        /// </remarks>
        [DefaultValue(_kLabelSpacingYDefault)]
        [Browsable(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [TypeConverter(typeof(TalleRen.Design.PageUnitConverter))]
        public double LabelSpacingY
        {
            get { return _labelSpacingY; }
            set
            {
                if (_labelSpacingY == value)
                    return;
                _labelSpacingY = value;
                OnChanged();
            }
        }

        public override string ToString()
        {
            string sPaper;
            // A Custom paper with either dimension at 0 or below is shown as "Printer Default";
            // otherwise both sizes are shown in mm or inches.
            if (PaperSize == C1.Document.C1PaperSize.Custom)
            {
                if (_customHeight <= 0 || _customWidth <= 0)
                    sPaper = "Printer Default";
                else
                    sPaper = string.Format("{0} x {1}", AbsoluteSizeToString(_customWidth), AbsoluteSizeToString(_customHeight));
            }
            else
            {
                sPaper = PaperSize.ToString();
            }
            // With the defaults on a non-metric region the result reads "Width: 6.50in; PaperSize:
            // Printer Default, " followed by the orientation's name.
            return string.Format("Width: {0}; PaperSize: {1}, {2}",
                AbsoluteSizeToString(_width), sPaper, Orientation);
        }

        /// <summary>
        /// Assign properties from another object.
        /// </summary>
        public void AssignFrom(Layout source)
        {
            // Copies every persisted field directly, without notifying the report; the owning
            // report reference is left unchanged.
            _width = source._width;
            _marginLeft = source._marginLeft;
            _marginTop = source._marginTop;
            _marginRight = source._marginRight;
            _marginBottom = source._marginBottom;
            _orientation = source._orientation;
            _columns = source._columns;
            _columnLayout = source._columnLayout;
            _paperSize = source._paperSize;
            _headerVisibility = source._headerVisibility;
            _footerVisibility = source._footerVisibility;
            _customWidth = source._customWidth;
            _customHeight = source._customHeight;
            _labelSpacingX = source._labelSpacingX;
            _labelSpacingY = source._labelSpacingY;
            // The cached page size is copied too, so PageSize returns the source's cached value
            // until something invalidates it.
            _pageSize = source._pageSize;
        }

        /// <summary>
        /// Resets all properties to default values.
        /// </summary>
        public void Reset()
        {
            // Restores the constants directly, without notifying the report.
            _width = _kDefaultWidth;
            _marginLeft = _kDefaultMargin;
            _marginTop = _kDefaultMargin;
            _marginRight = _kDefaultMargin;
            _marginBottom = _kDefaultMargin;
            _orientation = _kDefaultOrientation;
            _columns = _kDefaultColumns;
            _columnLayout = _kDefaultColumnLayout;
            _paperSize = _kDefaultPaperSize;
            _headerVisibility = _kPageHeaderDefault;
            _footerVisibility = _kPageFooterDefault;
            _customWidth = 0;
            _customHeight = 0;
            _labelSpacingX = 0;
            _labelSpacingY = 0;
            // Clearing the cache makes the next PageSize read reflect the defaults.
            _pageSize = null;
        }

        void C1.Document.Serialization.IC1Serializable.Serialize(C1WriterBase writer)
        {
            // The shared table writes each registered property in turn, passing this instance to
            // its writer lambda.
            _propsTable.Serialize(writer, this);
        }

        void C1.Document.Serialization.IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            _propsTable.Deserialize(reader, this);
        }

        void C1.Document.Serialization.IC1Serializable.ReadProp(C1ReaderBase reader) { }

        #endregion

        /// <summary>
        /// Maps each stored property name to a writer lambda and a reader lambda that read or write
        /// the private fields directly, bypassing the setters.
        /// </summary>
        class LayoutPropsTable : C1PropsTable<Layout>
        {
            const string _kWidth = "Width";
            const string _kMargin = "Margin";
            const string _kMarginTop = "MarginTop";
            const string _kMarginRight = "MarginRight";
            const string _kMarginBottom = "MarginBottom";
            const string _kOrientation = "Orientation";
            const string _kColumns = "Columns";
            const string _kColumnLayout = "ColumnLayout";
            const string _kPaperSize = "PaperSize";
            const string _kPageHeader = "PageHeader";
            const string _kPageFooter = "PageFooter";
            const string _kCustomWidth = "CustomPageWidth";
            const string _kCustomHeight = "CustomPageHeight";
            const string _kLabelSpacingX = "LabelSpacingX";
            const string _kLabelSpacingY = "LabelSpacingY";

            public LayoutPropsTable()
            {
                this.RegisterProp(_kWidth, (w, o) => w.WriteDouble(_kWidth, o._width, _kDefaultWidth), (r, o) => o._width = r.ReadDouble());
                // The stored key "Margin" carries the left margin; the other three margins have
                // their own keys.
                this.RegisterProp(_kMargin, (w, o) => w.WriteDouble(_kMargin, o._marginLeft, _kDefaultMargin), (r, o) => o._marginLeft = r.ReadDouble());
                this.RegisterProp(_kMarginTop, (w, o) => w.WriteDouble(_kMarginTop, o._marginTop, _kDefaultMargin), (r, o) => o._marginTop = r.ReadDouble());
                this.RegisterProp(_kMarginRight, (w, o) => w.WriteDouble(_kMarginRight, o._marginRight, _kDefaultMargin), (r, o) => o._marginRight = r.ReadDouble());
                this.RegisterProp(_kMarginBottom, (w, o) => w.WriteDouble(_kMarginBottom, o._marginBottom, _kDefaultMargin), (r, o) => o._marginBottom = r.ReadDouble());
                this.RegisterProp(_kOrientation, (w, o) => w.WriteEnum(_kOrientation, o._orientation, _kDefaultOrientation), (r, o) => o._orientation = r.ReadEnum<OrientationEnum>());
                this.RegisterProp(_kColumns, (w, o) => w.WriteInt(_kColumns, o._columns, _kDefaultColumns), (r, o) => o._columns = r.ReadInt());
                this.RegisterProp(_kColumnLayout, (w, o) => w.WriteEnum(_kColumnLayout, o._columnLayout, _kDefaultColumnLayout), (r, o) => o._columnLayout = r.ReadEnum<ColumnLayoutEnum>());
                // Only a named paper is written, and with no default value; Custom is implied when
                // the entry is absent.
                this.RegisterProp(_kPaperSize, (w, o) =>
                    {
                        if (o._paperSize != C1.Document.C1PaperSize.Custom)
                        {
                            w.WriteEnum(_kPaperSize, o._paperSize);
                        }
                    }, (r, o) =>
                    {
                        // A named paper on read is turned into its dimensions: the layout becomes
                        // Custom, with CustomWidth and CustomHeight taken from the paper table.
                        C1.Document.C1PaperSize value = r.ReadEnum<C1.Document.C1PaperSize>();
                        o._paperSize = C1.Document.C1PaperSize.Custom;
                        var pp = C1.Document.C1PaperSizeConverter.PaperSizes.FindPaper(value);
                        // If FindPaper finds nothing, the layout is still Custom and the custom
                        // dimensions keep whatever they held. If CustomPageWidth or
                        // CustomPageHeight entries are read later, they replace these values.
                        if (pp != null)
                        {
                            o._customWidth = pp.Width.Convert(UnitTypeEnum.Twip);
                            o._customHeight = pp.Height.Convert(UnitTypeEnum.Twip);
                        }
                    });
                this.RegisterProp(_kPageHeader, (w, o) => w.WriteEnum(_kPageHeader, o._headerVisibility, _kPageHeaderDefault), (r, o) => o._headerVisibility = r.ReadEnum<HdrFtrEnum>());
                this.RegisterProp(_kPageFooter, (w, o) => w.WriteEnum(_kPageFooter, o._footerVisibility, _kPageFooterDefault), (r, o) => o._footerVisibility = r.ReadEnum<HdrFtrEnum>());
                // The stored names CustomPageWidth and CustomPageHeight differ from the property
                // names CustomWidth and CustomHeight.
                this.RegisterProp(_kCustomWidth, (w, o) => w.WriteDouble(_kCustomWidth, o._customWidth, 0), (r, o) => o._customWidth = r.ReadDouble());
                this.RegisterProp(_kCustomHeight, (w, o) => w.WriteDouble(_kCustomHeight, o._customHeight, 0), (r, o) => o._customHeight = r.ReadDouble());
                this.RegisterProp(_kLabelSpacingX, (w, o) => w.WriteDouble(_kLabelSpacingX, o._labelSpacingX, _kLabelSpacingDefault), (r, o) => o._labelSpacingX = r.ReadDouble());
                this.RegisterProp(_kLabelSpacingY, (w, o) => w.WriteDouble(_kLabelSpacingY, o._labelSpacingY, _kLabelSpacingYDefault), (r, o) => o._labelSpacingY = r.ReadDouble());
            }
        }

        // legacy serialization
        internal void ReadLegacyXml(C1.Document.Serialization.XmlNodeWrapperBase reader)
        {
            // Each field is read by its legacy XML name, and the given default is used when the
            // entry is absent. Unlike the property table, a named PaperSize is kept as is here.
            _width = TalleRen.Legacy.Utils.ReadDouble(reader, "Width", _kDefaultWidth);
            _marginLeft = TalleRen.Legacy.Utils.ReadDouble(reader, "MarginLeft", _kDefaultMargin);
            _marginTop = TalleRen.Legacy.Utils.ReadDouble(reader, "MarginTop", _kDefaultMargin);
            _marginRight = TalleRen.Legacy.Utils.ReadDouble(reader, "MarginRight", _kDefaultMargin);
            _marginBottom = TalleRen.Legacy.Utils.ReadDouble(reader, "MarginBottom", _kDefaultMargin);
            _orientation = TalleRen.Legacy.Utils.ReadEnum<OrientationEnum>(reader, "Orientation", _kDefaultOrientation);
            _columns = TalleRen.Legacy.Utils.ReadInt(reader, "Columns", _kDefaultColumns);
            _columnLayout = TalleRen.Legacy.Utils.ReadEnum<ColumnLayoutEnum>(reader, "ColumnLayout", _kDefaultColumnLayout);
            _paperSize = TalleRen.Legacy.Utils.ReadEnum<C1.Document.C1PaperSize>(reader, "PaperSize", _kDefaultPaperSize);
            _customWidth = TalleRen.Legacy.Utils.ReadDouble(reader, "CustomWidth", 0);
            _customHeight = TalleRen.Legacy.Utils.ReadDouble(reader, "CustomHeight", 0);
            _headerVisibility = TalleRen.Legacy.Utils.ReadEnum<HdrFtrEnum>(reader, "PageHeader", _kPageHeaderDefault);
            _footerVisibility = TalleRen.Legacy.Utils.ReadEnum<HdrFtrEnum>(reader, "PageFooter", _kPageFooterDefault);
            _labelSpacingX = TalleRen.Legacy.Utils.ReadDouble(reader, "LabelSpacingX", _kLabelSpacingDefault);
            _labelSpacingY = TalleRen.Legacy.Utils.ReadDouble(reader, "LabelSpacingY", _kLabelSpacingYDefault);

            // Legacy layouts also carried the page picture, so its picture, alignment and scaling
            // go straight into the report's Watermark fields.
            _rpt.Watermark.picture = TalleRen.Legacy.Utils.ReadPictureHolder(reader, "Picture", _rpt, null);
            _rpt.Watermark.pictureAlignment = TalleRen.Legacy.Utils.ReadEnum<PictureAlignEnum>(reader, "PictureAlign", _kWatermarkAlignmentDefault);
            _rpt.Watermark.pictureScale = TalleRen.Legacy.Utils.ReadEnum<PictureScaleEnum>(reader, "PictureScale", _kWatermarkScalingDefault);

            // Converts the legacy PictureShowEnum to WatermarkVisibility, one case per value.
            switch (TalleRen.Legacy.Utils.ReadEnum<PictureShowEnum>(reader, "PictureShow", _kWatermarkVisibilityDefault))
            {
                case PictureShowEnum.NoPages: _rpt.Watermark.visibility = WatermarkVisibility.Hidden; break;
                case PictureShowEnum.FirstPage: _rpt.Watermark.visibility = WatermarkVisibility.FirstPage; break;
                case PictureShowEnum.AllButFirstPage: _rpt.Watermark.visibility = WatermarkVisibility.AllButFirstPage; break;
                // AllPages, and any value not matched above, maps to WatermarkVisibility.AllPages.
                default: _rpt.Watermark.visibility = WatermarkVisibility.AllPages; break;
            }
        }
    }
}

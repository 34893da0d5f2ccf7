/*
 * Abstract report field that draws a chart: a subclass builds the chart itself in BuildFlexChart,
 * while this base keeps the shared appearance (font, header, footer, legend, plot style, palette,
 * tooltip text) and an optional named data source. During a report build, InternalBuildBrick calls
 * CreateFragment to wrap the built chart in a FlexChartBrick, links its style to a lazily built
 * style cache, and attaches it to the parent section; any exception yields an error-message brick
 * instead. The ShouldSerialize/Reset pairs and the nested PropsTable decide which properties are
 * written and how they are read back. Font changes raise this field's own property-change
 * notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Linq;
using C1.Chart;
using C1.Document;
using C1.Document.Serialization;
using TalleRen.Rendering;
using TalleRen.Serialization;
using ChartBase = C1.Document.FlexChart.ChartBase;
using ChartTitle = TalleRen.FlexChart.ChartTitle;
using Legend = TalleRen.FlexChart.Legend;
using ChartStyle = TalleRen.FlexChart.ChartStyle;

namespace TalleRen
{
  /// <summary>
  /// Shows a chart based on data from report's data source.
  /// </summary>
  public abstract class FlexChartFieldBase : FieldBase, IFieldProvider
  {
    /// <summary>
    /// Default tooltip text; HasToolTipText compares against it, so a field left at this value
    /// writes no tooltip entry.
    /// </summary>
    const string _kTooltipTextDefault = "{value}";

    string m_DataSourceName;
    FontHolder m_Font;
    ChartTitle m_Header;
    ChartTitle m_Footer;
    Legend m_Legend;
    ChartStyle m_PlotStyle;
    Palette m_Palette;
    string m_TooltipText = _kTooltipTextDefault;

    /// <summary>
    /// Constructor.
    /// </summary>
    public FlexChartFieldBase()
    {
      // The holder starts with no parent; the ParentReport setter later points its parent at the
      // report's Font.
      m_Font = new FontHolder(null);
      // Routes every change inside the font holder into this field's OnPropertyChanged, so editing
      // a font sub-property notifies like any other property.
      m_Font.PropertyChanged += OnFontPropertyChanged;

      // Header, footer, legend and plot style get this field as owner; they are created once here
      // and never replaced, since their properties have getters only.
      m_Header = new ChartTitle(this);
      m_Footer = new ChartTitle(this);
      m_Legend = new Legend(this);
      // Font returns m_Font, so m_Font must already be assigned above or the plot style would
      // receive null.
      m_PlotStyle = new ChartStyle(this, Font);
    }

    /// <summary>
    /// An empty name is treated like null: nothing is written, and GetDataSource returns null for
    /// both.
    /// </summary>
    internal bool ShouldSerializeDataSourceName()
    {
      return !string.IsNullOrEmpty(m_DataSourceName);
    }

    internal void ResetDataSourceName()
    {
      m_DataSourceName = null;
    }

    internal bool ShouldSerializeFont()
    {
      return m_Font.ShouldSerialize();
    }

    internal void ResetFont()
    {
      m_Font.Reset();
    }

    internal bool ShouldSerializeHeader()
    {
      return m_Header.ShouldSerialize();
    }

    internal void ResetHeader()
    {
      m_Header.Reset();
    }

    internal bool ShouldSerializeFooter()
    {
      return m_Footer.ShouldSerialize();
    }

    internal void ResetFooter()
    {
      m_Footer.Reset();
    }

    internal bool ShouldSerializeLegend()
    {
      return m_Legend.ShouldSerialize();
    }

    internal void ResetLegend()
    {
      m_Legend.Reset();
    }

    internal bool ShouldSerializePlotStyle()
    {
      return m_PlotStyle.ShouldSerialize();
    }

    internal void ResetPlotStyle()
    {
      m_PlotStyle.Reset();
    }

    /// <summary>
    /// Ordinal comparison with the default; for example "{value}" gives false and "{x}" gives true.
    /// </summary>
    internal bool HasToolTipText()
    {
      return m_TooltipText != _kTooltipTextDefault;
    }

    internal void ResetToolTipText()
    {
      m_TooltipText = _kTooltipTextDefault;
    }

    /// <summary>
    /// Virtual so derived charts can react to font changes differently; by default it just forwards
    /// the notification.
    /// </summary>
    internal virtual void OnFontPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      OnPropertyChanged();
    }

    #region Rendering

    /// <summary>
    /// Fills a fresh StyleKey through the BuildStyleKey(StyleKey) overload and lets the cache build
    /// the style; callers run this only when the cached style is null, so it is built once until
    /// the cache is cleared.
    /// </summary>
    void BuildStyleKey()
    {
      StyleKey key = new StyleKey();
      BuildStyleKey(key);
      m_StyleCache.BuildStyle(key);
    }

    /// <summary>
    /// The subclass chart is built first; if BuildFlexChart throws, no brick is returned and the
    /// exception reaches the catch in InternalBuildBrick.
    /// </summary>
    FlexChartBrick CreateFragment()
    {
      FlexChartBrick fragment = new FlexChartBrick(this);

      ChartBase fc = BuildFlexChart();
      fragment.Chart = new RenderFlexChart();
      fragment.Chart.Chart = fc;
      fragment.ChartFragment = new RenderFlexChartFragment(fragment.Chart);

      fragment.SplitHorzBehavior = SplitHorzBehavior;
      fragment.SplitVertBehavior = SplitVertBehavior;

      if (m_StyleCache.Style == null)
        BuildStyleKey();
      // The render chart's style inherits from the cached field style, so field-level style
      // settings reach the chart.
      fragment.Chart.Style.Parents = m_StyleCache.Style;

      fragment.Bounds = m_RenderBounds;

      return fragment;
    }

    #endregion

    #region Abstract

    /// <summary>
    /// Build FC.
    /// </summary>
    /// <returns>FC</returns>
    abstract protected ChartBase BuildFlexChart();

    #endregion

    #region Auto size

    /// <summary>
    /// Auto width by default.
    /// </summary>
    /// <returns></returns>
    protected override AutoSizeBehavior GetDefAutoWidth()
    {
      // Neither dimension auto-sizes by default; the chart keeps its designed size.
      return AutoSizeBehavior.None;
    }

    /// <summary>
    /// Auto height by default.
    /// </summary>
    /// <returns></returns>
    protected override AutoSizeBehavior GetDefAutoHeight()
    {
      return AutoSizeBehavior.None;
    }
    #endregion

    #region Split

    /// <summary>
    /// No split by default.
    /// </summary>
    /// <returns></returns>
    protected override SplitBehavior GetDefSplitHorzBehavior()
    {
      // Charts are not split across pages by default in either direction.
      return SplitBehavior.Never;
    }

    /// <summary>
    /// No split by default.
    /// </summary>
    /// <returns></returns>
    protected override SplitBehavior GetDefSplitVertBehavior()
    {
      return SplitBehavior.Never;
    }

    #endregion

    #region AutoSize

    /// <summary>
    /// Auto height.
    /// </summary>
    /// <param name="width">Width</param>
    /// <returns>Height</returns>
    protected override double GetContentAutoHeight(double width)
    {
      // The chart has no natural content size, so auto height ignores the width and reports the
      // current client height.
      return GetClientHeight();
    }

    /// <summary>
    /// Auto width.
    /// </summary>
    /// <param name="height">Height</param>
    /// <returns>Width</returns>
    protected override double GetContentAutoWidth(double height)
    {
      return GetClientWidth();
    }

    /// <summary>
    /// Auto width and height.
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    protected override void GetContentAutoSize(out double width, out double height)
    {
      width = GetClientWidth();
      height = GetClientHeight();
    }

    #endregion

    #region internal building

    /// <summary>
    /// Internal recursive building procedure.
    /// </summary>
    /// <param name="subSectionBrick">Parent bricks</param>
    /// <returns>Rendered bricks from this field or bricks</returns>
    protected override FieldBrickBase InternalBuildBrick(SubSectionBrick subSectionBrick)
    {
      FieldBrickBase field;

      // Building the chart and its style may throw, for example from GetDataSource when a named
      // data source is missing.
      try
      {
        field = CreateFragment();
        if (m_StyleCache.Style == null)
          BuildStyleKey();
        // Links the brick's render object style to the same cached style that CreateFragment gave
        // the inner chart.
        field.RenderObject.Style.Parents = m_StyleCache.Style;
      }
      catch (Exception e)
      {
        // The field Name fills the message placeholder, two line breaks follow, and the exception
        // is passed along, so a failing chart shows an error in its place instead of stopping the
        // report.
        field = ParentReport.BuildErrorMessageBrick(this, string.Format(Strings.FlexChartCanNotRender + "\r\n\r\n", Name), e);
      }

      // add objects to parents as always
      subSectionBrick.RenderObject.ChildObjects.Add(field.RenderObject);
      // Both the object tree and the fragment tree get the child, whether it is a chart brick or
      // an error brick.
      subSectionBrick.RenderFragment.ChildFragments.Add(field.RenderFragment);

      // apply different parameters
      field.SplitHorzBehavior = SplitHorzBehavior;
      field.SplitVertBehavior = SplitVertBehavior;
      field.Bounds = m_RenderBounds;

      return field;
    }

    /// <summary>
    /// Refresh only re-links the style when the cache was cleared; bricks of other types, such as
    /// error bricks, are left alone.
    /// </summary>
    protected override void InternalRefreshBrick(FieldBrickBase brick)
    {
      FlexChartBrick fragFC = brick as FlexChartBrick;
      if (fragFC != null && m_StyleCache.Style == null)
      {
        BuildStyleKey();
        fragFC.RenderObject.Style.Parents = m_StyleCache.Style;
      }
    }

    /// <summary>
    /// Copies the appearance settings onto a chart instance; the palette is assigned by value while
    /// titles, legend and plot style copy themselves into the chart's existing objects.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual void BuildChartVisualProps(ChartBase dst)
    {
      Header.CopyTo(dst.Header);
      Footer.CopyTo(dst.Footer);
      Legend.CopyTo(dst.Legend);
      PlotStyle.CopyTo(dst.PlotStyle);
      dst.Palette = m_Palette;
    }

    /// <summary>
    /// Returns null when no name is set; a set name not found in the report's DataSources throws
    /// instead, so an unset name and a wrong name give different results.
    /// </summary>
    protected DataSource GetDataSource()
    {
      if (string.IsNullOrEmpty(m_DataSourceName))
        return null;

      // Needs ParentReport to be assigned; the lookup is by name in the report's collection.
      DataSource ds = ParentReport.DataSources.FindByName(m_DataSourceName);
      if (ds == null)
        throw new Exception(string.Format(Strings.FlexChartDataSourceNotFound, m_DataSourceName));

      return ds;
    }
    #endregion

    #region Public interface

    /// <summary>
    /// Initializes this instance of the FlexChart from other.
    /// </summary>
    /// <param name="source">The source FlexChart.</param>
    /// <param name="assignName">Flag indicated wherever or not this instance need to take 
    ///   on the name of <paramref name="source"/> object.</param>
    public override void AssignFrom(ReportObject source, bool assignName)
    {
      // Base properties are copied first; a source of another type gets only those and returns
      // early.
      base.AssignFrom(source, assignName);

      FlexChartFieldBase chartSrc = source as FlexChartFieldBase;
      if (chartSrc == null)
        return;

      // use only our props.

      m_DataSourceName = chartSrc.m_DataSourceName;
      // Nested objects are copied into the existing instances, keeping their owner links; strings
      // and the enum are copied directly.
      m_Font.AssignFrom(chartSrc.m_Font);
      m_Header.AssignFrom(chartSrc.m_Header);
      m_Footer.AssignFrom(chartSrc.m_Footer);
      m_Legend.AssignFrom(chartSrc.m_Legend);
      m_PlotStyle.AssignFrom(chartSrc.m_PlotStyle);
      m_TooltipText = chartSrc.m_TooltipText;
      m_Palette = chartSrc.m_Palette;
    }
    #endregion

    #region Public props
    /// <summary>
    /// Parent report
    /// </summary>
    public override FlexReport ParentReport
    {
      get { return base.ParentReport; }
      [EditorBrowsable(EditorBrowsableState.Never)]
      set
      {
        base.ParentReport = value;
        // The font's parent follows the report's font and is cleared when the field is detached.
        m_Font.Parent = value != null ? value.Font : null;
      }
    }

    /// <summary>
    /// Gets or sets the name of the data source associated with this FlexChart.
    /// The data source has to belong to the report's DataSources collection.
    /// 
    /// </summary>
    [C1Category("Data")]
    [C1Description("FlexChartFieldBase.DataSourceName", "The chart's data source. The default is to use the report's main data source.")]
    public string DataSourceName
    {
      get { return m_DataSourceName; }
      set
      {
        // Assigning the same value returns early, so no change notification is raised.
        if (m_DataSourceName == value)
          return;

        m_DataSourceName = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets the default font used in the chart.
    /// </summary>
    [C1Category("Chart")]
    [C1Description("FlexChartFieldBase.Font", "The default font used in the chart.")]
    public FontHolder Font
    {
      get { return m_Font; }
      set
      {
        // Copies into the existing holder and notifies only when AssignFrom returns true; the Font
        // reference itself never changes.
        if (!m_Font.AssignFrom(value))
          return;

        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets the chart header.
    /// </summary>
    [C1Category("Chart")]
    [C1Description("FlexChartFieldBase.Header", "Specifies the chart header.")]
    public ChartTitle Header
    {
      // No setter; callers change the header in place.
      get
      {
        return m_Header;
      }
    }

    /// <summary>
    /// Gets the chart footer.
    /// </summary>
    [C1Category("Chart")]
    [C1Description("FlexChartFieldBase.Footer", "Specifies the chart footer.")]
    public ChartTitle Footer
    {
      get
      {
        return m_Footer;
      }
    }
    /// <summary>
    /// Gets the chart legend.
    /// </summary>
    [C1Category("Chart")]
    [C1Description("FlexChartFieldBase.Legend", "Specifies the chart legend.")]
    public Legend Legend
    {
      get
      {
        return m_Legend;
      }
    }

    /// <summary>
    /// Gets the plot area style.
    /// </summary>
    [C1Category("Chart")]
    [C1Description("FlexChartFieldBase.PlotStyle", "Specifies the style of plot area (area inside axes).")]
    public ChartStyle PlotStyle
    {
      get
      {
        return m_PlotStyle;
      }
    }

    /// <summary>
    /// Content of chart tooltip, possibly represents expression (if it's in curly brackets).
    /// </summary>
    [C1Category("Chart")]
    [C1Description("FlexChartFieldBase.ToolTipText", "Specifies the content of chart tooltip.")]
    internal string ToolTipText
    {
      // Per the summary, text in curly brackets can be an expression; the default "{value}" has
      // that form.
      get { return m_TooltipText; }
      set
      {
        if (m_TooltipText == value)
          return;

        m_TooltipText = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets a value that represents the chart palette.
    /// </summary>
    [DefaultValue(Palette.Standard)]
    [C1Category("Chart")]
    [C1Description("FlexChartFieldBase.Palette", "Specifies the chart palette.")]
    public Palette Palette
    {
      get { return m_Palette; }
      set
      {
        // Only a real change raises a notification.
        if (m_Palette == value)
          return;
        
        m_Palette = value;
        OnPropertyChanged();
      }
    }
    #endregion

    #region IFieldProvider Members

    /// <summary>
    /// Gives IFieldProvider users this field itself.
    /// </summary>
    FlexChartFieldBase IFieldProvider.Field
    {
      get { return this; }
    }

    #endregion
    

    /// <summary>
    /// Maps each serialized property name to a writer and a reader; the names must stay stable so
    /// stored reports can be read back.
    /// </summary>
    public class PropsTable<T> : FieldBase.PropsTable<T>
      where T : FlexChartFieldBase
    {
      const string _kDataSourceName = "DataSourceName";
      const string _kFont = "Font";
      const string _kHeader = "Header";
      const string _kFooter = "Footer";
      const string _kLegend = "Legend";
      const string _kPlotStyle = "PlotStyle";
      const string _kTooltipText = "ToolTipText";
      const string _kPalette = "Palette";

      public PropsTable()
      {
        // Writes the data source name only when it is non-empty; reading stores the string as
        // read.
        RegisterProp(_kDataSourceName,
                     (w, o) => w.WriteIfNotNullOrEmpty(_kDataSourceName, o.m_DataSourceName),
                     (r, o) => o.m_DataSourceName = r.ReadString());
        // The font is read into the existing holder, keeping its event subscription and parent
        // link.
        RegisterProp(_kFont,
                     (w, o) => w.WriteFont(_kFont, o.m_Font),
                     (r, o) => r.ReadFont(o.m_Font));
        RegisterProp(_kHeader,
                     (w, o) =>
                     {
                       // Nested objects are written only when they differ from their defaults;
                       // reading fills the existing instance.
                       if (o.ShouldSerializeHeader())
                         w.WriteObject(_kHeader, o.m_Header, false, false);
                     },
                     (r, o) => r.ReadObject(o.m_Header, null));
        RegisterProp(_kFooter,
                     (w, o) =>
                     {
                       if (o.ShouldSerializeFooter())
                         w.WriteObject(_kFooter, o.m_Footer, false, false);
                     },
                     (r, o) => r.ReadObject(o.m_Footer, null));
        RegisterProp(_kLegend,
                     (w, o) =>
                     {
                       if (o.ShouldSerializeLegend())
                         w.WriteObject(_kLegend, o.m_Legend, false, false);
                     },
                     (r, o) => r.ReadObject(o.m_Legend, null));
        RegisterProp(_kPlotStyle,
                     (w, o) =>
                     {
                       if (o.ShouldSerializePlotStyle())
                         w.WriteObject(_kPlotStyle, o.m_PlotStyle, false, false);
                     },
                     (r, o) => r.ReadObject(o.m_PlotStyle, null));
        RegisterProp(_kTooltipText,
                     (w, o) =>
                     {
                       // Omitted while at the default "{value}"; on read, a missing entry leaves
                       // the default set by the field initializer.
                       if (o.HasToolTipText())
                         w.WriteString(_kTooltipText, o.m_TooltipText);
                     },
                     (r, o) => o.m_TooltipText = r.ReadString());
        // Palette.Standard is given as the default argument to WriteEnum.
        RegisterProp(_kPalette,
                     (w, o) => w.WriteEnum(_kPalette, o.m_Palette, Palette.Standard),
                     (r, o) => o.m_Palette = r.ReadEnum<Palette>());
      }
    }
  }
}

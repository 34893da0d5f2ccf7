namespace TalleRen.FlexChart
{
  using System;
  using System.ComponentModel;
  using C1.Document.FlexChart;
  using C1.Document.Serialization;

  /// <summary>
  /// Represents a chart title.
  /// </summary>
  public class ChartTitle : ChartObject, ISeriesDefinition
  {
    /// <summary>
    /// These defaults also feed the DefaultValue attributes, Reset, ShouldSerialize and the writer,
    /// so changing one changes all of them together.
    /// </summary>
    private const bool DefaultBorder = false;
    private const HorizontalAlignment DefaultHorizontalAlignment = HorizontalAlignment.Center;

    #region Fields

    private string _Content;
    private bool _Border = DefaultBorder;
    private HorizontalAlignment _HorizontalAlignment = DefaultHorizontalAlignment;
    private ChartStyle _Style;
    private ChartStyle _BorderStyle;

    #endregion

    #region Constructors

    internal ChartTitle(FlexChartFieldBase field)
    {
      Owner = field;
      // Each style gets its own ChartStyle instance. Its font comes from the owning field, or is
      // null when there is no field, as in CreateSame.
      _Style = new ChartStyle(this, field == null ? null : field.Font);
      _BorderStyle = new ChartStyle(this, field == null ? null : field.Font);
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// A null or empty string both count as no content, so "" is never written and does not make
    /// ShouldSerialize true.
    /// </summary>
    internal bool HasContent()
    {
      return !string.IsNullOrEmpty(_Content);
    }

    internal void ClearContent()
    {
      _Content = null;
    }

    internal bool ShouldSerializeStyle()
    {
      return _Style.ShouldSerialize();
    }

    internal void ResetStyle()
    {
      _Style.Reset();
    }

    internal bool ShouldSerializeBorderStyle()
    {
      return _BorderStyle.ShouldSerialize();
    }

    internal void ResetBorderStyle()
    {
      _BorderStyle.Reset();
    }

    /// <summary>
    /// True when any value differs from its default. This covers the same values that Reset
    /// restores.
    /// </summary>
    internal virtual bool ShouldSerialize()
    {
      return HasContent() ||
        _Border != DefaultBorder ||
        _HorizontalAlignment != DefaultHorizontalAlignment ||
        _Style.ShouldSerialize() ||
        _BorderStyle.ShouldSerialize();
    }

    /// <summary>
    /// Fields are set directly, so Reset raises no property-change notification, unlike the
    /// setters.
    /// </summary>
    internal virtual void Reset()
    {
      ClearContent();
      _Border = DefaultBorder;
      _HorizontalAlignment = DefaultHorizontalAlignment;
      _Style.Reset();
      _BorderStyle.Reset();
    }

    internal override IC1PropsTable GetPropsTable()
    {
      return _table;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Assigns values from another object to this object.
    /// </summary>
    /// <param name="source">The object to copy values from.</param>
    public override void AssignFrom(object source)
    {
      // The cast throws for a null source or one that is not a ChartTitle. Styles are copied into
      // the existing instances, so references already taken from Style and BorderStyle stay
      // attached to this title.
      var s = (ChartTitle)source;
      _Content = s._Content;
      _Border = s._Border;
      _HorizontalAlignment = s._HorizontalAlignment;
      _Style.AssignFrom(s._Style);
      _BorderStyle.AssignFrom(s._BorderStyle);
    }

    /// <summary>
    /// Creates an object that has the same properties as the current object.
    /// </summary>
    /// <returns>An object that has the same properties as the current object.</returns>
    public override object CreateSame()
    {
      // The copy has no owning field, so its styles start with a null font. Values are expected to
      // arrive through AssignFrom.
      return new ChartTitle(null);
    }

    #endregion

    #region Protected & Internal methods

    /// <summary>
    /// Copy properties to the destination <see cref="C1.Document.FlexChart.ChartTitle"/> (And all the inherited objects).
    /// </summary>
    /// <param name="dst">The destination object.</param>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public void CopyTo(C1.Document.FlexChart.ChartTitle dst)
    {
      // Style values are copied into the destination's own style objects rather than replacing
      // them.
      dst.Border = _Border;
      _BorderStyle.CopyTo(dst.BorderStyle);
      dst.Content = _Content;
      dst.HorizontalAlignment = _HorizontalAlignment;
      _Style.CopyTo(dst.Style);
    }

    #endregion

    /// <summary>
    /// Gets the parent <see cref="FlexChartFieldBase"/> object.
    /// </summary>
    public override FlexChartFieldBase Field
    {
      get { return (FlexChartFieldBase)Owner; }
    }

    /// <summary>
    /// Gets or sets the content of the current <see cref="ChartTitle"/> object.
    /// </summary>
    public string Content
    {
      get { return _Content; }
      set
      {
        // An equal value returns early, so OnPropertyChanged fires only on a real change. The
        // other setters follow the same rule.
        if (_Content == value)
        {
          return;
        }

        _Content = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the current <see cref="ChartTitle"/> object has a border.
    /// </summary>
    [DefaultValue(DefaultBorder)]
    public bool Border
    {
      get { return _Border; }
      set
      {
        if (_Border == value)
        {
          return;
        }

        _Border = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets the horizontal alignment of the specified <see cref="ChartTitle"/> object.
    /// </summary>
    [DefaultValue(DefaultHorizontalAlignment)]
    public HorizontalAlignment HorizontalAlignment
    {
      get { return _HorizontalAlignment; }
      set
      {
        if (_HorizontalAlignment == value)
        {
          return;
        }

        _HorizontalAlignment = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets the current <see cref="ChartTitle"/> object style.
    /// </summary>
    public ChartStyle Style
    {
      // Read-only: change the contents through Reset or AssignFrom, never by swapping the
      // instance.
      get { return _Style; }
    }

    /// <summary>
    /// Gets the current <see cref="ChartTitle"/> object border style.
    /// </summary>
    public ChartStyle BorderStyle
    {
      get { return _BorderStyle; }
    }

    #region Properties (Serializing)

    class ChartTitlePropsTable : C1PropsTable<ChartTitle>
    {
      private const string ContentProperty = "Content";
      private const string BorderProperty = "Border";
      private const string HorizontalAlignmentProperty = "HorizontalAlignment";
      private const string StyleProperty = "Style";
      private const string BorderStyleProperty = "BorderStyle";

      public ChartTitlePropsTable()
      {
        RegisterProp(ContentProperty, (w, o) =>
        {
          // A null or empty Content is skipped. On load the field then keeps its constructed
          // value, null.
          if (o.HasContent())
          {
            w.WriteString(ContentProperty, o._Content);
          }
        },
        (r, o) => { o._Content = r.ReadString(); });

        RegisterProp(BorderProperty, (w, o) => 
        {
          w.WriteBool(BorderProperty, o._Border, DefaultBorder);
        },
        (r, o) => { o._Border = r.ReadBool(); });

        RegisterProp(HorizontalAlignmentProperty, (w, o) =>
        {
          w.WriteEnum(HorizontalAlignmentProperty, o._HorizontalAlignment, DefaultHorizontalAlignment);
        },
        (r, o) => { o._HorizontalAlignment = r.ReadEnum<HorizontalAlignment>(); });

        RegisterProp(StyleProperty, (w, o) =>
        {
          // A style is written only when it has something to save. The reader fills the existing
          // style object in place.
          if (o.ShouldSerializeStyle())
          {
            w.WriteObject(StyleProperty, o._Style, false, false);
          }
        },
        (r, o) => { r.ReadObject(o._Style, null); });

        RegisterProp(BorderStyleProperty, (w, o) =>
        {
          if (o.ShouldSerializeBorderStyle())
          {
            w.WriteObject(BorderStyleProperty, o._BorderStyle, false, false);
          }
        },
        (r, o) => { r.ReadObject(o._BorderStyle, null); });
      }
    }

    /// <summary>
    /// One table is shared by every ChartTitle and is returned by GetPropsTable.
    /// </summary>
    static readonly ChartTitlePropsTable _table = new ChartTitlePropsTable();

    #endregion
  }
}

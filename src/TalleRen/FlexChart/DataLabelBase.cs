using System;
using System.ComponentModel;
using C1.Chart;
using C1.Document.FlexChart;
using C1.Document.Serialization;


namespace TalleRen.FlexChart
{
  
  /// <summary>
  /// Represents the base class for FlexChart data labels.
  /// </summary>
  public abstract class DataLabelBase : ChartObject, ISeriesDefinition
  {

    /// <summary>
    /// These defaults are shared by ShouldSerialize, Reset, the writers and the DefaultValue
    /// attributes. Change a value here and all of them stay in agreement.
    /// </summary>
    const bool DefaultBorder = false,
      DefaultConnectingLine = false;
    const double DefaultOffset = 0;

    string _content;
    bool _border, _connLine;
    double _offset;
    ChartStyle _style, _borderStyle;

    /// <summary>
    /// The owner's Font seeds both styles; a copy made by CreateSame has no owner and no parent font.
    /// </summary>
    internal DataLabelBase(FlexChartFieldBase owner)
    {
      base.Owner = owner;
      _style = new ChartStyle(this, owner?.Font);
      _borderStyle = new ChartStyle(this, owner?.Font);
    }

    #region private

    /// <summary>
    /// An empty string counts as no content, so it is never saved. It loads back as whatever the
    /// field held before reading.
    /// </summary>
    internal bool HasContent() { return !string.IsNullOrEmpty(_content); }

    internal void ClearContent() { _content = null; }

    internal bool HasStyle() { return _style.ShouldSerialize(); }

    internal void ResetStyle() { _style.Reset(); }

    internal bool HasBorderStyle() { return _borderStyle.ShouldSerialize(); }

    internal void ResetBorderStyle() { _borderStyle.Reset(); }

    /// <summary>
    /// Every field written by the props table must be tested here. Otherwise a non-default value
    /// could be dropped when the owner decides what to save.
    /// </summary>
    internal virtual bool ShouldSerialize()
    {
      return HasContent() ||
        _border != DefaultBorder || _connLine != DefaultConnectingLine || _offset != DefaultOffset ||
        _style.ShouldSerialize() || _borderStyle.ShouldSerialize();
    }

    /// <summary>
    /// Restores the same defaults that ShouldSerialize compares against.
    /// </summary>
    internal virtual void Reset()
    {
      ClearContent();
      _border = DefaultBorder; _connLine = DefaultConnectingLine; _offset = DefaultOffset;
      _style.Reset(); _borderStyle.Reset();
    }

    #endregion

    #region serialization

    /// <summary>
    /// Generic so that a derived label type can register these entries under its own type
    /// parameter.
    /// </summary>
    internal class DataLabelPropsTable<T0> : C1PropsTable<T0> where T0 : DataLabelBase
    {
      const string tContent = "Content", tBorder = "Border", tConnLine = "ConnectingLine",
        tOffset = "Offset", tStyle = "Style", tBorderStyle = "BorderStyle";

      public DataLabelPropsTable()
      {
        RegisterProp(tContent,
          (C1WriterBase w, T0 o) =>
          {
            // Written only when non-empty, matching HasContent.
            if (o.HasContent())
              w.WriteString(tContent, o._content);
          },
          (C1ReaderBase r, T0 o) =>
          {
            o._content = r.ReadString();
          });
        RegisterProp(tBorder,
          (C1WriterBase w, T0 o) =>
          {
            // The default passed here is the one ShouldSerialize and Reset use.
            w.WriteBool(tBorder, o._border, DefaultBorder);
          },
          (C1ReaderBase r, T0 o) =>
          {
            o._border = r.ReadBool();
          });
        RegisterProp(tConnLine,
          (C1WriterBase w, T0 o) =>
          {
            w.WriteBool(tConnLine, o._connLine, DefaultConnectingLine);
          },
          (C1ReaderBase r, T0 o) =>
          {
            o._connLine = r.ReadBool();
          });
        RegisterProp(tOffset,
          (C1WriterBase w, T0 o) =>
          {
            w.WriteDouble(tOffset, o._offset, DefaultOffset);
          },
          (C1ReaderBase r, T0 o) =>
          {
            o._offset = r.ReadDouble();
          });
        RegisterProp(tStyle,
          (C1WriterBase w, T0 o) =>
          {
            if (o.HasStyle())
              w.WriteObject(tStyle, o._style);
          },
          (C1ReaderBase r, T0 o) =>
          {
            // Reads into the existing style instance, so references returned by Style stay valid
            // after loading.
            r.ReadObject(o._style);
          });
        RegisterProp(tBorderStyle,
          (C1WriterBase w, T0 o) =>
          {
            if (o.HasBorderStyle())
              w.WriteObject(tBorderStyle, o._borderStyle);
          },
          (C1ReaderBase r, T0 o) =>
          {
            r.ReadObject(o._borderStyle);
          });
      }
    }

    /// <summary>
    /// One table is shared by all instances.
    /// </summary>
    static readonly DataLabelPropsTable<DataLabelBase> _propTable = new DataLabelPropsTable<DataLabelBase>();

    internal override IC1PropsTable GetPropsTable()
    {
      return _propTable;
    }
    #endregion

    #region ICloneable members

    /// <summary>
    /// Copies the values of another <see cref="DataLabelBase"/> into this <see cref="DataLabelBase"/>.
    /// </summary>
    /// <param name="source">The <see cref="DataLabelBase"/> to copy.</param>
    public override void AssignFrom(object source)
    {
      // A source that is not a DataLabelBase fails the cast. A null source fails on the first
      // field access.
      DataLabelBase src = (DataLabelBase)source;
      _content = src._content;
      _border = src._border;
      _connLine = src._connLine;
      _offset = src._offset;
      // Styles are copied into this label's own instances rather than shared with the source.
      _style.AssignFrom(src._style);
      _borderStyle.AssignFrom(src._borderStyle);
    }

    #endregion
    /// <summary>
    /// Content is passed as-is, so null or empty reaches the document model unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual void CopyTo(C1.Document.FlexChart.DataLabelBase dst)
    {
      dst.Border = _border;
      dst.ConnectingLine = _connLine;
      dst.Content = _content;
      dst.Offset = _offset;
      _style.CopyTo(dst.Style);
      _borderStyle.CopyTo(dst.BorderStyle);
    }
    /// <summary>
    /// Gets a <see cref="FlexChartFieldBase"/> object that owns this collection or  element.
    /// </summary>
    public override FlexChartFieldBase Field { get { return (FlexChartFieldBase)Owner; } }

    /// <summary>
    /// Gets or sets a format string used to specify the label's format by apply replacements for the following strings : 
    /// {value}, {x}, {y} (for the displayed value, x, and y), y2, y1 (for the lower and upper element for a bar), id
    /// (for the Series ID), name (for the Series name), maxvalue, minvalue (for the max and min a binding y value for a series)
    /// ,ymax, ymin (for the max and min about all of binding values for the y axis), xmin, xmax (for the leftmost and rightmost x
    /// value), percentage, sum (for Pie Chart only), title (for the title of chart ), and cue(' ' in Calibri font) .
    /// </summary>
    public string Content
    {
      get { return _content; }
      set
      {
        // Unchanged values raise no change notification.
        if (_content == value) return;
        _content = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets whether to draw border around each label.
    /// </summary>
    [DefaultValue(DefaultBorder)]
    public bool Border
    {
      get { return _border; }
      set
      {
        if (_border == value) return;
        _border = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets whether a line connecting the label to its corresponding data point is drawn.
    /// </summary>
    [DefaultValue(DefaultConnectingLine)]
    public bool ConnectingLine
    {
      get { return _connLine; }
      set
      {
        if (_connLine == value) return;
        _connLine = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets the distance in pixels from the data label to the data point.
    /// </summary>
    [DefaultValue(DefaultOffset)]
    public double Offset
    {
      get { return _offset; }
      set
      {
        // NaN never equals itself, so assigning NaN always raises a notification.
        if (_offset == value) return;
        _offset = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets the style including the font, color and sc that used to draw the labels.
    /// </summary>
    public ChartStyle Style { get { return _style; } }

    /// <summary>
    /// Gets the border style including the color and width that used to draw the border.
    /// </summary>
    public ChartStyle BorderStyle { get { return _borderStyle; } }


  }
}

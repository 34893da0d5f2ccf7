using System;
using System.ComponentModel;
using C1.Chart;
using C1.Document.FlexChart;
using C1.Document.Serialization;

namespace TalleRen.FlexChart
{
  /// <summary>
  /// Represents the legend that displays an overview of the data displayed. The legend 
  /// will automatically be populated with the correct values from the chart's data, if 
  /// the values for the legend entries are not provided.
  /// </summary>
  public class Legend : ChartObject, ISeriesDefinition
  {
    /// <summary>
    /// These keys name the entries in saved data. Renaming one stops existing data from loading
    /// into that property.
    /// </summary>
    const string tTitle = "Title", tPosition = "Position", tOrientation = "Orientation",
      tStyle = "Style", tTitleStyle = "TitleStyle";
    /// <summary>
    /// These defaults are shared by field initializers, ShouldSerialize, Reset, the writers and the
    /// DefaultValue attributes.
    /// </summary>
    const Position DefaultPosition = Position.Left;
    const Orientation DefaultOrientation = Orientation.Auto;

    ChartStyle _style, _titleStyle;

    string _title;
    Position _position = DefaultPosition;
    Orientation _orientation = DefaultOrientation;

    internal Legend(FlexChartFieldBase owner)
    {
      base.Owner = owner;
      _style = new ChartStyle(this, owner?.Font);
      _titleStyle = new ChartStyle(this, owner?.Font);
    }

    #region private

    /// <summary>
    /// An empty title counts as no title and is never saved.
    /// </summary>
    internal bool HasTitle() { return !string.IsNullOrEmpty(_title); }

    internal void ClearTitle() { _title = null; }

    internal bool HasStyle() { return _style.ShouldSerialize(); }

    internal void ResetStyle() { _style.Reset(); }

    internal bool HasTitleStyle() { return _titleStyle.ShouldSerialize(); }

    internal void ResetTitleStyle() { _titleStyle.Reset(); }

    /// <summary>
    /// Must cover every field the props table writes.
    /// </summary>
    internal virtual bool ShouldSerialize()
    {
      return HasTitle() ||
        _position != DefaultPosition || _orientation != DefaultOrientation ||
        _style.ShouldSerialize() || _titleStyle.ShouldSerialize();
    }

    /// <summary>
    /// Returns the fields to the values ShouldSerialize treats as default.
    /// </summary>
    internal virtual void Reset()
    {
      ClearTitle();
      _position = DefaultPosition; _orientation = DefaultOrientation;
      _style.Reset(); _titleStyle.Reset();
    }

    #endregion

    #region serialization

    private class LegendPropsTable : C1PropsTable<Legend>
    {
      public LegendPropsTable()
      {
        RegisterProp(tTitle,
          (C1WriterBase w, Legend o) =>
          {
            if (o.HasTitle())
              w.WriteString(tTitle, o._title);
          },
          (C1ReaderBase r, Legend o) =>
          {
            // If the entry is absent, the title keeps its current value.
            o._title = r.ReadString();
          });
        RegisterProp(tPosition,
          (C1WriterBase w, Legend o) =>
          {
            // Position is written against the same default used by Reset and ShouldSerialize.
            w.WriteEnum(tPosition, o._position, DefaultPosition);
          },
          (C1ReaderBase r, Legend o) =>
          {
            o._position = r.ReadEnum<Position>();
          });
        RegisterProp(tOrientation,
          (C1WriterBase w, Legend o) =>
          {
            w.WriteEnum(tOrientation, o._orientation, DefaultOrientation);
          },
          (C1ReaderBase r, Legend o) =>
          {
            o._orientation = r.ReadEnum<Orientation>();
          });
        RegisterProp(tStyle,
          (C1WriterBase w, Legend o) =>
          {
            if (o.HasStyle())
              w.WriteObject(tStyle, o._style);
          },
          (C1ReaderBase r, Legend o) =>
          {
            // Reads into the existing style instance, so references obtained from Style remain
            // valid.
            r.ReadObject(o._style);
          });
        RegisterProp(tTitleStyle,
          (C1WriterBase w, Legend o) =>
          {
            if (o.HasTitleStyle())
              w.WriteObject(tTitleStyle, o._titleStyle);
          },
          (C1ReaderBase r, Legend o) =>
          {
            r.ReadObject(o._titleStyle);
          });
      }
    }

    static readonly LegendPropsTable _propTable = new LegendPropsTable();

    internal override IC1PropsTable GetPropsTable()
    {
      return _propTable;
    }
    #endregion

    #region ICloneable members

    /// <summary>
    /// Copies the values of another <see cref="Legend"/> into this <see cref="Legend"/>.
    /// </summary>
    /// <param name="source">The <see cref="Legend"/> to copy.</param>
    public override void AssignFrom(object source)
    {
      // A source that is not a Legend fails the cast. A null source fails on the first field
      // access.
      Legend src = (Legend)source;
      _title = src._title;
      _position = src._position;
      _orientation = src._orientation;
      // Style values are copied into this legend's own instances, not shared.
      _style.AssignFrom(src._style);
      _titleStyle.AssignFrom(src._titleStyle);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="Legend"/>.
    /// </summary>
    /// <returns>
    /// The new <see cref="Legend"/>.
    /// </returns>
    public override object CreateSame()
    {
      return new Legend(null);
    }

    #endregion
    /// <summary>
    /// Transfers the values to the document-level legend used for rendering. A null or empty title
    /// passes through unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void CopyTo(C1.Document.FlexChart.Legend dst)
    {

      dst.Orientation = this._orientation;
      dst.Position = this._position;
      dst.Title = this._title;
      this._style.CopyTo(dst.Style);
      this._titleStyle.CopyTo(dst.TitleStyle);
    }
    /// <summary>
    /// Gets the <see cref="FlexChartFieldBase" /> object that owns this collection or element.
    /// </summary>
    public override FlexChartFieldBase Field
    {
      get { return (FlexChartFieldBase)Owner; }
    }

    /// <summary>
    /// Gets or sets the position of the <see cref="Legend"/> within the chart.
    /// </summary>
    [DefaultValue(DefaultPosition)]
    public Position Position
    {
      get { return _position; }
      set
      {
        // Unchanged values raise no change notification.
        if (_position == value) return;
        _position = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets the style including the font, color and sc for the text of legend labels.
    /// </summary>
    public ChartStyle Style { get { return _style; } }

    /// <summary>
    /// Gets the style including the font, color and sc for the title.
    /// </summary>
    public ChartStyle TitleStyle { get { return _titleStyle; } }

    /// <summary>
    /// Gets or sets a text to show as the title of the legend. Leave null for no title.
    /// </summary>
    public string Title
    {
      get { return _title; }
      set
      {
        if (_title == value) return;
        _title = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating the orientation of symbols and labels in the legend.
    /// </summary>
    [DefaultValue(DefaultOrientation)]
    public Orientation Orientation
    {
      get { return _orientation; }
      set
      {
        if (_orientation == value) return;
        _orientation = value;
        OnPropertyChanged();
      }
    }

  }
}

namespace TalleRen.FlexChart
{
  using System;
  using System.ComponentModel;
  using C1.Chart;
  using C1.Document.FlexChart;
  using C1.Document.Serialization;

  /// <summary>
  /// Provides data label customization options.
  /// </summary>
  public class DataLabel : DataLabelBase
  {
    /// <summary>
    /// default(LabelPosition) is the enum's zero value, whichever member that is in C1.Chart.
    /// </summary>
    const LabelPosition DefaultPosition = default(LabelPosition);

    #region Ctor

    internal DataLabel(FlexChartField field)
      : base(field)
    {
    }

    #endregion

    #region Fields

    private LabelPosition _Position = DefaultPosition;

    #endregion

    #region Methods

    internal override bool ShouldSerialize()
    {
      // Extends the base check so that a non-default Position alone is enough to save the label.
      return base.ShouldSerialize() || (_Position != DefaultPosition);
    }

    internal override void Reset()
    {
      base.Reset();
      // Base values reset first, then Position. Like the base, this raises no property-change
      // notification.
      _Position = DefaultPosition;
    }

    internal override IC1PropsTable GetPropsTable()
    {
      return _table;
    }

    /// <summary>
    /// Assigns values from another object to this object.
    /// </summary>
    /// <param name="source">The object to copy values from.</param>
    public override void AssignFrom(object source)
    {
      // The base copy runs before the type check, so its values are taken from any source it
      // accepts. Position is copied only from a DataLabel.
      base.AssignFrom(source);

      var obj = source as DataLabel;
      if (obj == null)
      {
        return;
      }

      _Position = obj._Position;
    }

    /// <summary>
    /// Creates an object that has the same properties as the current object.
    /// </summary>
    /// <returns>An object that has the same properties as the current object.</returns>
    public override object CreateSame()
    {
      // The copy has no owning field, and its values are expected to arrive through AssignFrom.
      return new DataLabel(null);
    }

    #endregion

    #region Protected & internal methods

    /// <summary>
    /// Copy properties to the destination <see cref="C1.Document.FlexChart.DataLabelBase"/> (And all the inherited objects).
    /// </summary>
    /// <param name="dst">The destination object.</param>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public override void CopyTo(C1.Document.FlexChart.DataLabelBase dst)
    {
      // The cast below throws if dst is not a C1.Document DataLabel, and by then the base values
      // have already been copied.
      base.CopyTo(dst);
      ((C1.Document.FlexChart.DataLabel)dst).Position = _Position;
    }

    #endregion

    /// <summary>
    /// Gets or sets the position of <see cref="DataLabelBase"/> object.
    /// </summary>
    [DefaultValue(DefaultPosition)]
    public LabelPosition Position
    {
      get { return _Position; }
      set
      {
        if (_Position == value)
        {
          return;
        }

        _Position = value;
        OnPropertyChanged();
      }
    }

    #region Properties (Serializing)

    /// <summary>
    /// Inherits the base label properties and adds only Position.
    /// </summary>
    class DataLabelPropsTable : DataLabelBase.DataLabelPropsTable<DataLabel>
    {
      private const string PositionProperty = "Position";

      public DataLabelPropsTable()
      {
        RegisterProp(PositionProperty,
          (w, o) => w.WriteEnum(PositionProperty, o._Position, DefaultPosition),
          (r, o) => { o._Position = r.ReadEnum<LabelPosition>(); });
      }
    }

    static readonly DataLabelPropsTable _table = new DataLabelPropsTable();

    #endregion
  }
}

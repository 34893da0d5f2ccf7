namespace TalleRen.FlexChart
{
  using System.ComponentModel;
  using C1.Document;
  using C1.Document.Serialization;

  /// <summary>
  /// Represents a binding to a specified data group field.
  /// </summary>
  public class DataGroup : ChartNamedObject
  {
    /// <summary>
    /// Used by the DefaultValue attribute, ShouldSerialize and the writer. A group sorts ascending
    /// unless told otherwise.
    /// </summary>
    const SortEnum DefaultSort = SortEnum.Ascending;

    private string _GroupExpression;
    private string _SortExpression;
    private string _FilterExpression;
    private string _FilterOutName;
    private SortEnum _Sort = DefaultSort;
    private string _LabelExpression;

    /// <summary>
    /// For all five string values, null and empty both count as unset and are not written.
    /// </summary>
    bool ShouldSerializeGroupExpression()
    {
      return !string.IsNullOrEmpty(_GroupExpression);
    }

    bool ShouldSerializeSortExpression()
    {
      return !string.IsNullOrEmpty(_SortExpression);
    }

    bool ShouldSerializeFilterExpression()
    {
      return !string.IsNullOrEmpty(_FilterExpression);
    }

    bool ShouldSerializeFilterOutName()
    {
      return !string.IsNullOrEmpty(_FilterOutName);
    }

    bool ShouldSerializeLabelExpression()
    {
      return !string.IsNullOrEmpty(_LabelExpression);
    }


    /// <summary>
    /// Includes LabelExpression, which has no public property here. It is set only through
    /// AssignFrom or when loading.
    /// </summary>
    internal bool ShouldSerialize()
    {
      return ShouldSerializeGroupExpression() || ShouldSerializeSortExpression() || ShouldSerializeFilterExpression() ||
        ShouldSerializeFilterOutName() || _Sort != DefaultSort || ShouldSerializeLabelExpression();
    }

    internal override IC1PropsTable GetPropsTable()
    {
      return _table;
    }

    /// <summary>
    /// Creates an object that has the same properties as the current object.
    /// </summary>
    /// <returns>An object that has the same properties as the current object.</returns>
    public override object CreateSame()
    {
      return new DataGroup();
    }

    /// <summary>
    /// Assigns values from another object to this object.
    /// </summary>
    /// <param name="source">The object to copy values from.</param>
    public override void AssignFrom(object source)
    {
      // A null source or one that is not a DataGroup is ignored silently, leaving this group
      // unchanged. ChartTitle.AssignFrom throws in the same case.
      var dataGroup = source as DataGroup;
      if (dataGroup == null)
      {
        return;
      }

      // Fields are set directly, so copying raises no property-change notification.
      _GroupExpression = dataGroup._GroupExpression;
      _SortExpression = dataGroup._SortExpression;
      _FilterExpression = dataGroup._FilterExpression;
      _FilterOutName = dataGroup._FilterOutName;
      _Sort = dataGroup._Sort;
      _LabelExpression = dataGroup._LabelExpression;
    }

    /// <summary>
    /// Gets the parent <see cref="FlexChartFieldBase"/> object.
    /// </summary>
    public override FlexChartFieldBase Field
    {
      // The field is the collection's owner. This returns null when the group is in no collection
      // or when that owner is not a FlexChartFieldBase.
      get { return Owner != null ? Owner.Owner as FlexChartFieldBase : null; }
    }

    /// <summary>
    /// Gets the owner <see cref="DataGroupCollection"/> object.
    /// </summary>
    [Browsable(false)]
    public DataGroupCollection Owner
    {
      // Hides the base Owner with the collection type. The cast throws if the base owner is some
      // other object.
      get { return (DataGroupCollection)base.Owner; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to sort ascending or descending.
    /// </summary>
    [DefaultValue(DefaultSort)]
    [C1Description("FlexChartDataGroup.Sort", "The sort type of the data group.")]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.All)]
    public SortEnum Sort
    {
      get { return _Sort; }
      set
      {
        if (_Sort == value)
        {
          return;
        }

        _Sort = value;
        OnPropertyChanged();
      }
    }


    /// <summary>
    /// Gets or sets a string value that specifies the current <see cref="GroupExpression"/> object.
    /// </summary>
    [C1Description("FlexChartDataGroup.GroupExpression", "The expression for grouping.")]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string GroupExpression
    {
      get { return _GroupExpression; }
      set
      {
        if (_GroupExpression == value)
        {
          return;
        }

        _GroupExpression = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets a string value that specifies the current <see cref="FilterExpression"/> object.
    /// </summary>
    [C1Description("FlexChartDataGroup.FilterExpression", "The expression for filtering. After grouping by GroupExpression, data is filtered by FilterExpression.")]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string FilterExpression
    {
      get { return _FilterExpression; }
      set
      {
        if (_FilterExpression == value)
        {
          return;
        }

        _FilterExpression = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets a string value that specifies the current <see cref="SortExpression"/> object.
    /// </summary>
    [C1Description("FlexChartDataGroup.SortExpression", "The sorting expression. Applied after filtering.")]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string SortExpression
    {
      get { return _SortExpression; }
      set
      {
        if (_SortExpression == value)
        {
          return;
        }

        _SortExpression = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets a string value that specifies the current <see cref="FilterOutName"/> object.
    /// </summary>
    [C1Description("FlexChartDataGroup.FilterOutName", "The name of a new group which combines all filtered out data. If empty, filtered out data is discarded.")]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string FilterOutName
    {
      get { return _FilterOutName; }
      set
      {
        if (_FilterOutName == value)
        {
          return;
        }

        _FilterOutName = value;
        OnPropertyChanged();
      }
    }

    #region Properties (Serializing)

    class DataGroupPropsTable : NamePropsTable<DataGroup>
    {
      private const string GroupExpressionProperty = "GroupExpression";
      private const string FilterExpressionProperty = "FilterExpression";
      private const string SortExpressionProperty = "SortExpression";
      private const string FilterOutNameProperty = "FilterOutName";
      private const string SortProperty = "Sort";
      private const string LabelExpressionProperty = "LabelExpression";

      public DataGroupPropsTable()
      {
        // Each string is written only when non-empty, matching the ShouldSerialize checks. A value
        // that is not written stays null after loading.
        RegisterProp(SortExpressionProperty,
          (w, o) => w.WriteIfNotNullOrEmpty(SortExpressionProperty, o._SortExpression),
          (r, o) => { o._SortExpression = r.ReadString(); });

        RegisterProp(FilterExpressionProperty,
          (w, o) => w.WriteIfNotNullOrEmpty(FilterExpressionProperty, o._FilterExpression),
          (r, o) => { o._FilterExpression = r.ReadString(); });

        RegisterProp(FilterOutNameProperty,
        (w, o) => w.WriteIfNotNullOrEmpty(FilterOutNameProperty, o._FilterOutName),
        (r, o) => { o._FilterOutName = r.ReadString(); });

        RegisterProp(GroupExpressionProperty,
          (w, o) => w.WriteIfNotNullOrEmpty(GroupExpressionProperty, o._GroupExpression),
          (r, o) => { o._GroupExpression = r.ReadString(); });

        RegisterProp(LabelExpressionProperty,
          (w, o) => w.WriteIfNotNullOrEmpty(LabelExpressionProperty, o._LabelExpression),
          (r, o) => { o._LabelExpression = r.ReadString(); });

        // Sort is handed to the writer together with its default, Ascending.
        RegisterProp(SortProperty,
          (w, o) => w.WriteEnum(SortProperty, o._Sort, DefaultSort),
          (r, o) => { o._Sort = r.ReadEnum<SortEnum>(); });
      }
    }

    /// <summary>
    /// One table is shared by every DataGroup and is returned by GetPropsTable.
    /// </summary>
    static readonly DataGroupPropsTable _table = new DataGroupPropsTable();

    #endregion
  }

  /// <summary>
  /// Represents the collection of <see cref="DataGroup"/> objects.
  /// </summary>
  public class DataGroupCollection : NamedCollection<DataGroup>
  {
  }
}

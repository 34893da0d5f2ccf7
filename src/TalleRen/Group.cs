using System;
using System.ComponentModel;
using C1.Document;
using C1.Document.Serialization;
using TalleRen.Legacy;
using TalleRen.ScriptEngine;
using C1.Document.ObjectModel;

namespace TalleRen
{
  /// <summary>
  /// Represents a grouping setting in the report.
  /// </summary>
  public class Group : ReportObject, IScriptContextProvider
  {
    #region constants

    /// <summary>
    /// These must match the DefaultValue attributes and the defaults used in Import, so that the
    /// designer, the serializer and the importer agree.
    /// </summary>
    private const SortEnum DEFVAL_SORT = SortEnum.NoSort;
    private const KeepTogetherEnum DEFVAL_KEEPTOGETHER = KeepTogetherEnum.KeepNothing;

    #endregion

    #region fields

    FlexReport _rpt;
    string _groupBy;
    SortEnum _sort;
    KeepTogetherEnum _keepTogether;
    ScriptStringValue _outlineLabel;
    string _outlineParent;
    string _sortExpr;

    #endregion

    #region object model

    /// <summary>
    /// Initializes a new instance of <see cref="Group"/> class.
    /// </summary>
    public Group():base()
    {
      // The label keeps a back-reference to this group. It uses the group as its
      // IScriptContextProvider and reports changes through OnChanged.
      _outlineLabel = new ScriptStringValue() { Owner = this };
    }

    #region properties

    /// <summary>
    /// Expression used to break records into groups. Evaluated for every record, whenever the value changes a new group is started.
    /// </summary>
    [DefaultValue("")]
    [C1Description("Group.GroupBy", "Expression used to break records into groups. Evaluated for every record, whenever the value changes a new group is started.")]
    public string GroupBy
    {
      get { return _groupBy; }
      set
      {
        if (_groupBy == value)
          return;

        _groupBy = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// The group's sort order. If SortExpression is specified, 
    /// it is used for sorting, otherwise GroupBy is used.
    /// </summary>
    [DefaultValue(DEFVAL_SORT)]
    [C1Description("Group.Sort", "The group's sort order. If SortExpression is specified, it is used for sorting, otherwise GroupBy is used.")]
    public SortEnum Sort
    {
      get { return _sort; }
      set
      {
        if (_sort == value)
          return;

        _sort = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// The sort expression. 
    /// If empty, the group is sorted by the GroupBy value. 
    /// But if specified, this is used for sorting instead.
    /// Note that aggregate functions (scoped to the group) can be used in this expression.
    /// </summary>
    [C1Description("Group.SortExpression", "The sort expression. If empty, the group is sorted by the GroupBy value. But if specified, this is used for sorting instead. Note that aggregate functions (scoped to the group) can be used in this expression.")]
    public string SortExpression
    {
      get
      {
        return _sortExpr;
      }
      set
      {
        if (_sortExpr == value)
          return;

        _sortExpr = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Indicates whether the group should be kept together on a page.
    /// </summary>
    [DefaultValue(DEFVAL_KEEPTOGETHER)]
    [C1Description("Group.KeepTogether", "Indicates whether the group should be kept together on a page.")]
    public KeepTogetherEnum KeepTogether
    {
      get { return _keepTogether; }
      set
      {
        if (_keepTogether == value)
          return;

        _keepTogether = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets the parent report object.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Browsable(false)]
    public override FlexReport ParentReport
    {
      get { return _rpt; }
      [EditorBrowsable(EditorBrowsableState.Never)]
      set { _rpt = value; }
    }

    /// <summary>
    /// Gets the header section associated with this group setting.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Browsable(false)]
    public Section SectionHeader
    {
      get
      {
        if (_rpt == null)
          return null;

        // The group sections come after five fixed sections in header/footer pairs. For example,
        // group 1 has its header at 5 + 2 * 1 = 7 and its footer at 8. If the group is not in
        // Groups, IndexOf returns -1 and the index becomes 3, one of the fixed sections.
        int idx = 5 + 2 * _rpt.Groups.IndexOf(this);
        // Returns null when the section list has not yet grown to cover this group.
        if (idx >= _rpt.Sections.Count)
          return null;

        return _rpt.Sections[idx];
      }
    }

    /// <summary>
    /// Gets the footer section associated with this group setting.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Browsable(false)]
    public Section SectionFooter
    {
      get
      {
        if (_rpt == null)
          return null;

        int idx = 5 + 2 * _rpt.Groups.IndexOf(this) + 1;
        if (idx >= _rpt.Sections.Count)
          return null;

        return _rpt.Sections[idx];
      }
    }

    /// <summary>
    /// Text or expression yielding the label of the group in the outline tree.
    /// </summary>
    [C1Category("Special")]
    [C1Description("Group.OutlineLabel", "Text or expression yielding the label of the group in the outline tree.")]
    public ScriptStringValue OutlineLabel
    {
      get { return _outlineLabel; }
      set
      {
        // SetProp returns true only when the value changes, so the notification is raised only
        // then.
        if (_outlineLabel.SetProp(value))
          OnPropertyChanged();
      }
    }

    /// <summary>
    /// The name of the object to use as the parent of the group in the outline tree.
    /// Clear to use the report hierarchy to determine the parent.
    /// </summary>
    [C1Category("Special")]
    [C1Description("Group.OutlineParent", "The name of the object to use as the parent of the group in the outline tree. Clear to use the report hierarchy to determine the parent.")]
    public string OutlineParent
    {
      get { return _outlineParent; }
      set
      {
        if (_outlineParent == value)
          return;

        _outlineParent = value;
        OnPropertyChanged();
      }
    }

    #endregion properties

    #endregion object model

    #region internal

    internal void DeinitLabel()
    {
      _outlineLabel.Deinit();
    }

    internal void DeinitLabelState()
    {
      // This does exactly the same as DeinitLabel; both call Deinit on the label.
      _outlineLabel.Deinit();
    }

    internal void ResetLabelValue()
    {
      _outlineLabel.ResetValue();
    }

    #endregion internal

    #region AssignFrom

    /// <summary>
    /// Initializes the ReportObject by copying the property settings of the given source object.
    /// </summary>
    /// <param name="source">Object to assign from.</param>
    /// <param name="assignName">Specifies whether to assign the object's name.</param>
    public override void AssignFrom(ReportObject source, bool assignName)
    {
      base.AssignFrom(source, assignName);

      Group sourceCtrl = source as Group;
      if (sourceCtrl != null)
      {
        _groupBy = sourceCtrl._groupBy;
        _sort = sourceCtrl._sort;
        _keepTogether = sourceCtrl._keepTogether;
        _outlineLabel.AssignFrom(sourceCtrl._outlineLabel);
        _outlineParent = sourceCtrl._outlineParent;
        _sortExpr = sourceCtrl._sortExpr;
      }
    }

    #endregion

    #region serialization
    protected override IC1PropsTable GetPropsTable()
    {
      return _propsTable;
    }

    private static GroupPropsTable _propsTable = new GroupPropsTable();

    private class GroupPropsTable : PropsTable<Group>
    {
      private const string PropGroupBy = "GroupBy";
      private const string PropSort = "Sort";
      private const string PropKeepTogether = "KeepTogether";
      private const string PropOutlineLabel = "OutlineLabel";
      private const string PropOutlineParent = "OutlineParent";
      private const string PropSortExpr = "SortExpression";

      public GroupPropsTable():base()
      {
        this.RegisterProp(
            PropGroupBy,
            WriteGroupBy,
            ReadGroupBy);

        this.RegisterProp(
            PropSort,
            WriteSort,
            ReadSort);

        this.RegisterProp(
            PropKeepTogether,
            WriteKeepTogether,
            ReadKeepTogether);

        this.RegisterProp(
            PropOutlineLabel,
            WriteOutlineLabel,
            ReadOutlineLabel);

        this.RegisterProp(
            PropOutlineParent,
            WriteOutlineParent,
            ReadOutlineParent);

        this.RegisterProp(
            PropSortExpr,
            WriteSortExpression,
            ReadSortExpression);
      }

      #region Write/Read methods
      private static void WriteGroupBy(C1WriterBase w, Group o)
      {
        // Empty and null are treated alike: neither is written, so a loaded group keeps null in
        // that case.
        w.WriteIfNotNullOrEmpty(PropGroupBy, o._groupBy);
      }

      private static void ReadGroupBy(C1ReaderBase r, Group o)
      {
        o._groupBy = r.ReadString();
      }

      private static void WriteSort(C1WriterBase w, Group o)
      {
        w.WriteEnum(PropSort, o._sort, DEFVAL_SORT);
      }

      private static void ReadSort(C1ReaderBase r, Group o)
      {
        o._sort = r.ReadEnum<SortEnum>();
      }

      private static void WriteKeepTogether(C1WriterBase w, Group o)
      {
        w.WriteEnum(PropKeepTogether, o._keepTogether, DEFVAL_KEEPTOGETHER);
      }

      private static void ReadKeepTogether(C1ReaderBase r, Group o)
      {
        o._keepTogether = r.ReadEnum<KeepTogetherEnum>();
      }

      private static void WriteOutlineLabel(C1WriterBase w, Group o)
      {
        // Writes the label only when it has something to persist.
        if(o._outlineLabel.ShouldSerialize(null))
          w.WriteObject(PropOutlineLabel, o._outlineLabel, false, false, true);
      }

      private static void ReadOutlineLabel(C1ReaderBase r, Group o)
      {
        r.ReadObject( o._outlineLabel, null);
      }

      private static void WriteOutlineParent(C1WriterBase w, Group o)
      {
        w.WriteIfNotNullOrEmpty(PropOutlineParent, o._outlineParent);
      }

      private static void ReadOutlineParent(C1ReaderBase r, Group o)
      {
        o._outlineParent = r.ReadString();
      }

      private static void WriteSortExpression(C1WriterBase w, Group o)
      {
        w.WriteIfNotNullOrEmpty(PropSortExpr, o._sortExpr);
      }

      private static void ReadSortExpression(C1ReaderBase r, Group o)
      {
        o._sortExpr = r.ReadString();
      }

      #endregion Write/Read methods
    }

    #endregion

    #region load

    /// <summary>
    /// Reads the legacy node format, which supplies only name, grouping, sort, keep-together and
    /// tag. The outline parent and sort expression are left as they are.
    /// </summary>
    protected internal override void Import(XmlNodeWrapperBase node)
    {
      Name = Legacy.Utils.ReadString(node, "Name", null);

      // Properties
      _groupBy = Legacy.Utils.ReadString(node, "GroupBy", null);
      _sort = Legacy.Utils.ReadEnum<SortEnum>(node, "Sort", SortEnum.NoSort);
      _keepTogether = Legacy.Utils.ReadEnum<KeepTogetherEnum>(node, "KeepTogether", KeepTogetherEnum.KeepNothing);

      // The legacy format has no outline label, so the group-by expression is used for it. This
      // must run after _groupBy is read.
      _outlineLabel.Expression = GroupBy;

      Tag = Legacy.Utils.ReadTag(node, "Tag", null);
    }

    #endregion load

    ReportScriptContextBase IScriptContextProvider.ScriptContext
    {
      // This throws if the group has no parent report.
      get { return ParentReport.ScriptContext; }
    }

    void IScriptContextProvider.OnChanged(object sender)
    {
      OnPropertyChanged();
    }
  }
}

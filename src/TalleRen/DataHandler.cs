/*
 * Defines the cursor contract that the record sources here implement, and builds a group tree over
 * it. Group walks all records once, parses each level's group, sort and filter expressions, and
 * files each record's bookmark under nested nodes keyed by its group values; inner levels hold
 * GroupNodeList children and the last level holds BookmarkList leaves. Afterwards SortNodes
 * reorders nodes by their sort values, and EvaluateFilter followed by FilterNodes drops nodes
 * whose filter fails. Both passes push a GroupDataScope per node on the script context so
 * expressions see that group's records, and pop it afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalleRen.ScriptEngine;

namespace TalleRen
{
  /// <summary>
  /// An abstract base class for accessing data source.
  /// </summary>
  public abstract class DataHandler : IDisposable
  {
    /// <summary>
    /// Data fields.
    /// </summary>
    protected DataFieldCollection m_Fields;

    /// <summary>
    /// Calls Dispose when the object is finalized, so overrides of Dispose run here as well.
    /// </summary>
    ~DataHandler()
    {
      Dispose();
    }

    /// <summary>
    /// Determine whether the cursor reaches the BOF.
    /// </summary>
    /// <returns>Whether the cursor reaches the BOF.</returns>
    public abstract bool BOF();

    /// <summary>
    /// Determines whether the cursor reaches the EOF.
    /// </summary>
    /// <returns>Whether the cursor reaches the EOF.</returns>
    public abstract bool EOF();

    /// <summary>
    /// Move the cursor to the first record.
    /// </summary>
    public abstract void MoveFirst();

    /// <summary>
    /// Move the cursor to the last record. 
    /// </summary>
    public abstract void MoveLast();

    /// <summary>
    /// Move the cursor to the previous record.
    /// </summary>
    public abstract void MovePrevious();

    /// <summary>
    /// Move the cursor to the next record.
    /// </summary>
    public abstract void MoveNext();

    /// <summary>
    /// Get the current bookmark value.
    /// </summary>
    /// <returns>The current bookmark value.</returns>
    public abstract int GetBookmark();

    /// <summary>
    /// Set the bookmark.
    /// </summary>
    /// <param name="bookmark">The bookmark.</param>
    public abstract void SetBookmark(int bookmark);

    /// <summary>
    /// Get the records count.
    /// </summary>
    public abstract int Count { get; }

    /// <summary>
    /// Wether the result is empty.
    /// </summary>
    public bool Empty
    {
      get
      {
        // Negative counts are treated as empty, as well as zero.
        return Count <= 0;
      }
    }

    /// <summary>
    /// Group.
    /// </summary>
    /// <param name="grouping">The grouping definition list.</param>
    /// <returns>The group node list.</returns>
    public virtual GroupNodeList Group(GroupDefList grouping, ReportScriptContextBase sc)
    {
      int i;

      // Returns null, not an empty list, when there is nothing to group or there are no records,
      // so callers have to handle null.
      if (grouping == null || grouping.Count <= 0)
        return null;
      MoveFirst();
      if (EOF())
        return null;
      // The flags are recomputed on every call, so the sort and filter passes run only when some
      // level defines such an expression.
      grouping.HasSortExpressions = false;
      grouping.HasFilterExpressions = false;
      foreach (GroupDef gi in grouping)
      {
        // An empty group expression puts every record at that level into one node whose value is
        // null.
        if (string.IsNullOrEmpty(gi.Expression))
          gi.ExpressionInfo = null;
        else
        {
          gi.ExpressionInfo = sc.Parse(gi.Expression);
          if (gi.ExpressionInfo == null)
            throw new DataAccessException(string.Format(Strings.DataSourceGroupExpressionInvalid, gi.GroupName, gi.Expression));
        }
        if (gi.Sorting != SortEnum.None && !string.IsNullOrEmpty(gi.SortExpression))
        {
          gi.SortExpressionInfo = sc.Parse(gi.SortExpression);
          if (gi.SortExpressionInfo == null)
            throw new DataAccessException(string.Format(Strings.DataSourceGroupSortExpressionInvalid, gi.GroupName, gi.SortExpression));
          grouping.HasSortExpressions = true;
        }
        if (!string.IsNullOrEmpty(gi.FilterExpression))
        {
          gi.FilterExpressionInfo = sc.Parse(gi.FilterExpression);
          if (gi.FilterExpressionInfo == null)
            throw new DataAccessException(string.Format(Strings.DataSourceGroupFilterExpressionInvalid, gi.GroupName, gi.FilterExpression));
          grouping.HasFilterExpressions = true;
        }
      }
      GroupNodeList gdl = new GroupNodeList();
      // Levels before nLevelIndex get GroupNodeList children, and the last level gets BookmarkList
      // leaves. With the two levels Country then City, for example, a record from Paris, France
      // adds its bookmark to the Paris leaf under the France node.
      int nLevelIndex = grouping.Count - 1;
      while (!EOF())
      {
        GroupNodeList cv = gdl;
        GroupDef gd;
        for (i = 0; i < nLevelIndex; i++)
        {
          GroupNode gt;
          gd = grouping[i];
          if (gd.ExpressionInfo == null)
          {
            if (cv.Count <= 0)
            {
              gt = new GroupNode(cv);
              gt.Value = null;
              gt.List = new GroupNodeList();
              cv.Add(gt);
            }
            else
              gt = cv[0];
          }
          else
          {
            sc.Evaluate(gd.ExpressionInfo.Expression, null, out object v);
            // FindObjectIndex returns true with the index of an existing node for v, or false with
            // the index at which to insert one. A level that has a sort expression is searched as
            // Ascending here, and SortNodes reorders it later.
            if (cv.FindObjectIndex(sc, v, gd.SortExpressionInfo == null ? gd.Sorting : SortEnum.Ascending, out int theIndex))
              gt = cv[theIndex];
            else
            {
              gt = new GroupNode(cv);
              gt.Value = v;
              gt.List = new GroupNodeList();
              cv.Insert(theIndex, gt);
            }
          }
          // Descends into the node just found or created, so the next level's value is looked up
          // only among this group's children.
          cv = (GroupNodeList)gt.List;
        }
        // The last level repeats the same lookup but creates BookmarkList leaves, and the current
        // record's bookmark is added to the leaf found, so each record lands in exactly one leaf.
        gd = grouping[nLevelIndex];
        {
          GroupNode gt;
          if (gd.ExpressionInfo == null)
          {
            if (cv.Count <= 0)
            {
              gt = new GroupNode(cv);
              gt.Value = null;
              gt.List = new BookmarkList();
              cv.Add(gt);
            }
            else
              gt = cv[0];
          }
          else
          {
            sc.Evaluate(gd.ExpressionInfo.Expression, null, out object v);
            if (cv.FindObjectIndex(sc, v, gd.SortExpressionInfo == null ? gd.Sorting : SortEnum.Ascending, out int theIndex))
              gt = cv[theIndex];
            else
            {
              gt = new GroupNode(cv);
              gt.Value = v;
              gt.List = new BookmarkList();
              cv.Insert(theIndex, gt);
            }
          }
          ((BookmarkList)gt.List).Add(GetBookmark());
        }
        MoveNext();
      }
      // Sorting runs first, so the node that collects filtered-out groups is appended after the
      // already sorted nodes.
      if (grouping.HasSortExpressions)
        SortNodes(grouping, 0, gdl, sc);
      if (grouping.HasFilterExpressions)
      {
        // EvaluateFilter only marks nodes; FilterNodes removes the marked ones in a separate pass.
        EvaluateFilter(grouping, 0, gdl, sc);
        FilterNodes(grouping, 0, gdl);
      }
      return gdl;
    }

    /// <summary>
    /// Pushes a scope for each node so that its sort expression is evaluated over that group's
    /// records, starting at the first one. The push and pop must stay paired, or later expressions
    /// read the wrong scope. Children are sorted before their parent list.
    /// </summary>
    void SortNodes(GroupDefList gl, int nLevel, GroupNodeList nl, ReportScriptContextBase sc)
    {
      GroupDef gd = gl[nLevel];
      for (int i = 0; i < nl.Count; i++)
      {
        GroupNode gt = nl[i];
        GroupDataScope ds = new GroupDataScope(gd.Source, gd.GroupName, gt, this);
        sc.PushDataScope(ds);
        ds.DataHandler.MoveFirst();
        if (gd.SortExpressionInfo != null)
          sc.Evaluate(gd.SortExpressionInfo.Expression, null, out gt.SortExpressionValue);
        // Recursion stops at the last level, whose node lists hold bookmarks rather than nodes.
        if (nLevel < gl.Count -  1)
        {
          int nNextLevel = nLevel + 1;
          if (gt.List.Count > 0)
            SortNodes(gl, nNextLevel, (GroupNodeList)gt.List, sc);
        }
        sc.PopDataScope();
      }
      // Only levels with a sort expression are reordered; the others keep the order they got while
      // the tree was built.
      if (gd.SortExpressionInfo != null)
        nl.Sort(new GroupNodeComparer(sc.ScriptEngine, gd.Sorting));
    }

    /// <summary>
    /// Removes nodes marked Filtered. When the level has a FilterOutValue, the removed nodes'
    /// contents are gathered into one extra node carrying that value, which is appended at the end
    /// only if it received anything.
    /// </summary>
    void FilterNodes(GroupDefList gl, int nLevel, GroupNodeList nl)
    {
      GroupDef gd = gl[nLevel];
      GroupNode gt = null;
      if (!C1.Document.Utils.IsNull(gd.FilterOutValue))
      {
        gt = new GroupNode(nl);
        gt.Value = gd.FilterOutValue;
        // The extra node's child list type must match the level: bookmarks at the last level,
        // nodes elsewhere.
        if (nLevel == gl.Count - 1)
          gt.List = new BookmarkList();
        else
          gt.List = new GroupNodeList();
      }
      int i = 0;
      while (i < nl.Count)
      {
        GroupNode gi = nl[i];
        if (gi.Filtered)
        {
          if (gt != null)
          {
            if (nLevel == gl.Count - 1)
              ((BookmarkList)gt.List).AddRange((BookmarkList)gi.List);
            else
            {
              GroupNodeList cv = (GroupNodeList)gt.List;
              foreach (GroupNode gti in (GroupNodeList)gi.List)
              {
                // Moved child nodes are reparented to the extra node's list.
                gti.ParentList = cv;
                cv.Add(gti);
              }
            }
          }
          // i is not advanced after a removal, because the next node shifts into slot i.
          nl.RemoveAt(i);
        }
        else
          i++;
        // Recurses into the children of every node visited, whether that node was kept or removed.
        if (nLevel < gl.Count - 1)
          FilterNodes(gl, nLevel + 1, (GroupNodeList)gi.List);
      }
      if (gt != null && gt.List.Count > 0)
        nl.Add(gt);
    }

    /// <summary>
    /// Marks a node Filtered when Evaluate of the level's filter expression returns false; the
    /// children of a filtered node are not visited.
    /// </summary>
    void EvaluateFilter(GroupDefList gl, int nLevel, GroupNodeList nl, ReportScriptContextBase sc)
    {
      GroupDef gd = gl[nLevel];
      for (int i = 0; i < nl.Count; i++)
      {
        GroupNode gt = nl[i];
        GroupDataScope ds = new GroupDataScope(gd.Source, gd.GroupName, gt, this);
        sc.PushDataScope(ds);
        ds.DataHandler.MoveFirst();
        if (gd.FilterExpressionInfo != null)
          gt.Filtered = !sc.Evaluate(gd.FilterExpressionInfo.Expression, true);
        if (!gt.Filtered && nLevel < gl.Count - 1)
        {
          int nNextLevel = nLevel + 1;
          if (gt.List.Count > 0)
            EvaluateFilter(gl, nNextLevel, (GroupNodeList)gt.List, sc);
        }
        sc.PopDataScope();
      }
    }

    /// <summary>
    /// Data fields.
    /// </summary>
    public DataFieldCollection Fields
    {
      get
      {
        return m_Fields;
      }
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Orders nodes by SortExpressionValue using the script engine's comparison and reverses the
    /// result for Descending; any other Sorting value keeps ascending order.
    /// </summary>
    class GroupNodeComparer : IComparer<GroupNode>
    {
      public ScriptEngine.ScriptEngine Engine;
      public SortEnum Sorting;

      public GroupNodeComparer(ScriptEngine.ScriptEngine engine, SortEnum sorting)
      {
        Engine = engine;
        Sorting = sorting;
      }

      public int Compare(GroupNode x, GroupNode y)
      {
        int result = Engine.Compare(x.SortExpressionValue, y.SortExpressionValue);
        if (Sorting == SortEnum.Descending)
          result = -result;
        return result;
      }
    }
  }
}

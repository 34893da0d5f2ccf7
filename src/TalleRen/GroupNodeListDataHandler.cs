using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TalleRen
{
  /// <summary>
  /// A data handler to handle the group node list.
  /// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public class GroupNodeListDataHandler : DataHandler
  {
    /// <summary>
    /// Walks the group tree depth first and presents its leaf bookmarks as one flat run of records
    /// over the base handler.
    /// </summary>
    GroupNodeList m_List;
    int m_nRecords;
    int m_nLevels;
    int[] m_Indices;
    IGroupNodeList[] m_GroupNodes;
    DataHandler m_BaseDataHandler;

    /// <summary>
    /// Initializes a new instance of the GroupNodeListDataHandler class.
    /// </summary>
    /// <param name="groupNodes"></param>
    /// <param name="baseDataHandler"></param>
    public GroupNodeListDataHandler(GroupNodeList groupNodes, DataHandler baseDataHandler)
    {
      m_List = groupNodes;
      m_BaseDataHandler = baseDataHandler;

      m_nRecords = m_List.GetRecordCount();
      m_nLevels = m_List.GetLevelCount();
      // One slot per group level, plus a last slot for the position inside the leaf BookmarkList.
      m_Indices = new int[m_nLevels + 1];
      m_GroupNodes = new IGroupNodeList[m_nLevels + 1];

      m_Fields = baseDataHandler.Fields;

      MoveFirst();
    }

    void SetBookmark()
    {
      // Positions the base handler on the row that the current leaf index points to.
      m_BaseDataHandler.SetBookmark(((BookmarkList)m_GroupNodes[m_nLevels])[m_Indices[m_nLevels]]);
    }

    void InitPositions()
    {
      IGroupNodeList ds = m_List;
      for (int i = 0; i < m_nLevels; i++)
      {
        m_Indices[i] = 0;
        m_GroupNodes[i] = ds;
        // Requires every node along the first path to have at least one child.
        ds = ds.GetNode(0).List;
      }
      m_Indices[m_nLevels] = 0;
      m_GroupNodes[m_nLevels] = ds;
    }

    bool IncreasePosition()
    {
      if (EOF())
        return false;
      if (m_Indices[m_nLevels] < m_GroupNodes[m_nLevels].Count - 1)
      {
        m_Indices[m_nLevels]++;
        return true;
      }
      int i;
      // When the leaf list is exhausted, carry into the nearest ancestor level that still has a
      // next node, like incrementing a multi-digit counter.
      for (i = m_nLevels - 1; i >= 0; i--)
      {
        m_Indices[i]++;
        if (m_Indices[i] < m_GroupNodes[i].Count)
        {
          break;
        }
      }
      if (i >= 0)
      {
        GroupNode istr = ((GroupNodeList)m_GroupNodes[i])[m_Indices[i]];
        i++;
        // Below the advanced level, each index restarts at the first node of the new subtree.
        for (; i < m_nLevels; i++)
        {
          m_Indices[i] = 0;
          m_GroupNodes[i] = istr.List;
          istr = ((GroupNodeList)istr.List)[0];
        }
        m_Indices[m_nLevels] = 0;
        m_GroupNodes[m_nLevels] = istr.List;
        return true;
      }
      else
      {
        // Every level overflowed, so m_Indices[0] now equals the top-level count and EOF is true.
        m_BaseDataHandler.MoveLast(); // To make sure it's at a valid bookmark.
        m_BaseDataHandler.MoveNext();
        return false;
      }
    }

    /// <summary>
    /// Determine whether the cursor reaches the BOF.
    /// </summary>
    /// <returns>Whether the cursor reaches the BOF.</returns>
    public override bool BOF()
    {
      // BOF holds only when every level and the leaf index are all zero.
      for (int i = 0; i <= m_nLevels; i++)
      {
        if (m_Indices[i] > 0)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Determines whether the cursor reaches the EOF.
    /// </summary>
    /// <returns>Whether the cursor reaches the EOF.</returns>
    public override bool EOF()
    {
      return m_Indices[0] >= m_List.Count;
    }

    /// <summary>
    /// Move the cursor to the first record.
    /// </summary>
    public override void MoveFirst()
    {
      InitPositions();
      SetBookmark();
    }

    /// <summary>
    /// Move the cursor to the last record. 
    /// </summary>
    public override void MoveLast()
    {
      IGroupNodeList grn = m_List;
      for (int i = 0; i < m_nLevels; i++)
      {
        // Mirrors InitPositions, descending through the last child at each level.
        m_Indices[i] = grn.Count - 1;
        m_GroupNodes[i] = grn;
        grn = grn.GetNode(grn.Count - 1).List;
      }
      m_Indices[m_nLevels] = grn.Count - 1;
      m_GroupNodes[m_nLevels] = grn;
      SetBookmark();
    }

    /// <summary>
    /// Move the cursor to the next record.
    /// </summary>
    public override void MoveNext()
    {
      if (IncreasePosition())
        SetBookmark();
    }

    /// <summary>
    /// Move the cursor to the previous record.
    /// </summary>
    public override void MovePrevious()
    {
      if (BOF())
        return;
      if (m_Indices[m_nLevels] > 0)
      {
        m_Indices[m_nLevels]--;
        m_BaseDataHandler.SetBookmark(((BookmarkList)m_GroupNodes[m_nLevels])[m_Indices[m_nLevels]]);
      }
      else
      {
        int i;
        // Borrows from the nearest ancestor level that still has a previous node.
        for (i = m_nLevels - 1; i >= 0; i--)
        {
          m_Indices[i]--;
          if (m_Indices[i] >= 0)
            break;
        }
        if (i >= 0)
        {
          GroupNode istr = ((GroupNodeList)m_GroupNodes[i])[m_Indices[i]];
          i++;
          for (; i < m_nLevels; i++)
          {
            m_Indices[i] = istr.List.Count - 1;
            m_GroupNodes[i] = istr.List;
            istr = ((GroupNodeList)istr.List)[istr.List.Count - 1];
          }
          m_Indices[m_nLevels] = istr.List.Count - 1;
          m_GroupNodes[m_nLevels] = istr.List;
          SetBookmark();
        }
        else
        {
          m_BaseDataHandler.MoveLast(); // To make sure it's at a valid bookmark.
          m_BaseDataHandler.MoveNext();
        }
      }
    }

    /// <summary>
    /// Get the current bookmark value.
    /// </summary>
    /// <returns>The current bookmark value.</returns>
    public override int GetBookmark()
    {
      // Flat index: the rows of all earlier siblings at each level plus the leaf index. With top
      // groups of 3 and 2 rows and the cursor on the second row of the second group, this gives 3
      // + 1 = 4.
      int nStructure = 0;

      for (int i = 0; i < m_nLevels; i++)
      {
        GroupNodeList g2 = (GroupNodeList)m_GroupNodes[i];
        int idx = m_Indices[i];
        for (int j = 0; j < idx; j++)
          nStructure += g2[j].List.GetRecordCount();
      }
      return nStructure + m_Indices[m_nLevels];
    }

    /// <summary>
    /// Set the bookmark.
    /// </summary>
    /// <param name="bookmark">The bookmark.</param>
    public override void SetBookmark(int bookmark)
    {
      // Linear scan from the start, one step per row. A bookmark that is never matched leaves this
      // handler at EOF and the base handler past its end.
      InitPositions();
      do
      {
        if (GetBookmark() == bookmark)
        {
          SetBookmark();
          return;
        }
      }
      while (IncreasePosition() && !EOF());
    }

    /// <summary>
    /// Get the records count.
    /// </summary>
    public override int Count
    {
      get
      {
        // Counted once at construction; later changes to the tree are not reflected.
        return m_nRecords;
      }
    }

    /// <summary>
    /// Gets the group node list.
    /// </summary>
    public GroupNodeList GroupNodes
    {
      get
      {
        return m_List;
      }
    }

    /// <summary>
    /// Gets the base data handler.
    /// </summary>
    public DataHandler BaseDataHandler
    {
      get
      {
        return m_BaseDataHandler;
      }
    }
  }
}

/*
 * Exposes a chosen subset of another handler's records as a cursor of its own: it walks a list of
 * the parent's bookmarks by index, and every move repositions the parent to the bookmark at that
 * index.
 */
using System;
using System.Collections.Generic;

namespace TalleRen
{
  /// <summary>
  /// A data handler to handle the data source built with the given bookmarks.
  /// </summary>
  public class BookmarkListDataHandler : DataHandler
  {
    /// <summary>
    /// Parent bookmarks in the order this cursor visits them.
    /// </summary>
    List<int> m_Bookmarks;
    DataHandler m_ParentDataHandler;
    /// <summary>
    /// Position in m_Bookmarks; a value equal to its Count means the cursor is past the end.
    /// </summary>
    int m_nCurrentIndex;

    /// <summary>
    /// Initializes a new instance of the BookmarkListDataHandler class.
    /// </summary>
    /// <param name="bookmarks">The bookmarks.</param>
    /// <param name="parentDataHandler">The parent data handler.</param>
    public BookmarkListDataHandler(List<int> bookmarks, DataHandler parentDataHandler)
    {
      m_Bookmarks = bookmarks;
      m_ParentDataHandler = parentDataHandler;
      m_nCurrentIndex = 0;

      // Shares the parent's field collection, so fields read after any move here show the parent's
      // current record.
      m_Fields = m_ParentDataHandler.Fields;
    }

    public override bool BOF()
    {
      return m_nCurrentIndex == 0;
    }

    public override bool EOF()
    {
      return m_nCurrentIndex >= m_Bookmarks.Count;
    }

    public override void MoveFirst()
    {
      m_nCurrentIndex = 0;
      // Needs at least one bookmark, since indexing an empty list throws.
      m_ParentDataHandler.SetBookmark(m_Bookmarks[0]);
    }

    public override void MoveLast()
    {
      m_nCurrentIndex = m_Bookmarks.Count - 1;
      m_ParentDataHandler.SetBookmark(m_Bookmarks[m_nCurrentIndex]);
    }

    public override void MoveNext()
    {
      if (m_nCurrentIndex < m_Bookmarks.Count)
      {
        m_nCurrentIndex++;
        if (m_nCurrentIndex < m_Bookmarks.Count)
          m_ParentDataHandler.SetBookmark(m_Bookmarks[m_nCurrentIndex]);
        else
        {
          // Moving past the last entry puts the parent on its last record and then one beyond, so
          // the parent also sits at its end.
          m_ParentDataHandler.MoveLast();
          m_ParentDataHandler.MoveNext();
        }
      }
    }

    public override void MovePrevious()
    {
      if (m_nCurrentIndex > 0)
      {
        m_nCurrentIndex--;
        m_ParentDataHandler.SetBookmark(m_Bookmarks[m_nCurrentIndex]);
      }
    }

    public override int GetBookmark()
    {
      // Returns the index into the list, not the parent's bookmark; SetBookmark takes the same
      // kind of index.
      return m_nCurrentIndex;
    }

    public override void SetBookmark(int bookmark)
    {
      m_nCurrentIndex = bookmark;
      if (bookmark < m_Bookmarks.Count)
        m_ParentDataHandler.SetBookmark(m_Bookmarks[m_nCurrentIndex]);
      else
      {
        m_ParentDataHandler.MoveLast();
        m_ParentDataHandler.MoveNext();
      }
    }

    public override int Count
    {
      get
      {
        return m_Bookmarks.Count;
      }
    }
  }
}

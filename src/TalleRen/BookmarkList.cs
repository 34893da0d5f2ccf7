/*
 * Keeps the record bookmarks of the innermost group level and answers IGroupNodeList queries from
 * them; with no subgroups below it, GetNode throws.
 */
using System;
using System.Collections.Generic;
using TalleRen.ScriptEngine;

namespace TalleRen
{
    public class BookmarkList : List<int>, IGroupNodeList
    {
        public int GetRecordCount()
        {
            return Count;
        }

        public int GetFirstRecord()
        {
            return this[0];
        }

        public int GetLastRecord()
        {
            return this[Count-1];
        }

        public GroupNode GetNode(int index)
        {
            throw new NotImplementedException("Should never be here");
        }
    }
}

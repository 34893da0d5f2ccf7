using System.Collections.Generic;
using TalleRen.ScriptEngine;
using System.ComponentModel;

namespace TalleRen
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GroupNode
    {
        public GroupNode(GroupNodeList parentList)
        {
            ParentList = parentList;
        }

        /// <summary>
        /// Указывает, содержит ли текущий узел подгруппы.
        /// </summary>
        public bool HasSubGroups
        {
            // Decided only by the runtime type of List; a null List, or a BookmarkList, gives
            // false.
            get { return List is GroupNodeList; }
        }

        public GroupNodeList ParentList;
        public bool Filtered;
        public object SortExpressionValue;
        public object Value;
        public IGroupNodeList List;
    }

    /// <summary>
    /// Children are group nodes, so record counts and first and last records are found by recursing
    /// down to BookmarkList leaves.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GroupNodeList : List<GroupNode>, IGroupNodeList
    {
        /// <summary>
        /// Gets the specified node in the list.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public GroupNode GetNode(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Returns total records count in this list (including items records)
        /// </summary>
        /// <returns></returns>
        public int GetRecordCount()
        {
            // Sums every child's count. Each child List must be non-null, or this throws.
            int count = 0;
            foreach (GroupNode group in this)
            {
                count += group.List.GetRecordCount();
            }
            return count;
        }
        
        /// <summary>
        /// Returns first record or page break of this list.
        /// </summary>
        /// <returns></returns>
        public int GetFirstRecord()
        {
            // Throws on an empty list; callers must make sure there is at least one group.
            return this[0].List.GetFirstRecord();
        }

        /// <summary>
        /// Returns last record or page break of this list.
        /// </summary>
        /// <returns></returns>
        public int GetLastRecord()
        {
            return this[Count - 1].List.GetLastRecord();
        }

        /// <summary>
        /// Number of levels within this list (including items records)
        /// </summary>
        /// <returns></returns>
        public int GetLevelCount()
        {
            // Counts this level and then follows the first node at each deeper level, so all
            // branches are assumed to have the same depth. An empty list throws at this[0].
            int count = 1;
            GroupNode node = this[0];
            while (node.HasSubGroups)
            {
                count++;
                node = ((GroupNodeList)node.List)[0];
            }
            return count;
        }
        
        /// <summary>
        /// Finds the index of the node with the specified value.
        /// </summary>
        /// <param name="sc"></param>
        /// <param name="v"></param>
        /// <param name="sort"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool FindObjectIndex(ReportScriptContextBase sc, object v, SortEnum sort, out int index)
        {
            // Empty list: not found, and the insertion point is 0.
            if (Count == 0)
            {
                index = 0;
                return false;
            }

            // With no sort order there is no ordering to search on, so a linear scan is used. A
            // miss leaves index equal to Count.
            if (sort == SortEnum.None)
            {
                // There might be more groups after the first one, so simple use of compare does not work
                for (index = 0; index < Count; ++index)
                {
                    if (sc.ScriptEngine.Compare(this[index].Value, v) == 0)
                        return true;
                }
                return false;
            }

            // Binary search over nodes ordered by the script engine's Compare. For descending
            // order the result is negated so the same low/high steps still apply.
            int low = 0;
            int high = Count - 1;
            do
            {
                // Written as (high - low) / 2 + low so the midpoint cannot overflow int. For
                // example, low 4 and high 9 give 6.
                index = (high - low) / 2 + low;
                int cmp = sc.ScriptEngine.Compare(this[index].Value, v);
                if (sort == SortEnum.Descending)
                    cmp = -cmp;
                if (cmp == 0)
                    return true;
                if (cmp < 0)
                    low = index + 1;
                else
                    high = index - 1;
            }
            while (low <= high);

            // When no match is found, low is the insertion point that keeps the order. For
            // example, an ascending list 10, 20, 30 searched for 25 ends with index 2.
            index = low;
            return false;
        }
    }
}

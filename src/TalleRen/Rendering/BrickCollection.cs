/*
 * A list of a single brick type that can also be used as the IList<BrickBase> that
 * BrickBase.Children returns. The explicit interface members forward to List<TItem> after casting
 * each BrickBase argument to TItem, so a brick of another type throws InvalidCastException. Clone
 * and AssignFrom copy every item with CreateSame and AssignFrom and then reparent the copy.
 */
using System.Collections;
using System.Collections.Generic;

namespace TalleRen.Rendering
{
    /// <summary>
    /// Represents a collection of bricks.
    /// </summary>
    public class BrickCollection<TItem> : List<TItem>, IList<BrickBase>
        where TItem : BrickBase
    {
        /// <summary>
        /// Creates a deep copy of the current instance.
        /// </summary>
        /// <param name="parent">parent brick</param>
        /// <returns>clone</returns>
        public BrickCollection<TItem> Clone(BrickBase parent)
        {
            var result = new BrickCollection<TItem>();
            result.AssignFrom(this, parent);
            return result;
        }
        /// <summary>
        /// Copies data from another instance.
        /// </summary>
        /// <param name="source">another instance</param>
        /// <param name="parent">parent</param>
        public void AssignFrom(BrickCollection<TItem> source, BrickBase parent)
        {
            // Clearing happens first. Passing this same collection as source therefore leaves it
            // empty.
            this.Clear();
            foreach (TItem brick in source)
            {
                TItem newBrick = (TItem)brick.CreateSame();
                newBrick.AssignFrom(brick);
                // Every copy is pointed at the given parent, not at the parent of its source item.
                newBrick.Parent = parent;
                this.Add(newBrick);
            }
        }

        int IList<BrickBase>.IndexOf(BrickBase item)
        {
            return IndexOf((TItem)item);
        }
        void IList<BrickBase>.Insert(int index, BrickBase item)
        {
            Insert(index, (TItem)item);
        }
        void IList<BrickBase>.RemoveAt(int index)
        {
            RemoveAt(index);
        }
        BrickBase IList<BrickBase>.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (TItem)value; }
        }

        void ICollection<BrickBase>.Add(BrickBase item)
        {
            Add((TItem)item);
        }
        void ICollection<BrickBase>.Clear()
        {
            Clear();
        }
        /// <summary>
        /// Contains and Remove cast as well, so a brick of another type throws instead of returning
        /// false.
        /// </summary>
        bool ICollection<BrickBase>.Contains(BrickBase item)
        {
            return Contains((TItem)item);
        }
        void ICollection<BrickBase>.CopyTo(BrickBase[] array, int arrayIndex)
        {
            // The array's runtime type must be TItem[] for this covariant cast to succeed. A plain
            // BrickBase[] throws InvalidCastException.
            CopyTo((TItem[])array, arrayIndex);
        }
        int ICollection<BrickBase>.Count => Count;
        bool ICollection<BrickBase>.IsReadOnly => false;

        bool ICollection<BrickBase>.Remove(BrickBase item)
        {
            return Remove((TItem)item);
        }

        IEnumerator<BrickBase> IEnumerable<BrickBase>.GetEnumerator()
        {
            // The List<TItem> enumerator is boxed and used as IEnumerator<BrickBase> through
            // covariance, because TItem is a reference type.
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

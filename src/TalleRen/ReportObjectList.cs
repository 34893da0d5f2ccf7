/*
 * List-backed collection that answers Count and the indexer from an internal List<TItem> and
 * reports itself as neither fixed-size nor read-only. SwapItems and ShiftItem reorder that list in
 * place, with no range checks of their own and no change notification.
 */
using System.Collections.Generic;
using C1.Document;
using C1.Document.Serialization;

namespace TalleRen
{
	/// <summary>
	/// Base class for list-style collections of <see cref="ReportObject"/>
	/// </summary>
	/// <typeparam name="TItem">Collection item type</typeparam>
	public abstract class ReportObjectList<TItem> : ReportObjectCollection<TItem> where TItem : ReportObject
	{
		internal override bool IsFixedCollection()
		{
			return false;
		}

		internal void SwapItems(int index, int otherIndex)
		{
			TItem temp = _items[index];
			_items[index] = _items[otherIndex];
			_items[otherIndex] = temp;
		}

		/// <summary>
		/// Removing before inserting means newIndex is a position in the shortened list; for
		/// [A,B,C], ShiftItem(0,2) gives [B,C,A].
		/// </summary>
		internal void ShiftItem(int index, int newIndex)
		{
			TItem item = _items[index];
			_items.RemoveAt(index);
			_items.Insert(newIndex, item);
		}

		internal List<TItem> Items
		{
			get { return _items; }
		}

		#region Private fields and properties

		List<TItem> _items = new List<TItem>();

		#endregion

		#region ReportObjectCollection

		public override int Count
		{
			get { return _items.Count; }
		}

		public override TItem this[int index]
		{
			get { return _items[index]; }
		}

		#endregion
	}
}

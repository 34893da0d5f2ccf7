/*
 * Abstract base for report object collections. It exposes the typed and untyped .NET collection
 * interfaces on top of a few members that subclasses supply: the int indexer, Count, Report and
 * ClearItems, plus the overridable AddItem, MoveItem and RemoveItemAt. Add, Clear, Remove and Move
 * called through the interfaces go through helpers that change the items and then call
 * NotifyChanged, so the owning report learns its definition changed. AddUntyped and AssignItems
 * fill the collection without notifying. Name lookups are case-insensitive linear scans, and item
 * lookups compare references.
 */
using System;
using System.Collections.Generic;
using C1.Document;
using C1.Document.Serialization;

namespace TalleRen
{
	/// <summary>
	/// Base class for collections of <see cref="ReportObject"/>
	/// </summary>
	/// <typeparam name="TItem">Collection item type</typeparam>
	public abstract class ReportObjectCollection<TItem> : System.Collections.Generic.ICollection<TItem>, System.Collections.Generic.IEnumerable<TItem>, System.Collections.IEnumerable, System.Collections.ICollection, System.Collections.IList, IC1SerializableCollection where TItem : ReportObject
	{
		internal abstract void ClearItems();

		/// <summary>
		/// The cast throws InvalidCastException for an object of another type, and no change
		/// notification is raised, unlike AddAndNotify.
		/// </summary>
		internal virtual void AddUntyped(object item)
		{
			// Used for serialization
			this.AddItem((TItem)item);
		}

		internal void NotifyChanged()
		{
			// A collection not yet attached to a report has a null Report, and the change is then
			// silently not reported.
			var report = Report;
			if (report != null)
				report.OnReportDefinitionChanged();
		}

		/// <summary>
		/// The default mutation hooks throw, matching IsFixedCollection returning true, so a
		/// subclass that overrides neither stays immutable.
		/// </summary>
		internal virtual void AddItem(TItem item)
		{
			throw new InvalidOperationException();
		}

		internal virtual void MoveItem(int index, int newIndex)
		{
			throw new InvalidOperationException();
		}

		internal virtual void RemoveItemAt(int index)
		{
			throw new InvalidOperationException();
		}

		internal virtual void AddAndNotify(TItem item)
		{
			AddItem(item);
			NotifyChanged();
		}

		internal virtual void ClearAndNotify()
		{
			ClearItems();
			NotifyChanged();
		}

		internal virtual void RemoveAtAndNotify(int index)
		{
			RemoveItemAt(index);
			NotifyChanged();
		}

		internal virtual bool IsFixedCollection()
		{
			return true;
		}

		/// <summary>
		/// Replaces the contents with new copies made by CreateSame and AssignFrom(src, true), so
		/// source items are never shared; no notification is raised.
		/// </summary>
		internal virtual void AssignItems(ReportObjectCollection<TItem> collection)
		{
			ClearItems();
			foreach (TItem srcItem in collection)
			{
				TItem item = (TItem)srcItem.CreateSame();
				item.AssignFrom(srcItem, true);
				AddItem(item);
			}
		}


		#region Public methods

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string GetUniqueName()
		{
			// Numbering starts at 1 and skips taken names, compared case-insensitively; if TItem
			// is named Field and Field1 and field2 exist, the result is Field3.
			string baseName = typeof(TItem).Name;
			int suffix = 1;
			while (IndexByName(baseName + suffix) >= 0)
				suffix++;
			return baseName + suffix;
		}

		public void CopyTo(TItem[] array, int index)
		{
			// Copies Count items to array[index] onward; the array's own bounds check is the only
			// range check.
			for (int i = this.Count, n = 0; n < i; ++n)
				array[index + n] = this[n];
		}

		public bool Contains(TItem item)
		{
			return IndexOf(item) >= 0;
		}

		public bool Contains(string name)
		{
			return IndexByName(name) >= 0;
		}

		public int IndexByName(string name)
		{
			for (int i = this.Count, n = 0; n < i; ++n)
			{
				// Ignores case, so an item named Total matches a lookup for TOTAL; the first match
				// in index order wins.
				if (string.Compare(this[n].Name, name, true) == 0)
					return n;
			}
			return -1;
		}

		public TItem FindByName(string name)
		{
			int index = IndexByName(name);
			return index < 0 ? null : this[index];
		}

		public int IndexOf(TItem item)
		{
			for (int i = this.Count, n = 0; n < i; ++n)
			{
				// Reference identity is used, not Equals, so an equal but distinct object is not
				// found.
				if (object.ReferenceEquals(this[n], item))
					return n;
			}
			return -1;
		}

		public void Move(int index, int newIndex)
		{
			// Moving to the same position returns before the range checks and raises no
			// notification.
			if (index == newIndex) return;
			if (index < 0 || index >= this.Count)
				throw new System.ArgumentException("index");
			if (newIndex < 0 || newIndex >= this.Count)
				throw new System.ArgumentException("newIndex");
			MoveItem(index, newIndex);
			NotifyChanged();
		}

		#endregion

		#region Public properties

		public abstract TItem this[int index] { get; }

		public TItem this[string name]
		{
			get
			{
				int index = IndexByName(name);
				// Unlike FindByName, which returns null, a missing name throws here.
				if (index < 0) throw new Exception(string.Format(Strings.ItemNotFound, name));
				return this[index];
			}
		}

		public abstract int Count { get; }

		public abstract FlexReport Report { get; }

		#endregion

		#region ICollection

		void System.Collections.ICollection.CopyTo(System.Array array, int index)
		{
			for (int i = Count, n = 0; n < i; ++n)
				array.SetValue(this[n], index + n);
		}

		int System.Collections.ICollection.Count
		{
			get { return Count; }
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get { return false; }
		}

		object System.Collections.ICollection.SyncRoot
		{
			get { return null; }
		}

		#endregion

		#region IEnumerable

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new ReportObjectEnumerator(this);
		}

		#endregion

		#region IEnumerable<TItem>

		System.Collections.Generic.IEnumerator<TItem> System.Collections.Generic.IEnumerable<TItem>.GetEnumerator()
		{
			return new ReportObjectEnumerator(this);
		}

		#endregion

		#region ICollection<TItem>

		void System.Collections.Generic.ICollection<TItem>.Add(TItem item)
		{
			AddAndNotify(item);
		}

		void System.Collections.Generic.ICollection<TItem>.Clear()
		{
			ClearAndNotify();
		}

		bool System.Collections.Generic.ICollection<TItem>.Contains(TItem item)
		{
			return Contains(item);
		}

		void System.Collections.Generic.ICollection<TItem>.CopyTo(TItem[] array, int index)
		{
			CopyTo(array, index);
		}

		int System.Collections.Generic.ICollection<TItem>.Count
		{
			get { return Count; }
		}

		bool System.Collections.Generic.ICollection<TItem>.IsReadOnly
		{
			get { return IsFixedCollection(); }
		}

		bool System.Collections.Generic.ICollection<TItem>.Remove(TItem item)
		{
			int index = IndexOf(item);
			if (index >= 0)
			{
				RemoveAtAndNotify(index);
				return true;
			}
			return false;
		}

		#endregion

		#region IC1SerializableCollection

		void IC1SerializableCollection.Add(object item)
		{
			AddUntyped(item);
		}

		#endregion

		#region IList

		int System.Collections.IList.Add(object item)
		{
			AddAndNotify((TItem)item);
			// The new item's position is reported as the last index.
			return Count - 1;
		}

		void System.Collections.IList.Clear()
		{
			ClearAndNotify();
		}

		bool System.Collections.IList.Contains(object item)
		{
			return Contains((TItem)item);
		}

		int System.Collections.IList.IndexOf(object item)
		{
			return IndexOf((TItem)item);
		}

		void System.Collections.IList.Insert(int index, object item)
		{
			throw new NotSupportedException();
		}

		bool System.Collections.IList.IsFixedSize
		{
			get { return IsFixedCollection(); }
		}

		bool System.Collections.IList.IsReadOnly
		{
			get { return IsFixedCollection(); }
		}

		void System.Collections.IList.Remove(object item)
		{
			int index = IndexOf((TItem)item);
			if (index >= 0)
				RemoveAtAndNotify(index);
		}

		void System.Collections.IList.RemoveAt(int index)
		{
			RemoveAtAndNotify(index);
		}

		object System.Collections.IList.this[int index]
		{
			get { return this[index]; }
			set { throw new NotSupportedException(); }
		}

		#endregion

		/// <summary>
		/// Reads the live collection by index, so changes made during enumeration are not detected.
		/// </summary>
		internal class ReportObjectEnumerator : IEnumerator<TItem>
		{
			private ReportObjectCollection<TItem> _collection;
			private int _index = -1;

			public ReportObjectEnumerator(ReportObjectCollection<TItem> collection)
			{
				_collection = collection;
			}

			#region IEnumerator<TItem>

			TItem System.Collections.Generic.IEnumerator<TItem>.Current
			{
				// Before the first MoveNext, or after Reset, Current is null instead of throwing.
				get { return _index < 0 ? null : _collection[_index]; }
			}

			void System.IDisposable.Dispose()
			{
			}

			#endregion

			#region IEnumerator

			object System.Collections.IEnumerator.Current
			{
				get { return _index < 0 ? null : _collection[_index]; }
			}

			bool System.Collections.IEnumerator.MoveNext()
			{
				// Pre-increment moves from -1 to 0 on the first call, so an empty collection
				// returns false at once.
				return ++_index < _collection.Count;
			}

			void System.Collections.IEnumerator.Reset()
			{
				_index = -1;
			}

			#endregion
		}
	}
}

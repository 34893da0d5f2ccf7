// Stand-in for the outside document library's collection base types: NotifyCollection<T>, OwnedCollection<T>, NamedCollection<T> (C1.Document).
using System;
using System.Collections.ObjectModel;

namespace C1.Document
{
    /// <summary>The base of the library's collections: a plain collection (the stand-in tells no one of changes).</summary>
    public class NotifyCollection<T> : Collection<T>
    {
    }

    /// <summary>
    /// A collection that owns its items: an item added becomes owned by the collection (its Owner is the collection) and
    /// loses the owner when removed. The collection itself may have an owner.
    /// </summary>
    public class OwnedCollection<T> : NotifyCollection<T>, IOwnedObject where T : IOwnedObject, ICloneableObject
    {
        private object _owner;

        /// <summary>The object this collection belongs to.</summary>
        public object Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        object IOwnedObject.Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        protected override void ClearItems()
        {
            foreach (T item in Items)
            {
                if (item != null && item.Owner == (object)this)
                    item.Owner = null;
            }
            base.ClearItems();
        }

        protected override void InsertItem(int index, T item)
        {
            if (item != null)
                item.Owner = this;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            if (item != null && item.Owner == (object)this)
                item.Owner = null;
        }

        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            if (item != null)
                item.Owner = this;
            base.SetItem(index, item);
            if (old != null && !ReferenceEquals(old, item) && old.Owner == (object)this)
                old.Owner = null;
        }

        /// <summary>Replaces the items with copies (CreateSame + AssignFrom) of the items of <paramref name="source"/>.</summary>
        public virtual void AssignFrom(OwnedCollection<T> source)
        {
            Clear();
            if (source == null)
                return;
            foreach (T item in source)
            {
                T copy = (T)item.CreateSame();
                copy.AssignFrom(item);
                Add(copy);
            }
        }
    }

    /// <summary>An owned collection of named items, looked up by name ignoring case; renaming an item to a name another item has throws.</summary>
    public class NamedCollection<T> : OwnedCollection<T>, INamedObjectOwner where T : INamedObject, IOwnedObject, ICloneableObject
    {
        /// <summary>The item with the name (ignoring case), or null.</summary>
        public T this[string name]
        {
            get { return FindByName(name); }
        }

        /// <summary>The first item with the name (ignoring case), or the default (null) when none.</summary>
        public T FindByName(string name)
        {
            int i = IndexOf(name);
            return i < 0 ? default(T) : this[i];
        }

        /// <summary>The index of the first item with the name (ignoring case), or -1.</summary>
        public int IndexOf(string name)
        {
            if (string.IsNullOrEmpty(name))
                return -1;
            for (int i = 0; i < Count; i++)
            {
                T item = this[i];
                if (item != null && string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        void INamedObjectOwner.CheckName(INamedObject obj, string oldName, string newName)
        {
            CheckName(obj, oldName, newName);
        }

        /// <summary>Throws when another item already has <paramref name="newName"/>.</summary>
        protected virtual void CheckName(INamedObject obj, string oldName, string newName)
        {
            if (string.IsNullOrEmpty(newName))
                return;
            foreach (T item in this)
            {
                if (item != null && !ReferenceEquals(item, obj) && string.Equals(item.Name, newName, StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException(string.Format(Strings.NameAlreadyExists, obj.GetType().Name, newName));
            }
        }
    }
}

// Stand-in for the outside document library's object model base types: owned, named and cloneable objects (C1.Document).
using System;

namespace C1.Document
{
    /// <summary>An object that can make a blank object of its own kind and copy another one's settings.</summary>
    public interface ICloneableObject
    {
        /// <summary>A new blank object of the same type.</summary>
        object CreateSame();

        /// <summary>Copies the settings of <paramref name="source"/> into this object.</summary>
        void AssignFrom(object source);
    }

    /// <summary>An object that belongs to an owner (usually the collection that holds it).</summary>
    public interface IOwnedObject
    {
        object Owner { get; set; }
    }

    /// <summary>An object with a name.</summary>
    public interface INamedObject
    {
        string Name { get; set; }
    }

    /// <summary>An owner that checks the names of its objects (e.g. for uniqueness) before they change.</summary>
    public interface INamedObjectOwner
    {
        /// <summary>Throws when <paramref name="obj"/> may not be renamed from <paramref name="oldName"/> to <paramref name="newName"/>.</summary>
        void CheckName(INamedObject obj, string oldName, string newName);
    }

    /// <summary>Base of objects that belong to an owner and can be cloned.</summary>
    public abstract class OwnedObject : IOwnedObject, ICloneableObject
    {
        private object _owner;

        /// <summary>The owner; a collection sets itself as the owner of the objects it holds.</summary>
        public object Owner
        {
            get { return _owner; }
            protected set { SetOwner(value); }
        }

        object IOwnedObject.Owner
        {
            get { return _owner; }
            set { SetOwner(value); }
        }

        /// <summary>Sets the owner; a derived object overrides this to follow its new owner.</summary>
        protected virtual void SetOwner(object value)
        {
            _owner = value;
        }

        /// <summary>A new blank object of this object's type (made through its constructor without parameters).</summary>
        public virtual object CreateSame()
        {
            return Activator.CreateInstance(GetType(), true);
        }

        /// <summary>Copies the settings of <paramref name="source"/>; the base has none (the owner is not copied).</summary>
        public virtual void AssignFrom(object source)
        {
        }
    }

    /// <summary>Base of owned objects with a name. The owner, when it is an <see cref="INamedObjectOwner"/>, checks new names.</summary>
    public abstract class NamedObject : OwnedObject, INamedObject
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;
                SetName(value);
            }
        }

        /// <summary>Stores the name after the owner has checked it.</summary>
        protected virtual void SetName(string value)
        {
            INamedObjectOwner o = Owner as INamedObjectOwner;
            if (o != null)
                o.CheckName(this, _name, value);
            _name = value;
        }

        /// <summary>Copies the name.</summary>
        public override void AssignFrom(object source)
        {
            NamedObject src = source as NamedObject;
            if (src != null)
                Name = src.Name;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(_name) ? GetType().Name : _name;
        }
    }
}

// Stand-in for the outside document library's C1.Document.Serialization.C1PropsTable<T>: named writers/readers per type.
using System.Collections.Generic;

namespace C1.Document.Serialization
{
    /// <summary>
    /// A table of properties of <typeparamref name="T"/>. Writers run in registration order (a derived table's
    /// base constructor registers the base-class properties first); readers are chosen by the element name,
    /// unknown elements go to <see cref="IC1Serializable.ReadProp"/>.
    /// </summary>
    public class C1PropsTable<T> : IC1PropsTable
    {
        public delegate void WriteDelegate(C1WriterBase w, T o);
        public delegate void ReadDelegate(C1ReaderBase r, T o);

        private sealed class Prop
        {
            public string Name;
            public WriteDelegate Write;
            public ReadDelegate Read;
        }

        private readonly List<Prop> _order = new List<Prop>();
        private readonly Dictionary<string, Prop> _byName = new Dictionary<string, Prop>();

        /// <summary>Registers a property; registering a name again replaces its writer and reader in place.</summary>
        protected void RegisterProp(string name, WriteDelegate w, ReadDelegate r)
        {
            Prop p;
            if (_byName.TryGetValue(name, out p))
            {
                p.Write = w;
                p.Read = r;
                return;
            }
            p = new Prop { Name = name, Write = w, Read = r };
            _order.Add(p);
            _byName.Add(name, p);
        }

        /// <summary>Calls every registered writer in registration order.</summary>
        public void Serialize(C1WriterBase w, T o)
        {
            foreach (var p in _order)
            {
                if (p.Write != null)
                    p.Write(w, o);
            }
        }

        /// <summary>Reads the child elements of the current element, each by the reader registered for its name.</summary>
        public void Deserialize(C1ReaderBase r, T o)
        {
            while (r.ReadProp())
            {
                Prop p;
                if (_byName.TryGetValue(r.PropName, out p) && p.Read != null)
                    p.Read(r, o);
                else
                {
                    var s = (object)o as IC1Serializable;
                    if (s != null)
                        s.ReadProp(r);
                }
            }
        }

        void IC1PropsTable.Serialize(C1WriterBase w, object o)
        {
            Serialize(w, (T)o);
        }

        void IC1PropsTable.Deserialize(C1ReaderBase r, object o)
        {
            Deserialize(r, (T)o);
        }
    }
}

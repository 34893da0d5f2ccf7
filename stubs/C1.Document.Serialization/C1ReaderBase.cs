// Stand-in for the outside document library's C1.Document.Serialization.C1ReaderBase: a cursor over the property elements of an object element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace C1.Document.Serialization
{
    /// <summary>
    /// Reads properties written by <see cref="C1WriterBase"/>. <see cref="ReadProp"/> moves to the next child
    /// element of the current object element; the Read* methods read the element the reader stands on;
    /// <see cref="ReadObject"/> and <see cref="ReadCollection"/> step into it.
    /// </summary>
    public abstract partial class C1ReaderBase
    {
        private sealed class Frame
        {
            public XmlNode Parent;
            public XmlElement Current;
        }

        private readonly C1Serializer _serializer;
        private readonly Stack<Frame> _frames = new Stack<Frame>();
        private Frame _frame;

        protected C1ReaderBase(C1Serializer serializer, XmlNode objectElement)
        {
            _serializer = serializer;
            _frame = new Frame { Parent = objectElement };
        }

        /// <summary>The serializer that runs this reader.</summary>
        public C1Serializer Serializer
        {
            get { return _serializer; }
        }

        /// <summary>The property element the reader stands on, as a node (null before the first <see cref="ReadProp"/>).</summary>
        internal XmlNodeWrapperBase CurrentNode
        {
            get { return XmlNodeWrapper.Wrap(_frame.Current); }
        }

        /// <summary>The name of the property element the reader stands on.</summary>
        public string PropName
        {
            get { return _frame.Current == null ? null : _frame.Current.LocalName; }
        }

        /// <summary>Moves to the next property element of the current object; false when there is none.</summary>
        public bool ReadProp()
        {
            XmlNode n = _frame.Current == null ? _frame.Parent.FirstChild : _frame.Current.NextSibling;
            while (n != null && n.NodeType != XmlNodeType.Element)
                n = n.NextSibling;
            _frame.Current = (XmlElement)n;
            return n != null;
        }

        private XmlElement Require()
        {
            if (_frame.Current == null)
                throw new InvalidOperationException("The reader does not stand on a property element.");
            return _frame.Current;
        }

        private void Enter(XmlNode parent)
        {
            _frames.Push(_frame);
            _frame = new Frame { Parent = parent };
        }

        private void Leave()
        {
            _frame = _frames.Pop();
        }

        /// <summary>Reads the child elements of the current object element into <paramref name="o"/>.</summary>
        internal void ReadObjectContent(object o)
        {
            var s = o as IC1Serializable;
            if (s == null)
                throw new ArgumentException("The object is not serializable: " + (o == null ? "null" : o.GetType().FullName));
            s.Deserialize(this);
        }

        #region scalars
        public string ReadString()
        {
            return Require().InnerText;
        }

        public int ReadInt()
        {
            return int.Parse(ReadString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public double ReadDouble()
        {
            return double.Parse(ReadString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public float ReadFloat()
        {
            return float.Parse(ReadString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public bool ReadBool()
        {
            return C1SerializationTypes.ParseBool(ReadString());
        }

        public bool? ReadNullableBool()
        {
            var s = ReadString();
            if (string.IsNullOrWhiteSpace(s))
                return null;
            return C1SerializationTypes.ParseBool(s);
        }

        public char ReadChar()
        {
            var s = ReadString();
            return string.IsNullOrEmpty(s) ? '\0' : s[0];
        }

        public T ReadEnum<T>() where T : struct
        {
            return (T)Enum.Parse(typeof(T), ReadString().Trim(), true);
        }

        public T? ReadNullableEnum<T>() where T : struct
        {
            var s = ReadString();
            if (string.IsNullOrWhiteSpace(s))
                return null;
            return (T)Enum.Parse(typeof(T), s.Trim(), true);
        }

        /// <summary>Sets or clears the bit <paramref name="mask"/> of <paramref name="flags"/> from a boolean.</summary>
        public void ReadFlag(ref int flags, int mask)
        {
            if (ReadBool())
                flags |= mask;
            else
                flags &= ~mask;
        }

        public Color ReadColor()
        {
            return C1SerializationTypes.ColorFromText(ReadString());
        }

        public CultureInfo ReadCultureInfo()
        {
            return CultureInfo.GetCultureInfo(ReadString().Trim());
        }

        public Type ReadType()
        {
            return _serializer.ResolveType(ReadString().Trim(), null);
        }

        public byte[] ReadBytes()
        {
            var s = ReadString();
            return string.IsNullOrWhiteSpace(s) ? new byte[0] : Convert.FromBase64String(s.Trim());
        }
        #endregion

        #region objects
        public object ReadObject(object existing)
        {
            return ReadObject(existing, null);
        }

        /// <summary>
        /// Reads the element the reader stands on. A non-null <paramref name="existing"/> is filled in place and
        /// returned; otherwise the object is created from the "type" attribute, else from <paramref name="type"/>,
        /// else the text is returned as a string.
        /// </summary>
        public object ReadObject(object existing = null, Type type = null)
        {
            var e = Require();
            if (existing != null)
                return ReadValue(e, existing.GetType(), existing, null);
            string typeName = e.GetAttribute(C1SerializationTypes.TypeAttr);
            Type t = null;
            if (!string.IsNullOrEmpty(typeName))
            {
                t = _serializer.ResolveType(typeName, type);
                if (t == null)
                    throw new InvalidOperationException("Cannot resolve type '" + typeName + "' of element '" + e.LocalName + "'.");
            }
            if (t == null)
                t = type ?? typeof(string);
            return ReadValue(e, t, null, null);
        }

        private object ReadValue(XmlElement e, Type t, object existing, ReadUnknownObjectDelegate unknown)
        {
            if (existing == null && C1SerializationTypes.IsScalar(t))
                return C1SerializationTypes.FromText(e.InnerText, t);
            if (existing != null && C1SerializationTypes.IsScalar(existing.GetType()))
                return C1SerializationTypes.FromText(e.InnerText, existing.GetType());
            if (existing == null && t.IsArray)
            {
                var items = new List<object>();
                ReadItems(e, items, t.GetElementType(), unknown);
                var array = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(items[i], i);
                return array;
            }
            object o = existing ?? _serializer.CreateObject(t);
            if (o is IC1Serializable)
            {
                Enter(e);
                try
                {
                    ((IC1Serializable)o).Deserialize(this);
                }
                finally
                {
                    Leave();
                }
                return o;
            }
            if (o is IDictionary)
            {
                ReadDictionaryItems(e, (IDictionary)o);
                return o;
            }
            if (o is IEnumerable)
            {
                ReadItems(e, o, C1SerializationTypes.ItemType(o.GetType()), unknown);
                return o;
            }
            return o;
        }
        #endregion

        #region collections
        public void ReadCollection(ICollection c)
        {
            ReadCollection(c, null, null);
        }

        public void ReadCollection(ICollection c, Type itemType)
        {
            ReadCollection(c, itemType, null);
        }

        /// <summary>
        /// Reads the item elements of the element the reader stands on and adds them to <paramref name="c"/>
        /// (through <see cref="IC1SerializableCollection.Add"/>, else IList.Add, else a public Add method).
        /// An item whose type cannot be resolved is passed to <paramref name="unknown"/> (standing on the item).
        /// </summary>
        public void ReadCollection(ICollection c, Type itemType, ReadUnknownObjectDelegate unknown)
        {
            if (c == null)
                throw new ArgumentNullException("c");
            ReadItems(Require(), c, itemType ?? C1SerializationTypes.ItemType(c.GetType()), unknown);
        }

        private void ReadItems(XmlElement e, object collection, Type itemType, ReadUnknownObjectDelegate unknown)
        {
            Enter(e);
            try
            {
                while (ReadProp())
                {
                    var item = _frame.Current;
                    string typeName = item.GetAttribute(C1SerializationTypes.TypeAttr);
                    if (string.IsNullOrEmpty(typeName))
                        typeName = item.LocalName;
                    Type t = _serializer.ResolveType(typeName, itemType);
                    object o;
                    if (t == null)
                    {
                        if (unknown == null)
                            continue;
                        Enter(item);
                        try
                        {
                            o = unknown(this, XmlConvert.DecodeName(typeName));
                        }
                        finally
                        {
                            Leave();
                        }
                    }
                    else
                        o = ReadValue(item, t, null, unknown);
                    if (o != null)
                        AddItem(collection, o);
                }
            }
            finally
            {
                Leave();
            }
        }

        private static void AddItem(object collection, object item)
        {
            var sc = collection as IC1SerializableCollection;
            if (sc != null)
            {
                sc.Add(item);
                return;
            }
            var list = collection as IList;
            if (list != null && !list.IsFixedSize)
            {
                list.Add(item);
                return;
            }
            var add = collection.GetType().GetMethod("Add", BindingFlags.Public | BindingFlags.Instance, null, new[] { item.GetType() }, null);
            if (add == null)
                throw new InvalidOperationException("Cannot add items to " + collection.GetType().FullName + ".");
            add.Invoke(collection, new[] { item });
        }

        /// <summary>Reads a dictionary written by WriteDictionary; a null <paramref name="existing"/> is created from <paramref name="type"/>.</summary>
        public object ReadDictionary(object existing, Type type, ReadUnknownObjectDelegate unknown)
        {
            var d = (IDictionary)(existing ?? _serializer.CreateObject(type));
            ReadDictionaryItems(Require(), d);
            return d;
        }

        private void ReadDictionaryItems(XmlElement e, IDictionary d)
        {
            Type keyType = typeof(object), valueType = typeof(object);
            foreach (var i in d.GetType().GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                {
                    keyType = i.GetGenericArguments()[0];
                    valueType = i.GetGenericArguments()[1];
                }
            }
            Enter(e);
            try
            {
                while (ReadProp())
                {
                    object key = null, value = null;
                    bool hasKey = false;
                    Enter(_frame.Current);
                    try
                    {
                        while (ReadProp())
                        {
                            if (PropName == C1SerializationTypes.KeyElement)
                            {
                                key = ReadObject(null, keyType == typeof(object) ? null : keyType);
                                hasKey = true;
                            }
                            else if (PropName == C1SerializationTypes.ValueElement)
                                value = ReadObject(null, valueType == typeof(object) ? null : valueType);
                        }
                    }
                    finally
                    {
                        Leave();
                    }
                    if (hasKey && key != null)
                        d[key] = value;
                }
            }
            finally
            {
                Leave();
            }
        }
        #endregion
    }

    /// <summary>The XML reader the serializer uses.</summary>
    public sealed class C1XmlReader : C1ReaderBase
    {
        public C1XmlReader(C1Serializer serializer, XmlNode objectElement) : base(serializer, objectElement)
        {
        }
    }
}

// Stand-in for the outside document library's C1.Document.Serialization.C1WriterBase: writes properties as XML elements.
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace C1.Document.Serialization
{
    /// <summary>
    /// Writes the properties of an object as child elements of the current element: one element per property,
    /// scalars as invariant-culture text. The three-argument forms skip the value when it equals the default.
    /// </summary>
    public abstract partial class C1WriterBase
    {
        private readonly XmlWriter _xml;
        private readonly C1Serializer _serializer;

        protected C1WriterBase(C1Serializer serializer, XmlWriter xml)
        {
            _serializer = serializer;
            _xml = xml;
        }

        /// <summary>The serializer that runs this writer.</summary>
        public C1Serializer Serializer
        {
            get { return _serializer; }
        }

        private void WriteElement(string name, string text)
        {
            _xml.WriteStartElement(name);
            if (!string.IsNullOrEmpty(text))
                _xml.WriteString(text);
            _xml.WriteEndElement();
        }

        #region scalars
        public void WriteString(string name, string value)
        {
            if (value != null)
                WriteElement(name, value);
        }

        public void WriteIfNotNullOrEmpty(string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
                WriteElement(name, value);
        }

        public void WriteInt(string name, int value)
        {
            WriteElement(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteInt(string name, int value, int defValue)
        {
            if (value != defValue)
                WriteInt(name, value);
        }

        public void WriteDouble(string name, double value)
        {
            WriteElement(name, C1SerializationTypes.ToText(value));
        }

        public void WriteDouble(string name, double value, double defValue)
        {
            if (!value.Equals(defValue))
                WriteDouble(name, value);
        }

        public void WriteFloat(string name, float value)
        {
            WriteElement(name, C1SerializationTypes.ToText(value));
        }

        public void WriteFloat(string name, float value, float defValue)
        {
            if (!value.Equals(defValue))
                WriteFloat(name, value);
        }

        public void WriteBool(string name, bool value)
        {
            WriteElement(name, C1SerializationTypes.ToText(value));
        }

        public void WriteBool(string name, bool value, bool defValue)
        {
            if (value != defValue)
                WriteBool(name, value);
        }

        public void WriteNullableBool(string name, bool? value)
        {
            if (value.HasValue)
                WriteBool(name, value.Value);
        }

        public void WriteChar(string name, char value)
        {
            WriteElement(name, value.ToString());
        }

        public void WriteChar(string name, char value, char defValue)
        {
            if (value != defValue)
                WriteChar(name, value);
        }

        public void WriteEnum<T>(string name, T value) where T : struct
        {
            WriteElement(name, C1SerializationTypes.ToText(value));
        }

        public void WriteEnum<T>(string name, T value, T defValue) where T : struct
        {
            if (!value.Equals(defValue))
                WriteEnum(name, value);
        }

        public void WriteNullableEnum<T>(string name, T? value) where T : struct
        {
            if (value.HasValue)
                WriteEnum(name, value.Value);
        }

        /// <summary>Writes the bit <paramref name="mask"/> of <paramref name="flags"/> as a boolean, unless it equals the default.</summary>
        public void WriteFlag(string name, int flags, int mask, bool defValue)
        {
            WriteBool(name, (flags & mask) != 0, defValue);
        }

        public void WriteColor(string name, Color value)
        {
            WriteElement(name, C1SerializationTypes.ColorToText(value));
        }

        public void WriteColor(string name, Color value, Color defValue)
        {
            if (value.ToArgb() != defValue.ToArgb() || value.IsEmpty != defValue.IsEmpty)
                WriteColor(name, value);
        }

        public void WriteCultureInfo(string name, CultureInfo value, CultureInfo defValue)
        {
            if (value == null || Equals(value, defValue))
                return;
            WriteElement(name, value.Name);
        }

        public void WriteType(string name, Type value, Type defValue)
        {
            if (value == null || value == defValue)
                return;
            WriteElement(name, C1SerializationTypes.TypeName(value));
        }

        public void WriteBytesIfNotEmpty(string name, byte[] value)
        {
            if (value != null && value.Length > 0)
                WriteElement(name, Convert.ToBase64String(value));
        }
        #endregion

        #region objects
        public void WriteObject(string name, object value)
        {
            WriteObject(name, value, false, false, false);
        }

        public void WriteObject(string name, object value, bool reserved, bool writeType)
        {
            WriteObject(name, value, reserved, writeType, false);
        }

        /// <summary>
        /// Writes <paramref name="value"/> as the element <paramref name="name"/>: an <see cref="IC1Serializable"/>
        /// writes its properties inside it, a collection its items, a scalar its text. With
        /// <paramref name="writeType"/> the full type name goes into a "type" attribute so that
        /// ReadObject(null, null) can recreate the value. Null writes nothing.
        /// </summary>
        public void WriteObject(string name, object value, bool reserved, bool writeType, bool reserved2)
        {
            if (value == null)
                return;
            _xml.WriteStartElement(name);
            if (writeType)
                _xml.WriteAttributeString(C1SerializationTypes.TypeAttr, C1SerializationTypes.TypeName(value.GetType()));
            WriteContent(value, writeType ? C1TypeNameEncodingMode.Always : C1TypeNameEncodingMode.Fast);
            _xml.WriteEndElement();
        }

        private void WriteContent(object value, C1TypeNameEncodingMode itemMode)
        {
            var s = value as IC1Serializable;
            if (s != null)
            {
                s.Serialize(this);
                return;
            }
            if (C1SerializationTypes.IsScalar(value.GetType()))
            {
                string text = C1SerializationTypes.ToText(value);
                if (!string.IsNullOrEmpty(text))
                    _xml.WriteString(text);
                return;
            }
            var d = value as IDictionary;
            if (d != null)
            {
                WriteDictionaryItems(d, itemMode);
                return;
            }
            var c = value as IEnumerable;
            if (c != null)
            {
                WriteItems(c, C1SerializationTypes.ItemType(value.GetType()), false);
                return;
            }
            _xml.WriteString(value.ToString());
        }
        #endregion

        #region collections
        public void WriteCollection(string name, ICollection c)
        {
            WriteCollection(name, c, false);
        }

        private void WriteCollection(string name, ICollection c, bool fullItemTypes)
        {
            if (c == null)
                return;
            _xml.WriteStartElement(name);
            WriteItems(c, C1SerializationTypes.ItemType(c.GetType()), fullItemTypes);
            _xml.WriteEndElement();
        }

        public void WriteCollection(string name, ICollection c, bool reserved1, bool reserved2, bool reserved3, bool writeItemTypes)
        {
            WriteCollection(name, c);
        }

        /// <summary>With <paramref name="itemMode"/> Full or Always every item also carries its full type name.</summary>
        public void WriteCollection(string name, ICollection c, bool reserved1, C1TypeNameEncodingMode collectionMode, bool reserved2, C1TypeNameEncodingMode itemMode, bool reserved3)
        {
            WriteCollection(name, c, itemMode == C1TypeNameEncodingMode.Full || itemMode == C1TypeNameEncodingMode.Always);
        }

        /// <summary>
        /// Writes each item as an element named after its short type name; the full name goes into a "type"
        /// attribute when asked for, or when the short name would resolve to another type.
        /// </summary>
        private void WriteItems(IEnumerable c, Type itemType, bool fullItemTypes)
        {
            foreach (var item in c)
            {
                if (item == null)
                    continue;
                var t = item.GetType();
                _xml.WriteStartElement(C1SerializationTypes.ShortName(t));
                if (fullItemTypes || _serializer.ResolveType(C1SerializationTypes.ShortName(t), itemType) != t)
                    _xml.WriteAttributeString(C1SerializationTypes.TypeAttr, C1SerializationTypes.TypeName(t));
                WriteContent(item, C1TypeNameEncodingMode.Fast);
                _xml.WriteEndElement();
            }
        }

        /// <summary>Writes a dictionary as &lt;Item&gt;&lt;Key/&gt;&lt;Value/&gt;&lt;/Item&gt; entries.</summary>
        public void WriteDictionary(string name, IDictionary d, bool reserved1, C1TypeNameEncodingMode keyMode, bool reserved2, C1TypeNameEncodingMode valueMode, bool reserved3)
        {
            if (d == null)
                return;
            _xml.WriteStartElement(name);
            WriteDictionaryItems(d, valueMode);
            _xml.WriteEndElement();
        }

        private void WriteDictionaryItems(IDictionary d, C1TypeNameEncodingMode valueMode)
        {
            foreach (DictionaryEntry e in d)
            {
                _xml.WriteStartElement(C1SerializationTypes.EntryElement);
                WriteObject(C1SerializationTypes.KeyElement, e.Key, false, !(e.Key is string), false);
                WriteObject(C1SerializationTypes.ValueElement, e.Value, false, valueMode != C1TypeNameEncodingMode.Never || !(e.Value is string), false);
                _xml.WriteEndElement();
            }
        }
        #endregion
    }

    /// <summary>The XML writer the serializer uses.</summary>
    public sealed class C1XmlWriter : C1WriterBase
    {
        public C1XmlWriter(C1Serializer serializer, XmlWriter xml) : base(serializer, xml)
        {
        }
    }
}

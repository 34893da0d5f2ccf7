// Stand-in for the outside document library's C1.Document.Serialization: the writer/reader members for drawing values (thickness, brushes, images).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Xml;
using C1.Interop;
using GrapeCity.Documents.Drawing;

namespace C1.Document.Serialization
{
    partial class C1WriterBase
    {
        /// <summary>Writes an image as its encoded bytes in base64; null writes nothing.</summary>
        public void WriteImage(string name, IImage value)
        {
            if (value == null)
                return;
            var image = value as Image;
            if (image == null)
                throw new NotSupportedException("Only images read from encoded data can be written (" + value.GetType().FullName + ").");
            WriteBytesIfNotEmpty(name, image.Data);
        }

        /// <summary>Writes "left,top,right,bottom" unless the value equals the default.</summary>
        public void WriteThickness(string name, Thickness value, Thickness defValue)
        {
            if (value == defValue)
                return;
            WriteElement(name, C1BrushText.ThicknessToText(value));
        }

        /// <summary>
        /// Writes a brush: a solid brush as its colour text (nothing when it is the default colour), any other
        /// brush as a child element named after its type holding its public settable properties.
        /// </summary>
        public void WriteBrush(string name, C1Brush value, Color defaultColor)
        {
            if (value == null)
                return;
            var solid = value as C1SolidBrush;
            if (solid != null)
            {
                if (solid.Color.ToArgb() != defaultColor.ToArgb())
                    WriteColor(name, solid.Color);
                return;
            }
            _xml.WriteStartElement(name);
            var t = value.GetType();
            _xml.WriteStartElement(C1SerializationTypes.ShortName(t));
            if (_serializer.ResolveType(C1SerializationTypes.ShortName(t), typeof(C1Brush)) != t)
                _xml.WriteAttributeString(C1SerializationTypes.TypeAttr, C1SerializationTypes.TypeName(t));
            foreach (var p in C1BrushText.Props(t))
            {
                string text = C1BrushText.ToText(p.GetValue(value, null));
                if (text != null)
                    WriteElement(p.Name, text);
            }
            _xml.WriteEndElement();
            _xml.WriteEndElement();
        }
    }

    partial class C1ReaderBase
    {
        /// <summary>Reads an image written by <see cref="C1WriterBase.WriteImage"/>; null when the element is empty.</summary>
        public IImage ReadImage()
        {
            var bytes = ReadBytes();
            if (bytes.Length == 0)
                return null;
            return Image.FromStream(new System.IO.MemoryStream(bytes), true, 0);
        }

        public Thickness ReadThickness()
        {
            return C1BrushText.ThicknessFromText(ReadString());
        }

        /// <summary>
        /// Reads a brush written by <see cref="C1WriterBase.WriteBrush"/>. A solid colour is set on the current
        /// solid brush in place; otherwise a new brush replaces <paramref name="brush"/> and
        /// <paramref name="handler"/> is moved from the old brush to the new one.
        /// </summary>
        public void ReadBrush(ref C1Brush brush, PropertyChangedEventHandler handler)
        {
            var e = Require();
            XmlElement child = null;
            for (var n = e.FirstChild; n != null; n = n.NextSibling)
            {
                if (n.NodeType == XmlNodeType.Element)
                {
                    child = (XmlElement)n;
                    break;
                }
            }
            C1Brush result;
            if (child == null)
            {
                var color = C1SerializationTypes.ColorFromText(e.InnerText);
                var solid = brush as C1SolidBrush;
                if (solid != null)
                {
                    solid.SetColor(color);
                    return;
                }
                result = new C1SolidBrush(color);
            }
            else
            {
                string typeName = child.GetAttribute(C1SerializationTypes.TypeAttr);
                if (string.IsNullOrEmpty(typeName))
                    typeName = child.LocalName;
                var t = _serializer.ResolveType(typeName, typeof(C1Brush));
                if (t == null)
                    throw new InvalidOperationException("Unknown brush type '" + typeName + "'.");
                result = (C1Brush)_serializer.CreateObject(t);
                foreach (var p in C1BrushText.Props(t))
                {
                    var pe = child[p.Name];
                    if (pe != null)
                        p.SetValue(result, C1BrushText.FromText(pe.InnerText, p.PropertyType), null);
                }
            }
            if (brush != null && handler != null)
                brush.PropertyChanged -= handler;
            brush = result;
            if (handler != null)
                brush.PropertyChanged += handler;
        }
    }

    /// <summary>Text forms of thicknesses and brush properties.</summary>
    internal static class C1BrushText
    {
        internal static string ThicknessToText(Thickness t)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}",
                C1SerializationTypes.ToText(t.Left), C1SerializationTypes.ToText(t.Top),
                C1SerializationTypes.ToText(t.Right), C1SerializationTypes.ToText(t.Bottom));
        }

        internal static Thickness ThicknessFromText(string s)
        {
            var p = (s ?? string.Empty).Split(',');
            var v = new double[p.Length];
            for (int i = 0; i < p.Length; i++)
                v[i] = double.Parse(p[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            if (v.Length == 1)
                return new Thickness(v[0]);
            if (v.Length != 4)
                throw new FormatException("Invalid thickness '" + s + "'.");
            return new Thickness(v[0], v[1], v[2], v[3]);
        }

        /// <summary>The public read/write properties of a brush whose values have a text form.</summary>
        internal static System.Collections.Generic.IEnumerable<PropertyInfo> Props(Type t)
        {
            foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null
                    && (C1SerializationTypes.IsScalar(p.PropertyType) || PointLike(p.PropertyType)))
                    yield return p;
            }
        }

        private static bool PointLike(Type t)
        {
            return t.IsValueType && t.GetProperty("X") != null && t.GetProperty("Y") != null
                && t.GetConstructor(new[] { t.GetProperty("X").PropertyType, t.GetProperty("Y").PropertyType }) != null;
        }

        internal static string ToText(object v)
        {
            if (v == null)
                return null;
            var t = v.GetType();
            if (PointLike(t))
                return C1SerializationTypes.ToText(t.GetProperty("X").GetValue(v, null)) + "," + C1SerializationTypes.ToText(t.GetProperty("Y").GetValue(v, null));
            return C1SerializationTypes.ToText(v);
        }

        internal static object FromText(string s, Type t)
        {
            if (PointLike(t))
            {
                var parts = s.Split(',');
                var xt = t.GetProperty("X").PropertyType;
                var yt = t.GetProperty("Y").PropertyType;
                return Activator.CreateInstance(t, C1SerializationTypes.FromText(parts[0], xt), C1SerializationTypes.FromText(parts[1], yt));
            }
            return C1SerializationTypes.FromText(s, t);
        }
    }
}

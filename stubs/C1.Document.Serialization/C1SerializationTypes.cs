// Stand-in helper for the outside document library's C1.Document.Serialization: text forms of scalar values and type names.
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
    /// The one place that fixes the conventions of the XML: scalars are invariant-culture text, booleans
    /// "true"/"false", enums their member names, colours a known name or #AARRGGBB, byte arrays base64;
    /// collection items are elements named after the item's short type name, with a "type" attribute
    /// holding the full name only when the short name would not resolve back to the same type.
    /// </summary>
    internal static class C1SerializationTypes
    {
        internal const string TypeAttr = "type";
        internal const string KeyElement = "Key";
        internal const string ValueElement = "Value";
        internal const string EntryElement = "Item";

        private static readonly Dictionary<string, Type> s_cache = new Dictionary<string, Type>();

        internal static bool IsScalar(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(Color)
                || t == typeof(byte[]) || t == typeof(CultureInfo) || typeof(Type).IsAssignableFrom(t);
        }

        internal static string ToText(object v)
        {
            if (v == null)
                return null;
            if (v is string)
                return (string)v;
            if (v is bool)
                return (bool)v ? "true" : "false";
            if (v is Enum)
                return v.ToString();
            if (v is double)
                return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is float)
                return ((float)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is DateTime)
                return ((DateTime)v).ToString("o", CultureInfo.InvariantCulture);
            if (v is DateTimeOffset)
                return ((DateTimeOffset)v).ToString("o", CultureInfo.InvariantCulture);
            if (v is TimeSpan)
                return ((TimeSpan)v).ToString("c", CultureInfo.InvariantCulture);
            if (v is char)
                return ((char)v).ToString();
            if (v is Color)
                return ColorToText((Color)v);
            if (v is byte[])
                return Convert.ToBase64String((byte[])v);
            if (v is CultureInfo)
                return ((CultureInfo)v).Name;
            if (v is Type)
                return TypeName((Type)v);
            var f = v as IFormattable;
            if (f != null)
                return f.ToString(null, CultureInfo.InvariantCulture);
            return v.ToString();
        }

        internal static object FromText(string s, Type t)
        {
            var u = Nullable.GetUnderlyingType(t);
            if (u != null)
            {
                if (string.IsNullOrEmpty(s))
                    return null;
                t = u;
            }
            if (t == typeof(string) || t == typeof(object))
                return s;
            s = s ?? string.Empty;
            if (t == typeof(bool))
                return ParseBool(s);
            if (t.IsEnum)
                return Enum.Parse(t, s.Trim(), true);
            if (t == typeof(char))
                return s.Length > 0 ? s[0] : '\0';
            if (t == typeof(DateTime))
                return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (t == typeof(DateTimeOffset))
                return DateTimeOffset.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (t == typeof(TimeSpan))
                return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(Guid))
                return Guid.Parse(s);
            if (t == typeof(Color))
                return ColorFromText(s);
            if (t == typeof(byte[]))
                return Convert.FromBase64String(s.Trim());
            if (t == typeof(CultureInfo))
                return CultureInfo.GetCultureInfo(s.Trim());
            if (typeof(Type).IsAssignableFrom(t))
                return ResolveType(s.Trim(), null, null);
            return Convert.ChangeType(s.Trim(), t, CultureInfo.InvariantCulture);
        }

        internal static bool ParseBool(string s)
        {
            s = (s ?? string.Empty).Trim();
            int i;
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                return i != 0;
            return bool.Parse(s);
        }

        internal static string ColorToText(Color c)
        {
            if (c.IsNamedColor)
                return c.Name;
            var known = Color.FromArgb(c.ToArgb());
            foreach (KnownColor kc in Enum.GetValues(typeof(KnownColor)))
            {
                var k = Color.FromKnownColor(kc);
                if (!k.IsSystemColor && k.ToArgb() == known.ToArgb())
                    return k.Name;
            }
            return "#" + c.ToArgb().ToString("X8", CultureInfo.InvariantCulture);
        }

        internal static Color ColorFromText(string s)
        {
            s = (s ?? string.Empty).Trim();
            if (s.Length == 0)
                return Color.Empty;
            if (s[0] == '#')
            {
                var hex = s.Substring(1);
                uint v = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                if (hex.Length <= 6)
                    v |= 0xFF000000;
                return Color.FromArgb(unchecked((int)v));
            }
            if (s.IndexOf(',') >= 0)
            {
                var p = s.Split(',');
                var n = new int[p.Length];
                for (int i = 0; i < p.Length; i++)
                    n[i] = int.Parse(p[i].Trim(), CultureInfo.InvariantCulture);
                return n.Length == 4 ? Color.FromArgb(n[0], n[1], n[2], n[3]) : Color.FromArgb(n[0], n[1], n[2]);
            }
            var c = Color.FromName(s);
            if (!c.IsKnownColor)
                throw new FormatException("Unknown colour '" + s + "'.");
            return c;
        }

        /// <summary>The full type name; assembly-qualified (simple name only) outside the core library.</summary>
        internal static string TypeName(Type t)
        {
            if (t.Assembly == typeof(object).Assembly)
                return t.FullName;
            return t.FullName + ", " + t.Assembly.GetName().Name;
        }

        /// <summary>The element name used for an item of type <paramref name="t"/>.</summary>
        internal static string ShortName(Type t)
        {
            var n = t.Name;
            int i = n.IndexOf('`');
            if (i > 0)
                n = n.Substring(0, i);
            return XmlConvert.EncodeLocalName(n);
        }

        /// <summary>The element type of a collection (from IEnumerable&lt;T&gt;), or object.</summary>
        internal static Type ItemType(Type collectionType)
        {
            if (collectionType.IsArray)
                return collectionType.GetElementType();
            Type found = null;
            foreach (var i in collectionType.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    var a = i.GetGenericArguments()[0];
                    if (found == null || found.IsAssignableFrom(a))
                        found = a;
                }
            }
            return found ?? typeof(object);
        }

        internal static Type ResolveType(string name, Type expected, Assembly hint)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            name = name.Trim();
            string key = name + "|" + (expected == null ? "" : expected.AssemblyQualifiedName) + "|" + (hint == null ? "" : hint.FullName);
            Type t;
            lock (s_cache)
            {
                if (s_cache.TryGetValue(key, out t))
                    return t;
            }
            t = DoResolve(name, expected, hint);
            lock (s_cache)
                s_cache[key] = t;
            return t;
        }

        private static Type DoResolve(string name, Type expected, Assembly hint)
        {
            if (name.IndexOf('.') >= 0 || name.IndexOf(',') >= 0)
            {
                var t = Type.GetType(name, false);
                if (t != null)
                    return t;
                string full = name;
                int comma = name.IndexOf(',');
                if (comma >= 0)
                    full = name.Substring(0, comma).Trim();
                foreach (var a in Candidates(expected, hint))
                {
                    t = a.GetType(full, false);
                    if (t != null)
                        return t;
                }
                return null;
            }
            name = XmlConvert.DecodeName(name);
            if (expected != null && expected.Name == name)
                return expected;
            var sys = typeof(object).Assembly.GetType("System." + name, false);
            if (sys != null && IsScalar(sys) && (expected == null || expected.IsAssignableFrom(sys)))
                return sys;
            foreach (var a in Candidates(expected, hint))
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types;
                }
                foreach (var t in types)
                {
                    if (t == null || t.Name != name || t.IsAbstract || t.IsGenericTypeDefinition || t.IsInterface)
                        continue;
                    if (expected != null && !expected.IsAssignableFrom(t))
                        continue;
                    return t;
                }
            }
            return null;
        }

        private static IEnumerable<Assembly> Candidates(Type expected, Assembly hint)
        {
            var seen = new HashSet<Assembly>();
            if (hint != null && seen.Add(hint))
                yield return hint;
            if (expected != null && seen.Add(expected.Assembly))
                yield return expected.Assembly;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!a.IsDynamic && seen.Add(a))
                    yield return a;
            }
        }
    }
}

// Stand-in for the outside document library's C1.Document.Utils: value tests, comparisons, reflection look-ups, flags and VB-style value formatting.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using C1.Interop;

namespace C1.Document
{
    /// <summary>Helpers shared by the document library and its users.</summary>
    public static class Utils
    {
        public static readonly Point ZeroPoint = new Point(0, 0);
        public static readonly Size ZeroSize = new Size(0, 0);
        public static readonly Rect ZeroRect = new Rect(0, 0, 0, 0);

        #region values

        /// <summary>True for null and DBNull.</summary>
        public static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }

        /// <summary>True when there is no value: null, DBNull, or an array without elements (a multi-value with nothing chosen).</summary>
        public static bool IsEmpty(object value)
        {
            if (IsNull(value))
                return true;
            Array a = value as Array;
            return a != null && a.Length == 0;
        }

        /// <summary>True for the numeric primitive types and decimal.</summary>
        public static bool IsNumber(object value)
        {
            switch (Type.GetTypeCode(value == null ? null : value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return !(value is Enum);
                default:
                    return false;
            }
        }

        /// <summary>The value of a number (see <see cref="IsNumber"/>) as a double.</summary>
        public static double AsNumber(object value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Gives the value of a number (see <see cref="IsNumber"/>); false (and 0) for anything else, text included.</summary>
        public static bool TryAsNumber(object value, out double number)
        {
            if (IsNumber(value))
            {
                number = AsNumber(value);
                return true;
            }
            number = 0;
            return false;
        }

        public static bool AreDoublesSame(double a, double b)
        {
            if (double.IsNaN(a) || double.IsNaN(b))
                return double.IsNaN(a) && double.IsNaN(b);
            return a == b || Math.Abs(a - b) <= 1e-9 * Math.Max(1, Math.Max(Math.Abs(a), Math.Abs(b)));
        }

        /// <summary>
        /// Value equality: null equals DBNull, numbers of different types compare by value, lists (not strings) compare
        /// element by element, anything else by Equals.
        /// </summary>
        public static bool AreObjectsEqual(object a, object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            if (IsNumber(a) && IsNumber(b))
                return AsNumber(a) == AsNumber(b);
            if (!(a is string) && !(b is string) && a is IList && b is IList)
            {
                IList la = (IList)a, lb = (IList)b;
                if (la.Count != lb.Count)
                    return false;
                for (int i = 0; i < la.Count; i++)
                {
                    if (!AreObjectsEqual(la[i], lb[i]))
                        return false;
                }
                return true;
            }
            return a.Equals(b);
        }

        /// <summary>Plain text for a value (messages): empty for null, invariant culture for formattable values.</summary>
        public static string ValueToString(object value)
        {
            if (IsNull(value))
                return string.Empty;
            IFormattable f = value as IFormattable;
            if (f != null)
                return f.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        public static bool IsCulturesSame(CultureInfo a, CultureInfo b)
        {
            if (a == null || b == null)
                return a == null && b == null;
            return a.Name == b.Name;
        }

        /// <summary>Compares <paramref name="length"/> characters of two strings ordinally (as string.Compare does), optionally ignoring case.</summary>
        public static int Compare(string strA, int indexA, string strB, int indexB, int length, bool ignoreCase)
        {
            return string.Compare(strA, indexA, strB, indexB, length, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }

        #endregion

        #region flags

        public static bool GetFlag(int flags, int mask)
        {
            return (flags & mask) != 0;
        }

        public static void SetFlag(ref int flags, int mask, bool value)
        {
            if (value)
                flags |= mask;
            else
                flags &= ~mask;
        }

        #endregion

        #region reflection

        public static bool IsValueType(Type type)
        {
            return type.IsValueType;
        }

        public static bool IsEnum(Type type)
        {
            return type.IsEnum;
        }

        public static Type GetInterface(Type type, string name, bool ignoreCase)
        {
            return type.GetInterface(name, ignoreCase);
        }

        /// <summary>The constructor without parameters, public or not; null when there is none.</summary>
        public static ConstructorInfo GetParameterlessCtor(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        }

        /// <summary>
        /// A property by name whose index parameters accept <paramref name="types"/> (a null element accepts any reference
        /// type); exact parameter types win over assignable ones. Null when none or when <paramref name="returnType"/> does not match.
        /// </summary>
        public static PropertyInfo GetProperty(Type type, string name, BindingFlags flags, Type returnType, Type[] types)
        {
            var candidates = type.GetProperties(flags)
                .Where(p => string.Equals(p.Name, name, (flags & BindingFlags.IgnoreCase) != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                .Where(p => returnType == null || p.PropertyType == returnType)
                .Select(p => new { Member = p, Params = p.GetIndexParameters() });
            return Pick(candidates.Select(c => Tuple.Create((MemberInfo)c.Member, c.Params)), types) as PropertyInfo;
        }

        /// <summary>A method by name whose parameters accept <paramref name="types"/> (see <see cref="GetProperty"/>).</summary>
        public static MethodInfo GetMethod(Type type, string name, BindingFlags flags, Type[] types)
        {
            var candidates = type.GetMethods(flags)
                .Where(m => !m.IsGenericMethodDefinition)
                .Where(m => string.Equals(m.Name, name, (flags & BindingFlags.IgnoreCase) != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
            return Pick(candidates.Select(m => Tuple.Create((MemberInfo)m, m.GetParameters())), types) as MethodInfo;
        }

        private static MemberInfo Pick(System.Collections.Generic.IEnumerable<Tuple<MemberInfo, ParameterInfo[]>> candidates, Type[] types)
        {
            if (types == null)
                types = Type.EmptyTypes;
            MemberInfo assignable = null;
            foreach (var c in candidates)
            {
                ParameterInfo[] ps = c.Item2;
                if (ps.Length != types.Length)
                    continue;
                bool exact = true, ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                {
                    Type pt = ps[i].ParameterType, at = types[i];
                    if (at == null)
                    {
                        ok = !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null;
                        exact = false;
                    }
                    else if (pt != at)
                    {
                        exact = false;
                        ok = pt.IsAssignableFrom(at);
                    }
                }
                if (!ok)
                    continue;
                if (exact)
                    return c.Item1;
                if (assignable == null)
                    assignable = c.Item1;
            }
            return assignable;
        }

        /// <summary>A picture stored as a manifest resource of <paramref name="assembly"/>; null when there is no such resource.</summary>
        public static GrapeCity.Documents.Drawing.IImage GetImageEmbeddedResource(Assembly assembly, string resourceName)
        {
            System.IO.Stream stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
                return null;
            return GrapeCity.Documents.Drawing.Image.FromStream(stream, true, 0);
        }

        #endregion

        #region formatting

        /// <summary>
        /// Formats a value for a report. <paramref name="format"/> may be empty (general formatting), one of the VB named
        /// formats ("General Number", "Currency", "Fixed", "Standard", "Percent", "Scientific", "Yes/No", "True/False",
        /// "On/Off", "General Date", "Long Date", "Medium Date", "Short Date", "Long Time", "Medium Time", "Short Time"),
        /// or a .NET format string. Null gives an empty string; text is returned as it is.
        /// </summary>
        public static string FormatValueTalleRen(string format, CultureInfo culture, object value)
        {
            if (culture == null)
                culture = CultureInfo.CurrentCulture;
            if (IsNull(value))
                return string.Empty;
            string s = value as string;
            if (s != null)
                return s;

            if (value is bool)
                return FormatBoolean((bool)value, format, culture);

            if (value is DateTimeOffset)
                value = ((DateTimeOffset)value).DateTime;
            if (value is TimeSpan)
                value = DateTime.MinValue + (TimeSpan)value;
            if (value is DateTime)
                return FormatDate((DateTime)value, format, culture);

            if (IsNumber(value))
                return FormatNumber(value, format, culture);

            IFormattable f = value as IFormattable;
            if (f != null)
            {
                try
                {
                    return f.ToString(string.IsNullOrEmpty(format) ? null : format, culture);
                }
                catch (FormatException)
                {
                    return f.ToString(null, culture);
                }
            }
            return value.ToString();
        }

        private static string FormatBoolean(bool b, string format, CultureInfo culture)
        {
            switch ((format ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "yes/no":
                    return b ? "Yes" : "No";
                case "on/off":
                    return b ? "On" : "Off";
                case "":
                case "true/false":
                    return b ? "True" : "False";
                default:
                    // other formats treat the value as a number (True is -1, as in VB)
                    return FormatNumber(b ? -1 : 0, format, culture);
            }
        }

        private static string FormatDate(DateTime d, string format, CultureInfo culture)
        {
            string f = (format ?? string.Empty).Trim();
            switch (f.ToLowerInvariant())
            {
                case "":
                case "general date":
                    // date only when there is no time of day, time only when there is no date
                    if (d.TimeOfDay == TimeSpan.Zero)
                        return d.ToString("d", culture);
                    if (d.Date == DateTime.MinValue.Date)
                        return d.ToString("T", culture);
                    return d.ToString("G", culture);
                case "long date":
                    return d.ToString("D", culture);
                case "medium date":
                    return d.ToString("dd-MMM-yy", culture);
                case "short date":
                    return d.ToString("d", culture);
                case "long time":
                    return d.ToString("T", culture);
                case "medium time":
                    return d.ToString("hh:mm tt", culture);
                case "short time":
                    return d.ToString("HH:mm", culture);
            }
            try
            {
                return d.ToString(f, culture);
            }
            catch (FormatException)
            {
                return d.ToString(culture);
            }
        }

        private static string FormatNumber(object value, string format, CultureInfo culture)
        {
            string f = (format ?? string.Empty).Trim();
            double n = AsNumber(value);
            switch (f.ToLowerInvariant())
            {
                case "":
                    return ((IFormattable)value).ToString(null, culture);
                case "general number":
                    return n.ToString("G", culture);
                case "currency":
                    return n.ToString("C", culture);
                case "fixed":
                    return n.ToString("F2", culture);
                case "standard":
                    return n.ToString("N2", culture);
                case "percent":
                    return n.ToString("0.00%", culture);
                case "scientific":
                    return n.ToString("0.00E+00", culture);
                case "yes/no":
                    return n != 0 ? "Yes" : "No";
                case "true/false":
                    return n != 0 ? "True" : "False";
                case "on/off":
                    return n != 0 ? "On" : "Off";
                case "general date":
                case "long date":
                case "medium date":
                case "short date":
                case "long time":
                case "medium time":
                case "short time":
                    // a number under a date format is an OLE Automation date
                    return FormatDate(DateTime.FromOADate(n), f, culture);
            }
            try
            {
                return ((IFormattable)value).ToString(f, culture);
            }
            catch (FormatException)
            {
                return ((IFormattable)value).ToString(null, culture);
            }
        }

        #endregion
    }
}

using System;
using System.ComponentModel;
using System.Globalization;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// What a script sees around it: the culture and the names it does not declare itself.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ScriptEngineContext
    {
        /// <summary>
        /// Gets the culture for conversions and formatting.
        /// </summary>
        public virtual CultureInfo Culture
        {
            get { return CultureInfo.CurrentCulture; }
        }

        /// <summary>
        /// Gets the object a name stands for, or null when the name is unknown.
        /// </summary>
        public virtual object GetObjectByName(string name)
        {
            return null;
        }

        /// <summary>
        /// Tries to convert a script value to a given type (used for the arguments of host
        /// methods).
        /// </summary>
        public virtual bool TryAsType(object value, Type type, out object result)
        {
            result = null;
            if (value == null || value is DBNull)
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            if (t == typeof(string))
            {
                result = ValueToString(value, Culture);
                return true;
            }
            if (t == typeof(DateTime))
            {
                DateTime dt;
                if (!TryToDateTime(value, Culture, out dt))
                    return false;
                result = dt;
                return true;
            }
            double d;
            if (t == typeof(bool))
            {
                if (!TryToDbl(value, false, out d))
                    return false;
                result = d != 0;
                return true;
            }
            if (t.IsEnum)
            {
                if (TryToDbl(value, false, out d))
                {
                    result = Enum.ToObject(t, (long)d);
                    return true;
                }
                try
                {
                    result = Enum.Parse(t, ValueToString(value, Culture), true);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (!TryToDbl(value, false, out d))
                    return false;
                try
                {
                    result = Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            TypeConverter tc = TypeDescriptor.GetConverter(t);
            if (tc != null && tc.CanConvertFrom(value.GetType()))
            {
                try
                {
                    result = tc.ConvertFrom(null, Culture, value);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries to convert a value to double with this context's culture.
        /// </summary>
        public bool TryToDbl(object value, bool nullAsZero, out double d)
        {
            return ScriptEngine.TryToDbl(value, Culture, nullAsZero, out d);
        }

        /// <summary>
        /// Tries to convert a value to a date: dates as they are, text in the given culture,
        /// numbers as OLE automation dates.
        /// </summary>
        public static bool TryToDateTime(object value, CultureInfo ci, out DateTime dt)
        {
            dt = DateTime.MinValue;
            if (value == null || value is DBNull)
                return false;
            if (value is DateTime)
            {
                dt = (DateTime)value;
                return true;
            }
            if (value is DateTimeOffset)
            {
                dt = ((DateTimeOffset)value).DateTime;
                return true;
            }
            if (value is TimeSpan)
            {
                dt = DateTime.FromOADate(0).Add((TimeSpan)value);
                return true;
            }
            string s = value as string;
            if (s != null)
                return DateTime.TryParse(s.Trim(), ci, DateTimeStyles.AllowWhiteSpaces, out dt);
            double d;
            if (!(value is bool) && ScriptEngine.TryToDbl(value, ci, false, out d))
            {
                try
                {
                    dt = DateTime.FromOADate(d);
                    return true;
                }
                catch (ArgumentException)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts a value to text: null and DBNull give an empty string, Booleans True or False,
        /// dates the short date (with the long time when there is one).
        /// </summary>
        public static string ValueToString(object value, CultureInfo ci)
        {
            if (value == null || value is DBNull)
                return string.Empty;
            string s = value as string;
            if (s != null)
                return s;
            if (value is bool)
                return (bool)value ? "True" : "False";
            if (value is DateTime)
            {
                DateTime dt = (DateTime)value;
                if (dt.TimeOfDay == TimeSpan.Zero)
                    return dt.ToString("d", ci);
                if (dt.Date == DateTime.FromOADate(0) || dt.Date == DateTime.MinValue)
                    return dt.ToString("T", ci);
                return dt.ToString("G", ci);
            }
            IFormattable f = value as IFormattable;
            if (f != null)
                return f.ToString(null, ci);
            return value.ToString();
        }

        /// <summary>
        /// Converts a value to text with a .NET format string.
        /// </summary>
        public static string ValueToString(object value, CultureInfo ci, string format)
        {
            if (value == null || value is DBNull)
                return string.Empty;
            IFormattable f = value as IFormattable;
            if (f != null && !(value is string))
                return f.ToString(format, ci);
            return ValueToString(value, ci);
        }
    }
}

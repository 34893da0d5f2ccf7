using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// The script's text functions, with Basic's conventions: positions count from 1 and 0 means
    /// not found.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class TextFunctions
    {
        /// <summary>
        /// How text is compared.
        /// </summary>
        public enum CompareMode
        {
            /// <summary>Character codes, case sensitive.</summary>
            Binary = 0,
            /// <summary>Culture rules, ignoring case.</summary>
            Text = 1
        }

        /// <summary>
        /// A three-way option of the formatting functions.
        /// </summary>
        public enum TriState
        {
            /// <summary>As the culture does it.</summary>
            UseDefault = -2,
            /// <summary>Yes.</summary>
            True = -1,
            /// <summary>No.</summary>
            False = 0
        }

        /// <summary>
        /// The styles of FormatDateTime.
        /// </summary>
        public enum DateFormatStyle
        {
            /// <summary>The date (short) and the time when there is one.</summary>
            GeneralDate = 0,
            /// <summary>Long date.</summary>
            LongDate = 1,
            /// <summary>Short date.</summary>
            ShortDate = 2,
            /// <summary>Long time.</summary>
            LongTime = 3,
            /// <summary>Hours and minutes, 24-hour clock.</summary>
            ShortTime = 4
        }

        /// <summary>
        /// The character code of a character.
        /// </summary>
        public static int Asc(char c)
        {
            return c;
        }

        /// <summary>
        /// The character with a code.
        /// </summary>
        public static string Chr(int code)
        {
            return ((char)code).ToString();
        }

        /// <summary>
        /// The first length characters.
        /// </summary>
        public static string Left(string s, int length)
        {
            if (length < 0)
                throw new ArgumentOutOfRangeException("length");
            return length >= s.Length ? s : s.Substring(0, length);
        }

        /// <summary>
        /// The last length characters.
        /// </summary>
        public static string Right(string s, int length)
        {
            if (length < 0)
                throw new ArgumentOutOfRangeException("length");
            return length >= s.Length ? s : s.Substring(s.Length - length);
        }

        /// <summary>
        /// The characters from position start (from 1) to the end.
        /// </summary>
        public static string Mid(string s, int start)
        {
            if (start < 1)
                throw new ArgumentOutOfRangeException("start");
            return start > s.Length ? string.Empty : s.Substring(start - 1);
        }

        /// <summary>
        /// length characters from position start (from 1).
        /// </summary>
        public static string Mid(string s, int start, int length)
        {
            if (length < 0)
                throw new ArgumentOutOfRangeException("length");
            string rest = Mid(s, start);
            return length >= rest.Length ? rest : rest.Substring(0, length);
        }

        static int IndexOf(string s, string find, int startIndex, CultureInfo ci, CompareMode mode)
        {
            if (mode == CompareMode.Binary)
                return s.IndexOf(find, startIndex, StringComparison.Ordinal);
            return ci.CompareInfo.IndexOf(s, find, startIndex, CompareOptions.IgnoreCase);
        }

        /// <summary>
        /// Replaces find by replacement count times (-1: all), starting at position start; as in
        /// Basic, the result begins at start.
        /// </summary>
        public static string Replace(string s, string find, string replacement, CultureInfo ci, int start, int count, CompareMode mode)
        {
            if (start < 1)
                throw new ArgumentOutOfRangeException("start");
            if (start > s.Length)
                return string.Empty;
            s = s.Substring(start - 1);
            if (string.IsNullOrEmpty(find) || count == 0)
                return s;
            StringBuilder sb = new StringBuilder();
            int pos = 0;
            int done = 0;
            while (count < 0 || done < count)
            {
                int i = IndexOf(s, find, pos, ci, mode);
                if (i < 0)
                    break;
                sb.Append(s, pos, i - pos);
                sb.Append(replacement);
                pos = i + find.Length;
                done++;
            }
            sb.Append(s, pos, s.Length - pos);
            return sb.ToString();
        }

        /// <summary>
        /// Position (from 1) of find in s; 0 when not found.
        /// </summary>
        public static int InStr(string s, string find, CultureInfo ci, CompareMode mode)
        {
            return InStr(1, s, find, ci, mode);
        }

        /// <summary>
        /// Position (from 1) of find in s, searching from position start; 0 when not found.
        /// </summary>
        public static int InStr(int start, string s, string find, CultureInfo ci, CompareMode mode)
        {
            if (start < 1)
                throw new ArgumentOutOfRangeException("start");
            if (start > s.Length)
                return 0;
            if (find.Length == 0)
                return start;
            return IndexOf(s, find, start - 1, ci, mode) + 1;
        }

        /// <summary>
        /// Position (from 1) of the last find in s at or before position start (-1: from the end);
        /// 0 when not found.
        /// </summary>
        public static int InStrRev(string s, string find, CultureInfo ci, int start, CompareMode mode)
        {
            if (start == 0 || start < -1)
                throw new ArgumentOutOfRangeException("start");
            if (start == -1 || start > s.Length)
                start = s.Length;
            if (find.Length == 0)
                return start;
            // the match must end at or before start
            int last = start - find.Length;
            for (int i = last; i >= 0; i--)
            {
                bool match = mode == CompareMode.Binary
                    ? string.CompareOrdinal(s, i, find, 0, find.Length) == 0
                    : ci.CompareInfo.Compare(s, i, find.Length, find, 0, find.Length, CompareOptions.IgnoreCase) == 0;
                if (match)
                    return i + 1;
            }
            return 0;
        }

        static NumberFormatInfo NumberFormat(CultureInfo ci, int digits, TriState useParens, TriState groupDigits, out bool parens)
        {
            NumberFormatInfo nfi = (NumberFormatInfo)ci.NumberFormat.Clone();
            if (digits >= 0)
            {
                nfi.NumberDecimalDigits = digits;
                nfi.CurrencyDecimalDigits = digits;
                nfi.PercentDecimalDigits = digits;
            }
            if (groupDigits == TriState.False)
            {
                nfi.NumberGroupSizes = new int[] { 0 };
                nfi.CurrencyGroupSizes = new int[] { 0 };
                nfi.PercentGroupSizes = new int[] { 0 };
            }
            parens = useParens == TriState.True;
            return nfi;
        }

        static string Format(object value, CultureInfo ci, string format, int digits, TriState leadingDigit, TriState useParens, TriState groupDigits)
        {
            if (!(value is double))
                return ScriptEngineContext.ValueToString(value, ci);
            double d = (double)value;
            bool parens;
            NumberFormatInfo nfi = NumberFormat(ci, digits, useParens, groupDigits, out parens);
            string s = Math.Abs(d).ToString(format, nfi);
            if (leadingDigit == TriState.False)
            {
                // "0.5" becomes ".5"
                int i = s.IndexOf("0" + nfi.NumberDecimalSeparator, StringComparison.Ordinal);
                if (i >= 0 && (i == 0 || !char.IsDigit(s[i - 1])))
                    s = s.Remove(i, 1);
            }
            // rounding may leave nothing to negate, e.g. -0.001 with no decimals
            bool negative = d < 0 && Math.Abs(d).ToString(format, nfi) != (0.0).ToString(format, nfi);
            if (!negative)
                return s;
            return parens ? "(" + s + ")" : nfi.NegativeSign + s;
        }

        /// <summary>
        /// Formats a number as currency; text and other values are returned as text.
        /// </summary>
        public static string FormatCurrency(object value, CultureInfo ci, int digits, TriState leadingDigit, TriState useParens, TriState groupDigits)
        {
            return Format(value, ci, "C", digits, leadingDigit, useParens, groupDigits);
        }

        /// <summary>
        /// Formats a number with grouping and decimals.
        /// </summary>
        public static string FormatNumber(object value, CultureInfo ci, int digits, TriState leadingDigit, TriState useParens, TriState groupDigits)
        {
            return Format(value, ci, "N", digits, leadingDigit, useParens, groupDigits);
        }

        /// <summary>
        /// Formats a number as a percentage (0.5 gives 50%).
        /// </summary>
        public static string FormatPercent(object value, CultureInfo ci, int digits, TriState leadingDigit, TriState useParens, TriState groupDigits)
        {
            return Format(value, ci, "P", digits, leadingDigit, useParens, groupDigits);
        }

        /// <summary>
        /// Formats a date in one of the named styles.
        /// </summary>
        public static string FormatDateTime(DateTime date, CultureInfo ci, DateFormatStyle style)
        {
            switch (style)
            {
                case DateFormatStyle.LongDate:
                    return date.ToString("D", ci);
                case DateFormatStyle.ShortDate:
                    return date.ToString("d", ci);
                case DateFormatStyle.LongTime:
                    return date.ToString("T", ci);
                case DateFormatStyle.ShortTime:
                    return date.ToString("HH:mm", ci);
                default:
                    return ScriptEngineContext.ValueToString(date, ci);
            }
        }
    }
}

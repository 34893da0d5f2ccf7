using System;
using System.ComponentModel;
using System.Globalization;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// The script's date functions. Intervals are named as in Basic: yyyy (year), q (quarter),
    /// m (month), y (day of year), d (day), w (weekday), ww (week), h (hour), n (minute), s (second).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DateFunctions
    {
        /// <summary>
        /// The day a week starts on; Default takes the culture's.
        /// </summary>
        public enum FirstDayOfWeek
        {
            /// <summary>The culture's first day.</summary>
            Default = 0,
            /// <summary>Sunday.</summary>
            Sunday = 1,
            /// <summary>Monday.</summary>
            Monday = 2,
            /// <summary>Tuesday.</summary>
            Tuesday = 3,
            /// <summary>Wednesday.</summary>
            Wednesday = 4,
            /// <summary>Thursday.</summary>
            Thursday = 5,
            /// <summary>Friday.</summary>
            Friday = 6,
            /// <summary>Saturday.</summary>
            Saturday = 7
        }

        /// <summary>
        /// The week counted as the first of a year; Default takes the culture's rule.
        /// </summary>
        public enum FirstWeekOfYear
        {
            /// <summary>The culture's rule.</summary>
            Default = 0,
            /// <summary>The week of January 1.</summary>
            Jan1 = 1,
            /// <summary>The first week with at least four days in the year.</summary>
            FirstFourDays = 2,
            /// <summary>The first full week.</summary>
            FirstFullWeek = 3
        }

        static DateTime ToDate(object value, CultureInfo ci)
        {
            DateTime dt;
            if (!ScriptEngineContext.TryToDateTime(value, ci, out dt))
                throw new ScriptException(Strings.ScriptEngineInvalidValueNotDateTime, ScriptEngine.FormatValue(value));
            return dt;
        }

        static DayOfWeek ToDayOfWeek(FirstDayOfWeek first, CultureInfo ci)
        {
            if (first == FirstDayOfWeek.Default)
                return ci.DateTimeFormat.FirstDayOfWeek;
            if (first < FirstDayOfWeek.Default || first > FirstDayOfWeek.Saturday)
                throw new ArgumentOutOfRangeException("first");
            return (DayOfWeek)((int)first - 1);
        }

        static CalendarWeekRule ToWeekRule(FirstWeekOfYear rule, CultureInfo ci)
        {
            switch (rule)
            {
                case FirstWeekOfYear.Jan1:
                    return CalendarWeekRule.FirstDay;
                case FirstWeekOfYear.FirstFourDays:
                    return CalendarWeekRule.FirstFourDayWeek;
                case FirstWeekOfYear.FirstFullWeek:
                    return CalendarWeekRule.FirstFullWeek;
                default:
                    return ci.DateTimeFormat.CalendarWeekRule;
            }
        }

        static string Interval(string interval)
        {
            return (interval ?? string.Empty).Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Adds number intervals to a date.
        /// </summary>
        public static DateTime DateAdd(string interval, double number, object date, CultureInfo ci)
        {
            DateTime dt = ToDate(date, ci);
            int n = (int)Math.Truncate(number);
            switch (Interval(interval))
            {
                case "yyyy":
                    return dt.AddYears(n);
                case "q":
                    return dt.AddMonths(n * 3);
                case "m":
                    return dt.AddMonths(n);
                case "y":
                case "d":
                case "w":
                    return dt.AddDays(n);
                case "ww":
                    return dt.AddDays(n * 7);
                case "h":
                    return dt.AddHours(n);
                case "n":
                    return dt.AddMinutes(n);
                case "s":
                    return dt.AddSeconds(n);
            }
            throw new ArgumentException(interval, "interval");
        }

        /// <summary>
        /// The number of interval boundaries between two dates (negative when date2 is earlier).
        /// </summary>
        public static long DateDiff(string interval, object date1, object date2, CultureInfo ci, FirstDayOfWeek firstDayOfWeek, FirstWeekOfYear firstWeekOfYear)
        {
            DateTime d1 = ToDate(date1, ci);
            DateTime d2 = ToDate(date2, ci);
            switch (Interval(interval))
            {
                case "yyyy":
                    return d2.Year - d1.Year;
                case "q":
                    return (d2.Year * 4 + (d2.Month - 1) / 3) - (d1.Year * 4 + (d1.Month - 1) / 3);
                case "m":
                    return (d2.Year * 12 + d2.Month) - (d1.Year * 12 + d1.Month);
                case "y":
                case "d":
                    return (long)(d2.Date - d1.Date).TotalDays;
                case "w":
                    return (long)(d2.Date - d1.Date).TotalDays / 7;
                case "ww":
                    {
                        // the number of first days of the week crossed
                        DayOfWeek first = ToDayOfWeek(firstDayOfWeek, ci);
                        DateTime w1 = d1.Date.AddDays(-(((int)d1.DayOfWeek - (int)first + 7) % 7));
                        DateTime w2 = d2.Date.AddDays(-(((int)d2.DayOfWeek - (int)first + 7) % 7));
                        return (long)(w2 - w1).TotalDays / 7;
                    }
                case "h":
                    return d2.Ticks / TimeSpan.TicksPerHour - d1.Ticks / TimeSpan.TicksPerHour;
                case "n":
                    return d2.Ticks / TimeSpan.TicksPerMinute - d1.Ticks / TimeSpan.TicksPerMinute;
                case "s":
                    return d2.Ticks / TimeSpan.TicksPerSecond - d1.Ticks / TimeSpan.TicksPerSecond;
            }
            throw new ArgumentException(interval, "interval");
        }

        /// <summary>
        /// A part of a date.
        /// </summary>
        public static int DatePart(string interval, object date, CultureInfo ci, FirstDayOfWeek firstDayOfWeek, FirstWeekOfYear firstWeekOfYear)
        {
            DateTime dt = ToDate(date, ci);
            switch (Interval(interval))
            {
                case "yyyy":
                    return dt.Year;
                case "q":
                    return (dt.Month - 1) / 3 + 1;
                case "m":
                    return dt.Month;
                case "y":
                    return dt.DayOfYear;
                case "d":
                    return dt.Day;
                case "w":
                    return Weekday(dt, ci, firstDayOfWeek);
                case "ww":
                    return ci.Calendar.GetWeekOfYear(dt, ToWeekRule(firstWeekOfYear, ci), ToDayOfWeek(firstDayOfWeek, ci));
                case "h":
                    return dt.Hour;
                case "n":
                    return dt.Minute;
                case "s":
                    return dt.Second;
            }
            throw new ArgumentException(interval, "interval");
        }

        /// <summary>
        /// A time of day; values out of range carry over, e.g. 90 minutes give 1:30.
        /// </summary>
        public static DateTime TimeSerial(int hour, int minute, int second)
        {
            return DateTime.FromOADate(0).AddHours(hour).AddMinutes(minute).AddSeconds(second);
        }

        /// <summary>
        /// The time of day given in a text.
        /// </summary>
        public static DateTime TimeValue(string s, CultureInfo ci)
        {
            DateTime dt = ToDate(s, ci);
            return DateTime.FromOADate(0).Add(dt.TimeOfDay);
        }

        /// <summary>
        /// The day of the week, 1 for the first day.
        /// </summary>
        public static int Weekday(DateTime date, CultureInfo ci, FirstDayOfWeek firstDayOfWeek)
        {
            DayOfWeek first = ToDayOfWeek(firstDayOfWeek, ci);
            return ((int)date.DayOfWeek - (int)first + 7) % 7 + 1;
        }

        /// <summary>
        /// The name of a day of the week given as 1 for the first day.
        /// </summary>
        public static string WeekdayName(int weekday, CultureInfo ci, bool abbreviate, FirstDayOfWeek firstDayOfWeek)
        {
            if (weekday < 1 || weekday > 7)
                throw new ArgumentOutOfRangeException("weekday");
            DayOfWeek day = (DayOfWeek)(((int)ToDayOfWeek(firstDayOfWeek, ci) + weekday - 1) % 7);
            return abbreviate ? ci.DateTimeFormat.GetAbbreviatedDayName(day) : ci.DateTimeFormat.GetDayName(day);
        }
    }
}

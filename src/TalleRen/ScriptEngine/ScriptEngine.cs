using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// The expression and script engine: parses text into expression trees and statement chains,
    /// keeps the script's variables, subs and functions, and supplies the conversions the nodes
    /// use while they evaluate.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ScriptEngine
    {
        ScriptEngineContext _context;
        bool _evaluateTags = true;
        int _resetCount;

        /// <summary>
        /// Variables of the script level (names are not case sensitive).
        /// </summary>
        readonly Dictionary<string, ValueHolder> _variables = new Dictionary<string, ValueHolder>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Subs and functions by name; those in _globalProcs come from global scripts.
        /// </summary>
        readonly Dictionary<string, CallStatement> _procs = new Dictionary<string, CallStatement>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<CallStatement> _globalProcs = new HashSet<CallStatement>();

        /// <summary>
        /// Holders declared with Const; assigning to them is refused by the parser.
        /// </summary>
        readonly HashSet<ValueHolder> _constants = new HashSet<ValueHolder>();

        /// <summary>
        /// Creates an engine with no context.
        /// </summary>
        public ScriptEngine()
        {
        }

        /// <summary>
        /// Gets or sets the context that resolves names the script does not declare.
        /// </summary>
        public ScriptEngineContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        /// <summary>
        /// Gets the culture used for conversions: the context's, else the current culture.
        /// </summary>
        public CultureInfo Culture
        {
            get { return _context != null ? _context.Culture : CultureInfo.CurrentCulture; }
        }

        /// <summary>
        /// Gets or sets whether names bound to <see cref="ScriptTag"/> objects give the tag's value.
        /// </summary>
        public bool EvaluateTags
        {
            get { return _evaluateTags; }
            set { _evaluateTags = value; }
        }

        #region Parsing

        /// <summary>
        /// Parses an expression; throws <see cref="ScriptException"/> on a syntax error.
        /// </summary>
        internal Expression ParseExpression(string text, ScriptEngineContext context, out bool dependOnTwoPassIdentifiers)
        {
            Parser parser = new Parser(this, context ?? _context, text, false);
            Expression expr = parser.ParseExpression();
            dependOnTwoPassIdentifiers = parser.DependOnTwoPassIdentifiers;
            return expr;
        }

        /// <summary>
        /// Parses a script into a chain of statements; subs and functions it defines are registered
        /// (as global ones when isGlobal is set). Throws <see cref="ScriptException"/> on a syntax error.
        /// </summary>
        internal Statement ParseStatement(string text, ScriptEngineContext context, bool isGlobal)
        {
            Parser parser = new Parser(this, context ?? _context, text, isGlobal);
            return parser.ParseScript();
        }

        #endregion

        #region Names

        /// <summary>
        /// Forgets all variables, constants, subs and functions.
        /// </summary>
        public void Reset()
        {
            _resetCount++;
            _variables.Clear();
            _procs.Clear();
            _globalProcs.Clear();
            _constants.Clear();
        }

        /// <summary>
        /// Counts the resets, so text parsed before one (bound to variables since forgotten) is not
        /// reused after it.
        /// </summary>
        internal int ResetCount
        {
            get { return _resetCount; }
        }

        /// <summary>
        /// Returns the names of the subs defined by global scripts (or by the other scripts).
        /// </summary>
        public string[] GetSubs(bool global)
        {
            return GetProcs(global, false);
        }

        /// <summary>
        /// Returns the names of the functions defined by global scripts (or by the other scripts).
        /// </summary>
        public string[] GetFunctions(bool global)
        {
            return GetProcs(global, true);
        }

        string[] GetProcs(bool global, bool functions)
        {
            List<string> list = new List<string>();
            foreach (CallStatement cs in _procs.Values)
            {
                if (_globalProcs.Contains(cs) == global && (cs is FunctionStatement) == functions)
                    list.Add(cs.Name);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Finds a script-level variable, constant, sub or function; null when there is none.
        /// </summary>
        internal object GetVariable(string name)
        {
            ValueHolder vh;
            if (_variables.TryGetValue(name, out vh))
                return vh;
            CallStatement cs;
            if (_procs.TryGetValue(name, out cs))
                return cs;
            return null;
        }

        internal ValueHolder AddVariable(string name)
        {
            ValueHolder vh = new ValueHolder();
            _variables[name] = vh;
            return vh;
        }

        internal void AddConstant(ValueHolder vh)
        {
            _constants.Add(vh);
        }

        internal bool IsConstant(object o)
        {
            ValueHolder vh = o as ValueHolder;
            return vh != null && _constants.Contains(vh);
        }

        internal void AddProc(CallStatement cs, bool global)
        {
            CallStatement old;
            if (_procs.TryGetValue(cs.Name, out old))
                _globalProcs.Remove(old);
            _procs[cs.Name] = cs;
            if (global)
                _globalProcs.Add(cs);
        }

        /// <summary>
        /// Gets the value of a name: subs and functions are called with the expression's arguments,
        /// anything else is read through <see cref="UserExpression.GetObjectValue()"/>.
        /// </summary>
        public object GetObjectValue(UserExpression expr)
        {
            CallStatement cs = expr.UserObject as CallStatement;
            if (cs == null)
                return expr.GetObjectValue();

            ArrayList parms = expr.parms;
            ArrayList args = (parms != null && parms.Count > 0 && parms[parms.Count - 1] is ArrayList) ? (ArrayList)parms[parms.Count - 1] : null;
            int count = args == null ? 0 : args.Count;
            if (count < cs.Targets.Count)
                throw new ScriptException(Strings.ScriptEngineExceptionMissingParameters, cs.Name);
            if (count > cs.Targets.Count)
                throw new ScriptException(Strings.ScriptEngineExceptionTooManyParameters, cs.Name);

            FunctionStatement fs = cs as FunctionStatement;
            if (fs != null)
                fs.Result.Value = null;
            cs.Invoke(this, parms);
            return fs != null ? fs.Result.Value : null;
        }

        /// <summary>
        /// Compares two identifiers the way the script does: ignoring case.
        /// </summary>
        public static int CompareIdent(string a, string b)
        {
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Conversions

        /// <summary>
        /// Converts a value to double; null and DBNull give 0, True gives -1.
        /// </summary>
        public double ToDbl(object o)
        {
            double d;
            if (!TryToDbl(o, true, out d))
                throw new ScriptException(Strings.ScriptEngineInvalidValueNotNumber, FormatValue(o));
            return d;
        }

        /// <summary>
        /// Converts a value to int, truncating the fraction.
        /// </summary>
        public int ToInt(object o)
        {
            return (int)ToDbl(o);
        }

        /// <summary>
        /// Converts a value to a date.
        /// </summary>
        public DateTime ToDateTime(object o)
        {
            DateTime dt;
            if (!TryToDateTime(o, out dt))
                throw new ScriptException(Strings.ScriptEngineInvalidValueNotDateTime, FormatValue(o));
            return dt;
        }

        /// <summary>
        /// Tries to convert a value to double with the engine's culture.
        /// </summary>
        public bool TryToDbl(object o, bool nullAsZero, out double d)
        {
            return TryToDbl(o, Culture, nullAsZero, out d);
        }

        /// <summary>
        /// Tries to convert a value to double: numbers, Booleans (True is -1), enums and numeric
        /// text in the given culture; null and DBNull give 0 only when nullAsZero is set.
        /// </summary>
        public static bool TryToDbl(object o, CultureInfo ci, bool nullAsZero, out double d)
        {
            d = 0;
            if (o == null || o is DBNull)
                return nullAsZero;
            if (o is double)
            {
                d = (double)o;
                return true;
            }
            if (o is bool)
            {
                d = (bool)o ? -1 : 0;
                return true;
            }
            if (o is string)
            {
                string s = ((string)o).Trim();
                if (s.Length == 0)
                    return false;
                if (s.Length > 2 && s[0] == '&' && (s[1] == 'H' || s[1] == 'h'))
                {
                    long l;
                    if (long.TryParse(s.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out l))
                    {
                        d = l;
                        return true;
                    }
                    return false;
                }
                return double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, ci, out d);
            }
            if (o is DateTime || o is char)
                return false;
            if (o is TimeSpan)
            {
                d = ((TimeSpan)o).TotalDays;
                return true;
            }
            if (o is Enum || o is IConvertible)
            {
                try
                {
                    d = Convert.ToDouble(o, ci);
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
        /// Tries to convert a value to a date with the engine's culture.
        /// </summary>
        public bool TryToDateTime(object o, out DateTime dt)
        {
            return ScriptEngineContext.TryToDateTime(o, Culture, out dt);
        }

        /// <summary>
        /// Converts a value to text with the engine's culture.
        /// </summary>
        public string ValueToString(object o)
        {
            return ScriptEngineContext.ValueToString(o, Culture);
        }

        /// <summary>
        /// Formats a value for an error message.
        /// </summary>
        public static string FormatValue(object o)
        {
            if (o == null || o is DBNull)
                return C1.Document.Strings.Null;
            return ScriptEngineContext.ValueToString(o, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Compares two values: null and DBNull sort first, numbers by value, dates by time, text
        /// with the engine's culture; a number and a numeric text compare as numbers.
        /// </summary>
        public int Compare(object a, object b)
        {
            bool na = a == null || a is DBNull;
            bool nb = b == null || b is DBNull;
            if (na || nb)
                return na == nb ? 0 : (na ? -1 : 1);

            if (a is DateTime || b is DateTime)
            {
                DateTime da, db;
                if (TryToDateTime(a, out da) && TryToDateTime(b, out db))
                    return DateTime.Compare(da, db);
            }
            else if (!(a is string && b is string))
            {
                double da, db;
                if (TryToDbl(a, false, out da) && TryToDbl(b, false, out db))
                    return da.CompareTo(db);
            }

            string sa = a as string;
            string sb = b as string;
            if (sa != null && sb != null)
                return Culture.CompareInfo.Compare(sa, sb, CompareOptions.None);

            if (a.GetType() == b.GetType() && a is IComparable)
                return ((IComparable)a).CompareTo(b);

            return Culture.CompareInfo.Compare(ValueToString(a), ValueToString(b), CompareOptions.None);
        }

        #endregion
    }
}

/*
 * Defines the tree nodes that evaluate script expressions: a base node that holds the owning
 * engine and a token and returns literal values, a prefix-operator node, and a function-call node
 * that dispatches on its token id to built-in math, text, date, conversion and matching functions.
 * Every node takes its conversions and culture from the engine in m_Script, and
 * PrepareForSecondPass walks the tree to point each node at a new engine. Function arguments stay
 * unevaluated until Parm computes them, so each read re-evaluates its argument and an unread
 * argument is never computed. Comparisons, predicates and CBOOL use -1 for true and 0 for false,
 * while LIKE and IN return bool values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Security.Permissions;
using TalleRen;
using TalleRen.ScriptEngine;
using C1.Document;


namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// Base class for report expression classes
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Expression
    {
        /// <summary>
        /// Script object that owns this expression.
        /// </summary>
        protected ScriptEngine m_Script;

        /// <summary>
        /// Current token.
        /// </summary>
        protected Token m_Token;

        /// <summary>
        /// Backing field for Text; it stays null until a caller assigns Text.
        /// </summary>
        private string m_Text;

        internal int Position;

        /// <summary>
        /// Constructor for nodes without a token. m_Token stays null, and the base Evaluate and
        /// ToString read it, so nodes built this way rely on their own Evaluate, as the constant -1
        /// node does.
        /// </summary>
        internal Expression(ScriptEngine node)
        {
            m_Script = node;
        }

        internal Expression(ScriptEngine node, Token tk)
        {
            m_Script = node;
            m_Token = tk;
        }

        /// <summary>
        /// Prepares this expression for the second evaluation pass.
        /// </summary>
        /// <param name="firstPassData">Data allocated in the first pass.</param>
        /// <param name="secondPassEngine">The engine associated with the second pass.</param>
        public virtual void PrepareForSecondPass(object firstPassData, ScriptEngine secondPassEngine)
        {
            // Only rebinds the engine; firstPassData is not used at this level. Subclasses forward
            // the call to their children before calling this, so one call on the root makes every
            // node evaluate, convert and format through secondPassEngine.
            m_Script = secondPassEngine;
        }

        /// <summary>
        /// Evaluates the expression.
        /// </summary>
        /// <returns>The value.</returns>
        public virtual object Evaluate()
        {
            // A plain Expression stands for a literal: its token's value is returned unchanged,
            // and any other token type throws.
            if (m_Token.TokenType != TKTYPE.LIT)
            {
                throw new ArgumentException(Strings.ScriptEngineExceptionBadExpression);
            }
            return m_Token.Value;
        }

        /// <summary>
        /// Gets a string that represents the expression.
        /// </summary>
        /// <returns>Literal.</returns>
        public override string ToString()
        {
            return m_Token.Value.ToString();
        }

        /// <summary>
        /// Gets the culture object used in the evaluation.
        /// </summary>
        public CultureInfo Culture { get { return m_Script.Culture; } }

        /// <summary>
        /// Gets or sets the source code for this expression.
        /// </summary>
        public string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }
}

/// <summary>
/// Applies a prefix operator, chosen by token id as +, - or NOT, to one operand subtree.
/// </summary>
internal class UnaryExpression : Expression
{
    internal Expression operand;

    internal UnaryExpression(ScriptEngine node, Token tk, Expression right) :
        base(node, tk)
    {
        operand = right;
    }

    /// <summary>
    /// Rebinds the operand subtree, then this node.
    /// </summary>
    public override void PrepareForSecondPass(object firstPassData, ScriptEngine secondPassEngine)
    {
        operand.PrepareForSecondPass(firstPassData, secondPassEngine);
        base.PrepareForSecondPass(firstPassData, secondPassEngine);
    }

    /// <summary>
    /// Evaluates the node.
    /// </summary>
    /// <returns>Result object.</returns>
    public override object Evaluate()
    {
        object right = operand.Evaluate();

        switch (m_Token.TokenID)
        {
            case TKID.ADD:
                // Unary plus still converts, so its result is a double even for an integer
                // operand.
                return m_Script.ToDbl(right);
            case TKID.SUBTRACT:
                return -m_Script.ToDbl(right);
            case TKID.NOT:
                // A bool operand, such as a LIKE or IN result, is negated logically. Any other
                // value is truncated to int and bit-complemented, which maps the -1/0 booleans
                // onto each other: NOT -1 is 0, NOT 0 is -1, and NOT 5 is -6.
                if (right is bool)
                {
                    return !(bool)right;
                }
                else
                {
                    return ~(int)m_Script.ToDbl(right);
                }
        }
        throw new ArgumentException(TalleRen.Strings.ScriptEngineExceptionBadExpression);
    }
}

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// Function-call node: the token selects the built-in function and parms holds its arguments in
    /// call order.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ParmExpression : Expression
    {
        /// <summary>
        /// Each entry is either an Expression, evaluated on every Parm call, or a plain value
        /// returned as is. It stays null when the node is built with the engine-only constructor.
        /// </summary>
        internal ArrayList parms;

        public ParmExpression(ScriptEngine script, Token tk, ArrayList parms) :
            base(script, tk)
        {
            this.parms = parms;
        }

        internal ParmExpression(ScriptEngine script) :
           base(script)
        {
        }

        /// <summary>
        /// Reports 0 when parms is null, so the arity switches in Evaluate treat a missing list as
        /// a call with no arguments.
        /// </summary>
        public int ParmCnt
        {
            get
            {
                if (parms != null)
                {
                    return parms.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns a parameter.
        /// </summary>
        /// <param name="i">Parameter index.</param>
        /// <returns>Value of the parameter.</returns>
        public object Parm(int i)
        {
            // Evaluates the argument again on each call, with no caching. A function that reads
            // the same index twice computes that expression twice, and an argument that is never
            // read is never computed. An index beyond the list throws from the ArrayList.
            object value = parms[i];
            Expression eval = value as Expression;
            if (eval != null)
            {
                return eval.Evaluate();
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Returns a parameter as string.
        /// </summary>
        /// <param name="i">Parameter index.</param>
        /// <returns>String value of the parameter.</returns>
        public string ParmStr(int i)
        {
            // The typed accessors evaluate argument i through Parm and convert it with the
            // matching engine method, so conversion rules and culture come from whichever engine
            // is currently bound.
            return m_Script.ValueToString(Parm(i));
        }

        /// <summary>
        /// Returns a parameter as date.
        /// </summary>
        /// <param name="i">Parameter index.</param>
        /// <returns>Date value of the parameter.</returns>
        public DateTime ParmDate(int i)
        {
            return m_Script.ToDateTime(Parm(i));
        }

        /// <summary>
        /// Returns a parameter as double.
        /// </summary>
        /// <param name="i">Parameter index.</param>
        /// <returns>Double value of the parameter.</returns>
        public double ParmDbl(int i)
        {
            return m_Script.ToDbl(Parm(i));
        }

        /// <summary>
        /// Returns argument i as a double when the engine converts it (called with its flag set to
        /// true). Otherwise it returns the original value unchanged, so the number formatters
        /// receive either a double or the raw value.
        /// </summary>
        public object ParmTryDbl(int i)
        {
            object p = this.Parm(i);
            double d;
            if (m_Script.TryToDbl(p, true, out d))
                return d;
            return p;
        }

        /// <summary>
        /// Returns a parameter as integer.
        /// </summary>
        /// <param name="i">Parameter index.</param>
        /// <returns>Integer value of the parameter.</returns>
        public int ParmInt(int i)
        {
            return m_Script.ToInt(Parm(i));
        }

        /// <summary>
        /// Prepares this expression for the second evaluation pass.
        /// </summary>
        /// <param name="firstPassData">Data allocated in the first pass.</param>
        /// <param name="secondPassEngine">The engine associated with the second pass.</param>
        public override void PrepareForSecondPass(object firstPassData, ScriptEngine secondPassEngine)
        {
            // Rebinds every argument that is an Expression; plain values hold no engine and are
            // skipped.
            if (parms != null)
            {
                for (int i = 0; i < parms.Count; i++)
                {
                    Expression exp = parms[i] as Expression;
                    if (exp != null)
                    {
                        exp.PrepareForSecondPass(firstPassData, secondPassEngine);
                    }
                }
            }
            base.PrepareForSecondPass(firstPassData, secondPassEngine);
        }

        /// <summary>
        /// Gets a string that represents the expression.
        /// </summary>
        /// <returns>String representation of the expression.</returns>
        public override string ToString()
        {
            // Writes the token value followed by the arguments in square brackets, separated by ",
            // ": a token value Left with arguments s and 3 gives Left[s, 3]. A call with no
            // arguments gives the token value alone.
            string ret = m_Token.Value.ToString();
            for (int i = 0; i < ParmCnt; i++)
            {
                ret += i == 0 ? "[" : ", ";
                ret += parms[i].ToString();
            }
            if (ParmCnt > 0)
            {
                ret += "]";
            }
            return ret;
        }

        /// <summary>
        /// Evaluates the expression.
        /// </summary>
        /// <returns>The value.</returns>
        public override object Evaluate()
        {
            // Dispatches on the function token, and each case reads only the arguments it needs.
            // Cases that accept several argument counts switch on ParmCnt and break when none
            // matches. That break falls through to the ArgumentException at the end, which any
            // unlisted token also reaches.
            switch (m_Token.TokenID)
            {
                // --- Math functions:

                case TKID.ABS:
                    return Math.Abs(ParmDbl(0));
                case TKID.ACOS:
                    return Math.Acos(ParmDbl(0));
                case TKID.ASC:
                    {
                        string s = ParmStr(0);
                        if (!string.IsNullOrEmpty(s))
                            return TextFunctions.Asc(s[0]);
                        else
                            throw new ArgumentException(Strings.ScriptEngineExceptionNonEmptyStringExpected);
                    }
                case TKID.ASIN:
                    return Math.Asin(ParmDbl(0));
                case TKID.ATN:
                    return Math.Atan(ParmDbl(0));
                case TKID.CBOOL:
                    // Script boolean: 0 stays 0, and any other number, including fractions such as
                    // 0.5, gives -1.
                    return ParmDbl(0) == 0 ? 0 : -1;
                case TKID.CBYTE:
                    // CBYTE, CINT and CLNG narrow the value, while CCUR, CDBL and CSNG all return
                    // the double unchanged.
                    return (byte)ParmDbl(0);
                case TKID.CCUR:
                    return ParmDbl(0);
                case TKID.CDATE:
                    return ParmDate(0);
                case TKID.CDBL:
                    return ParmDbl(0);
                case TKID.CINT:
                    return ParmInt(0);
                case TKID.CLNG:
                    return (long)ParmDbl(0);
                case TKID.CSNG:
                    return ParmDbl(0);
                case TKID.CSTR:
                    return ParmStr(0);
                case TKID.COS:
                    return Math.Cos(ParmDbl(0));
                case TKID.CHR:
                    return TextFunctions.Chr(ParmInt(0));
                case TKID.DATE:
                    // Today's local date with the time at midnight; NOW below keeps the time.
                    return DateTime.Now.Date;
                case TKID.DATEADD:
                    // Arguments are the interval string, the amount as a double and the date
                    // value, passed with the engine culture.
                    return DateFunctions.DateAdd(ParmStr(0), ParmDbl(1), Parm(2), Culture);
                case TKID.DATEDIFF:
                    // Takes three to five arguments. The optional fourth and fifth are integers
                    // cast to the first-day-of-week and first-week-of-year enums, and each takes
                    // its Default member when omitted.
                    switch (ParmCnt)
                    {
                        case 3:
                            return DateFunctions.DateDiff(ParmStr(0), Parm(1), Parm(2), Culture, DateFunctions.FirstDayOfWeek.Default, DateFunctions.FirstWeekOfYear.Default);
                        case 4:
                            return DateFunctions.DateDiff(ParmStr(0), Parm(1), Parm(2), Culture, (DateFunctions.FirstDayOfWeek)ParmInt(3), DateFunctions.FirstWeekOfYear.Default);
                        case 5:
                            return DateFunctions.DateDiff(ParmStr(0), Parm(1), Parm(2), Culture, (DateFunctions.FirstDayOfWeek)ParmInt(3), (DateFunctions.FirstWeekOfYear)ParmInt(4));
                    }
                    break;
                case TKID.DATEPART:
                    // Same layout as DATEDIFF with one fewer date argument, so it takes two to
                    // four arguments.
                    switch (ParmCnt)
                    {
                        case 2:
                            return DateFunctions.DatePart(ParmStr(0), Parm(1), Culture, DateFunctions.FirstDayOfWeek.Default, DateFunctions.FirstWeekOfYear.Default);
                        case 3:
                            return DateFunctions.DatePart(ParmStr(0), Parm(1), Culture, (DateFunctions.FirstDayOfWeek)ParmInt(2), DateFunctions.FirstWeekOfYear.Default);
                        case 4:
                            return DateFunctions.DatePart(ParmStr(0), Parm(1), Culture, (DateFunctions.FirstDayOfWeek)ParmInt(2), (DateFunctions.FirstWeekOfYear)ParmInt(3));
                    }
                    break;
                case TKID.DATESERIAL:
                    // Builds a date from year, month and day integers; values outside the DateTime
                    // ranges, such as month 13, throw from the constructor.
                    return new DateTime(ParmInt(0), ParmInt(1), ParmInt(2));
                case TKID.DATEFROMTICKS:
                    // The argument is a raw DateTime tick count, truncated to long.
                    return new DateTime((long)ParmDbl(0));
                case TKID.DATEVALUE:
                    // Same conversion as CDATE.
                    return ParmDate(0);
                case TKID.DAY:
                    // DAY, HOUR, MINUTE, MONTH, SECOND and YEAR convert the argument to a date
                    // through the engine and read one component.
                    return ParmDate(0).Day;
                case TKID.EXP:
                    return Math.Exp(ParmDbl(0));
                case TKID.FIX:
                    // FIX, INPUTBOX, MSGBOX and OCT are recognised tokens that throw
                    // NotSupportedException.
                    throw new System.NotSupportedException();
                case TKID.FORMAT:
                    // With one argument the value is formatted with an empty format string. With
                    // two to four, argument 1 is used as the format string and argument 0 as the
                    // value.
                    switch (ParmCnt)
                    {
                        case 1:
                            return C1.Document.Utils.FormatValueTalleRen(string.Empty, m_Script.Culture, this.Parm(0));
                        case 2:
                            return C1.Document.Utils.FormatValueTalleRen(ParmStr(1), m_Script.Culture, this.Parm(0));
                        case 3:
                            return C1.Document.Utils.FormatValueTalleRen(ParmStr(1), m_Script.Culture, this.Parm(0));
                        case 4:
                            return C1.Document.Utils.FormatValueTalleRen(ParmStr(1), m_Script.Culture, this.Parm(0));
                    }
                    break;
                case TKID.FORMATCURRENCY:
                    // Takes value, digit count (0 when omitted), then up to three integers cast to
                    // TriState, each UseDefault when omitted. FORMATNUMBER and FORMATPERCENT below
                    // use the same layout.
                    switch (ParmCnt)
                    {
                        case 1:
                            return TextFunctions.FormatCurrency(ParmTryDbl(0), Culture, 0, TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault);
                        case 2:
                            return TextFunctions.FormatCurrency(ParmTryDbl(0), Culture, ParmInt(1), TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault);
                        case 3:
                            return TextFunctions.FormatCurrency(ParmTryDbl(0), Culture, ParmInt(1), (TextFunctions.TriState)ParmInt(2), TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault);
                        case 4:
                            return TextFunctions.FormatCurrency(ParmTryDbl(0), Culture, ParmInt(1), (TextFunctions.TriState)ParmInt(2), (TextFunctions.TriState)ParmInt(3), TextFunctions.TriState.UseDefault);
                        case 5:
                            return TextFunctions.FormatCurrency(ParmTryDbl(0), Culture, ParmInt(1), (TextFunctions.TriState)ParmInt(2), (TextFunctions.TriState)ParmInt(3), (TextFunctions.TriState)ParmInt(4));
                    }
                    break;
                case TKID.FORMATDATETIME:
                    // The optional second argument is an integer cast to the date format style,
                    // GeneralDate when omitted.
                    switch (ParmCnt)
                    {
                        case 1:
                            return TextFunctions.FormatDateTime(ParmDate(0), Culture, TextFunctions.DateFormatStyle.GeneralDate);
                        case 2:
                            return TextFunctions.FormatDateTime(ParmDate(0), Culture, (TextFunctions.DateFormatStyle)ParmInt(1));
                    }
                    break;
                case TKID.FORMATNUMBER:
                    switch (ParmCnt)
                    {
                        case 1:
                            return TextFunctions.FormatNumber(ParmTryDbl(0), Culture, 0, TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault);
                        case 2:
                            return TextFunctions.FormatNumber(ParmTryDbl(0), Culture, ParmInt(1), TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault);
                        case 3:
                            return TextFunctions.FormatNumber(ParmTryDbl(0), Culture, ParmInt(1), (TextFunctions.TriState)ParmInt(2), TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault);
                        case 4:
                            return TextFunctions.FormatNumber(ParmTryDbl(0), Culture, ParmInt(1), (TextFunctions.TriState)ParmInt(2), (TextFunctions.TriState)ParmInt(3), TextFunctions.TriState.UseDefault);
                        case 5:
                            return TextFunctions.FormatNumber(ParmTryDbl(0), Culture, ParmInt(1), (TextFunctions.TriState)ParmInt(2), (TextFunctions.TriState)ParmInt(3), (TextFunctions.TriState)ParmInt(4));
                    }
                    break;
                case TKID.FORMATPERCENT:
                    switch (ParmCnt)
                    {
                        case 1:
                            return TextFunctions.FormatPercent(ParmTryDbl(0), Culture, 0, TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault);
                        case 2:
                            return TextFunctions.FormatPercent(ParmTryDbl(0), Culture, ParmInt(1), TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault);
                        case 3:
                            return TextFunctions.FormatPercent(ParmTryDbl(0), Culture, ParmInt(1), (TextFunctions.TriState)ParmInt(2), TextFunctions.TriState.UseDefault, TextFunctions.TriState.UseDefault);
                        case 4:
                            return TextFunctions.FormatPercent(ParmTryDbl(0), Culture, ParmInt(1), (TextFunctions.TriState)ParmInt(2), (TextFunctions.TriState)ParmInt(3), TextFunctions.TriState.UseDefault);
                        case 5:
                            return TextFunctions.FormatPercent(ParmTryDbl(0), Culture, ParmInt(1), (TextFunctions.TriState)ParmInt(2), (TextFunctions.TriState)ParmInt(3), (TextFunctions.TriState)ParmInt(4));
                    }
                    break;
                case TKID.HEX:
                    // Truncates to an unsigned integer and prints uppercase hexadecimal digits:
                    // 255 and 255.9 both give FF.
                    return ((ulong)ParmDbl(0)).ToString("X");
                case TKID.HOUR:
                    return ParmDate(0).Hour;
                case TKID.IIF:
                    // Only the chosen branch is evaluated, because Parm evaluates on demand. A
                    // zero condition returns argument 2 and anything else argument 1, so IIF(0, a,
                    // b) never computes a.
                    if (ParmInt(0) == 0)
                        return Parm(2);
                    else
                        return Parm(1);
                case TKID.INPUTBOX:
                    throw new System.NotSupportedException();
                case TKID.INSTR:
                    // With two arguments they are the text and the search string. With three or
                    // four, a leading integer start position comes first, and the optional fourth
                    // selects the compare mode, Binary by default.
                    switch (ParmCnt)
                    {
                        case 2:
                            return TextFunctions.InStr(ParmStr(0), ParmStr(1), Culture, TextFunctions.CompareMode.Binary);
                        case 3:
                            return TextFunctions.InStr(ParmInt(0), ParmStr(1), ParmStr(2), Culture, TextFunctions.CompareMode.Binary);
                        case 4:
                            return TextFunctions.InStr(ParmInt(0), ParmStr(1), ParmStr(2), Culture, (TextFunctions.CompareMode)ParmInt(3));
                    }
                    break;
                case TKID.INSTRREV:
                    // Takes text and search string, then an optional start (-1 when omitted) and
                    // an optional compare mode (Binary when omitted).
                    switch (ParmCnt)
                    {
                        case 2:
                            return TextFunctions.InStrRev(ParmStr(0), ParmStr(1), Culture, -1, TextFunctions.CompareMode.Binary);
                        case 3:
                            return TextFunctions.InStrRev(ParmStr(0), ParmStr(1), Culture, ParmInt(2), TextFunctions.CompareMode.Binary);
                        case 4:
                            return TextFunctions.InStrRev(ParmStr(0), ParmStr(1), Culture, ParmInt(2), (TextFunctions.CompareMode)ParmInt(3));
                    }
                    break;
                case TKID.INT:
                    // Floors toward negative infinity: 2.7 gives 2 and -2.5 gives -3.
                    return Math.Floor(ParmDbl(0));
                case TKID.ISDATE:
                    DateTime d;
                    // The IS predicates return script booleans; ISEMPTY and ISNULL run the same
                    // null test.
                    return m_Script.TryToDateTime(Parm(0), out d) ? -1 : 0;
                case TKID.ISEMPTY:
                    return C1.Document.Utils.IsNull(Parm(0)) ? -1 : 0;
                case TKID.ISNULL:
                    return C1.Document.Utils.IsNull(Parm(0)) ? -1 : 0;
                case TKID.ISNUMERIC:
                    double v;
                    return m_Script.TryToDbl(Parm(0), false, out v) ? -1 : 0;
                case TKID.ISOBJECT:
                    // Value types give 0 and everything else gives -1, including strings and null,
                    // since null is not a ValueType.
                    return Parm(0) is ValueType ? 0 : -1;
                case TKID.LCASE:
                    // LCASE and UCASE use the engine culture, while LTRIM, RTRIM and TRIM strip
                    // white space with the standard .NET rules.
                    return ParmStr(0).ToLower(m_Script.Culture);
                case TKID.LEFT:
                    return TextFunctions.Left(ParmStr(0), ParmInt(1));
                case TKID.LEN:
                    // Length of the engine's text form of the value.
                    return ParmStr(0).Length;
                case TKID.LOG:
                    return Math.Log(ParmDbl(0));
                case TKID.LTRIM:
                    return ParmStr(0).TrimStart();
                case TKID.MID:
                    switch (ParmCnt)
                    {
                        case 2:
                            // Takes text and start, plus an optional length, and passes them on to
                            // the text helper.
                            return TextFunctions.Mid(ParmStr(0), ParmInt(1));
                        case 3:
                            return TextFunctions.Mid(ParmStr(0), ParmInt(1), ParmInt(2));
                    }
                    break;
                case TKID.MINUTE:
                    return ParmDate(0).Minute;
                case TKID.MONTH:
                    return ParmDate(0).Month;
                case TKID.MONTHNAME:
                    switch (ParmCnt)
                    {
                        case 1:
                            return Culture.DateTimeFormat.GetMonthName(ParmInt(0));
                        case 2:
                            if (ParmDbl(1) != 0)
                                return Culture.DateTimeFormat.GetAbbreviatedMonthName(ParmInt(0));
                            else
                                return Culture.DateTimeFormat.GetMonthName(ParmInt(0));
                    }
                    break;
                case TKID.MSGBOX:
                    throw new System.NotSupportedException();
                case TKID.NOW:
                    return DateTime.Now;
                case TKID.OCT:
                    throw new System.NotSupportedException();
                case TKID.PI:
                    return Math.PI;
                case TKID.REPLACE:
                    switch (ParmCnt)
                    {
                        case 3:
                            // Takes text, find and replacement, then an optional start (1 when
                            // omitted), count (-1 when omitted) and compare mode (Binary when
                            // omitted).
                            return TextFunctions.Replace(ParmStr(0), ParmStr(1), ParmStr(2), Culture, 1, -1, TextFunctions.CompareMode.Binary);
                        case 4:
                            return TextFunctions.Replace(ParmStr(0), ParmStr(1), ParmStr(2), Culture, ParmInt(3), -1, TextFunctions.CompareMode.Binary);
                        case 5:
                            return TextFunctions.Replace(ParmStr(0), ParmStr(1), ParmStr(2), Culture, ParmInt(3), ParmInt(4), TextFunctions.CompareMode.Binary);
                        case 6:
                            return TextFunctions.Replace(ParmStr(0), ParmStr(1), ParmStr(2), Culture, ParmInt(3), ParmInt(4), (TextFunctions.CompareMode)ParmInt(5));
                    }
                    break;
                case TKID.RGB:
                    // Each component is converted to int and narrowed to byte before the color
                    // helper packs the three.
                    return C1.Interop.C1Colors.ToOle((byte)ParmInt(0), (byte)ParmInt(1), (byte)ParmInt(2));
                case TKID.ARGB:
                    // One argument returns the integer unchanged as the color, three behave like
                    // RGB, and four pass all four bytes to FromArgb in call order.
                    switch (ParmCnt)
                    {
                        case 1:
                            return ParmInt(0);
                        case 3:
                            return C1.Interop.C1Colors.ToOle((byte)ParmInt(0), (byte)ParmInt(1), (byte)ParmInt(2));
                        case 4:
                            return C1.Interop.C1Colors.FromArgb((byte)ParmInt(0), (byte)ParmInt(1), (byte)ParmInt(2), (byte)ParmInt(3));
                    }
                    break;
                case TKID.RIGHT:
                    return TextFunctions.Right(ParmStr(0), ParmInt(1));
                case TKID.RND:
                    // A new Random is created on each call. With no argument it uses the default
                    // seed; with one argument the truncated value is the seed, so the same seed
                    // returns the same number each time.
                    switch (ParmCnt)
                    {
                        case 0:
                            return new Random().NextDouble();
                        case 1:
                            return new Random((int)ParmDbl(0)).NextDouble();
                    }
                    break;
                case TKID.ROUND:
                    switch (ParmCnt)
                    {
                        case 1:
                            // Math.Round without a midpoint mode rounds halves to even, so
                            // ROUND(2.5) gives 2 and ROUND(3.5) gives 4. The optional second
                            // argument is the number of decimals.
                            return System.Math.Round(ParmDbl(0), 0);
                        case 2:
                            return System.Math.Round(ParmDbl(0), ParmInt(1));
                    }
                    break;
                case TKID.RTRIM:
                    return ParmStr(0).TrimEnd();
                case TKID.SECOND:
                    return ParmDate(0).Second;
                case TKID.SGN:
                case TKID.SIGN:
                    // SGN and SIGN both return -1, 0 or 1 as an int.
                    return Math.Sign(ParmDbl(0));
                case TKID.SIN:
                    return Math.Sin(ParmDbl(0));
                case TKID.SPACE:
                    // A negative count throws from the string constructor.
                    return new string(' ', ParmInt(0));
                case TKID.SQR:
                    return System.Math.Sqrt(ParmDbl(0));
                case TKID.STRCOMP:
                    switch (ParmCnt)
                    {
                        case 2:
                            // Compares ordinally by default, and a nonzero third argument switches
                            // to the engine culture's compare. The raw comparison result is
                            // returned, so callers should test only its sign.
                            return string.Compare(ParmStr(0), ParmStr(1), StringComparison.Ordinal);
                        case 3:
                            return ParmInt(2) == 0 ? string.Compare(ParmStr(0), ParmStr(1), StringComparison.Ordinal) : Culture.CompareInfo.Compare(ParmStr(0), ParmStr(1));
                    }
                    break;
                case TKID.STRING:
                    // Repeats the first character of argument 1, argument 0 times: STRING(3, "ab")
                    // gives "aaa". An empty second argument has no first character and throws.
                    return new string(ParmStr(1)[0], ParmInt(0));
                case TKID.TAN:
                    return Math.Tan(ParmDbl(0));
                case TKID.TIME:
                    // Returns a TimeSpan for the current local time of day, not a DateTime.
                    return DateTime.Now.TimeOfDay;
                case TKID.TIMER:
                    // Seconds since local midnight, with fractions. Ticks modulo the 864000000000
                    // ticks in a day give the time of day, and dividing by 10000000 ticks per
                    // second converts it, so 12:00:00.5 gives 43200.5.
                    return ((double)(DateTime.Now.Ticks % 864000000000) / 10000000);
                case TKID.TIMESERIAL:
                    return DateFunctions.TimeSerial(ParmInt(0), ParmInt(1), ParmInt(2));
                case TKID.TIMEVALUE:
                    return DateFunctions.TimeValue(ParmStr(0), Culture);
                case TKID.TRIM:
                    return ParmStr(0).Trim();
                case TKID.TYPENAME:
                    // Full .NET type name of the evaluated argument, such as System.String.
                    return this.Parm(0).GetType().ToString();
                case TKID.UCASE:
                    return ParmStr(0).ToUpper(m_Script.Culture);
                case TKID.VARTYPE:
                    // Maps the argument's runtime TypeCode to a VarType code returned as an int.
                    // Signed and unsigned types of one width share a code, null and DBNull give
                    // VT_NULL, and any other class gives VT_DISPATCH.
                    object param = this.Parm(0);
                    if (param != null)
                    {
                        switch (Type.GetTypeCode(param.GetType()))
                        {
                            case TypeCode.Int16:
                            case TypeCode.UInt16:
                            case TypeCode.Int32:
                            case TypeCode.UInt32:
                                return (int)VarType.VT_I4;
                            case TypeCode.Int64:
                            case TypeCode.UInt64:
                                return (int)VarType.VT_I8;
                            case TypeCode.Boolean:
                                return (int)VarType.VT_BOOL;
                            case TypeCode.SByte:
                            case TypeCode.Byte:
                                return (int)VarType.VT_UI1;
                            case TypeCode.Char:
                            case TypeCode.String:
                                return (int)VarType.VT_BSTR;
                            case TypeCode.DateTime:
                                return (int)VarType.VT_DATE;
                            case TypeCode.DBNull:
                                return (int)VarType.VT_NULL;
                            case TypeCode.Decimal:
                                return (int)VarType.VT_CY;
                            case TypeCode.Double:
                                return (int)VarType.VT_R8;
                            case TypeCode.Single:
                                return (int)VarType.VT_R4;
                            case TypeCode.Empty:
                                return (int)VarType.VT_NULL;
                            case TypeCode.Object:
                                return (int)VarType.VT_DISPATCH;
                        }
                    }
                    return (int)VarType.VT_NULL;
                case TKID.WEEKDAY:
                    // The optional second argument is cast to the first-day-of-week enum, Default
                    // when omitted.
                    switch (ParmCnt)
                    {
                        case 1:
                            return DateFunctions.Weekday(ParmDate(0), Culture, DateFunctions.FirstDayOfWeek.Default);
                        case 2:
                            return DateFunctions.Weekday(ParmDate(0), Culture, (DateFunctions.FirstDayOfWeek)ParmInt(1));
                    }
                    break;
                case TKID.WEEKDAYNAME:
                    // Takes the weekday number, then an optional number reduced to a bool (nonzero
                    // is true), then an optional first-day-of-week integer.
                    switch (ParmCnt)
                    {
                        case 1:
                            return DateFunctions.WeekdayName(ParmInt(0), Culture, false, DateFunctions.FirstDayOfWeek.Default);
                        case 2:
                            return DateFunctions.WeekdayName(ParmInt(0), Culture, ParmDbl(1) != 0, DateFunctions.FirstDayOfWeek.Default);
                        case 3:
                            return DateFunctions.WeekdayName(ParmInt(0), Culture, ParmDbl(1) != 0, (DateFunctions.FirstDayOfWeek)ParmInt(2));
                    }
                    break;
                case TKID.YEAR:
                    return ParmDate(0).Year;

                // --- Invariant culture functions:

                case TKID.CBOOLINVARIANT:
                    {
                        // The invariant variants parse with the invariant culture instead of the
                        // engine culture. When conversion fails they throw an Exception whose
                        // message includes the formatted value.
                        object p = this.Parm(0);
                        double n;
                        if (!ScriptEngine.TryToDbl(p, CultureInfo.InvariantCulture, true, out n))
                        {
                            throw new Exception(string.Format(Strings.ScriptEngineInvalidValueNotBool, ScriptEngine.FormatValue(p)));
                        }
                        // Same mapping as CBOOL: 0 gives 0 and any other number gives -1.
                        return (n == 0 ? 0 : -1);
                    }

                case TKID.CBYTEINVARIANT:
                case TKID.CCURINVARIANT:
                case TKID.CDBLINVARIANT:
                case TKID.CINTINVARIANT:
                case TKID.CLNGINVARIANT:
                case TKID.CSNGINVARIANT:
                    {
                        object p = this.Parm(0);
                        double n;
                        if (!ScriptEngine.TryToDbl(p, CultureInfo.InvariantCulture, true, out n))
                        {
                            throw new Exception(string.Format(Strings.ScriptEngineInvalidValueNotNumber, ScriptEngine.FormatValue(p)));
                        }
                        // All six tokens share the parse above. Only the byte, int and long
                        // variants narrow the double; the currency, double and single variants
                        // return it as is.
                        switch (m_Token.TokenID)
                        {
                            case TKID.CBYTEINVARIANT:
                                return (byte)n;
                            case TKID.CINTINVARIANT:
                                return (int)n;
                            case TKID.CLNGINVARIANT:
                                return (long)n;
                            default:
                                return n;
                        }
                    }
                case TKID.CDATEINVARIANT:
                    {
                        object p = this.Parm(0);
                        DateTime dt;
                        // Parsed with the invariant culture through the context's static helper,
                        // independent of the engine culture.
                        if (!ScriptEngineContext.TryToDateTime(p, CultureInfo.InvariantCulture, out dt))
                        {
                            throw new Exception(string.Format(Strings.ScriptEngineInvalidValueNotDateTime, ScriptEngine.FormatValue(p)));
                        }
                        return dt;
                    }
                case TKID.CSTRINVARIANT:
                    // Text form with the invariant culture, so number and date formatting do not
                    // follow the engine culture.
                    return ScriptEngineContext.ValueToString(this.Parm(0), CultureInfo.InvariantCulture);
                case TKID.LIKE:
                    // Only a % at the very start or end of the pattern is special. A leading %
                    // makes the rest a suffix test, a trailing % a prefix test, both together a
                    // substring test, and neither an exact equality. Every other character,
                    // including an inner %, matches literally: %ab% matches cabd, and ab% matches
                    // abc. The result is a bool, not -1/0.
                    string sLike = ParmStr(0);
                    string sPattern = ParmStr(1);
                    bool bEnds = sPattern.StartsWith("%");
                    if (bEnds)
                        sPattern = sPattern.Remove(0, 1);
                    bool bBegin = sPattern.EndsWith("%");
                    if (bBegin)
                        sPattern = sPattern.Remove(sPattern.Length - 1, 1);
                    if (bEnds && bBegin)
                        return (sLike.Contains(sPattern));
                    else if (bEnds)
                        return (sLike.EndsWith(sPattern));
                    else if (bBegin)
                        return (sLike.StartsWith(sPattern));
                    else
                        return (sPattern == sLike);

                // -- Special function
                case TKID.IN:
                    // Compares argument 0 with each later argument through the engine's Compare,
                    // and searches an array argument element by element along its first dimension.
                    // It returns true at the first match and leaves later arguments unevaluated.
                    // It returns false when nothing matches or there is only one argument.
                    object find = Parm(0);
                    for (int i = 1; i < ParmCnt; i++)
                    {
                        object testit = Parm(i);
                        Array al = testit as System.Array;
                        if (al != null)
                        {
                            int inTotal = al.GetLength(0);
                            for (int j = 0; j < inTotal; j++)
                            {
                                if (m_Script.Compare(find, al.GetValue(j)) == 0)
                                    return true;
                            }
                        }
                        else if (m_Script.Compare(find, testit) == 0)
                            return true;
                    }
                    return false;
            }
            // Reached by unknown tokens and by arity switches with no matching count.
            throw new ArgumentException(Strings.ScriptEngineExceptionBadExpression);
        }
    }

    /// <summary>
    /// Integer codes that VARTYPE returns for each runtime type category.
    /// </summary>
    enum VarType
    {
        VT_I4 = 2,
        VT_I8 = 3,
        VT_BOOL = 11,
        VT_UI1 = 17,
        VT_R8 = 5,
        VT_R4 = 4,
        VT_DISPATCH = 9,
        VT_NULL = 1,
        VT_CY = 6,
        VT_DATE = 7,
        VT_BSTR = 8
    }
}

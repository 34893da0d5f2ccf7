using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// Kind of a script token.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum TKTYPE
    {
        /// <summary>A literal value: number, string, date, True, False, Null.</summary>
        LIT,
        /// <summary>An operator.</summary>
        OPER,
        /// <summary>A built-in function.</summary>
        FUNC,
        /// <summary>A name (plain or [bracketed]).</summary>
        IDENT,
        /// <summary>A statement keyword.</summary>
        KEYWORD,
        /// <summary>Punctuation: parentheses, comma, dot.</summary>
        PUNCT,
        /// <summary>End of a statement (new line or ':').</summary>
        EOL,
        /// <summary>End of the text.</summary>
        END
    }

    /// <summary>
    /// Identifies operators, built-in functions, keywords and punctuation.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum TKID
    {
        NONE,

        // operators
        ADD, SUBTRACT, NOT, AND, OR, GT, LT, GE, LE, EQ, NE, CONCAT, MUL, DIV, DIVINT, MOD, POW, LIKE, IN,

        // built-in functions
        ABS, ACOS, ASC, ASIN, ATN, CBOOL, CBYTE, CCUR, CDATE, CDBL, CINT, CLNG, CSNG, CSTR, COS, CHR,
        DATE, DATEADD, DATEDIFF, DATEPART, DATESERIAL, DATEFROMTICKS, DATEVALUE, DAY, EXP, FIX, FORMAT,
        FORMATCURRENCY, FORMATDATETIME, FORMATNUMBER, FORMATPERCENT, HEX, HOUR, IIF, INPUTBOX, INSTR, INSTRREV,
        INT, ISDATE, ISEMPTY, ISNULL, ISNUMERIC, ISOBJECT, LCASE, LEFT, LEN, LOG, LTRIM, MID, MINUTE, MONTH,
        MONTHNAME, MSGBOX, NOW, OCT, PI, REPLACE, RGB, ARGB, RIGHT, RND, ROUND, RTRIM, SECOND, SGN, SIGN, SIN,
        SPACE, SQR, STRCOMP, STRING, TAN, TIME, TIMER, TIMESERIAL, TIMEVALUE, TRIM, TYPENAME, UCASE, VARTYPE,
        WEEKDAY, WEEKDAYNAME, YEAR,
        CBOOLINVARIANT, CBYTEINVARIANT, CCURINVARIANT, CDATEINVARIANT, CDBLINVARIANT, CINTINVARIANT,
        CLNGINVARIANT, CSNGINVARIANT, CSTRINVARIANT,

        // statement keywords
        DIM, CONST, IF, THEN, ELSE, ELSEIF, END, WHILE, WEND, FOR, TO, STEP, NEXT, SUB, FUNCTION, CALL,
        BYVAL, BYREF,

        // punctuation
        LPAREN, RPAREN, COMMA, DOT
    }

    /// <summary>
    /// A token of a script: its kind, its identity, its value and where it stands in the text.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Token
    {
        internal TKTYPE TokenType;
        internal TKID TokenID;
        internal object Value;

        /// <summary>
        /// For a name, the object it stands for (a variable holder, a field, a report object, a
        /// sub or function); replaced by the prepared value before a second pass.
        /// </summary>
        internal object tokenParam;

        internal int Line;
        internal int Column;

        /// <summary>
        /// Offset of the token in the text.
        /// </summary>
        internal int Position;

        internal Token(TKTYPE type, TKID id, object value, int line, int column, int position)
        {
            TokenType = type;
            TokenID = id;
            Value = value;
            Line = line;
            Column = column;
            Position = position;
        }

        /// <summary>
        /// Makes a new token with the same content, so each node keeps a token of its own.
        /// </summary>
        internal Token Clone()
        {
            return new Token(TokenType, TokenID, Value, Line, Column, Position);
        }

        /// <summary>
        /// Gets the text of the token as shown in error messages.
        /// </summary>
        public override string ToString()
        {
            return Value == null ? string.Empty : Value.ToString();
        }
    }
}

/*
 * Turns script text into a flat list of tokens, each tagged with a 1-based line and column and its
 * index in the text. Tokenize walks the text once with _pos as the cursor and picks a reader by
 * the current character. Each reader advances _pos and appends through Add, while _line and
 * _lineStart follow line breaks so tokens and errors report their position. Line breaks and ':'
 * become EOL tokens, folded so that none is doubled or leads the list, and the list always ends
 * with one END. Keywords, built-in functions and word operators are recognised through a static
 * case-insensitive table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// Splits script text into tokens: literals (numbers, &amp;H hex, "strings", #dates#, True,
    /// False, Null), names (plain or [bracketed]), built-in function names, keywords, operators
    /// and punctuation. New lines and ':' end statements, ' and Rem start comments, " _" at the
    /// end of a line continues it.
    /// </summary>
    internal class Lexer
    {
        /// <summary>
        /// Shared by every Lexer and built once; it maps a word, in any letter case, to its TKID.
        /// </summary>
        static readonly Dictionary<string, TKID> s_words = CreateWords();

        readonly string _text;
        /// <summary>
        /// Cursor into _text; every reader leaves it just past what it consumed.
        /// </summary>
        int _pos;
        int _line = 1;
        /// <summary>
        /// Index of the first character of the current line; a column is start - _lineStart + 1.
        /// </summary>
        int _lineStart;
        readonly List<Token> _tokens = new List<Token>();

        internal Lexer(string text)
        {
            // A null text lexes like an empty one, giving only the END token.
            _text = text ?? string.Empty;
        }

        /// <summary>
        /// Depends on the order of TKID: every id from ABS to CSTRINVARIANT is a function and every
        /// id from DIM to BYREF is a keyword, each spelled as its enum member name. Renaming or
        /// moving a member changes the script language.
        /// </summary>
        static Dictionary<string, TKID> CreateWords()
        {
            Dictionary<string, TKID> words = new Dictionary<string, TKID>(StringComparer.OrdinalIgnoreCase);
            // every built-in function is called by the name of its id
            for (TKID id = TKID.ABS; id <= TKID.CSTRINVARIANT; id++)
                words[id.ToString()] = id;
            for (TKID id = TKID.DIM; id <= TKID.BYREF; id++)
                words[id.ToString()] = id;
            // Word operators lie outside both ranges, so they are added by hand.
            words["And"] = TKID.AND;
            words["Or"] = TKID.OR;
            words["Not"] = TKID.NOT;
            words["Mod"] = TKID.MOD;
            words["Like"] = TKID.LIKE;
            words["In"] = TKID.IN;
            return words;
        }

        /// <summary>
        /// Must use the same ranges as CreateWords; any other id found in the table is an operator.
        /// </summary>
        static TKTYPE TypeOf(TKID id)
        {
            if (id >= TKID.ABS && id <= TKID.CSTRINVARIANT)
                return TKTYPE.FUNC;
            if (id >= TKID.DIM && id <= TKID.BYREF)
                return TKTYPE.KEYWORD;
            return TKTYPE.OPER;
        }

        /// <summary>
        /// For example, if the current line starts at index 20 and the fault is at index 23, the
        /// reported column is 4.
        /// </summary>
        ScriptException Error(string message, string near, int position)
        {
            return new ScriptException(message, near, _line, position - _lineStart + 1);
        }

        void Add(TKTYPE type, TKID id, object value, int start)
        {
            _tokens.Add(new Token(type, id, value, _line, start - _lineStart + 1, start));
        }

        /// <summary>
        /// An EOL is added only after a token that is not an EOL, so "a\n\n:b" gives IDENT EOL
        /// IDENT.
        /// </summary>
        void NewLine(int start)
        {
            // consecutive line ends give one end of statement
            if (_tokens.Count > 0 && _tokens[_tokens.Count - 1].TokenType != TKTYPE.EOL)
                Add(TKTYPE.EOL, TKID.NONE, "\n", start);
        }

        /// <summary>
        /// Past the end it returns '\0', which is neither a digit, a letter nor a delimiter, so
        /// lookahead needs no bounds checks.
        /// </summary>
        char Peek(int offset)
        {
            int i = _pos + offset;
            return i < _text.Length ? _text[i] : '\0';
        }

        /// <summary>
        /// Returns the tokens, ended by one END token.
        /// </summary>
        internal List<Token> Tokenize()
        {
            while (_pos < _text.Length)
            {
                char c = _text[_pos];
                int start = _pos;

                if (c == '\r' || c == '\n')
                {
                    NewLine(start);
                    _pos++;
                    // A CR LF pair counts as one line break; a lone CR or LF counts as one too.
                    if (c == '\r' && Peek(0) == '\n')
                        _pos++;
                    _line++;
                    _lineStart = _pos;
                    continue;
                }
                // Line breaks are tested first, so this skips only blanks such as spaces and tabs.
                if (char.IsWhiteSpace(c))
                {
                    _pos++;
                    continue;
                }
                if (c == ':')
                {
                    NewLine(start);
                    _pos++;
                    continue;
                }
                // SkipToLineEnd leaves the line break in place, so the next pass still ends the
                // statement.
                if (c == '\'')
                {
                    SkipToLineEnd();
                    continue;
                }
                // The line counter moves on but no EOL is added, so the statement continues on the
                // next line.
                if (c == '_' && IsContinuation())
                {
                    // skip the rest of the line and the line break
                    _pos++;
                    while (_pos < _text.Length && _text[_pos] != '\r' && _text[_pos] != '\n')
                        _pos++;
                    if (Peek(0) == '\r')
                        _pos++;
                    if (Peek(0) == '\n')
                        _pos++;
                    _line++;
                    _lineStart = _pos;
                    continue;
                }
                // A number may start with its point, as in ".5".
                if (char.IsDigit(c) || (c == '.' && char.IsDigit(Peek(1))))
                {
                    ReadNumber();
                    continue;
                }
                if (c == '"')
                {
                    ReadString();
                    continue;
                }
                if (c == '#')
                {
                    ReadDate();
                    continue;
                }
                if (c == '[')
                {
                    // The name is the text between the brackets exactly as written, spaces
                    // included.
                    int end = _text.IndexOf(']', _pos + 1);
                    if (end < 0)
                        throw Error(Strings.ScriptEngineSyntaxError, "[", start);
                    Add(TKTYPE.IDENT, TKID.NONE, _text.Substring(_pos + 1, end - _pos - 1), start);
                    _pos = end + 1;
                    continue;
                }
                // An underscore that is not a continuation starts a name.
                if (char.IsLetter(c) || c == '_')
                {
                    ReadWord();
                    continue;
                }
                // If no hex digit follows "&H", the '&' is read as the concatenation operator.
                if (c == '&' && (Peek(1) == 'H' || Peek(1) == 'h') && IsHexDigit(Peek(2)))
                {
                    ReadHex();
                    continue;
                }
                ReadOperator();
            }
            NewLine(_pos);
            Add(TKTYPE.END, TKID.NONE, string.Empty, _pos);
            return _tokens;
        }

        /// <summary>
        /// In "x = 1 + _" the underscore follows a blank and only blanks come after it, so it
        /// continues the line. In "a _b" something follows it on the line, so it does not.
        /// </summary>
        bool IsContinuation()
        {
            // "_" preceded by a blank and followed only by blanks up to the line end
            if (_pos > 0 && !char.IsWhiteSpace(_text[_pos - 1]))
                return false;
            int i = _pos + 1;
            while (i < _text.Length && (_text[i] == ' ' || _text[i] == '\t'))
                i++;
            return i >= _text.Length || _text[i] == '\r' || _text[i] == '\n';
        }

        void SkipToLineEnd()
        {
            while (_pos < _text.Length && _text[_pos] != '\r' && _text[_pos] != '\n')
                _pos++;
        }

        static bool IsHexDigit(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        }

        /// <summary>
        /// A plain digit run that fits in an int stays an int; "3000000000" does not fit and
        /// becomes a double. In "1." the point has no digit after it, so the literal is 1 and the
        /// point becomes a DOT.
        /// </summary>
        void ReadNumber()
        {
            int start = _pos;
            while (char.IsDigit(Peek(0)))
                _pos++;
            bool isInteger = true;
            if (Peek(0) == '.' && char.IsDigit(Peek(1)))
            {
                isInteger = false;
                _pos++;
                while (char.IsDigit(Peek(0)))
                    _pos++;
            }
            if ((Peek(0) == 'e' || Peek(0) == 'E') &&
                (char.IsDigit(Peek(1)) || ((Peek(1) == '+' || Peek(1) == '-') && char.IsDigit(Peek(2)))))
            {
                isInteger = false;
                // Skips the 'e' and the sign or first exponent digit; the loop reads the rest, so
                // "2e5" gives the double 200000.
                _pos += 2;
                while (char.IsDigit(Peek(0)))
                    _pos++;
            }
            string s = _text.Substring(start, _pos - start);
            int i;
            object value;
            if (isInteger && int.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out i))
                value = i;
            else
                value = double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            Add(TKTYPE.LIT, TKID.NONE, value, start);
        }

        void ReadHex()
        {
            int start = _pos;
            _pos += 2;
            int digits = _pos;
            while (IsHexDigit(Peek(0)))
                _pos++;
            // An optional trailing '&' is consumed and then trimmed from the digits.
            if (Peek(0) == '&')
                _pos++;
            long l;
            string s = _text.Substring(digits, _pos - digits).TrimEnd('&');
            // A letter or digit right after the literal, as in "&H1G", is an error, and so are
            // more hex digits than a long can hold.
            if (char.IsLetterOrDigit(Peek(0)) || !long.TryParse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out l))
                throw Error(Strings.ScriptEngineExceptionInvalidHEXNumber, _text.Substring(start, _pos - start), start);
            // Up to eight digits give an int with wrap-around, so &HFFFFFFFF is -1; longer
            // literals stay long.
            object value = s.Length <= 8 ? (object)unchecked((int)l) : l;
            Add(TKTYPE.LIT, TKID.NONE, value, start);
        }

        void ReadString()
        {
            int start = _pos;
            StringBuilder sb = new StringBuilder();
            _pos++;
            while (true)
            {
                // A string must close on its own line; reaching a line break or the end of the
                // text is an error.
                if (_pos >= _text.Length || _text[_pos] == '\r' || _text[_pos] == '\n')
                    throw Error(Strings.ScriptEngineExceptionMatchQuote, _text.Substring(start, _pos - start), start);
                char c = _text[_pos++];
                if (c == '"')
                {
                    // "" inside a string stands for one quote
                    if (Peek(0) == '"')
                    {
                        // For example, "a""b" yields a"b.
                        sb.Append('"');
                        _pos++;
                        continue;
                    }
                    break;
                }
                sb.Append(c);
            }
            Add(TKTYPE.LIT, TKID.NONE, sb.ToString(), start);
        }

        void ReadDate()
        {
            int start = _pos;
            int end = _text.IndexOf('#', _pos + 1);
            // The closing '#' must come before the next line break; otherwise the literal counts
            // as unclosed.
            int lineEnd = _text.IndexOfAny(new char[] { '\r', '\n' }, _pos + 1);
            if (end < 0 || (lineEnd >= 0 && lineEnd < end))
                throw Error(Strings.ScriptEngineExceptionMatchDateDelimiter, "#", start);
            string s = _text.Substring(_pos + 1, end - _pos - 1).Trim();
            DateTime dt;
            // date literals are written month/day/year whatever the culture
            if (!DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
                throw Error(Strings.ScriptEngineSyntaxError, _text.Substring(start, end + 1 - start), start);
            _pos = end + 1;
            Add(TKTYPE.LIT, TKID.NONE, dt, start);
        }

        void ReadWord()
        {
            int start = _pos;
            while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '_'))
                _pos++;
            string word = _text.Substring(start, _pos - start);

            // Only the whole word starts a comment; "Remark" is read as a name.
            if (string.Equals(word, "Rem", StringComparison.OrdinalIgnoreCase))
            {
                SkipToLineEnd();
                return;
            }
            if (string.Equals(word, "True", StringComparison.OrdinalIgnoreCase))
            {
                Add(TKTYPE.LIT, TKID.NONE, true, start);
                return;
            }
            if (string.Equals(word, "False", StringComparison.OrdinalIgnoreCase))
            {
                Add(TKTYPE.LIT, TKID.NONE, false, start);
                return;
            }
            if (string.Equals(word, "Null", StringComparison.OrdinalIgnoreCase))
            {
                // Null becomes DBNull.Value, not a null reference.
                Add(TKTYPE.LIT, TKID.NONE, DBNull.Value, start);
                return;
            }
            TKID id;
            // A known word keeps its original spelling as the token value; its type comes from its
            // id.
            if (s_words.TryGetValue(word, out id))
                Add(TypeOf(id), id, word, start);
            else
                Add(TKTYPE.IDENT, TKID.NONE, word, start);
        }

        void ReadOperator()
        {
            int start = _pos;
            char c = _text[_pos++];
            TKTYPE type = TKTYPE.OPER;
            TKID id;
            switch (c)
            {
                case '+': id = TKID.ADD; break;
                case '-': id = TKID.SUBTRACT; break;
                case '*': id = TKID.MUL; break;
                case '/': id = TKID.DIV; break;
                case '\\': id = TKID.DIVINT; break;
                case '^': id = TKID.POW; break;
                case '&': id = TKID.CONCAT; break;
                case '=': id = TKID.EQ; break;
                // Looks ahead one character so "<>", "<=" and ">=" each form one token; "=<" gives
                // two.
                case '<':
                    if (Peek(0) == '>')
                    {
                        _pos++;
                        id = TKID.NE;
                    }
                    else if (Peek(0) == '=')
                    {
                        _pos++;
                        id = TKID.LE;
                    }
                    else
                        id = TKID.LT;
                    break;
                case '>':
                    if (Peek(0) == '=')
                    {
                        _pos++;
                        id = TKID.GE;
                    }
                    else
                        id = TKID.GT;
                    break;
                case '(': type = TKTYPE.PUNCT; id = TKID.LPAREN; break;
                case ')': type = TKTYPE.PUNCT; id = TKID.RPAREN; break;
                case ',': type = TKTYPE.PUNCT; id = TKID.COMMA; break;
                case '.': type = TKTYPE.PUNCT; id = TKID.DOT; break;
                default:
                    // Any character no other reader took, such as ';', is a syntax error.
                    throw Error(Strings.ScriptEngineSyntaxError, c.ToString(), start);
            }
            // The token value is the operator text as written, one or two characters long.
            Add(type, id, _text.Substring(start, _pos - start), start);
        }
    }
}

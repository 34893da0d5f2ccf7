using System.Linq;
using System.Text;
using System.ComponentModel;
using C1.Document;

namespace TalleRen
{
    /// <summary>
    /// Parses input string to find and identify some parts of it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class StringParser
    {
		/// <summary>
		/// String comparison parameters.
		/// </summary>
		public struct Params
		{
			/// <summary>
			/// Case-insensitive parameters.
			/// </summary>
			public static readonly Params DefaultIgnoreCase = new Params()
			{
				IgnoreCase = true,
				QuotesChar = new[] { '\'', '"' },
				IdentOpenBracket = '[',
				IdentCloseBracket = ']'
			};

			/// <summary>
			/// Caseful parameters.
			/// </summary>
			public static readonly Params Default = new Params()
			{
				IgnoreCase = false,
				QuotesChar = new[] { '\'', '"' },
				IdentOpenBracket = '[',
				IdentCloseBracket = ']'
			};

			/// <summary>
			/// Gets or sets case insensitive comparison.
			/// </summary>
			public bool IgnoreCase;

			/// <summary>
			/// Gets or sets chars that open/close quoted strings.
			/// </summary>
			public char[] QuotesChar;

			/// <summary>
			/// Gets or sets char that opens identifier.
			/// </summary>
			public char IdentOpenBracket;

			/// <summary>
			/// Gets or sets char that closes identifier.
			/// </summary>
			public char IdentCloseBracket;

			/// <summary>
			/// Determines is given char open or close quotes.
			/// </summary>
			/// <param name="c"></param>
			/// <returns></returns>
			public bool IsQuotes(char c)
			{
				if (this.QuotesChar == null)
				{
					return false;
				}
				return this.QuotesChar.Contains(c);
			}
		}

        public static bool IsIdentStartChar(char c)
        {
            return (c == '_' || char.IsLetter(c));
        }

        public static bool IsIdentChar(char c)
        {
            return (c == '_' || char.IsLetterOrDigit(c));
        }

        public static bool ContainsIdent(string s, string ident)
        {
            return IndexOfIndent(s, ident, Params.DefaultIgnoreCase) >= 0;
        }

        /// <summary>
        /// Find index of ident at string s. Identifiers within strings and comments are igrored.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="ident"></param>
        /// <returns></returns>
        public static int IndexOfIndent(string s, string ident, Params prms)
        {
            if (string.IsNullOrEmpty(s))
                return -1;

            int i;
            for (i = 0; i < s.Length; i++)
            {
                if (prms.IsQuotes(s[i]))
                {
                    char c = s[i];
                    for (i++; i < s.Length && s[i] != c; i++)
                        ;
                }
                else if (s[i] == prms.IdentOpenBracket)
                {
                    int start = i;
                    for (; i < s.Length && s[i] != prms.IdentCloseBracket; i++)
                        ;
                    if (i >= s.Length)
                    {
                        return -1; // no close bracket
                    }

                    if (i - start - 1 == ident.Length &&
                        C1.Document.Utils.Compare(s, start + 1, ident, 0, ident.Length, prms.IgnoreCase) == 0)
                    {
                        return start + 1;
                    }
                }
                else if (IsIdentStartChar(s[i]))
                {
                    int start = i;
                    for (; i < s.Length && IsIdentChar(s[i]); i++)
                        ;
                    if (i - start == ident.Length &&
                        C1.Document.Utils.Compare(s, start, ident, 0, ident.Length, prms.IgnoreCase) == 0)
                    {
                        return start;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Find all ocurences of comparable string in source string and replaces them with specified one.
        /// Strings and comments in source are ignored.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="ident"></param>
        /// <param name="newStr"></param>
        /// <param name="prms"></param>
        /// <returns></returns>
        public static string ReplaceIdent(string s, string ident, string newStr, Params prms)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            int i = 0;
            StringBuilder sb = new StringBuilder(s.Length);
            for (; i < s.Length; i++)
            {
                if (prms.IsQuotes(s[i]))
                {
                    //skip string
                    char c = s[i];
                    sb.Append(c);
                    for (i++; i < s.Length && s[i] != c; i++)
                    {
                        sb.Append(s[i]);
                    }
                    if (i < s.Length)
                        sb.Append(c);
                }
                else if (s[i] == prms.IdentOpenBracket)
                {
                    int start = i;
                    for (; i < s.Length && s[i] != prms.IdentCloseBracket; i++);
                    if (i >= s.Length)
                    { // no close bracket
                        sb.Append(s.Substring(start));
                        break;
                    }else if (i - start - 1 == ident.Length && C1.Document.Utils.Compare(s, start + 1, ident, 0, ident.Length, prms.IgnoreCase) == 0)
                    {
                        sb.Append(newStr);
                    }
                    else
                    {
                        sb.Append(s, start, i - start + 1); // including brackets
                    }
                }
                else if (StringParser.IsIdentStartChar(s[i]))
                {
                    int start = i;
                    for (; i < s.Length && StringParser.IsIdentChar(s[i]); i++);
                    if (i - start == ident.Length &&
                        C1.Document.Utils.Compare(s, start, ident, 0, ident.Length, prms.IgnoreCase) == 0)
                    {
                        sb.Append(newStr);
                    }
                    else
                    {
                        sb.Append(s, start, i - start);
                    }
                    if (i < s.Length)
                        sb.Append(s[i]);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }


        /// <summary>
        /// Find all ocurences of comparable string in source string and replaces them with specified one.
        /// Strings are ignored.
        /// </summary>
        /// <param name="s">source string</param>
        /// <param name="oldStr">comparable string</param>
        /// <param name="newStr">new string</param>
        /// <param name="prms">comparison parameters</param>
        /// <returns>result string</returns>
        public static string Replace(string s, string oldStr, string newStr, Params prms)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            StringBuilder sbResult = new StringBuilder();
            char? sQuoter = null;
            for (int i = 0; i < s.Length; )
            {
                if (sQuoter != null)
                {
                    if (s[i] == sQuoter)
                        sQuoter = null;
                } else if (prms.IsQuotes(s[i]))
                {
                    sQuoter = s[i];
                }
                else if (C1.Document.Utils.Compare(s, i, oldStr, 0, oldStr.Length, prms.IgnoreCase) == 0)
                {
                    sbResult.Append(newStr);
                    i += oldStr.Length;
                    continue;
                }
                sbResult.Append(s[i]);
                i++;
            }
            return sbResult.ToString();
        }

        /// <summary>
        /// Finds index of substring in given string.
        /// Substrings in strings are ignored.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="str"></param>
        /// <param name="prms"></param>
        /// <returns></returns>
        public static int IndexOf(string s, string str, Params prms)
        {
            if (string.IsNullOrEmpty(s))
                return -1;

            char? sQuoter = null;
            for (int i = 0; i < s.Length; i++)
            {
                if (sQuoter != null)
                {
                    if (s[i] == sQuoter)
                    {
                        sQuoter = null;
                    }
                } else if (prms.IsQuotes(s[i]))
                {
                    sQuoter = s[i];
                }
                else if (C1.Document.Utils.Compare(s, i, str, 0, str.Length, prms.IgnoreCase) == 0)
                {
                    return i;
                }
            }

            return -1;
        }

        static char[] bracketStringTriggerChars = new[] { ' ', '.', '-', '$', '#' };
        static char[] reservedChars = new[] { '[', ']', '(', ')', '+', '*', '/', ',' };
        public static string Bracket(string s)
        {
            if (string.IsNullOrEmpty(s)) {
                return s;
            }
            if (s.IndexOfAny(bracketStringTriggerChars) < 0 || s.IndexOfAny(reservedChars) > -1) {
                return s;
            }
            return "[" + s + "]";
        }

        public static bool IsBracket(string s)
        {
            return s != null && s.StartsWith("[") && s.EndsWith("]");
        }

        public static string Unbracket(string s)
        {
            if (IsBracket(s))
            {
                return s.Substring(1, s.Length - 2);
            }
            return s;
        }

        public static string BracketSqlObject(string s)
        {
            string[] strings = s.Split('.');
            StringBuilder sb = new StringBuilder();
            foreach (string t in strings)
            {
                sb.Append(Bracket(t.Trim()));
                sb.Append('.');
            }
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        internal static bool EqualsIgnoringBrackets(string a, string b)
        {
            bool aBr = a != null && a.Length > 0 && a[0] == '[';
            bool bBr = b != null && b.Length > 0 && b[0] == '[';
            if (aBr != bBr)
            {
                if (!aBr) a = Bracket(a);
                if (!bBr) b = Bracket(b);
            }

            return string.Compare(a, b, true, System.Globalization.CultureInfo.InvariantCulture) == 0;
        }
    }
}

/*
 * Turns a script or expression text into executable trees: the constructor tokenizes the whole
 * text once, then ParseExpression reads it as a single expression and ParseScript reads it as a
 * chain of statements. Parsing is recursive descent with one method per precedence level, from
 * ParseOr down to ParsePrimary; each level calls the next tighter level for its operands and loops
 * on its own operators, so binary operators group to the left. Every method shares the single
 * cursor _pos and moves it past what it consumes. Names are bound during parsing through Resolve,
 * which checks the current sub's or function's locals, then this text's own subs and functions,
 * then the engine's variables, then the context. ParseScript needs ScanProcedures to run before
 * any statement is parsed, so that calls placed ahead of a definition can resolve.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// Builds expression trees and statement chains from tokens.
    /// </summary>
    /// <remarks>
    /// Names are bound while parsing: each name node gets the object it stands for in its token's
    /// tokenParam (a <see cref="ValueHolder"/> for variables, a CallStatement for subs and functions,
    /// or whatever the context returns for report objects and data fields).
    /// Operator precedence, from the tightest: ^, unary - and +, * and /, \, Mod, + and -, &amp;,
    /// comparisons (= &lt;&gt; &lt; &gt; &lt;= &gt;= Like In), Not, And, Or.
    /// </remarks>
    internal class Parser
    {
        readonly ScriptEngine _engine;
        readonly ScriptEngineContext _context;
        readonly List<Token> _tokens;
        /// <summary>
        /// Passed to the engine's AddProc with each sub and function once the whole script has
        /// parsed.
        /// </summary>
        readonly bool _isGlobal;
        /// <summary>
        /// Index of the current token. Current reads it without a bounds check, so the parse loops
        /// rely on stopping at END tokens.
        /// </summary>
        int _pos;

        /// <summary>
        /// Subs and functions defined by the text being parsed, created before parsing so they can
        /// be called ahead of their definition.
        /// </summary>
        readonly Dictionary<string, CallStatement> _procs = new Dictionary<string, CallStatement>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Names local to the sub or function being parsed; null outside of them.
        /// </summary>
        Dictionary<string, ValueHolder> _locals;

        /// <summary>
        /// Set when the text names a <see cref="ScriptTag"/>.
        /// </summary>
        internal bool DependOnTwoPassIdentifiers;

        internal Parser(ScriptEngine engine, ScriptEngineContext context, string text, bool isGlobal)
        {
            _engine = engine;
            _context = context;
            _isGlobal = isGlobal;
            _tokens = new Lexer(text).Tokenize();
        }

        #region Helpers

        Token Current
        {
            get { return _tokens[_pos]; }
        }

        Token PeekToken(int offset)
        {
            // Clamps to the last token, so looking past the end returns the last token instead of
            // throwing. For example, with 5 tokens, _pos 4 and offset 1, index 4 is used.
            int i = Math.Min(_pos + offset, _tokens.Count - 1);
            return _tokens[i];
        }

        bool Is(TKID id)
        {
            // NONE never matches, so a token built with TKID.NONE, such as the DBNull literal in
            // ParseDim, can never pass for an operator or keyword.
            return id != TKID.NONE && Current.TokenID == id;
        }

        bool AtEndOfStatement()
        {
            return Current.TokenType == TKTYPE.EOL || Current.TokenType == TKTYPE.END;
        }

        ScriptException Error(string message)
        {
            Token t = Current;
            // The "near" text is left empty when the error sits on an end-of-line or end-of-text
            // token.
            string near = (t.TokenType == TKTYPE.EOL || t.TokenType == TKTYPE.END) ? string.Empty : t.ToString();
            return new ScriptException(message, near, t.Line, t.Column);
        }

        ScriptException Error(string message, Token t)
        {
            return new ScriptException(message, t.ToString(), t.Line, t.Column);
        }

        void Expect(TKID id, string message)
        {
            if (!Is(id))
                throw Error(message);
            _pos++;
        }

        static bool IsWord(Token t)
        {
            // Member names after a dot may be identifiers, function names, keywords, or operators
            // whose value is a string starting with a letter, so a member that shares its name
            // with a keyword or word operator still parses.
            return t.TokenType == TKTYPE.IDENT || t.TokenType == TKTYPE.FUNC || t.TokenType == TKTYPE.KEYWORD ||
                (t.TokenType == TKTYPE.OPER && t.Value is string && char.IsLetter(((string)t.Value)[0]));
        }

        #endregion

        #region Entry points

        /// <summary>
        /// Parses the whole text as one expression.
        /// </summary>
        internal Expression ParseExpression()
        {
            // Leading blank lines are skipped. An empty text then throws ExpressionExpected.
            while (Current.TokenType == TKTYPE.EOL)
                _pos++;
            if (Current.TokenType == TKTYPE.END)
                throw Error(Strings.ScriptEngineExpressionExpected);
            Expression expr = ParseExpr();
            while (Current.TokenType == TKTYPE.EOL)
                _pos++;
            // Only blank lines may follow the expression. A leftover ")" gets its own message, as
            // in "1 + 2)".
            if (Current.TokenType != TKTYPE.END)
            {
                if (Is(TKID.RPAREN))
                    throw Error(Strings.ScriptEngineUnbalancedParenthesis);
                throw Error(Strings.ScriptEngineSyntaxError);
            }
            return expr;
        }

        /// <summary>
        /// Parses the whole text as a script; registers its subs and functions with the engine once
        /// the whole text parsed.
        /// </summary>
        internal Statement ParseScript()
        {
            // Runs before any statement is parsed, so a call to a sub defined further down already
            // resolves to its CallStatement.
            ScanProcedures();
            Statement st = ParseBlock();
            if (Current.TokenType != TKTYPE.END)
                throw Error(Strings.ScriptEngineSyntaxError);
            // Registration waits until the whole text has parsed, so a syntax error anywhere
            // leaves the engine without any of this text's subs and functions.
            foreach (CallStatement cs in _procs.Values)
                _engine.AddProc(cs, _isGlobal);
            return st;
        }

        void ScanProcedures()
        {
            // The bound i + 1 < Count keeps the lookup of the name token in range.
            for (int i = 0; i + 1 < _tokens.Count; i++)
            {
                Token t = _tokens[i];
                // Only a Sub or Function that starts the text or a line and is followed by a name
                // counts. "End Sub" is not picked up, because its SUB token follows END rather
                // than an end of line.
                if ((t.TokenID == TKID.SUB || t.TokenID == TKID.FUNCTION) &&
                    (i == 0 || _tokens[i - 1].TokenType == TKTYPE.EOL) &&
                    _tokens[i + 1].TokenType == TKTYPE.IDENT)
                {
                    CallStatement cs = t.TokenID == TKID.FUNCTION ? new FunctionStatement() : new CallStatement();
                    cs.Name = (string)_tokens[i + 1].Value;
                    // The empty Targets and Body are placeholders. ParseProcedure fills them in
                    // when it reaches the definition.
                    cs.Targets = new ArrayList();
                    cs.Body = new Statement();
                    // Names compare case-insensitively, and a second definition with the same name
                    // replaces the first entry here.
                    _procs[cs.Name] = cs;
                }
            }
        }

        #endregion

        #region Names

        /// <summary>
        /// Finds what a name stands for: a local of the current sub or function, a sub or function
        /// of this text, a script variable, sub or function, then the context's names.
        /// </summary>
        object Resolve(string name)
        {
            ValueHolder vh;
            // Locals are checked first, so a parameter or Dim inside a sub hides a global or a sub
            // of the same name.
            if (_locals != null && _locals.TryGetValue(name, out vh))
                return vh;
            CallStatement cs;
            if (_procs.TryGetValue(name, out cs))
                return cs;
            object o = _engine.GetVariable(name);
            if (o != null)
                return o;
            // A null from the engine falls through to the context. Without a context, an unknown
            // name gives null, which ParseNameChain handles.
            if (_context != null)
                return _context.GetObjectByName(name);
            return null;
        }

        ValueHolder DeclareVariable(string name)
        {
            ValueHolder vh;
            // Inside a sub or function, a new holder is made only for a name not yet local.
            // Repeating a Dim returns the same holder.
            if (_locals != null)
            {
                if (!_locals.TryGetValue(name, out vh))
                {
                    vh = new ValueHolder();
                    _locals[name] = vh;
                }
                return vh;
            }
            // Outside subs, an existing engine variable is reused when it is a ValueHolder.
            // Otherwise, including when the name holds some other object, a new variable is added.
            vh = _engine.GetVariable(name) as ValueHolder;
            return vh ?? _engine.AddVariable(name);
        }

        UserExpression HolderExpression(Token t, ValueHolder vh)
        {
            // A cloned token carries the holder in its tokenParam, so the caller's token is left
            // unchanged.
            Token tok = t.Clone();
            tok.tokenParam = vh;
            return new UserExpression(_engine, tok, new ArrayList());
        }

        /// <summary>
        /// Parses a name with its member names and argument lists, e.g. a.b(1).c; an unknown name is
        /// declared as a variable when it is assigned to, or read inside a sub or function.
        /// </summary>
        UserExpression ParseNameChain(bool lvalue)
        {
            Token t = Current;
            _pos++;
            string name = (string)t.Value;
            // "Simple" means no member access or argument list follows the name. Only such a plain
            // name may be declared implicitly by assigning to it.
            bool simple = !Is(TKID.DOT) && !Is(TKID.LPAREN);
            object obj = Resolve(name);
            if (obj == null)
            {
                // "x = 1" declares an unknown x, while "x.y = 1" or reading an unknown x at top
                // level throws. Inside a sub or function, any unknown name becomes a local, even
                // when it is only read.
                if ((lvalue && simple) || _locals != null)
                    obj = DeclareVariable(name);
                else
                    throw Error(string.Format(Strings.ScriptEngineVariableNotInitialized, name), t);
            }
            if (obj is ScriptTag)
                DependOnTwoPassIdentifiers = true;

            // parms layout: first the argument list of the name's own parentheses, if any; then,
            // for each ".member", its name string followed by its argument list if it has one.
            // Traced: a.b(1).c gives ["b", [1], "c"], and f(2) gives [[2]].
            ArrayList parms = new ArrayList();
            if (Is(TKID.LPAREN))
                parms.Add(ParseArgs());
            while (Is(TKID.DOT))
            {
                _pos++;
                if (!IsWord(Current))
                    throw Error(Strings.ScriptEngineSyntaxError);
                parms.Add((string)Current.Value);
                _pos++;
                if (Is(TKID.LPAREN))
                    parms.Add(ParseArgs());
            }

            // The bound object travels in the cloned token's tokenParam, so later evaluation needs
            // no name lookup.
            Token tok = t.Clone();
            tok.tokenParam = obj;
            UserExpression ue = new UserExpression(_engine, tok, parms);
            ue.Position = t.Position;
            return ue;
        }

        ArrayList ParseArgs()
        {
            Expect(TKID.LPAREN, Strings.ScriptEngineSyntaxError);
            ArrayList args = new ArrayList();
            // "()" yields an empty list, which is distinct from no parentheses at all.
            if (Is(TKID.RPAREN))
            {
                _pos++;
                return args;
            }
            // Arguments are full expressions separated by commas, and a ")" must follow the last
            // one.
            while (true)
            {
                args.Add(ParseExpr());
                if (Is(TKID.COMMA))
                {
                    _pos++;
                    continue;
                }
                break;
            }
            Expect(TKID.RPAREN, Strings.ScriptEngineUnbalancedParenthesis);
            return args;
        }

        #endregion

        #region Expressions

        Expression ParseExpr()
        {
            // Or is the loosest level, so every full expression starts here.
            return ParseOr();
        }

        Expression ParseOr()
        {
            Expression left = ParseAnd();
            // Repeated operators group to the left, so "a Or b Or c" builds (a Or b) Or c.
            while (Is(TKID.OR))
            {
                Token tk = Current;
                _pos++;
                left = new BinaryExpression(_engine, tk, left, ParseAnd());
            }
            return left;
        }

        Expression ParseAnd()
        {
            Expression left = ParseNot();
            while (Is(TKID.AND))
            {
                Token tk = Current;
                _pos++;
                left = new BinaryExpression(_engine, tk, left, ParseNot());
            }
            return left;
        }

        Expression ParseNot()
        {
            if (Is(TKID.NOT))
            {
                Token tk = Current;
                _pos++;
                // The operand is parsed with ParseNot, so Not binds looser than comparisons: "Not
                // a = b" is Not (a = b), and "Not Not x" nests.
                return new UnaryExpression(_engine, tk, ParseNot());
            }
            return ParseCompare();
        }

        Expression ParseCompare()
        {
            Expression left = ParseConcat();
            // Comparisons chain to the left: "a < b = c" builds (a < b) = c.
            while (true)
            {
                Token tk = Current;
                switch (tk.TokenID)
                {
                    case TKID.EQ:
                    case TKID.NE:
                    case TKID.LT:
                    case TKID.GT:
                    case TKID.LE:
                    case TKID.GE:
                        _pos++;
                        left = new BinaryExpression(_engine, tk, left, ParseConcat());
                        continue;
                    case TKID.LIKE:
                        _pos++;
                        // Like is stored as a ParmExpression with the two operands [value,
                        // pattern] rather than as a BinaryExpression.
                        left = new ParmExpression(_engine, tk, new ArrayList { left, ParseConcat() });
                        continue;
                    case TKID.IN:
                        {
                            _pos++;
                            ArrayList list = new ArrayList();
                            list.Add(left);
                            // "x In (1, 2, 3)" gives the list [x, 1, 2, 3]. Without parentheses a
                            // single operand is taken, so "x In y" gives [x, y].
                            if (Is(TKID.LPAREN))
                                list.AddRange(ParseArgs());
                            else
                                list.Add(ParseConcat());
                            left = new ParmExpression(_engine, tk, list);
                            continue;
                        }
                }
                return left;
            }
        }

        Expression ParseConcat()
        {
            Expression left = ParseAdd();
            while (Is(TKID.CONCAT))
            {
                Token tk = Current;
                _pos++;
                left = new BinaryExpression(_engine, tk, left, ParseAdd());
            }
            return left;
        }

        Expression ParseAdd()
        {
            // Mod is tighter than + and -: "7 - 5 Mod 3" builds 7 - (5 Mod 3), which is 5.
            Expression left = ParseMod();
            while (Is(TKID.ADD) || Is(TKID.SUBTRACT))
            {
                Token tk = Current;
                _pos++;
                left = new BinaryExpression(_engine, tk, left, ParseMod());
            }
            return left;
        }

        Expression ParseMod()
        {
            Expression left = ParseIntDiv();
            while (Is(TKID.MOD))
            {
                Token tk = Current;
                _pos++;
                left = new BinaryExpression(_engine, tk, left, ParseIntDiv());
            }
            return left;
        }

        Expression ParseIntDiv()
        {
            // Multiplication binds tighter than \, so "a \ b * c" builds a \ (b * c).
            Expression left = ParseMul();
            while (Is(TKID.DIVINT))
            {
                Token tk = Current;
                _pos++;
                left = new BinaryExpression(_engine, tk, left, ParseMul());
            }
            return left;
        }

        Expression ParseMul()
        {
            Expression left = ParseUnary();
            while (Is(TKID.MUL) || Is(TKID.DIV))
            {
                Token tk = Current;
                _pos++;
                left = new BinaryExpression(_engine, tk, left, ParseUnary());
            }
            return left;
        }

        Expression ParseUnary()
        {
            // A leading sign is looser than ^: "-2 ^ 2" builds -(2 ^ 2), which is -4. Signs nest,
            // as in "--x".
            if (Is(TKID.SUBTRACT) || Is(TKID.ADD))
            {
                Token tk = Current;
                _pos++;
                return new UnaryExpression(_engine, tk, ParseUnary());
            }
            return ParsePow();
        }

        Expression ParsePow()
        {
            Expression left = ParsePrimary();
            // ^ also groups to the left: "2 ^ 3 ^ 2" builds (2 ^ 3) ^ 2, which is 64.
            while (Is(TKID.POW))
            {
                Token tk = Current;
                _pos++;
                left = new BinaryExpression(_engine, tk, left, ParsePowOperand());
            }
            return left;
        }

        Expression ParsePowOperand()
        {
            // a sign is allowed right after ^, as in 2 ^ -1
            if (Is(TKID.SUBTRACT) || Is(TKID.ADD))
            {
                Token tk = Current;
                _pos++;
                return new UnaryExpression(_engine, tk, ParsePowOperand());
            }
            return ParsePrimary();
        }

        Expression ParsePrimary()
        {
            Token t = Current;
            switch (t.TokenType)
            {
                case TKTYPE.LIT:
                    _pos++;
                    // A literal becomes a plain Expression over its token.
                    return new Expression(_engine, t) { Position = t.Position };
                case TKTYPE.IDENT:
                    return ParseNameChain(false);
                case TKTYPE.FUNC:
                    {
                        _pos++;
                        // A built-in function written without parentheses gets an empty argument
                        // list.
                        ArrayList args = Is(TKID.LPAREN) ? ParseArgs() : new ArrayList();
                        return new ParmExpression(_engine, t, args) { Position = t.Position };
                    }
                case TKTYPE.PUNCT:
                    if (t.TokenID == TKID.LPAREN)
                    {
                        _pos++;
                        Expression e = ParseExpr();
                        // Parentheses only group. The inner tree is returned with no node of its
                        // own.
                        Expect(TKID.RPAREN, Strings.ScriptEngineUnbalancedParenthesis);
                        return e;
                    }
                    if (t.TokenID == TKID.RPAREN)
                        throw Error(Strings.ScriptEngineUnbalancedParenthesis);
                    break;
                case TKTYPE.OPER:
                    // Reached when Not follows a sign, as in "-Not x". ParseNot then takes a whole
                    // comparison as its operand.
                    if (t.TokenID == TKID.NOT)
                        return ParseNot();
                    break;
                case TKTYPE.EOL:
                case TKTYPE.END:
                    throw Error(Strings.ScriptEngineUnexpectedEndOfExpression);
            }
            // Any other token, such as a stray operator or comma, cannot start an operand.
            throw Error(Strings.ScriptEngineExpressionExpected);
        }

        #endregion

        #region Statements

        bool AtBlockEnd()
        {
            // A closing keyword ends any block. The caller then decides whether it fits: a stray
            // Wend at top level stops ParseBlock, and ParseScript reports a syntax error because
            // END was not reached.
            if (Current.TokenType == TKTYPE.END)
                return true;
            switch (Current.TokenID)
            {
                case TKID.ELSE:
                case TKID.ELSEIF:
                case TKID.WEND:
                case TKID.NEXT:
                case TKID.END:
                    return true;
            }
            return false;
        }

        static Statement Link(List<Statement> list)
        {
            // An empty list gives a fresh empty Statement, so every body and script is non-null.
            if (list.Count == 0)
                return new Statement();
            // Statements are chained through NextStatement, and the head of the chain is returned.
            for (int i = 0; i < list.Count - 1; i++)
                list[i].NextStatement = list[i + 1];
            return list[0];
        }

        /// <summary>
        /// Parses statements up to the end of the text or a keyword that closes a block.
        /// </summary>
        Statement ParseBlock()
        {
            List<Statement> list = new List<Statement>();
            while (true)
            {
                while (Current.TokenType == TKTYPE.EOL)
                    _pos++;
                if (AtBlockEnd())
                    break;
                Statement st = ParseStatement();
                // A null comes from a sub or function definition, or from a Dim outside a sub;
                // neither adds anything to the chain.
                if (st != null)
                    list.Add(st);
                // A statement must end at an end of line, at the end of the text, or right before
                // a block-closing keyword. That last case lets a one-line body stand before Else.
                if (!AtEndOfStatement() && !AtBlockEnd())
                    throw Error(Strings.ScriptEngineSyntaxError);
            }
            return Link(list);
        }

        Statement ParseStatement()
        {
            Token t = Current;
            if (t.TokenType == TKTYPE.KEYWORD)
            {
                switch (t.TokenID)
                {
                    case TKID.DIM:
                        return ParseDim();
                    case TKID.CONST:
                        return ParseConst();
                    case TKID.IF:
                        return ParseIf();
                    case TKID.WHILE:
                        return ParseWhile();
                    case TKID.FOR:
                        return ParseFor();
                    case TKID.SUB:
                    case TKID.FUNCTION:
                        // A definition adds nothing to the chain. Its body lives in the
                        // CallStatement that the engine receives.
                        ParseProcedure();
                        return null;
                    case TKID.CALL:
                        // "Call Name(args)": the argument list lands in the name chain's parms,
                        // and the statement has no Target.
                        _pos++;
                        if (Current.TokenType != TKTYPE.IDENT)
                            throw Error(Strings.ScriptEngineSyntaxError);
                        return new AssignStatement() { Value = ParseNameChain(false) };
                }
                throw Error(Strings.ScriptEngineSyntaxError);
            }
            if (t.TokenType == TKTYPE.IDENT)
            {
                // The assignment check comes first, so "Name = x" assigns even when Name is a sub.
                if (IsAssignment())
                    return ParseAssignment();
                // a sub called without parentheses: Name arg1, arg2
                Token next = PeekToken(1);
                // "Name arg1, arg2" is taken as a call only when the name resolves to a
                // CallStatement and the next token is a literal, a name or a function. "Name (1)"
                // or "Name -1" falls through to ParseExpr.
                if (Resolve((string)t.Value) is CallStatement &&
                    (next.TokenType == TKTYPE.LIT || next.TokenType == TKTYPE.IDENT || next.TokenType == TKTYPE.FUNC))
                {
                    UserExpression call = ParseNameChain(false);
                    ArrayList args = new ArrayList();
                    while (true)
                    {
                        args.Add(ParseExpr());
                        if (!Is(TKID.COMMA))
                            break;
                        _pos++;
                    }
                    // The whole argument list is added as one more parms entry after those of the
                    // name chain: "Show a, b" gives parms [[a, b]].
                    call.parms.Add(args);
                    return new AssignStatement() { Value = call };
                }
            }
            // Any other line is kept as an expression statement without a Target.
            return new AssignStatement() { Value = ParseExpr() };
        }

        /// <summary>
        /// Looks ahead over name(args).name... for an '=' that makes the statement an assignment.
        /// </summary>
        bool IsAssignment()
        {
            // Starts after the leading name and skips balanced parenthesis groups and ".member"
            // pairs. It answers true only when the first token left over is '='. For example,
            // "a(1).b = 2" is true and "Show x" is false.
            int i = _pos + 1;
            while (i < _tokens.Count)
            {
                Token t = _tokens[i];
                if (t.TokenID == TKID.LPAREN)
                {
                    // Depth reaches 1 on the opening parenthesis itself. If the line ends before
                    // the group closes, the answer is false.
                    int depth = 0;
                    for (; i < _tokens.Count; i++)
                    {
                        if (_tokens[i].TokenID == TKID.LPAREN)
                            depth++;
                        else if (_tokens[i].TokenID == TKID.RPAREN && --depth == 0)
                            break;
                        else if (_tokens[i].TokenType == TKTYPE.EOL || _tokens[i].TokenType == TKTYPE.END)
                            return false;
                    }
                    // Steps past the closing parenthesis.
                    i++;
                    continue;
                }
                if (t.TokenID == TKID.DOT && i + 1 < _tokens.Count && IsWord(_tokens[i + 1]))
                {
                    i += 2;
                    continue;
                }
                return t.TokenID == TKID.EQ;
            }
            return false;
        }

        Statement ParseAssignment()
        {
            Token t = Current;
            UserExpression target = ParseNameChain(true);
            // ParmCnt 0 means a bare name. Inside a function its own name resolves first to the
            // local result holder, so "F = 1" is allowed there, while a bare sub name or a
            // constant is rejected.
            if (target.ParmCnt == 0 && _engine.IsConstant(target.UserObject))
                throw Error(string.Format(Strings.ScriptEngineCannotAssignNewValueToConstant, t.Value), t);
            if (target.ParmCnt == 0 && target.UserObject is CallStatement)
                throw Error(Strings.ScriptEnginelvalueExpected, t);
            Expect(TKID.EQ, Strings.ScriptEngineEqualExpected);
            return new AssignStatement() { Target = target, Value = ParseExpr() };
        }

        Statement ParseDim()
        {
            _pos++;
            List<Statement> list = new List<Statement>();
            while (true)
            {
                Token t = Current;
                if (t.TokenType != TKTYPE.IDENT)
                    throw Error(Strings.ScriptEngineSyntaxError);
                _pos++;
                // Outside subs, Dim only declares (reusing an existing holder) and produces no
                // statement, so the method returns null.
                ValueHolder vh = DeclareVariable((string)t.Value);
                // locals start empty on every call
                if (_locals != null)
                {
                    // A literal token holding DBNull.Value is built so that each call of the sub
                    // or function assigns it to the local.
                    Token nullToken = new Token(TKTYPE.LIT, TKID.NONE, DBNull.Value, t.Line, t.Column, t.Position);
                    list.Add(new AssignStatement() { Target = HolderExpression(t, vh), Value = new Expression(_engine, nullToken) });
                }
                if (!Is(TKID.COMMA))
                    break;
                _pos++;
            }
            return list.Count == 0 ? null : Link(list);
        }

        Statement ParseConst()
        {
            _pos++;
            List<Statement> list = new List<Statement>();
            while (true)
            {
                Token t = Current;
                // Each name must be followed directly by '=', as in "Const A = 1, B = 2".
                if (t.TokenType != TKTYPE.IDENT || PeekToken(1).TokenID != TKID.EQ)
                    throw Error(Strings.ScriptEngineInvalidConstantDeclaration);
                // Skips both the name and the '='.
                _pos += 2;
                ValueHolder vh = DeclareVariable((string)t.Value);
                Expression value = ParseExpr();
                // Registered before the value is evaluated, so any later "A = ..." is rejected by
                // ParseAssignment.
                _engine.AddConstant(vh);
                try
                {
                    // known at once, so subs and functions parsed later can use it
                    vh.Value = value.Evaluate();
                }
                catch
                {
                }
                // The assignment is also kept as a statement, so running the script sets the value
                // again, including when the evaluation at parse time failed.
                list.Add(new AssignStatement() { Target = HolderExpression(t, vh), Value = value });
                if (!Is(TKID.COMMA))
                    break;
                _pos++;
            }
            return Link(list);
        }

        Statement ParseIf()
        {
            _pos++;
            IfStatement st = new IfStatement();
            Expression cond = ParseExpr();
            Expect(TKID.THEN, Strings.ScriptEngineThenExpected);

            // Anything after Then on the same line selects the one-line form.
            if (!AtEndOfStatement())
            {
                // one-line form: If c Then statement [Else statement]
                st.Conditions.Add(cond);
                // A null body becomes an empty Statement, so Conditions and Bodies stay paired by
                // index.
                st.Bodies.Add(ParseStatement() ?? new Statement());
                if (Is(TKID.ELSE))
                {
                    _pos++;
                    // Else is stored as one more condition and body pair with a MinusOneExpression
                    // as its condition, so it comes last in both lists.
                    st.Conditions.Add(new MinusOneExpression(_engine));
                    st.Bodies.Add(ParseStatement() ?? new Statement());
                }
                // An optional End If after the one-line form is consumed.
                if (Is(TKID.END) && PeekToken(1).TokenID == TKID.IF)
                    _pos += 2;
                return st;
            }

            st.Conditions.Add(cond);
            st.Bodies.Add(ParseBlock());
            while (true)
            {
                if (Is(TKID.ELSEIF))
                {
                    _pos++;
                    st.Conditions.Add(ParseExpr());
                    Expect(TKID.THEN, Strings.ScriptEngineThenExpected);
                    st.Bodies.Add(ParseBlock());
                    continue;
                }
                if (Is(TKID.ELSE))
                {
                    _pos++;
                    // Else with If on the same line reads as ElseIf
                    if (Is(TKID.IF))
                    {
                        _pos++;
                        st.Conditions.Add(ParseExpr());
                        Expect(TKID.THEN, Strings.ScriptEngineThenExpected);
                        st.Bodies.Add(ParseBlock());
                        continue;
                    }
                    // Else is the last branch. The loop then falls straight through to the End If
                    // check, so an ElseIf after Else throws EndIfExpected.
                    st.Conditions.Add(new MinusOneExpression(_engine));
                    st.Bodies.Add(ParseBlock());
                }
                if (Is(TKID.END) && PeekToken(1).TokenID == TKID.IF)
                {
                    _pos += 2;
                    return st;
                }
                // Reached when the branch block ended on anything but End If, for example Wend or
                // the end of the text.
                throw Error(Strings.ScriptEngineEndIfExpected);
            }
        }

        Statement ParseWhile()
        {
            _pos++;
            WhileStatement st = new WhileStatement();
            // The condition is followed directly by the body. Wend must close the loop.
            st.Condition = ParseExpr();
            st.Body = ParseBlock();
            Expect(TKID.WEND, Strings.ScriptEngineWendExpected);
            return st;
        }

        Statement ParseFor()
        {
            _pos++;
            // For must be followed by "name = start". IsAssignment checks this before anything is
            // parsed.
            if (Current.TokenType != TKTYPE.IDENT || !IsAssignment())
                throw Error(Strings.ScriptEngineAssignmentAfterForExpected);
            ForStatement st = new ForStatement();
            // The cast holds because ParseAssignment always returns an AssignStatement.
            st.Init = (AssignStatement)ParseAssignment();
            Expect(TKID.TO, Strings.ScriptEngineToExpected);
            st.Limit = ParseExpr();
            // Step is optional; without it st.Step is left unset.
            if (Is(TKID.STEP))
            {
                _pos++;
                st.Step = ParseExpr();
            }
            st.Body = ParseBlock();
            Expect(TKID.NEXT, Strings.ScriptEngineNextExpected);
            // An optional name after Next is skipped without being compared with the loop
            // variable.
            if (Current.TokenType == TKTYPE.IDENT)
                _pos++;
            return st;
        }

        void ParseProcedure()
        {
            bool isFunction = Is(TKID.FUNCTION);
            _pos++;
            // A definition inside another one is rejected, because _locals is non-null while a
            // body is being parsed.
            if (Current.TokenType != TKTYPE.IDENT || _locals != null)
                throw Error(isFunction ? Strings.ScriptEngineNameOfFunctionExpected : Strings.ScriptEngineNameOfSubExpected);
            Token nameToken = Current;
            string name = (string)nameToken.Value;
            _pos++;

            CallStatement cs;
            // Normally the entry comes from ScanProcedures. It is created here when the pre-scan
            // did not find the definition.
            if (!_procs.TryGetValue(name, out cs))
            {
                cs = isFunction ? new FunctionStatement() : new CallStatement();
                cs.Name = name;
                cs.Targets = new ArrayList();
                _procs[name] = cs;
            }

            // A fresh, case-insensitive table. The finally block clears it even when parsing
            // throws, so code after the definition never sees these locals.
            _locals = new Dictionary<string, ValueHolder>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // inside a function its name is the holder of its result
                FunctionStatement fs = cs as FunctionStatement;
                if (fs != null)
                    _locals[name] = fs.Result;

                if (Is(TKID.LPAREN))
                {
                    _pos++;
                    // Each parameter gets its own holder in the locals and a target expression in
                    // Targets, in declared order: "(ByRef a, b)" yields two targets.
                    while (!Is(TKID.RPAREN))
                    {
                        // parameters are passed by value unless declared ByRef
                        int passing = 2;
                        if (Is(TKID.BYREF))
                        {
                            passing = 1;
                            _pos++;
                        }
                        else if (Is(TKID.BYVAL))
                        {
                            _pos++;
                        }
                        Token p = Current;
                        if (p.TokenType != TKTYPE.IDENT)
                            throw Error(Strings.ScriptEngineSyntaxError);
                        _pos++;
                        ValueHolder vh = new ValueHolder();
                        _locals[(string)p.Value] = vh;
                        UserExpression target = HolderExpression(p, vh);
                        // The target's Position holds the passing mode: 1 for ByRef, 2 for ByVal
                        // or no keyword.
                        target.Position = passing;
                        cs.Targets.Add(target);
                        if (Is(TKID.COMMA))
                            _pos++;
                        else if (!Is(TKID.RPAREN))
                            throw Error(Strings.ScriptEngineUnbalancedParenthesis);
                    }
                    // Steps past the closing parenthesis.
                    _pos++;
                }

                // Replaces the empty placeholder body made by ScanProcedures.
                cs.Body = ParseBlock();
                // The closing keyword must match the kind of definition: "End Sub" after a
                // Function throws EndFunctionExpected.
                if (!Is(TKID.END) || PeekToken(1).TokenID != (isFunction ? TKID.FUNCTION : TKID.SUB))
                    throw Error(isFunction ? Strings.ScriptEngineEndFunctionExpected : Strings.ScriptEngineEndSubExpected);
                _pos += 2;
            }
            finally
            {
                _locals = null;
            }
        }

        #endregion
    }
}

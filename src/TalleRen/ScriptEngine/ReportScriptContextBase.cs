using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// The script context of a report: the report's engine, the stack of data scopes expressions
    /// are evaluated in, and the report's names (data fields, report fields, sections, groups,
    /// parameters, aggregates, Page and Pages).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ReportScriptContextBase : ScriptEngineContext
    {
        readonly FlexReport _report;
        readonly ScriptEngine _engine;
        DataScope _dataScope;

        /// <summary>
        /// Parsed expressions and scripts by the data fields they were bound to and their text.
        /// </summary>
        readonly Dictionary<Tuple<object, string>, ExpressionInfo> _expressions = new Dictionary<Tuple<object, string>, ExpressionInfo>();
        readonly Dictionary<Tuple<object, string>, Statement> _statements = new Dictionary<Tuple<object, string>, Statement>();
        int _cacheResetCount;

        /// <summary>
        /// The report's own script names (aggregates, group functions, Page, Pages).
        /// </summary>
        ReportFunctions _functions;

        internal ReportScriptContextBase(FlexReport report, ScriptEngine engine)
        {
            _report = report;
            _engine = engine;
        }

        /// <summary>
        /// Gets the report.
        /// </summary>
        public FlexReport Report
        {
            get { return _report; }
        }

        /// <summary>
        /// Gets the report's script engine.
        /// </summary>
        public ScriptEngine ScriptEngine
        {
            get { return _engine; }
        }

        /// <summary>
        /// Gets the current data scope.
        /// </summary>
        public DataScope DataScope
        {
            get { return _dataScope; }
        }

        /// <summary>
        /// Gets the report's culture.
        /// </summary>
        public override CultureInfo Culture
        {
            get { return _report.ActualCulture; }
        }

        internal ReportFunctions Functions
        {
            get
            {
                if (_functions == null)
                    _functions = new ReportFunctions(this);
                return _functions;
            }
        }

        #region Data scopes

        /// <summary>
        /// Makes a scope current and returns the one that was.
        /// </summary>
        public DataScope SetDataScope(DataScope scope)
        {
            DataScope previous = _dataScope;
            _dataScope = scope;
            return previous;
        }

        /// <summary>
        /// Makes a scope current with the current one as its parent.
        /// </summary>
        public void PushDataScope(DataScope scope)
        {
            scope.Parent = _dataScope;
            _dataScope = scope;
            Functions.OnScopePushed(scope);
        }

        /// <summary>
        /// Makes the parent of the current scope current.
        /// </summary>
        public void PopDataScope()
        {
            Functions.OnScopePopped(_dataScope);
            _dataScope = _dataScope.Parent;
        }

        #endregion

        /// <summary>
        /// Forgets parsed expressions and scripts and the current scope (done before and after each
        /// rendering, when data sources change).
        /// </summary>
        public virtual void Reset()
        {
            _expressions.Clear();
            _statements.Clear();
            Functions.ClearPages();
            _dataScope = null;
        }

        /// <summary>
        /// The key parsed text is kept under: bindings depend on the data fields in scope, and on
        /// the script variables, which an engine reset forgets.
        /// </summary>
        Tuple<object, string> CacheKey(string text)
        {
            if (_cacheResetCount != _engine.ResetCount)
            {
                _expressions.Clear();
                _statements.Clear();
                _cacheResetCount = _engine.ResetCount;
            }
            object fields = null;
            if (_dataScope != null && _dataScope.DataHandler != null)
                fields = _dataScope.DataHandler.Fields;
            return Tuple.Create(fields ?? (object)string.Empty, text);
        }

        #region Parsing

        /// <summary>
        /// Parses the report's global scripts so their subs and functions are bound to the data in
        /// scope; errors are reported like script errors.
        /// </summary>
        public void ParseGlobalScripts()
        {
            string text = _report.GlobalScripts;
            if (string.IsNullOrEmpty(text))
                return;
            try
            {
                _engine.ParseStatement(text, this, true);
            }
            catch (Exception ex)
            {
                ReportError(FlexReport.c_ScriptNameGlobalScripts, ex);
            }
        }

        /// <summary>
        /// Parses an expression; returns null when the text is not a valid expression.
        /// </summary>
        public ExpressionInfo Parse(string text)
        {
            try
            {
                return ParseExpression(text);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Parses an expression; throws when the text is not a valid expression. Expressions that
        /// depend on two-pass names are parsed anew each time, since their trees are changed for the
        /// second pass.
        /// </summary>
        internal ExpressionInfo ParseExpression(string text)
        {
            Tuple<object, string> key = CacheKey(text);
            ExpressionInfo info;
            if (_expressions.TryGetValue(key, out info))
                return info;
            bool twoPass;
            Expression expr = _engine.ParseExpression(text, this, out twoPass);
            expr.Text = text;
            info = new ExpressionInfo(expr, twoPass);
            if (!twoPass)
                _expressions[key] = info;
            return info;
        }

        /// <summary>
        /// Parses a script; throws when it is not valid. Subs and functions of a global script
        /// become global.
        /// </summary>
        public void ParseStatement(Script script)
        {
            _engine.ParseStatement(script.Text, this, script.IsGlobal);
        }

        #endregion

        #region Evaluation

        /// <summary>
        /// Evaluates an expression; on an error returns false with value set to defValue.
        /// </summary>
        public bool Evaluate(Expression expr, object defValue, out object value)
        {
            if (expr == null)
            {
                value = defValue;
                return false;
            }
            try
            {
                value = expr.Evaluate();
                return true;
            }
            catch
            {
                value = defValue;
                return false;
            }
        }

        /// <summary>
        /// Evaluates a condition: a nonzero number or True; defValue when it cannot be evaluated.
        /// </summary>
        public bool Evaluate(Expression expr, bool defValue)
        {
            object value;
            if (!Evaluate(expr, defValue, out value))
                return defValue;
            if (value is bool)
                return (bool)value;
            double d;
            if (TryToDbl(value, false, out d))
                return d != 0;
            return defValue;
        }

        /// <summary>
        /// Parses and evaluates an expression; on an error returns false with value set to defValue.
        /// </summary>
        public bool Evaluate(string text, object defValue, out object value)
        {
            ExpressionInfo info = Parse(text);
            if (info == null)
            {
                value = defValue;
                return false;
            }
            return Evaluate(info.Expression, defValue, out value);
        }

        /// <summary>
        /// Parses and runs a script; with reportErrors set, an error goes to the report's error
        /// handling (fatal unless IgnoreScriptErrors), otherwise it is dropped.
        /// </summary>
        public void Execute(string text, string name, bool reportErrors)
        {
            if (string.IsNullOrEmpty(text))
                return;
            Execute(new Script(text, name, false), reportErrors);
        }

        /// <summary>
        /// Parses and runs a script (see <see cref="Execute(string, string, bool)"/>).
        /// </summary>
        public void Execute(Script script, bool reportErrors)
        {
            if (script == null || string.IsNullOrEmpty(script.Text))
                return;
            Statement st;
            try
            {
                if (script.IsGlobal)
                    st = _engine.ParseStatement(script.Text, this, true);
                else
                {
                    Tuple<object, string> key = CacheKey(script.Text);
                    if (!_statements.TryGetValue(key, out st))
                    {
                        st = _engine.ParseStatement(script.Text, this, false);
                        _statements[key] = st;
                    }
                }
                st.Execute(_engine);
            }
            catch (Exception ex)
            {
                if (reportErrors)
                    ReportError(script.Name, ex);
            }
        }

        void ReportError(string name, Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
                ex = ex.InnerException;
            string message = string.IsNullOrEmpty(name)
                ? string.Format(Strings.ScriptEngineUnnamedScriptFailedToExecute, ex.Message)
                : string.Format(Strings.ScriptEngineScriptFailedToExecute, name, ex.Message);
            _report.DoOnError(new Exception(message, ex), !_report.IgnoreScriptErrors);
        }

        /// <summary>
        /// Converts a value to text with the report's culture.
        /// </summary>
        public string ValueToString(object value)
        {
            return ValueToString(value, Culture);
        }

        /// <summary>
        /// Converts a value to text; null and DBNull give the text for null.
        /// </summary>
        public string ValueToStringCheckNull(object value)
        {
            if (C1.Document.Utils.IsNull(value))
                return C1.Document.Strings.Null;
            return ValueToString(value, Culture);
        }

        /// <summary>
        /// Fixes an expression that depends on two-pass names for its evaluation after all pages
        /// are known: names are replaced by their current values, Page by the current page, Pages by
        /// a reference to the final page count.
        /// </summary>
        /// <returns>False when the expression cannot be prepared.</returns>
        public bool PrepareForSecondPass(Expression expr, SecondPassContext context, object stateToken, out string pageNumberFormat)
        {
            pageNumberFormat = null;
            if (expr == null)
                return false;
            try
            {
                context.Page = _report.MasterReport.Page;
                expr.PrepareForSecondPass(context, _engine);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Names

        /// <summary>
        /// Resolves a name: script variables, data fields of the current scope, report fields,
        /// sections and groups, parameters, "Report", the report's functions, data scope names, and
        /// last the objects the report's GetScriptObject event supplies.
        /// </summary>
        public override object GetObjectByName(string name)
        {
            object o = _engine.GetVariable(name);
            if (o != null)
                return o;

            if (_dataScope != null && _dataScope.DataHandler != null && _dataScope.DataHandler.Fields != null)
            {
                DataField df;
                if (_dataScope.DataHandler.Fields.FieldsByName.TryGetValue(name, out df))
                    return df;
            }

            o = _report.Fields.FindByName(name);
            if (o != null)
                return o;
            o = _report.Sections.FindByName(name);
            if (o != null)
                return o;
            o = _report.Groups.FindByName(name);
            if (o != null)
                return o;
            o = _report.Parameters.FindByName(name);
            if (o != null)
                return o;

            if (ScriptEngine.CompareIdent(name, ReportScope.ReportName) == 0)
                return _report;

            o = Functions.GetFunction(name);
            if (o != null)
                return o;

            for (DataScope scope = _dataScope; scope != null; scope = scope.Parent)
            {
                if (ScriptEngine.CompareIdent(scope.Name, name) == 0)
                    return scope;
            }

            return _report.FindScriptObject(name);
        }

        #endregion
    }
}

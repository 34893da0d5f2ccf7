using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// Evaluates expressions and scripts of a report with names supplied by the caller, which are
    /// looked up before the report's names.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ScriptEvaluator : ReportScriptContextBase
    {
        readonly IReportScriptContext _callerContext;

        /// <summary>
        /// Creates an evaluator over a report's context, in its current data scope.
        /// </summary>
        public ScriptEvaluator(ReportScriptContext reportContext, IReportScriptContext callerContext)
            : base(reportContext.Report, reportContext.ScriptEngine)
        {
            _callerContext = callerContext;
            SetDataScope(reportContext.DataScope);
        }

        /// <summary>
        /// Resolves a name: the caller's names first, then the report's.
        /// </summary>
        public override object GetObjectByName(string name)
        {
            if (_callerContext != null && _callerContext.IsDefined(name))
            {
                object o = _callerContext.GetObjectByName(name);
                // a name defined as null still stands for something
                return o ?? new ValueHolder();
            }
            return base.GetObjectByName(name);
        }
    }
}

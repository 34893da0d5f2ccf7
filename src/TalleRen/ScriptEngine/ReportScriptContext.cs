using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// The script context of a report; it becomes the context of the report's script engine.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ReportScriptContext : ReportScriptContextBase
    {
        /// <summary>
        /// Creates the context of a report.
        /// </summary>
        public ReportScriptContext(FlexReport report)
            : base(report, report.ScriptEngine)
        {
            report.ScriptEngine.Context = this;
        }
    }
}

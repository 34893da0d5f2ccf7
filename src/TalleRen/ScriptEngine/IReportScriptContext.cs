namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// Names supplied by the caller of <see cref="FlexReport.Evaluate(string, IReportScriptContext)"/>
    /// and <see cref="FlexReport.Execute(string, IReportScriptContext)"/>; they are looked up before the
    /// report's own names.
    /// </summary>
    public interface IReportScriptContext
    {
        /// <summary>
        /// Whether the caller defines a name.
        /// </summary>
        bool IsDefined(string name);

        /// <summary>
        /// Gets the object or value for a name the caller defines.
        /// </summary>
        object GetObjectByName(string name);
    }
}

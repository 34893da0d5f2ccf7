using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// Supplies the script context a <see cref="ScriptValue{T}"/> evaluates in and hears of its changes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IScriptContextProvider
    {
        /// <summary>
        /// The script context; null when the owner is not in a report.
        /// </summary>
        ReportScriptContextBase ScriptContext { get; }

        /// <summary>
        /// Called when a value owned by the provider changes.
        /// </summary>
        void OnChanged(object sender);
    }
}

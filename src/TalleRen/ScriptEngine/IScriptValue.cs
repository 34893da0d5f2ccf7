using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// A property value that takes assignments from scripts itself.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IScriptValue
    {
        /// <summary>
        /// Assigns a value given by a script.
        /// </summary>
        void SetValue(object value, ScriptEngine engine);
    }
}

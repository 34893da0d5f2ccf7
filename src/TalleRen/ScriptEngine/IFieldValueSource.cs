using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// An object whose value a script reads when it names it (a data field, a script value).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IFieldValueSource
    {
        /// <summary>
        /// Gets the current value.
        /// </summary>
        object GetValue();
    }
}

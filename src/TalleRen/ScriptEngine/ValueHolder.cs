using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// Storage of a script variable, constant, parameter or function result.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ValueHolder
    {
        /// <summary>
        /// Gets or sets the value held.
        /// </summary>
        public object Value;
    }
}

using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// What the first pass keeps for an expression that is evaluated again in the second pass:
    /// the page the value was rendered on.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SecondPassContext
    {
        /// <summary>
        /// Creates the context.
        /// </summary>
        public SecondPassContext(object fragment, object state)
        {
        }

        /// <summary>
        /// The page number current when the fragment was rendered.
        /// </summary>
        public int Page { get; internal set; }
    }
}

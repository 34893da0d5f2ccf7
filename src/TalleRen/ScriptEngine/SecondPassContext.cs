using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// What the first pass keeps for an expression that is evaluated again in the second pass:
    /// the rendered fragment showing its value and the state it was rendered in.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SecondPassContext
    {
        /// <summary>
        /// Creates the context.
        /// </summary>
        public SecondPassContext(object fragment, object state)
        {
            Fragment = fragment;
            State = state;
        }

        /// <summary>
        /// The fragment that shows the value.
        /// </summary>
        public object Fragment { get; private set; }

        /// <summary>
        /// The render state the fragment belongs to.
        /// </summary>
        public object State { get; private set; }

        /// <summary>
        /// The page number current when the fragment was rendered.
        /// </summary>
        public int Page { get; internal set; }
    }
}

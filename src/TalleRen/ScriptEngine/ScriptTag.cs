using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// A name whose value is final only in a second pass (such as Pages). In the first pass it
    /// gives a provisional value; before the second pass it is replaced by what
    /// <see cref="PrepareForSecondPass"/> returns.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ScriptTag
    {
        /// <summary>
        /// Gets the value as known now.
        /// </summary>
        public abstract object GetObjectValue();

        /// <summary>
        /// Returns the object that stands for this tag in the second pass.
        /// </summary>
        /// <param name="engine">Engine of the first pass.</param>
        /// <param name="firstPassData">The data kept from the first pass (a <see cref="SecondPassContext"/>).</param>
        /// <param name="args">Evaluated arguments, or null.</param>
        public abstract object PrepareForSecondPass(ScriptEngine engine, object firstPassData, object[] args);
    }
}

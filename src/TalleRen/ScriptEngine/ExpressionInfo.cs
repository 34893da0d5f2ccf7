using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// A parsed expression and whether it needs a second pass (it names Page, Pages or another
    /// <see cref="ScriptTag"/>).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ExpressionInfo
    {
        /// <summary>
        /// The expression tree.
        /// </summary>
        public Expression Expression;

        /// <summary>
        /// True when the expression names a two-pass identifier.
        /// </summary>
        public bool DependOnTwoPassIdentifiers;

        internal ExpressionInfo(Expression expression, bool dependOnTwoPassIdentifiers)
        {
            Expression = expression;
            DependOnTwoPassIdentifiers = dependOnTwoPassIdentifiers;
        }
    }
}

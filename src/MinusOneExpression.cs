/*
 * Leaf node with no token whose evaluation returns the integer -1, the script's true value.
 */
using TalleRen;
using TalleRen.ScriptEngine;

/// <summary>
/// Represents the constant -1.
/// </summary>
internal class MinusOneExpression : Expression
{
    internal MinusOneExpression(ScriptEngine node) :
      base(node)
    {
    }
  
    public override object Evaluate()
    {
        return -1;
    }
}

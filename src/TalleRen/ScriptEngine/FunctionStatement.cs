using TalleRen.ScriptEngine;

/// <summary>
/// A Function: a sub whose body assigns its result to a holder named after the function.
/// </summary>
internal class FunctionStatement : CallStatement
{
  internal ValueHolder Result = new ValueHolder();
}

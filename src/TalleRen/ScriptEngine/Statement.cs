/*
 * Script statements form singly linked chains through NextStatement. Each statement does its own
 * work and then calls the base Execute to run the next one, so a chain runs as nested calls.
 * Conditions go through ScriptEngine.ToDbl, so any nonzero value, including True as -1, counts as
 * true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using TalleRen;
using TalleRen.ScriptEngine;

namespace TalleRen.ScriptEngine
{
  /// <summary>
  /// Base class for script statements.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class Statement
  {
    /// <summary>
    /// Null ends the chain.
    /// </summary>
    internal Statement NextStatement;

    /// <summary>
    /// Executes a statement
    /// </summary>
    /// <param name="scriptEngine">The script engine adjoined with this statement</param>
    public virtual void Execute(ScriptEngine scriptEngine)
    {
      if (NextStatement != null) NextStatement.Execute(scriptEngine);
    }
  }
}

internal class AssignStatement : Statement
{
  internal UserExpression Target;
  internal Expression Value;

  public override void Execute(ScriptEngine scriptEngine)
  {
    // A null Target means the value is evaluated only for its side effects, such as a call.
    if (Target != null)
      Target.SetObjectValue(Value.Evaluate());
    else
      Value.Evaluate();

    base.Execute(scriptEngine);
  }
}

internal class IfStatement : Statement
{
  internal List<Expression> Conditions = new List<Expression>();
  internal List<Statement> Bodies = new List<Statement>();

  public override void Execute(ScriptEngine scriptEngine)
  {
    // Conditions[i] guards Bodies[i]. Only the first nonzero condition runs its body.
    int cnt = Conditions.Count;
    for (int i = 0; i < cnt; i++)
    {
      if (scriptEngine.ToDbl(Conditions[i].Evaluate()) != 0)
      {
        Bodies[i].Execute(scriptEngine);
        break;
      }
    }
    base.Execute(scriptEngine);
  }
}

internal class ForStatement : Statement
{
  internal AssignStatement Init;
  internal Expression Limit;
  internal Expression Step;
  internal Statement Body;

  public override void Execute(ScriptEngine scriptEngine)
  {
    Init.Execute(scriptEngine);
    // Step and limit are evaluated once, before the first pass. A zero step throws before the body
    // ever runs.
    double incr = Step == null ? 1 : scriptEngine.ToDbl(this.Step.Evaluate());
    double endVal = scriptEngine.ToDbl(this.Limit.Evaluate());
    
    if (incr == 0)
    {
      throw new Exception(Strings.ScriptEngineExceptionInfiniteLoop);
    }

    while (true)
    {
      // The counter is read back on each pass, so a body that assigns it changes the next test.
      // The limit is inclusive: For i = 1 To 3 runs with 1, 2 and 3, then 4 > 3 stops the loop and
      // leaves i at 4.
      double d = scriptEngine.ToDbl(Init.Target.Evaluate());
      if (incr > 0 && d > endVal || incr < 0 && d < endVal) break;
      this.Body.Execute(scriptEngine);
      Init.Target.SetObjectValue(d + incr);
    }
    base.Execute(scriptEngine);
  }
}

internal class WhileStatement : Statement
{
  internal Expression Condition;
  internal Statement Body;

  public override void Execute(ScriptEngine scriptEngine)
  {
    while (scriptEngine.ToDbl(this.Condition.Evaluate()) != 0)
    {
      this.Body.Execute(scriptEngine);
    }
    base.Execute(scriptEngine);
  }
}

internal class CallStatement : Statement
{
  internal string Name;
  internal ArrayList Targets;
  internal Statement Body;

  public void Invoke(ScriptEngine scriptEngine, ArrayList values)
  {
    // The last entry of the caller's parms, when it is an ArrayList, holds the argument
    // expressions. ScriptEngine.GetObjectValue has already checked that their count equals
    // Targets.Count.
    ArrayList parms = (values != null && values.Count > 0 && values[values.Count - 1] is ArrayList) ? (values[values.Count - 1] as ArrayList) : new ArrayList();

    //evaluate and assign passed parameters
    for (int i = 0; i < parms.Count; i++)
    {
      object o = ((Expression)parms[i]).Evaluate();
      ((UserExpression)Targets[i]).SetObjectValue(o);
    }

    this.Body.Execute(scriptEngine);

    //set parameters passed by reference
    for (int i = 0; i < parms.Count; i++)
    {
      Expression parm = Targets[i] as Expression;
      // Only arguments that are names can receive a value back. The parameter's final value is
      // copied to them when its Position is 0 or 1.
      if (parms[i] is UserExpression)
      {
        if (parm.Position == 0 || parm.Position == 1)
        {
          object o = parm.Evaluate();
          ((UserExpression)parms[i]).SetObjectValue(o);
        }
      }
    }
  }
}

/*
 * UserExpression reads and writes the object bound to a script name, which is held in the token's
 * tokenParam. Holders such as ValueHolder, ObjectReference, IScriptValue, IFieldValueSource and
 * ScriptTag are handled directly. Any other object is walked by UserEval through parms: a string
 * entry names a property or method, an ArrayList after it supplies arguments, and a leading
 * ArrayList calls a Value method. Evaluate goes through ScriptEngine.GetObjectValue, which calls
 * subs and functions and otherwise comes back to GetObjectValue here. SetObjectValue walks the
 * same path and converts the value in UserSetValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using C1.Document;
using C1.Interop;

namespace TalleRen.ScriptEngine
{
  /// <summary>
  /// This class is used to evaluate a given user expression
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class UserExpression : ParmExpression
  {
    /// <summary>
    /// Constructs an UserExpression
    /// </summary>
    /// <param name="engine">The script engine which will use this instance of the Defination class</param>
    /// <param name="token">The token</param>
    /// <param name="parms">The parameters.</param>
    internal UserExpression(ScriptEngine engine, Token token, ArrayList parms)
      : base(engine, token, parms)
    {
    }

    const BindingFlags userEvalBindingFlags = BindingFlags.IgnoreCase | BindingFlags.Static |
        BindingFlags.Instance | BindingFlags.Public;

    /// <summary>
    /// Walks parms starting from UserObject, and each member it resolves becomes the new obj. The
    /// walk ends in one of two states. If the last member is a property, pi is that property and
    /// obj is its owner, so the caller can read it or write it. Otherwise pi is null and obj holds
    /// the final result.
    /// </summary>
    void UserEval(out System.Reflection.PropertyInfo pi, out object obj)
    {
      obj = this.UserObject;
      pi = null;

      for (int i = 0; i < ParmCnt; i++)
      {
        Object[] objParms = null;
        Type[] typeParms = new Type[0];

        Type type = obj.GetType();

        if (parms[i] is string)
        {
          string str = (string)parms[i];

          MethodInfo mi;

          // An ArrayList right after a member name holds that member's arguments. Incrementing i
          // consumes it, so the loop skips past it.
          if (i < ParmCnt - 1 && parms[i + 1] is ArrayList)
          {
            i++;

            ArrayList callParms = (ArrayList)parms[i];
            objParms = new Object[callParms.Count];
            typeParms = new Type[callParms.Count];

            for (int j = 0; j < callParms.Count; j++)
            {
              objParms[j] = ((Expression)callParms[j]).Evaluate();
              // A null argument is typed as object, so it matches an object parameter.
              typeParms[j] = objParms[j]?.GetType() ?? typeof(object);
            }
          }

          // Members declared on the runtime type itself are tried first, and inherited ones only
          // when none is found. This lets a member hidden with the same name in a derived type
          // win.
          pi = C1.Document.Utils.GetProperty(
              type,
              str,
              BindingFlags.IgnoreCase|
                  BindingFlags.DeclaredOnly|
                  BindingFlags.Instance|
                  BindingFlags.Static|
                  BindingFlags.Public,
              null,
              typeParms);

          if (pi == null)
          {
            pi = C1.Document.Utils.GetProperty(
                type,
                str,
                BindingFlags.IgnoreCase|
                    BindingFlags.Instance|
                    BindingFlags.Static|
                    BindingFlags.Public,
                null,
                typeParms);
          }

          if (pi != null)
          {
            // A property that is not the last step is read at once, and the walk goes on with its
            // value.
            if (pi != null && (i < ParmCnt - 1))
            {
              obj = pi.GetValue(obj, null);
              pi = null;
            }
          }
          else
          {
            mi = C1.Document.Utils.GetMethod(
                type,
                str,
                BindingFlags.IgnoreCase|
                    BindingFlags.DeclaredOnly|
                    BindingFlags.Instance|
                    BindingFlags.Static|
                    BindingFlags.Public,
                typeParms);

            if (mi == null)
            {
              mi = C1.Document.Utils.GetMethod(
                  type,
                  str,
                  BindingFlags.IgnoreCase|
                      BindingFlags.Instance|
                      BindingFlags.Static|
                      BindingFlags.Public,
                  typeParms);
            }

            if (mi == null)
            {
              // This is a last resort that matches by name alone. The evaluated arguments are then
              // converted with the context's TryAsType, and any argument that fails to convert is
              // passed as null. A method whose parameter count differs is rejected.
              mi = type.GetMethod(
                  str,
                  BindingFlags.IgnoreCase|
                      BindingFlags.Instance|
                      BindingFlags.Static|
                      BindingFlags.Public);
              if (mi != null)
              {
                var p = mi.GetParameters();
                if (p.Length == objParms.Length)
                {
                  for (var j = 0; j < objParms.Length; ++j)
                  {
                    if (!m_Script.Context.TryAsType(objParms[j], p[j].ParameterType, out objParms[j]))
                    {
                      objParms[j] = null;
                    }
                  }
                }
                else
                {
                  mi = null;
                }
              }
            }

            if (mi != null)
            {
              obj = mi.Invoke(obj, objParms);
              pi = null;
            }
            else
            {
              if (objParms != null)
              {
                // A name with arguments that is neither a method nor an indexed property is
                // treated as a collection access. For example, Fields("Name") reads the Fields
                // property first and then indexes its value. A name of Item indexes the current
                // object directly.
                if (string.Compare(str, "Item", StringComparison.OrdinalIgnoreCase) != 0)
                {
                  pi = type.GetProperty(
                    str,
                    BindingFlags.IgnoreCase |
                    BindingFlags.DeclaredOnly |
                    BindingFlags.Instance |
                    BindingFlags.Static |
                    BindingFlags.Public);

                  if (pi == null)
                  {
                    pi = type.GetProperty(
                    str,
                    BindingFlags.IgnoreCase |
                    BindingFlags.Instance |
                    BindingFlags.Static |
                    BindingFlags.Public);
                  }

                  if (pi != null)
                  {
                    obj = pi.GetValue(obj, null);
                    type = obj.GetType();
                  }
                }

                // indexer
                for (int j = 0; j < objParms.Length; j++)
                {
                  // Script numbers are doubles, so they are truncated to int so that int indexers
                  // match. For example, an index of 2.7 becomes 2.
                  if (objParms[j] is double)
                  {
                    objParms[j] = (int)((double)objParms[j]);
                    typeParms[j] = typeof(int);
                  }
                }

                pi = C1.Document.Utils.GetProperty(
                    type,
                    "Item",
                    BindingFlags.IgnoreCase|
                        BindingFlags.DeclaredOnly|
                        BindingFlags.Instance|
                        BindingFlags.Static|
                        BindingFlags.Public,
                    null,
                    typeParms);

                if (pi == null)
                {
                  pi = C1.Document.Utils.GetProperty(
                      type,
                      "Item",
                      BindingFlags.IgnoreCase|
                          BindingFlags.Instance|
                          BindingFlags.Static|
                          BindingFlags.Public,
                      null,
                      typeParms);
                }

                if (pi != null)
                {
                  obj = pi.GetValue(obj, objParms);
                  pi = null;
                  continue;
                }
                else if (obj is IList && typeParms.Length == 1 && typeParms[0] == typeof(int))
                {
                  obj = ((IList)obj)[(int)objParms[0]];
                  pi = null;
                  continue;
                }
              }
              // A string member that matches no property, method or indexer stops the evaluation
              // with an exception.
              throw new Exception(string.Format(Strings.ScriptEngineExceptionPropertyMethodNotFound, str));
            }
          }
        }
        // call value method
        else
        {
          // A non-string entry calls a Value method on the current object, and this always ends
          // the walk. The first lookup matches on the raw entries' types, so a Value overload that
          // takes expressions receives them unevaluated.
          if (parms[i] is ArrayList)
          {
            ArrayList valueParams = (ArrayList)parms[i];
            objParms = new Object[valueParams.Count];
            typeParms = new Type[valueParams.Count];

            for (int j = 0; j < valueParams.Count; j++)
            {
              objParms[j] = valueParams[j];
              typeParms[j] = objParms[j].GetType();
            }
            var mi = C1.Document.Utils.GetMethod(
                type,
                "Value",
                BindingFlags.IgnoreCase|
                    BindingFlags.Instance|
                    BindingFlags.Static|
                    BindingFlags.Public,
                typeParms);

            if (mi != null)
            {
              obj = mi.Invoke(obj, objParms);
              pi = null;
              return;
            }

            // The second lookup evaluates the Expression entries and matches on the types of the
            // results. A null result is typed as object.
            for (int j = 0; j < valueParams.Count; j++)
            {
              if (valueParams[j] is Expression)
              {
                objParms[j] = ((Expression)valueParams[j]).Evaluate();
                typeParms[j] = objParms[j]?.GetType() ?? typeof(object);
              }
            }

            mi = C1.Document.Utils.GetMethod(
                    type,
                    "Value",
                    BindingFlags.IgnoreCase |
                        BindingFlags.Instance |
                        BindingFlags.Static |
                        BindingFlags.Public,
                    typeParms);
            if (mi != null)
            {
              obj = mi.Invoke(obj, objParms);
              pi = null;
              return;
            }
          }

          // A non-string entry that is not an ArrayList ends the walk and leaves obj unchanged.
          pi = null;
          return;
        }
      }
    }

    /// <summary>
    /// Converts a script value to pi's type before assigning it. Numeric targets go through
    /// ScriptEngine.ToDbl and a cast, which truncates the fraction: 3.9 assigned to an int property
    /// stores 3.
    /// </summary>
    void UserSetValue(PropertyInfo pi, object obj, object value)
    {
      if (pi.PropertyType == typeof(byte))
      {
        pi.SetValue(obj, (byte)m_Script.ToDbl(value), null);
      }
      else if (pi.PropertyType == typeof(sbyte))
      {
        pi.SetValue(obj, (sbyte)m_Script.ToDbl(value), null);
      }
      else if (pi.PropertyType == typeof(short))
      {
        pi.SetValue(obj, (short)m_Script.ToDbl(value), null);
      }
      else if (pi.PropertyType == typeof(ushort))
      {
        pi.SetValue(obj, (ushort)m_Script.ToDbl(value), null);
      }
      else if (pi.PropertyType == typeof(int))
      {
        pi.SetValue(obj, (int)m_Script.ToDbl(value), null);
      }
      else if (pi.PropertyType == typeof(uint))
      {
        pi.SetValue(obj, (uint)m_Script.ToDbl(value), null);
      }
      else if (pi.PropertyType == typeof(long))
      {
        pi.SetValue(obj, (long)m_Script.ToDbl(value), null);
      }
      else if (pi.PropertyType == typeof(ulong))
      {
        pi.SetValue(obj, (ulong)m_Script.ToDbl(value), null);
      }
      else if (pi.PropertyType == typeof(float))
      {
        pi.SetValue(obj, (float)m_Script.ToDbl(value), null);
      }
      else if (pi.PropertyType == typeof(double))
      {
        pi.SetValue(obj, m_Script.ToDbl(value), null);
      }
      else if (pi.PropertyType == typeof(decimal))
      {
        pi.SetValue(obj, (decimal)m_Script.ToDbl(value), null);
      }
      else if (pi.PropertyType == typeof(bool))
      {
        // Any nonzero number is true, so a script True of -1 stores true.
        pi.SetValue(obj, (m_Script.ToDbl(value) != 0), null);
      }
      else if (pi.PropertyType == typeof(DateTime))
      {
        pi.SetValue(obj, m_Script.ToDateTime(value), null);
      }
      else if (pi.PropertyType == typeof(string))
      {
        pi.SetValue(obj, m_Script.ValueToString(value), null);
      }
      else if (pi.PropertyType == typeof(Color))
      {
        if (value is Color)
        {
          pi.SetValue(obj, value, null);
        }
        else
        {
          // A color can be given as a color, as text parsed with the engine's culture, or as a
          // number.
          string str = value as string;
          if (str != null)
          {
            if (Utils.TryColorFromString(str, m_Script.Culture, out var color))
            {
              pi.SetValue(obj, color, null);
            }
            else
            {
              throw new ScriptException(Strings.ScriptEngineInvalidValueNotColor, str);
            }
          }
          else
          {
            double d;
            if (m_Script.TryToDbl(value, true, out d))
            {
              // A number is read as an OLE color. If the top byte is zero, it is read without
              // alpha, so 255 goes to FromOle. Otherwise the top byte carries alpha and it goes to
              // FromOleAlpha.
              int i = unchecked((int)(long)m_Script.ToDbl(value));
              Color color = (i & 0xFF000000) == 0 ? C1Colors.FromOle(i) : C1Colors.FromOleAlpha(i);
              pi.SetValue(obj, color, null);
            }
            else
            {
              throw new ScriptException(Strings.ScriptEngineInvalidValueNotColor, value);
            }
          }
        }
      }
      else if (C1.Document.Utils.IsNull(value))
      {
        // Values that Utils.IsNull reports are assigned as they are, with no conversion.
        pi.SetValue(obj, value, null);
      }
      else if (pi.PropertyType == value.GetType())
      {
        pi.SetValue(obj, value, null);
      }
      else
      {
        if (C1.Document.Utils.IsEnum(pi.PropertyType))
        {
          double d;
          // A number becomes integer text, so 2.0 becomes "2". Enum.Parse accepts both that text
          // and a member name, ignoring case. If parsing fails, the value falls through to the
          // next steps.
          string str = C1.Document.Utils.TryAsNumber(value, out d) ? ((int)d).ToString() : m_Script.ValueToString(value);

          object objEnum;
          try
          {
            objEnum = Enum.Parse(pi.PropertyType, str, true);
          }
          catch
          {
            objEnum = null;
          }
          if (objEnum != null)
          {
            pi.SetValue(obj, objEnum, null);
            return;
          }
        }

        // For IScriptValue properties, the value is pushed into the object the property already
        // holds instead of replacing it. A null instance throws.
        if (C1.Document.Utils.GetInterface(pi.PropertyType, "IScriptValue", false) == typeof(IScriptValue))
        {
          IScriptValue iv = pi.GetValue(obj, null) as IScriptValue;
          if (iv == null)
          {
            throw new Exception(string.Format(
                Strings.ScriptEngineCannotAssignValueViaIScriptValue,
                obj.GetType().FullName,
                pi.Name));
          }
          iv.SetValue(value, m_Script);
        }
        else
        {
          // Other values use the type's TypeConverter when it accepts the value's type, and are
          // otherwise assigned directly.
          TypeConverter tc = TypeDescriptor.GetConverter(pi.PropertyType);
          if (tc != null && tc.CanConvertFrom(value.GetType()))
          {
            pi.SetValue(obj, tc.ConvertFrom(value), null);
          }
          else
          {
            pi.SetValue(obj, value, null);
          }
        }
      }
    }

    /// <summary>
    /// Parses and assigns scripted parameter for user defined functions
    /// </summary>
    /// <param name="firstPassData">The data returned from a <see cref="ScriptEngine.Load(string)">native initialization</see> during a first pass.</param>
    /// <param name="secondPassEngine">The engine instance used in a second pass evaluation.</param>
    public override void PrepareForSecondPass(object firstPassData, ScriptEngine secondPassEngine)
    {
      // Computes the value this name will give in the second pass and stores it in the token.
      // Because the token is read by UserObject, the expression then resolves to the stored
      // result. A ScriptTag receives the first-pass data and the evaluated arguments. Any other
      // object is simply evaluated now.
      var function = UserObject as ScriptTag;
      object o;
      if (function != null)
      {
        if (ParmCnt > 0)
        {
          object[] args;
          // When the first parm is an ArrayList, its expressions are the argument list. Otherwise
          // each parm is taken through Parm.
          if (parms[0] is ArrayList list)
          {
            //parameter array
            args = new object[list.Count];
            for (int i = 0; i < args.Length; i++)
            {
              args[i] = ((Expression)list[i]).Evaluate();
            }
          }
          else
          {
            args = new object[ParmCnt];
            for (int i = 0; i < args.Length; i++)
            {
              args[i] = Parm(i);
            }
          }
          o = function.PrepareForSecondPass(m_Script, firstPassData, args);
        }
        else
        {
          o = function.PrepareForSecondPass(m_Script, firstPassData, null);
        }
      }
      else
      {
        o = Evaluate();
      }

      m_Token.tokenParam = o;
      base.PrepareForSecondPass(firstPassData, secondPassEngine);
    }

    /// <summary>
    /// Evaluates a given user expression
    /// </summary>
    /// <returns></returns>
    override public object Evaluate()
    {
      // Subs and functions are called by the engine, and every other name comes back to
      // GetObjectValue().
      return m_Script.GetObjectValue(this);
    }

    object ValueOf(object val)
    {
      // Objects that supply a field value are replaced by that value, and anything else passes
      // through unchanged.
      IFieldValueSource source = val as IFieldValueSource;
      if (source != null)
      {
        return source.GetValue();
      }
      return val;
    }

    /// <summary>
    /// Evaluates a given user expression
    /// </summary>
    /// <returns></returns>
    public object GetObjectValue()
    {
      //get object
      object obj = this.UserObject;
      if (C1.Document.Utils.IsNull(obj))
      {
        return null;
      }

      Type t = obj.GetType();

      // Strings and value types are already final values and need no member walk.
      if (obj is string || C1.Document.Utils.IsValueType(t))
      {
        return obj;
      }

      // When EvaluateTags is off, a ScriptTag is not asked for its value and is walked like any
      // other object.
      if (m_Script.EvaluateTags && obj is ScriptTag)
      {
        return ((ScriptTag)obj).GetObjectValue();
      }

      if (obj is ValueHolder)
      {
        return ((ValueHolder)obj).Value;
      }
      if (obj is IFieldValueSource)
      {
        return ((IFieldValueSource)obj).GetValue();
      }
      if (obj is ObjectReference)
      {
        return ((ObjectReference)obj).GetValue(m_Script, parms);
      }

      PropertyInfo pi;
      UserEval(out pi, out obj);

      if (obj == null)
      {
        // A walk that ended on a null result gives null.
        return pi == null ? null : pi.GetValue(null, null);
      }

      t = obj.GetType();

      if (obj is string || C1.Document.Utils.IsValueType(t))
      {
        return obj;
      }

      if (pi != null)
      {
        return ValueOf(pi.GetValue(obj, null));
      }

      // A bare name bound to an unrecognised object falls back to its Value property. If there is
      // none, it uses a parameterless Value method, which may be non-public.
      if (ParmCnt == 0)
      {
        //given a valid object, but not recognised, try to resolve using Value property or method
        pi = t.GetProperty("Value", BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
        if (pi != null)
        {
          return ValueOf(pi.GetValue(obj, null));
        }
        MethodInfo mi = C1.Document.Utils.GetMethod(t, "Value", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, new Type[0]);
        if (mi != null)
        {
          return ValueOf(mi.Invoke(obj, null));
        }
      }
      return obj; //otherwise return raw object, hopefully helpful to debugging
    }

    /// <summary>
    /// Sets value of the given expression.
    /// </summary>
    /// <param name="value"></param>
    public void SetObjectValue(object value)
    {
      //get object
      object obj = this.UserObject;

      // Holders take the value directly, without a member walk.
      if (obj is ObjectReference)
      {
        (obj as ObjectReference).Value = value;
        return;
      }
      if (obj is ValueHolder)
      {
        ((ValueHolder)obj).Value = value;
        return;
      }
      if (obj is IScriptValue)
      {
        ((IScriptValue)obj).SetValue(value, m_Script);
        return;
      }

      PropertyInfo pi;
      UserEval(out pi, out obj);

      // When the walk ends without a property, for example on a bare object name, the value is
      // assigned to the result's Value property.
      if (pi == null)
      {
        pi = obj.GetType().GetProperty(
            "Value",
            BindingFlags.IgnoreCase|
                BindingFlags.Instance|
                BindingFlags.Static|
                BindingFlags.Public);
      }

      UserSetValue(pi, obj, value);
    }

    /// <summary>
    /// Gets the user object.
    /// </summary>
    /// <value>
    /// The user object.
    /// </value>
    public object UserObject
    {
      // PrepareForSecondPass replaces this value, so the binding can change between passes.
      get { return this.m_Token.tokenParam; }
    }
  }
}

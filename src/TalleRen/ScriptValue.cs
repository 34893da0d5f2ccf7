/*
 * Stores a report value that is either a constant or an expression text, and evaluates expressions
 * lazily through an IScriptContextProvider. Setting Expression or Value switches the mode, fills
 * or invalidates the cached currentValue and reports the change to the provider; reading Value
 * evaluates an expression only when the cache is invalid, parsing it once unless it depends on
 * two-pass identifiers. ResetValue and Deinit discard cached results between runs. The typed
 * subclasses supply formatting, conversion, default comparison and value serialization, and their
 * string conversions read a leading "=" as an expression and "'=" as an escaped constant.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using C1.Document;
using C1.Document.Serialization;
using TalleRen.ScriptEngine;

namespace TalleRen
{
    /// <summary>
    /// Represents constant value of the report parameter or expression that evaluate to a value.
    /// </summary>
    public abstract class ScriptValue<T> : IC1Serializable, IScriptValue, IFieldValueSource
    {
        /// <summary>
        /// Expression property name
        /// </summary>
        internal const string expressionKey = nameof(Expression);
        /// <summary>
        /// Value property name
        /// </summary>
        internal const string valueKey = nameof(Value);

        /// <summary>
        /// Expression prefix
        /// </summary>
        internal static readonly string ExpressionPrefix = "=";
        /// <summary>
        /// Escape prefix
        /// </summary>
        internal static readonly string QuotePrefix = "'";
        
        /// <summary>
        /// Supplies the ScriptContext used to parse and evaluate the expression and receives change
        /// notifications; while it is null an expression always evaluates to default(T).
        /// </summary>
        internal IScriptContextProvider _provider;

        /// <summary>
        /// Mode flag: true means _expression is the source of the value and currentValue is only a
        /// cache of its last evaluation.
        /// </summary>
        bool _isExpression;
        /// <summary>
        /// False means currentValue is stale and the next read of Value must call EvaluateValue;
        /// constant mode keeps this true.
        /// </summary>
        bool _isValueValid;
        string _expression;
        /// <summary>
        /// Parse result cached between evaluations; set to null whenever the text changes or the
        /// value is copied, so the next evaluation parses again.
        /// </summary>
        ExpressionInfo _expressionInfo;
        /// <summary>
        /// Set after a parse returned null so later reads yield default(T) without parsing again
        /// until Expression, Deinit or Clear resets it.
        /// </summary>
        bool _parseExpressionFailed;
        internal T currentValue;

        internal abstract string FormatValue(T obj);
        internal abstract bool IsNotDefault(T obj);
        internal abstract void WriteValue(C1WriterBase writer);
        internal abstract T ReadValue(C1ReaderBase reader);

        /// <summary>
        /// New instances start in constant mode holding default(T), already valid, so reading Value
        /// does not try to evaluate.
        /// </summary>
        internal ScriptValue()
        {
            _isExpression = false;
            _isValueValid = true;
            currentValue = default(T);
        }

        /// <summary>
        /// Forwards to the provider, which for ReportParameterValue raises the report definition
        /// change.
        /// </summary>
        void OnChanged()
        {
            if (_provider != null)
                _provider.OnChanged(this);
        }
        /// <summary>
        /// Base conversion is a plain cast and throws InvalidCastException when the evaluated
        /// object is not a T; the subclasses replace it with looser rules.
        /// </summary>
        internal virtual T ConvertValue(object obj)
        {
            return (T)obj;
        }
        /// <summary>
        /// Used by ReportParameter.DependsOn to find parameters whose allowed values refer to
        /// another parameter; a constant never depends on one, even if the name appears in its
        /// value.
        /// </summary>
        internal bool DependsOnParameter(ReportParameter rp)
        {
            return _isExpression && StringParser.ContainsIdent(_expression, rp.Name);
        }

        /// <summary>
        /// Deinitialize evaluation context.
        /// </summary>
        public void Deinit()
        {
            // ResetValue only invalidates expressions; clearing the parse cache and failure flag
            // here as well makes the next read parse the text afresh.
            ResetValue();
            _expressionInfo = null;
            _parseExpressionFailed = false;
        }

        /// <summary>
		/// Discard cached evaluation result.
		/// </summary>
        public void ResetValue()
        {
            // Constants have nothing to recompute, so only expression results are dropped; a
            // two-pass expression also loses its parse result, since it is parsed again on every
            // evaluation anyway.
            if (_isExpression)
            {
                _isValueValid = false;
                currentValue = default(T);
                if (HasTwoPassDependency)
                    _expressionInfo = null;
            }
        }

        /// <summary>
        /// Erase all content.
        /// </summary>
        public void Clear()
        {
            // Returns to the state of a new instance: constant mode, default(T), no expression
            // text and no parse state.
            _expression = null;
            _expressionInfo = null;
            _parseExpressionFailed = false;
            _isExpression = false;
            _isValueValid = true;
            currentValue = default(T);
        }

        /// <summary>
        /// Change this instance if source has different value.
        /// </summary>
        /// <returns>Return true if this instance has been changed.</returns>
        public bool SetProp(ScriptValue<T> value)
        {
            // A null source is refused rather than treated as a clear.
            if (value == null)
                throw new ArgumentException();
            // The result tells the caller whether to raise its own change notification, as
            // ReportParameterValue.Value does; this method does not call OnChanged.
            if (Equals(value))
                return false;
            AssignFrom(value);
            return true;
        }

        /// <summary>
        /// Determines whether the Value property should be persisted.    
        /// </summary>
        /// <returns>True if the Value property has been modified.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerialize(T defValue = default(T))
        {
            // A constant is written only when it differs from the given default per the subclass;
            // an expression only when its text is non-empty.
            if (!_isExpression)
                return IsNotDefault(defValue);
            return !string.IsNullOrEmpty(_expression);
        }

        internal void EvaluateValue()
        {
            // Without a provider there is no script context, so an expression cannot be evaluated
            // and yields default(T).
            if ((_provider == null) || string.IsNullOrEmpty(_expression))
            {
                currentValue = default(T);
            }
            else if (_parseExpressionFailed)
            {
                currentValue = default(T);
            }
            else
            {
                // Expressions depending on two-pass identifiers are parsed on every evaluation
                // instead of reusing the cached parse result.
                if ((_expressionInfo == null) || _expressionInfo.DependOnTwoPassIdentifiers)
                {
                    _expressionInfo = _provider.ScriptContext.Parse(_expression);
                    if (_expressionInfo == null)
                    {
                        // Marking the value valid with the failure flag stops repeated parse
                        // attempts on every read.
                        _parseExpressionFailed = true;
                        currentValue = default(T);
                        _isValueValid = true;
                        return;
                    }
                }
                object o;
                // The evaluated object goes through the subclass ConvertValue, which for enum
                // values can throw when the result is not convertible.
                _provider.ScriptContext.Evaluate(_expressionInfo.Expression, default(T), out o);
                currentValue = ConvertValue(o);
            }
            // Reached on all non-failing paths, so the result is cached until the next ResetValue,
            // Deinit or change of the expression.
            _isValueValid = true;
        }
        /// <summary>
        /// Provider of script context
        /// </summary>
        public IScriptContextProvider Owner
        {
            get { return _provider; }
            set { _provider = value; }
        }
        /// <summary>
        /// True only after a successful parse whose expression refers to two-pass identifiers.
        /// </summary>
        internal bool HasTwoPassDependency
        {
            get
            {
                return _expressionInfo != null && _expressionInfo.DependOnTwoPassIdentifiers;
            }
        }
        /// <summary>
        /// Valid only after EvaluateValue has parsed the expression; while _expressionInfo is null,
        /// reading it throws NullReferenceException.
        /// </summary>
        internal Expression CompiledExpression
        {
            get { return _expressionInfo.Expression; }
        }

        /// <summary>
        /// Clones the source <see cref="ScriptValue{T}"/> and adds it to this object.
        /// </summary>
        /// <param name="source">The object to clone.</param>
        public void AssignFrom(ScriptValue<T> source)
        {
            // Copies mode, text, cached value and the parse-failure flag but not the provider, and
            // drops the parse result so the target parses in its own context; no change
            // notification is raised.
            _isExpression = source._isExpression;
            _isValueValid = source._isValueValid;
            _expression = source._expression;
            _parseExpressionFailed = source._parseExpressionFailed;
            currentValue = source.currentValue;
            _expressionInfo = null;
        }

        /// <summary>
        /// Represents value or expression that evaluate to value in the string with escape character if necessary.
        /// </summary>
        /// <returns>String representation of the value.</returns>
        public override string ToString()
        {
            // Constants use the subclass format, expressions get the "=" prefix; for example the
            // expression text Total renders as "=Total", which the implicit string conversions
            // turn back into an expression.
            if (!_isExpression)
                return FormatValue(currentValue);
            return ExpressionPrefix + _expression;
        }

        /// <summary>
        /// Determines whether the value is expression.
        /// </summary>
        public bool IsExpression
        {
            get { return _isExpression; }
            set
            {
                // Switching to expression mode clears the cache so the stored text is evaluated on
                // next read; switching back to constant keeps currentValue.
                if (_isExpression == value)
                    return;
                _isExpression = value;
                if (_isExpression)
                {
                    currentValue = default(T);
                    _isValueValid = false;
                }
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets expression that evaluate to a value.
        /// </summary>
        public string Expression
        {
            get { return _expression; }
            set
            {
                // Assigning the same text in expression mode does nothing, while assigning it in
                // constant mode still switches to expression mode.
                if (_isExpression && _expression == value)
                    return;
                _expression = value;
                _expressionInfo = null;
                _parseExpressionFailed = false;
                _isValueValid = false;
                _isExpression = true;
                currentValue = default(T);
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets constant value.
        /// </summary>
        public T Value
        {
            // Reading is lazy: an invalid cache triggers EvaluateValue before the cached result is
            // returned.
            get
            {
                if (!_isValueValid)
                    EvaluateValue();
                return currentValue;
            }
            set
            {
                // Equality is tested only in constant mode, so assigning a value equal to an
                // expression's cached result still switches to constant mode and notifies;
                // _expression is kept as it was.
                if (!_isExpression && C1.Document.Utils.AreObjectsEqual(currentValue, value))
                    return;
                _isValueValid = true;
                _isExpression = false;
                currentValue = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Gets the value as string.
        /// </summary>
        public string ValueAsString
        {
            // Goes through the Value getter, so an expression is evaluated if its cache is
            // invalid.
            get
            {
                return FormatValue(Value);
            }
        }
        /// <summary>
        /// Represents value or expression that evaluate to a value in the string with escape character if necessary.
        /// </summary>
        /// <returns>String representation of the value.</returns>
        public static implicit operator string(ScriptValue<T> value)
        {
            return value.ToString();
        }

        #region IC1Serializable

        /// <summary>
        /// Exactly one property is written, named after the mode, so Deserialize can tell an
        /// expression from a constant by the property name.
        /// </summary>
        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            if (_isExpression)
            {
                writer.WriteString(expressionKey, _expression);
            }
            else
            {
                WriteValue(writer);
            }
        }

        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            // With no property to read, the current state is left unchanged.
            if (!reader.ReadProp())
                return;
            if (reader.PropName == expressionKey)
            {
                _expression = reader.ReadString();
                _isExpression = true;
                _isValueValid = false;
                currentValue = default(T);
            }
            else
            {
                // Any property other than the expression key is read as the constant value by the
                // subclass.
                currentValue = ReadValue(reader);
                _isExpression = false;
                _isValueValid = true;
                _expression = null;
            }
            _expressionInfo = null;
            _parseExpressionFailed = false;
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }
        #endregion
        #region IScriptValue

        /// <summary>
        /// A string starting with "=" becomes expression text without the prefix, e.g. "=a+b" gives
        /// Expression "a+b"; anything else, including "'=x", is converted as a constant.
        /// </summary>
        void IScriptValue.SetValue(object obj, ScriptEngine.ScriptEngine ge)
        {
            string s = obj as string;
            if ((!string.IsNullOrEmpty(s)) && (s.StartsWith(ExpressionPrefix)))
            {
                Expression = s.Substring(1);
                return;
            }
            Value = ConvertValue(obj);
        }

        /// <summary>
        /// Evaluates lazily through Value, so report fields reading this source get the current
        /// expression result.
        /// </summary>
        object IFieldValueSource.GetValue()
        {
            return Value;
        }
        #endregion
    }
    /// <summary>
    /// Represents constant value of the report parameter or expression that evaluate to a string.
    /// </summary>
    public class ScriptStringValue : ScriptValue<string>
	{
        /// <summary>
        /// A constant starting with "=" gets a leading quote so ToString cannot be mistaken for an
        /// expression; "=5" formats as "'=5", and the implicit conversion below strips the quote
        /// back to "=5".
        /// </summary>
        internal override string FormatValue(string obj)
        {
            if (string.IsNullOrEmpty(obj))
                return obj;
            if (obj.StartsWith(ExpressionPrefix))
            {
                return QuotePrefix + obj;
            }
            return obj;
        }

        internal override string ConvertValue(object obj)
        {
            return obj != null ? obj.ToString() : null;
        }
        /// <summary>
        /// Null and empty strings count as the same default: with an empty default, only a
        /// non-empty current value is reported as different.
        /// </summary>
        internal override bool IsNotDefault(string obj)
        {
            if (string.IsNullOrEmpty(obj))
            {
                return !string.IsNullOrEmpty(currentValue);
            }
            return currentValue != obj;
        }
        internal override void WriteValue(C1WriterBase writer)
        {
            writer.WriteString(valueKey, currentValue);
        }
        internal override string ReadValue(C1ReaderBase reader)
        {
            return reader.ReadString();
        }

        /// <summary>
        /// Converts the specified string to the <see cref="ScriptStringValue"/>.
        /// </summary>
        public static implicit operator ScriptStringValue(string value)
        {
            // Empty or null input gives an empty constant; "=x" gives an expression, "'=x" the
            // constant "=x", and any other text, including a single quote not followed by "=", is
            // kept as is.
            if (string.IsNullOrEmpty(value))
            {
                return new ScriptStringValue();
            }
            if (value.StartsWith(ExpressionPrefix))
            {
                return new ScriptStringValue() { Expression = value.Substring(1) };
            }
            if (value.StartsWith(QuotePrefix + ExpressionPrefix))
            {
                return new ScriptStringValue() { Value = value.Substring(1) };
            }
            return new ScriptStringValue() { Value = value };
        }
    }

    /// <summary>
    /// Represents constant value of the report parameter or expression that evaluate to an object.
    /// </summary>
    public class ScriptObjectValue : ScriptValue<object>
	{
        /// <summary>
        /// Uses invariant culture so the text does not depend on the current culture; null stays
        /// null.
        /// </summary>
        internal override string FormatValue(object obj)
        {
            return obj != null ? ScriptEngineContext.ValueToString(obj, System.Globalization.CultureInfo.InvariantCulture) : null;
        }
        /// <summary>
        /// Evaluated objects are stored unchanged, so any result type is accepted.
        /// </summary>
        internal override object ConvertValue(object obj)
		{
			return obj;
		}
        /// <summary>
        /// Compares with C1.Document.Utils.AreObjectsEqual instead of the == operator, which would
        /// compare boxed values by reference.
        /// </summary>
        internal override bool IsNotDefault(object obj)
        {
            return !C1.Document.Utils.AreObjectsEqual(currentValue, obj);
        }
        internal override void WriteValue(C1WriterBase writer)
        {
            writer.WriteObject(valueKey, currentValue, false, true, false);
        }
        internal override object ReadValue(C1ReaderBase reader)
        {
            return reader.ReadObject(null, null);
        }

        /// <summary>
        /// Converts the specified string to the <see cref="ScriptObjectValue"/>.
        /// </summary>
        public static implicit operator ScriptObjectValue(string value)
        {
            // Same prefix rules as ScriptStringValue; constants produced here are strings.
            if (string.IsNullOrEmpty(value))
            {
                return new ScriptObjectValue();
            }
            if (value.StartsWith(ExpressionPrefix))
            {
                return new ScriptObjectValue() { Expression = value.Substring(1) };
            }
            if (value.StartsWith(QuotePrefix + ExpressionPrefix))
            {
                return new ScriptObjectValue() { Value = value.Substring(1) };
            }
            return new ScriptObjectValue() { Value = value };
        }
    }

    /// <summary>
    /// Represents constant value of the report parameter or expression that evaluate to the enumaration.
    /// </summary>
    public class ScriptEnumValue<T> : ScriptValue<T> where T : struct
    {
        internal override string FormatValue(T obj)
        {
            return obj.ToString();
        }
        /// <summary>
        /// Accepts a T, a member name matched without regard to case, or a number truncated to int
        /// that must be a defined member; e.g. 2.7 becomes 2 and is accepted only if 2 is defined;
        /// everything else throws.
        /// </summary>
        internal override T ConvertValue(object obj)
        {
            if (obj is T)
            {
                return (T)obj;
            }
            string str = obj as string;
            double num;
            if (str != null)
            {
                T value;
                if (Enum.TryParse(str, true, out value))
                {
                    return value;
                }
                throw new Exception(string.Format(C1.Document.Strings.InvalidString, str, typeof(T)));
            }
            if (C1.Document.Utils.TryAsNumber(obj, out num))
            {
                int i = (int)num;
                if (Enum.IsDefined(typeof(T), i))
                {
                    return (T)Enum.ToObject(typeof(T), i);
                }
            }
            throw new Exception(string.Format(Strings.InvalidValue, C1.Document.Utils.ValueToString(obj), typeof(T)));
        }
        internal override bool IsNotDefault(T obj)
        {
            // Enum values are structs, so Equals compares the underlying values.
            return !currentValue.Equals(obj);
        }
        internal override void WriteValue(C1WriterBase writer)
        {
            writer.WriteObject(valueKey, currentValue, false, true, false);
        }
        internal override T ReadValue(C1ReaderBase reader)
        {
            // The serialized object is cast straight to T, so a stored value of another type
            // throws.
            return (T)reader.ReadObject(null, null);
        }

        /// <summary>
        /// Converts the specified string to the <see cref="ScriptEnumValue{T}"/>.
        /// </summary>
        public static implicit operator ScriptEnumValue<T>(string value)
        {
            // Unlike the other string conversions, empty input is rejected because an enum has no
            // empty value.
            if (string.IsNullOrEmpty(value))
            {
                throw new Exception(string.Format(C1.Document.Strings.InvalidString, value, typeof(T)));
            }
            if (value.StartsWith(ExpressionPrefix))
            {
                return new ScriptEnumValue<T>() { Expression = value.Substring(1) };
            }
            T v;
            // This overload of Enum.TryParse matches names case-sensitively, unlike ConvertValue
            // which ignores case.
            if (Enum.TryParse(value, out v))
            {
                return new ScriptEnumValue<T>() { Value = v };
            }
            throw new Exception(string.Format(C1.Document.Strings.InvalidString, value, typeof(T)));
        }

        /// <summary>
        /// Converts the specified string to the <see cref="ScriptEnumValue{T}"/>.
        /// </summary>
        public static implicit operator ScriptEnumValue<T>(T value)
        {
            return new ScriptEnumValue<T>() { Value = value };
        }
    }
}

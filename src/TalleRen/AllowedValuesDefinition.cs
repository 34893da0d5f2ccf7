using System;
using System.Collections.Generic;
using System.Linq;
using C1.Document;
using C1.Document.Serialization;
using TalleRen.ScriptEngine;

namespace TalleRen
{
	/// <summary>
	/// Specifies allowed values for the parameter controller by <see cref="ReportParameter"/>.
	/// </summary>
	public class AllowedValuesDefinition : IC1Serializable
	{
		/// <summary>
		/// Constructs instance belonging to the given parameter.
		/// </summary>
		/// <param name="owner">Parameter that owns this instance.</param>
		internal AllowedValuesDefinition(ReportParameter owner)
		{
			// The binding and the manual list are created once with this instance as owner and are
			// never replaced. References obtained from Binding and Values stay valid.
			_owner = owner;
			_binding = new BoundLabeledValues(this);
			_values = new ReportLabeledValues(this);
		}
		/// <summary>
		/// Saved when the binding has any text or the manual list has any entries.
		/// </summary>
		internal bool ShouldSerialize()
		{
			return _binding.ShouldSerialize() || _values.Count > 0;
		}
		/// <summary>
		/// Resets this object, makes it empty.
		/// </summary>
		internal void ResetAll()
		{
			_binding.Reset();
			_values.Clear();
		}
		/// <summary>
		/// Multi-value parameters accept every value unchecked. Empty values pass only when the
		/// parameter is Nullable. For string parameters without AllowBlank, values that format to
		/// an empty string are dropped.
		/// </summary>
		private bool IsValidValue(ReportParameter parameter, object value)
		{
			if (parameter.MultiValue) return true;
			if (C1.Document.Utils.IsEmpty(value))
				return parameter.Nullable;

			if (parameter.DataType == ParameterType.String && !parameter.AllowBlank
				&& string.IsNullOrEmpty(parameter.ParentReport.ScriptContext.ValueToString(value)))
				return false;
			return true;
		}
		internal IList<LabeledValue> GetAllowedValues()
		{
			var parameter = Owner;
			// Manual values take precedence. While any exist, the data binding is ignored.
			if (_values.Count > 0)
			{
				var list = new List<LabeledValue>();
				for (int i = 0; i < _values.Count; i++)
				{
					var ri = _values[i];
					// The value is reset before it is read. The label is read only for entries
					// that pass validation.
					ri.Value.Deinit();
					ri.Value.ResetValue();
					var value = ri.Value.Value;
					if (IsValidValue(parameter, value))
					{
						ri.Label.Deinit();
						ri.Label.ResetValue();
						list.Add(new LabeledValue(parameter, value, ri.Label.Value));
					}
				}
				return list;
			}
			else
			{
				var ds = _binding.DataSource;
				// An incomplete binding returns null, while a data source with no rows returns an
				// empty array. Callers can tell the two apart.
				if (ds == null || string.IsNullOrEmpty(_binding.ValueExpression) || string.IsNullOrEmpty(_binding.LabelExpression)) return null;
				// Close runs only if Open returned without throwing.
				ds.Open(null);

				try
				{
					var dh = ds.DataHandler;
					dh.MoveFirst();
					if (dh.EOF()) return new LabeledValue[0];

					var ctx = Owner.ParentReport.ScriptContext;
					// Expressions are evaluated against the current row of this data handler. The
					// scope is popped before the data source is closed.
					ctx.PushDataScope(new DataHandlerDataScope(dh, ds, ds.Name));
					try
					{
						// Each expression is parsed once and then evaluated for every row.
						var valueExpr = ctx.Parse(_binding.ValueExpression);
						var labelExpr = ctx.Parse(_binding.LabelExpression);
						var list = new List<LabeledValue>();
						while (!dh.EOF())
						{
							object value;
							ctx.Evaluate(valueExpr.Expression, null, out value);
							if (IsValidValue(parameter, value))
							{
								object label;
								ctx.Evaluate(labelExpr.Expression, null, out label);
								list.Add(new LabeledValue(_owner, value, ctx.ValueToString(label)));
							}
							dh.MoveNext();
						}
						return list;
					}
					finally
					{
						ctx.PopDataScope();
					}
				}
				finally
				{
					ds.Close();
				}
			}
		}
		/// <summary>
		/// Assigns this instance from the given one.
		/// </summary>
		/// <param name="source">Source instance.</param>
		public void AssignFrom(AllowedValuesDefinition source)
		{
			_binding.AssignFrom(source._binding);
			_values.AssignFrom(source._values);
		}
		
		/// <summary>
		/// Gets the <see cref="ReportParameter"/> object this instance belongs to.
		/// </summary>
		public ReportParameter Owner { get { return _owner; } }
		/// <summary>
		/// Gets a value indicating if this instance is empty, which means no values or bindings specified.
		/// </summary>
		public bool Empty 
		{
			get
			{
				// Matches the cases where GetAllowedValues can produce a list: manual entries
				// exist, or the data source resolves and both expressions are set.
				if (_values.Count > 0) return false;
				if (_binding.DataSource == null) return true;
				if (string.IsNullOrEmpty(_binding.LabelExpression) || string.IsNullOrEmpty(_binding.ValueExpression)) return true;
				return false;
			}
		}
		/// <summary>
		/// Gets the refrence to the <see cref="BoundLabeledValues"/> instance used to specify data binding to a data source to
		/// obtain allowed values.
		/// </summary>
		public BoundLabeledValues Binding { get { return _binding; } }
		/// <summary>
		/// Gets the collection of <see cref="ReportLabeledValue"/>, which represents the manually entered allowed values, opposed to
		/// the values lists that can be obtained by using data-bound evaluation.
		/// </summary>
		public ReportLabeledValues Values { get { return _values; } }

		#region IC1Serializable
		void IC1Serializable.Serialize(C1WriterBase w)
		{
			_propsTable.Serialize(w, this);
		}

		void IC1Serializable.Deserialize(C1ReaderBase r)
		{
			_propsTable.Deserialize(r, this);
		}

		void IC1Serializable.ReadProp(C1ReaderBase r)
		{
		}

		#endregion
		#region implementation

		ReportParameter _owner;
		private BoundLabeledValues _binding;
		private ReportLabeledValues _values;

		#endregion
		#region Serialization

		private static readonly AllowedValuesPropsTable _propsTable = new AllowedValuesPropsTable();

		private class AllowedValuesPropsTable : C1PropsTable<AllowedValuesDefinition>
		{
			private const string Prop_Binding = "Binding";
			private const string Prop_Values = "Values";

			public AllowedValuesPropsTable()
			{
				// The binding is written only when it has content. The values collection is always
				// passed to WriteCollection.
				RegisterProp(Prop_Binding, 
					(w, o) => { if (o._binding.ShouldSerialize()) { w.WriteObject(Prop_Binding, o._binding, false, false); } },
					(r, o) => r.ReadObject(o._binding, null)
				);
				RegisterProp(Prop_Values, (w, o) => w.WriteCollection(Prop_Values, o._values, false, false, false, true), (r, o) => r.ReadCollection(o._values, null));
			}
		}

		#endregion
	}
}

using System;
using System.Linq;
using C1.Document;
using C1.Document.Serialization;
using TalleRen.ScriptEngine;

namespace TalleRen
{
	/// <summary>
	/// Represents one element of the <see cref="ReportLabeledValues"/> collections that holds a combination of a value and a label
	/// in the allowed values list of a paramter.
	/// </summary>
	public class ReportLabeledValue : IOwnedObject, ICloneableObject, IC1Serializable, IScriptContextProvider
	{
		/// <summary>
		/// Constructs instance with default value of null and empty label string.
		/// </summary>
		public ReportLabeledValue()
		{
			// Both script values get this instance as their owner. This instance supplies their
			// script context and change notification through IScriptContextProvider.
			_value = new ScriptObjectValue() { Owner = this };
			_label = new ScriptStringValue() { Owner = this };
		}
		/// <summary>
		/// Constructs instance with the given value and label.
		/// </summary>
		/// <param name="value">Value</param>
		/// <param name="label">Label</param>
		public ReportLabeledValue(object value, string label) : this()
		{
			_value.Value = value;
			_label.Value = label;
		}

		#region Object model

		/// <summary>
		/// Gets the collection this instance belongs to.
		/// </summary>
		public ReportLabeledValues Owner { get { return _owner; } }

		/// <summary>
		/// Gets the report parameter this object affects.
		/// </summary>
		public ReportParameter Parameter { get { return _owner.Owner.Owner; } }

		/// <summary>
		/// Gets the report that owns this object.
		/// </summary>
		public FlexReport ParentReport
		{
			// Returns null while the item belongs to no collection.
			get { return _owner == null ? null : _owner.Report; }
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public ScriptObjectValue Value 
		{
			get { return _value; }
			// Notifies only when SetProp reports that something changed.
			set { if (_value.SetProp(value)) NotifyChanged();  }
		}

		/// <summary>
		/// Gets or sets the label. 
		/// </summary>
		public ScriptStringValue Label
		{
			get { return _label; }
			set { if (_label.SetProp(value)) NotifyChanged(); }
		}

		#endregion
		#region implementation

		ReportLabeledValues _owner;
		ScriptObjectValue _value = null;
		ScriptStringValue _label = null;


		internal void NotifyChanged()
		{
			var report = ParentReport;
			if (report != null)
				report.OnReportDefinitionChanged();
		}

		/// <summary>
		/// Assigns this object from the source one.
		/// </summary>
		/// <param name="source">Source object.</param>
		public void AssignFrom(ReportLabeledValue source)
		{
			// Copies the value and label only. The owner stays as it is, so the copy remains in
			// its own collection.
			_value.AssignFrom(source._value);
			_label.AssignFrom(source._label);
		}

		#endregion
		#region IOwnedObject

		object IOwnedObject.Owner
		{
			get { return _owner; }
			// Only a ReportLabeledValues is accepted. Any other owner fails the cast.
			set { _owner = (ReportLabeledValues)value; }
		}

		#endregion
		#region ICloneableObject

		object ICloneableObject.CreateSame()
		{
			// Returns a blank instance, which the cloner then fills through AssignFrom.
			return new ReportLabeledValue();
		}

		void ICloneableObject.AssignFrom(object src)
		{
			AssignFrom((ReportLabeledValue)src);
		}

		#endregion
		#region IC1Serializable

		void IC1Serializable.Serialize(C1WriterBase w)
		{
			_propsTable.Serialize(w, this);
		}

		void IC1Serializable.Deserialize(C1ReaderBase r)
		{
			_propsTable.Deserialize(r, this);
		}

		/// <summary>
		/// Nothing to do here; every property is handled by the props table.
		/// </summary>
		void IC1Serializable.ReadProp(C1ReaderBase r)
		{
		}

		#endregion
		#region IScriptContextProvider
		ReportScriptContextBase IScriptContextProvider.ScriptContext
		{
			get
			{
				// There is no script context while the item is detached from a report.
				return ParentReport == null ? null : ParentReport.ScriptContext;
			}
		}
		void IScriptContextProvider.OnChanged(object obj)
		{
			NotifyChanged();
		}
		#endregion
		#region Serialization

		private static ReportLabeledValuePropsTable _propsTable = new ReportLabeledValuePropsTable();

		private class ReportLabeledValuePropsTable : C1PropsTable<ReportLabeledValue>
		{
			private const string Prop_Value = "Value";
			private const string Prop_Label = "Label";

			public ReportLabeledValuePropsTable()
			{
				// The reader is handed the existing _value and _label instances, so the script
				// values created in the constructor are kept.
				RegisterProp(Prop_Value, (w, o) => w.WriteObject(Prop_Value, o._value, false, false), (r, o) => r.ReadObject(o._value, null));
				RegisterProp(Prop_Label, (w, o) => w.WriteObject(Prop_Label, o._label, false, false), (r, o) => r.ReadObject(o._label, null));
			}
		}

		#endregion
	}
}

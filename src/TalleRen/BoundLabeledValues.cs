using System.Linq;
using C1.Document;
using C1.Document.Serialization;

namespace TalleRen
{
	/// <summary>
	/// Represents bindings through data source to a data, value and label expressions.
	/// </summary>
	public class BoundLabeledValues : IC1Serializable
	{
		/// <summary>
		/// Constructs default instance.
		/// </summary>
		internal BoundLabeledValues(AllowedValuesDefinition owner)
		{
			_owner = owner;
		}
		/// <summary>
		/// True when any of the three strings is set. An all-empty binding is left out of the saved
		/// definition.
		/// </summary>
		internal bool ShouldSerialize()
		{
			return !string.IsNullOrEmpty(_dataSourceName)
				|| !string.IsNullOrEmpty(_valueExpression)
				|| !string.IsNullOrEmpty(_labelExpression);
		}

		/// <summary>
		/// Resets this object, makes it empty.
		/// </summary>
		internal void Reset()
		{
			// Clears all three strings without raising a change notification.
			_dataSourceName = null;
			_valueExpression = null;
			_labelExpression = null;
		}
		internal void NotifyChanged()
		{
			var report = ParentReport;
			if (report != null)
				report.OnReportDefinitionChanged();
		}
		internal bool ReferencesParameter(ReportParameter parameter)
		{
			// All three strings must be set and the data source must resolve. Otherwise no
			// reference is reported, even if an expression names the parameter.
			if (string.IsNullOrEmpty(_dataSourceName)) return false;
			if (string.IsNullOrEmpty(_valueExpression) || string.IsNullOrEmpty(_labelExpression)) return false;
			var ds = DataSource;
			if (ds == null) return false;
			if (ds.IsParameterReferenced(parameter))
				return true;
			// The data source's own references are checked first. Then each expression is searched
			// for the parameter name.
			if (StringParser.ContainsIdent(_valueExpression, parameter.Name)) return true;
			if (StringParser.ContainsIdent(_labelExpression, parameter.Name)) return true;
			return false;
		}

		/// <summary>
		/// Assigns this object from the source one.
		/// </summary>
		/// <param name="source">Source object.</param>
		public void AssignFrom(BoundLabeledValues source)
		{
			// Copies names only. The data source is resolved by name in the target's own report.
			_dataSourceName = source._dataSourceName;
			_valueExpression = source._valueExpression;
			_labelExpression = source._labelExpression;
		}
		/// <summary>
		/// Gets the refernce to the collection this object belongs to.
		/// </summary>
		public AllowedValuesDefinition Owner
		{
			get { return _owner; }
		}
		/// <summary>
		/// Gets the report parameter.
		/// </summary>
		public ReportParameter Parameter
		{
			// The owner is always set by the constructor, so this depends only on the definition
			// having a parameter.
			get { return _owner.Owner; }
		}
		/// <summary>
		/// Gets the report that owns the parameter.
		/// </summary>
		public FlexReport ParentReport
		{
			get
			{
				var p = Parameter;
				return p == null ? null : p.ParentReport;
			}
		}
		/// <summary>
		/// Gets a data source from which the values are queried.
		/// </summary>
		public DataSource DataSource
		{
			get 
			{
				// Resolved by name on every access, case-insensitively. A missing data source or a
				// detached report gives null.
				if (string.IsNullOrEmpty(_dataSourceName) || ParentReport == null) return null;
				return ParentReport.DataSources.FindByName(_dataSourceName);
			}
		}
		/// <summary>
		/// Gets or sets the name of the data source from wich the data is read.
		/// </summary>
		public string DataSourceName
		{
			get { return _dataSourceName; }
			// An unchanged value raises nothing. The == comparison is ordinal and treats null and
			// "" as different, so changing null to "" still notifies.
			set { if (_dataSourceName == value) return; 
				_dataSourceName = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets or sets the value expression.
		/// </summary>
		public string ValueExpression
		{
			get { return _valueExpression; }
			set 
			{
				if (_valueExpression == value) return;
				_valueExpression = value;
				NotifyChanged();
			}
		}
		/// <summary>
		/// Gets or sets the label expression. 
		/// </summary>
		public string LabelExpression
		{
			get { return _labelExpression; }
			set
			{
				if (_labelExpression == value) return;
				_labelExpression = value;
				NotifyChanged();
			}
		}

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

		#region implemntation

		AllowedValuesDefinition _owner;
		string _dataSourceName;
		string _valueExpression, _labelExpression;
		#endregion

		#region Serialization

		private static readonly BoundLabeledValuesPropsTable _propsTable = new BoundLabeledValuesPropsTable();

		private class BoundLabeledValuesPropsTable : C1PropsTable<BoundLabeledValues>
		{
			private const string Prop_DataSourceName = "DataSourceName";
			private const string Prop_ValueExpression = "ValueExpression";
			private const string Prop_LabelExpression = "LabelExpression";

			public BoundLabeledValuesPropsTable()
			{
				// DataSourceName is written only when non-empty; the expressions are always
				// written. Reading assigns the fields directly, without notification.
				RegisterProp(Prop_DataSourceName, (w, o) => w.WriteIfNotNullOrEmpty(Prop_DataSourceName, o._dataSourceName), (r, o) => o._dataSourceName = r.ReadString());
				RegisterProp(Prop_ValueExpression, (w, o) => w.WriteString(Prop_ValueExpression, o._valueExpression), (r, o) => o._valueExpression= r.ReadString());
				RegisterProp(Prop_LabelExpression, (w, o) => w.WriteString(Prop_LabelExpression, o._labelExpression), (r, o) => o._labelExpression = r.ReadString());
			}
		}
		#endregion
	}
}

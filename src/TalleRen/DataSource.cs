using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using C1.Document.Serialization;

namespace TalleRen
{
	/// <summary>
	/// Describes where a report's records come from: an object set as <see cref="Recordset"/>
	/// (a <see cref="DataTable"/>, a <see cref="DataView"/>, a <see cref="DataSet"/> or other
	/// <see cref="IListSource"/>, a list of objects or an <see cref="IC1FlexReportRecordset"/>), or a
	/// <see cref="ConnectionString"/> and <see cref="RecordSource"/> read through a data link; and how
	/// they are filtered, sorted and extended with calculated fields.
	/// </summary>
	public class DataSource : StrongNamedReportObject
	{
		#region constants

		/// <summary>
		/// The isolation level of the read transaction when none is set: reads take no locks.
		/// </summary>
		public const IsolationLevel c_DefIsolationLevel = IsolationLevel.ReadUncommitted;
		internal const int c_DefCommandTimeOut = -1;
		internal const int c_DefMaxRecords = 0;
		internal const DataProvider c_DefDataProvider = DataProvider.Standard;
		internal const RecordSourceType c_DefRecordSourceType = RecordSourceType.Unknown;
		internal const ParameterPassingMode c_DefParameterPassingMode = ParameterPassingMode.Default;
		internal const bool c_DefEncloseParameterValues = false;
		internal const FilterExpressionSyntax c_DefFilterSyntax = FilterExpressionSyntax.ADONet;

		#endregion

		#region fields

		FlexReport _report;
		string _connectionString;
		string _recordSource;
		RecordSourceType _recordSourceType = c_DefRecordSourceType;
		DataProvider _dataProvider = c_DefDataProvider;
		string _factoryName;
		IsolationLevel _isolationLevel = c_DefIsolationLevel;
		int _commandTimeOut = c_DefCommandTimeOut;
		int _maxRecords = c_DefMaxRecords;
		ParameterPassingMode _parameterPassingMode = c_DefParameterPassingMode;
		bool _encloseParameterValues = c_DefEncloseParameterValues;
		string _filter;
		FilterExpressionSyntax _filterSyntax = c_DefFilterSyntax;
		object _recordset;
		CalculatedFieldCollection _calculatedFields;
		SortDefinitionCollection _sortDefinitions;

		/// <summary>
		/// The object read through the data link, kept until ReleaseLinkData() so that opening the
		/// source again (a subreport per master record, a chart) does not query again.
		/// </summary>
		object _linkData;
		/// <summary>
		/// The handler of the latest Open; the handlers of earlier Opens not yet closed wait below it.
		/// </summary>
		DataHandler _dataHandler;
		Stack<DataHandler> _outerHandlers = new Stack<DataHandler>();

		#endregion

		#region object model

		/// <summary>
		/// Initializes a new instance of the <see cref="DataSource"/> class.
		/// </summary>
		public DataSource()
		{
			_calculatedFields = new CalculatedFieldCollection(this);
			_sortDefinitions = new SortDefinitionCollection(this);
		}

		/// <summary>
		/// Gets the report this data source belongs to.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override FlexReport ParentReport
		{
			get { return _report; }
			[EditorBrowsable(EditorBrowsableState.Never)]
			set { _report = value; }
		}

		internal override IStrongNamedList OwnerList
		{
			get { return _report != null ? _report.DataSources : null; }
		}

		/// <summary>
		/// The connection string: an ADO.NET connection string, the name of an XML data file or the
		/// name of an assembly holding an <see cref="IC1FlexReportExternalRecordset"/>.
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Data")]
		[C1Description("DataSource.ConnectionString", "The connection string used to connect to the database.")]
		public string ConnectionString
		{
			get { return _connectionString; }
			set
			{
				if (_connectionString == value)
					return;
				_connectionString = value;
				ReleaseLinkData();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The SQL statement, table name or stored procedure that gives the records; report
		/// parameters are named in it bare or in brackets.
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Data")]
		[C1Description("DataSource.RecordSource", "The SQL statement, table name or stored procedure that gives the records.")]
		public string RecordSource
		{
			get { return _recordSource; }
			set
			{
				if (_recordSource == value)
					return;
				_recordSource = value;
				ReleaseLinkData();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// How <see cref="RecordSource"/> is passed to the database.
		/// </summary>
		[DefaultValue(c_DefRecordSourceType)]
		[C1Category("Data")]
		[C1Description("DataSource.RecordSourceType", "How the record source is passed to the database.")]
		public RecordSourceType RecordSourceType
		{
			get { return _recordSourceType; }
			set
			{
				if (_recordSourceType == value)
					return;
				_recordSourceType = value;
				ReleaseLinkData();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The data link used; <see cref="TalleRen.DataProvider.Standard"/> chooses it from the connection string.
		/// </summary>
		[DefaultValue(c_DefDataProvider)]
		[C1Category("Data")]
		[C1Description("DataSource.DataProvider", "The data link used to read the records.")]
		public DataProvider DataProvider
		{
			get { return _dataProvider; }
			set
			{
				if (_dataProvider == value)
					return;
				_dataProvider = value;
				ReleaseLinkData();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The invariant name of the ADO.NET provider factory, for <see cref="TalleRen.DataProvider.DbProviderFactory"/>.
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Data")]
		[C1Description("DataSource.FactoryName", "The invariant name of the ADO.NET provider factory.")]
		public string FactoryName
		{
			get { return _factoryName; }
			set
			{
				if (_factoryName == value)
					return;
				_factoryName = value;
				ReleaseLinkData();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The isolation level of the transaction the records are read in.
		/// </summary>
		[DefaultValue(c_DefIsolationLevel)]
		[C1Category("Data")]
		[C1Description("DataSource.IsolationLevel", "The isolation level of the transaction the records are read in.")]
		public IsolationLevel IsolationLevel
		{
			get { return _isolationLevel; }
			set
			{
				if (_isolationLevel == value)
					return;
				_isolationLevel = value;
				ReleaseLinkData();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The command timeout in seconds; -1 keeps the provider's default.
		/// </summary>
		[DefaultValue(c_DefCommandTimeOut)]
		[C1Category("Data")]
		[C1Description("DataSource.CommandTimeOut", "The command timeout in seconds (-1 for the provider's default).")]
		public int CommandTimeOut
		{
			get { return _commandTimeOut; }
			set
			{
				if (_commandTimeOut == value)
					return;
				_commandTimeOut = value;
				ReleaseLinkData();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The largest number of records read; 0 or less for all.
		/// </summary>
		[DefaultValue(c_DefMaxRecords)]
		[C1Category("Data")]
		[C1Description("DataSource.MaxRecords", "The largest number of records read (0 for all).")]
		public int MaxRecords
		{
			get { return _maxRecords; }
			set
			{
				if (_maxRecords == value)
					return;
				_maxRecords = value;
				ReleaseLinkData();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// How report parameters are passed into <see cref="RecordSource"/>.
		/// </summary>
		[DefaultValue(c_DefParameterPassingMode)]
		[C1Category("Data")]
		[C1Description("DataSource.ParameterPassingMode", "How report parameters are passed into the record source.")]
		public ParameterPassingMode ParameterPassingMode
		{
			get { return _parameterPassingMode; }
			set
			{
				if (_parameterPassingMode == value)
					return;
				_parameterPassingMode = value;
				ReleaseLinkData();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Whether parameter values written into the record source text are quoted (strings) and
		/// multi-value lists are put in parentheses.
		/// </summary>
		[DefaultValue(c_DefEncloseParameterValues)]
		[C1Category("Data")]
		[C1Description("DataSource.EncloseParameterValues", "Whether parameter values written into the record source are quoted and lists put in parentheses.")]
		public bool EncloseParameterValues
		{
			get { return _encloseParameterValues; }
			set
			{
				if (_encloseParameterValues == value)
					return;
				_encloseParameterValues = value;
				ReleaseLinkData();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The filter applied to the records, in <see cref="FilterSyntax"/>.
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Data")]
		[C1Description("DataSource.Filter", "The filter applied to the records.")]
		public string Filter
		{
			get { return _filter; }
			set
			{
				if (_filter == value)
					return;
				_filter = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The syntax of <see cref="Filter"/>.
		/// </summary>
		[DefaultValue(c_DefFilterSyntax)]
		[C1Category("Data")]
		[C1Description("DataSource.FilterSyntax", "The syntax of the filter.")]
		public FilterExpressionSyntax FilterSyntax
		{
			get { return _filterSyntax; }
			set
			{
				if (_filterSyntax == value)
					return;
				_filterSyntax = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// An object that holds the records; when set, <see cref="ConnectionString"/> is not used.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Recordset
		{
			get { return _recordset; }
			set
			{
				if (_recordset == value)
					return;
				_recordset = value;
				ReleaseLinkData();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The fields computed for each record from an expression.
		/// </summary>
		[C1Category("Data")]
		[C1Description("DataSource.CalculatedFields", "The fields computed for each record from an expression.")]
		public CalculatedFieldCollection CalculatedFields
		{
			get { return _calculatedFields; }
		}

		/// <summary>
		/// The sort order of the records.
		/// </summary>
		[C1Category("Data")]
		[C1Description("DataSource.SortDefinitions", "The sort order of the records.")]
		public SortDefinitionCollection SortDefinitions
		{
			get { return _sortDefinitions; }
		}

		/// <summary>
		/// The records of the latest <see cref="Open"/>; null when the source is not open.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataHandler DataHandler
		{
			get { return _dataHandler; }
		}

		#endregion object model

		#region open and close

		/// <summary>
		/// Reads the records and sets <see cref="DataHandler"/>. The source may be opened again before
		/// it is closed (a chart over the report's own source); each <see cref="Close"/> then gives
		/// back the handler of the Open before it.
		/// </summary>
		/// <param name="filter">An additional filter in ADO.NET syntax (the filter of a subreport), or null.</param>
		public void Open(string filter)
		{
			_outerHandlers.Push(_dataHandler);
			_dataHandler = null;
			_dataHandler = CreateDataHandler(GetDataObject(), filter);
		}

		/// <summary>
		/// Releases the records of the latest <see cref="Open"/>.
		/// </summary>
		public void Close()
		{
			ReleaseHandler(_dataHandler);
			_dataHandler = _outerHandlers.Count > 0 ? _outerHandlers.Pop() : null;
		}

		/// <summary>
		/// Closes every Open and drops the data read, before the report is rendered.
		/// </summary>
		internal void ResetState()
		{
			ReleaseHandler(_dataHandler);
			while (_outerHandlers.Count > 0)
				ReleaseHandler(_outerHandlers.Pop());
			_dataHandler = null;
			ReleaseLinkData();
		}

		/// <summary>
		/// Sort expressions are evaluated again in this render.
		/// </summary>
		internal void BeginRender()
		{
			foreach (SortDefinition sd in _sortDefinitions)
				sd.ResetValues();
		}

		/// <summary>
		/// The data read during the render is dropped.
		/// </summary>
		internal void EndRender()
		{
			ReleaseLinkData();
			foreach (SortDefinition sd in _sortDefinitions)
				sd.Deinit();
		}

		/// <summary>
		/// Drops the data read through the data link, so that the next Open reads it again.
		/// </summary>
		internal void ReleaseLinkData()
		{
			IDisposable d = _linkData as IDisposable;
			_linkData = null;
			if (d != null && !(d is DataTable))
				d.Dispose();
		}

		/// <summary>
		/// Whether the latest Open gave no records.
		/// </summary>
		internal bool IsEmpty
		{
			get { return _dataHandler == null || _dataHandler.Empty; }
		}

		/// <summary>
		/// The name, set without the check for a unique name (for the default "Main" source).
		/// </summary>
		internal string UncheckedName
		{
			get { return nameValue; }
			set { nameValue = value; }
		}

		/// <summary>
		/// Whether the records depend on the parameter: it is named in the record source, in a
		/// script filter, in a calculated field or in a sort expression.
		/// </summary>
		internal bool IsParameterReferenced(ReportParameter parameter)
		{
			if (parameter == null || string.IsNullOrEmpty(parameter.Name))
				return false;
			string name = parameter.Name;
			if (StringParser.ContainsIdent(_recordSource, name))
				return true;
			if (_filterSyntax == FilterExpressionSyntax.VBScript && StringParser.ContainsIdent(_filter, name))
				return true;
			foreach (CalculatedField cf in _calculatedFields)
			{
				if (StringParser.ContainsIdent(cf.Expression, name))
					return true;
			}
			foreach (SortDefinition sd in _sortDefinitions)
			{
				if (sd.Expression.DependsOnParameter(parameter) || StringParser.ContainsIdent(sd.Expression, name))
					return true;
			}
			return false;
		}

		static void ReleaseHandler(DataHandler handler)
		{
			if (handler != null && handler != EmptyDataHandler.Instance)
				handler.Dispose();
		}

		/// <summary>
		/// The object set as <see cref="Recordset"/>, else the object read through the data link
		/// chosen for the connection string; null when there is neither.
		/// </summary>
		object GetDataObject()
		{
			if (_recordset != null)
				return _recordset;
			if (string.IsNullOrEmpty(_connectionString))
				return null;
			if (_linkData == null)
			{
				DataLinkParams dlp = new DataLinkParams(this);
				DataLinkBase link = DataLinkBase.GetDataLink(dlp);
				_linkData = link.GetDataObject(dlp);
			}
			return _linkData;
		}

		/// <summary>
		/// Whether the records need filtering, sorting, calculated fields or a record limit, which
		/// only <see cref="DataTableSource"/> gives.
		/// </summary>
		bool NeedsDataTable(string filter)
		{
			return !string.IsNullOrEmpty(filter)
				|| !string.IsNullOrEmpty(_filter)
				|| _sortDefinitions.Count > 0
				|| _calculatedFields.Count > 0
				|| _maxRecords > 0;
		}

		DataHandler CreateDataHandler(object data, string filter)
		{
			if (data == null)
				return EmptyDataHandler.Instance;

			DataTable table = data as DataTable;
			// DataTableSource adds calculated columns to, and filters rows out of, the table it is
			// given; the caller's table (or the one cached from the link) gets a copy.
			if (table != null)
				return new DataTableSource(this, table.Copy(), filter);

			DataView view = data as DataView;
			if (view != null)
			{
				if (NeedsDataTable(filter))
					return new DataTableSource(this, view.ToTable(), filter);
				return new DataViewSource(this, view);
			}

			IC1FlexReportRecordset recordset = data as IC1FlexReportRecordset;
			if (recordset != null)
				return new RecordsetSource(this, recordset);

			IListSource listSource = data as IListSource;
			if (listSource != null)
				return CreateDataHandler(GetList(listSource), filter);

			IList list = data as IList;
			if (list != null)
			{
				if (NeedsDataTable(filter))
				{
					DataTable listTable = ListSource.ToDataTable(list);
					if (listTable != null)
						return new DataTableSource(this, listTable, filter);
				}
				return new ListSource(this, list);
			}

			throw new DataAccessException(string.Format(Strings.DataSourceObjectCannotUsed, data.ToString()));
		}

		/// <summary>
		/// The list of an <see cref="IListSource"/>; when it holds several lists (a
		/// <see cref="DataSet"/>), the one named by <see cref="RecordSource"/>.
		/// </summary>
		object GetList(IListSource listSource)
		{
			IList list = listSource.GetList();
			if (!listSource.ContainsListCollection)
				return list;
			string typeName = listSource.GetType().Name;
			if (string.IsNullOrEmpty(_recordSource))
				throw new DataAccessException(string.Format(Strings.DataSourceIListSourceCannotUsed1, typeName));
			ITypedList typedList = list as ITypedList;
			if (typedList == null)
				throw new DataAccessException(string.Format(Strings.DataSourceIListSourceCannotUsed2, typeName));
			PropertyDescriptor pd = typedList.GetItemProperties(null).Find(StringParser.Unbracket(_recordSource), true);
			if (pd == null || list.Count <= 0)
				throw new DataAccessException(string.Format(Strings.DataSourceIListSourceCannotUsed3, typeName, _recordSource));
			return pd.GetValue(list[0]);
		}

		#endregion open and close

		#region AssignFrom

		/// <summary>
		/// Copies the settings of another data source.
		/// </summary>
		/// <param name="source">Object to assign from.</param>
		/// <param name="assignName">Specifies whether to assign the object's name.</param>
		public override void AssignFrom(ReportObject source, bool assignName)
		{
			base.AssignFrom(source, assignName);

			DataSource ds = source as DataSource;
			if (ds != null)
			{
				_connectionString = ds._connectionString;
				_recordSource = ds._recordSource;
				_recordSourceType = ds._recordSourceType;
				_dataProvider = ds._dataProvider;
				_factoryName = ds._factoryName;
				_isolationLevel = ds._isolationLevel;
				_commandTimeOut = ds._commandTimeOut;
				_maxRecords = ds._maxRecords;
				_parameterPassingMode = ds._parameterPassingMode;
				_encloseParameterValues = ds._encloseParameterValues;
				_filter = ds._filter;
				_filterSyntax = ds._filterSyntax;
				_recordset = ds._recordset;
				_calculatedFields.AssignFrom(ds._calculatedFields);
				_sortDefinitions.AssignFrom(ds._sortDefinitions);
				ReleaseLinkData();
			}
		}

		#endregion

		#region serialization

		protected override IC1PropsTable GetPropsTable()
		{
			return _propsTable;
		}

		private static readonly DataSourcePropsTable _propsTable = new DataSourcePropsTable();

		private class DataSourcePropsTable : PropsTable<DataSource>
		{
			private const string PropConnectionString = "ConnectionString";
			private const string PropRecordSource = "RecordSource";
			private const string PropRecordSourceType = "RecordSourceType";
			private const string PropDataProvider = "DataProvider";
			private const string PropFactoryName = "FactoryName";
			private const string PropIsolationLevel = "IsolationLevel";
			private const string PropCommandTimeOut = "CommandTimeOut";
			private const string PropMaxRecords = "MaxRecords";
			private const string PropParameterPassingMode = "ParameterPassingMode";
			private const string PropEncloseParameterValues = "EncloseParameterValues";
			private const string PropFilter = "Filter";
			private const string PropFilterSyntax = "FilterSyntax";
			private const string PropCalculatedFields = "CalculatedFields";
			private const string PropSortDefinitions = "SortDefinitions";

			public DataSourcePropsTable()
			{
				RegisterProp(PropConnectionString,
					(w, o) => w.WriteIfNotNullOrEmpty(PropConnectionString, o._connectionString),
					(r, o) => o._connectionString = r.ReadString());
				RegisterProp(PropRecordSource,
					(w, o) => w.WriteIfNotNullOrEmpty(PropRecordSource, o._recordSource),
					(r, o) => o._recordSource = r.ReadString());
				RegisterProp(PropRecordSourceType,
					(w, o) => w.WriteEnum(PropRecordSourceType, o._recordSourceType, c_DefRecordSourceType),
					(r, o) => o._recordSourceType = r.ReadEnum<RecordSourceType>());
				RegisterProp(PropDataProvider,
					(w, o) => w.WriteEnum(PropDataProvider, o._dataProvider, c_DefDataProvider),
					(r, o) => o._dataProvider = r.ReadEnum<DataProvider>());
				RegisterProp(PropFactoryName,
					(w, o) => w.WriteIfNotNullOrEmpty(PropFactoryName, o._factoryName),
					(r, o) => o._factoryName = r.ReadString());
				RegisterProp(PropIsolationLevel,
					(w, o) => w.WriteEnum(PropIsolationLevel, o._isolationLevel, c_DefIsolationLevel),
					(r, o) => o._isolationLevel = r.ReadEnum<IsolationLevel>());
				RegisterProp(PropCommandTimeOut,
					(w, o) => w.WriteInt(PropCommandTimeOut, o._commandTimeOut, c_DefCommandTimeOut),
					(r, o) => o._commandTimeOut = r.ReadInt());
				RegisterProp(PropMaxRecords,
					(w, o) => w.WriteInt(PropMaxRecords, o._maxRecords, c_DefMaxRecords),
					(r, o) => o._maxRecords = r.ReadInt());
				RegisterProp(PropParameterPassingMode,
					(w, o) => w.WriteEnum(PropParameterPassingMode, o._parameterPassingMode, c_DefParameterPassingMode),
					(r, o) => o._parameterPassingMode = r.ReadEnum<ParameterPassingMode>());
				RegisterProp(PropEncloseParameterValues,
					(w, o) => w.WriteBool(PropEncloseParameterValues, o._encloseParameterValues, c_DefEncloseParameterValues),
					(r, o) => o._encloseParameterValues = r.ReadBool());
				RegisterProp(PropFilter,
					(w, o) => w.WriteIfNotNullOrEmpty(PropFilter, o._filter),
					(r, o) => o._filter = r.ReadString());
				RegisterProp(PropFilterSyntax,
					(w, o) => w.WriteEnum(PropFilterSyntax, o._filterSyntax, c_DefFilterSyntax),
					(r, o) => o._filterSyntax = r.ReadEnum<FilterExpressionSyntax>());
				RegisterProp(PropCalculatedFields,
					(w, o) => { if (o._calculatedFields.Count > 0) w.WriteCollection(PropCalculatedFields, o._calculatedFields, false, false, false, true); },
					(r, o) => r.ReadCollection(o._calculatedFields, null));
				RegisterProp(PropSortDefinitions,
					(w, o) => { if (o._sortDefinitions.Count > 0) w.WriteCollection(PropSortDefinitions, o._sortDefinitions, false, false, false, true); },
					(r, o) => r.ReadCollection(o._sortDefinitions, null));
			}
		}

		#endregion

		#region load

		/// <summary>
		/// Reads the data source node of the legacy format; the name is kept.
		/// </summary>
		protected internal override void Import(XmlNodeWrapperBase node)
		{
			_connectionString = Legacy.Utils.ReadString(node, "ConnectionString", null);
			_recordSource = Legacy.Utils.ReadString(node, "RecordSource", null);
			_recordSourceType = Legacy.Utils.ReadEnum<RecordSourceType>(node, "RecordSourceType", c_DefRecordSourceType);
			_dataProvider = Legacy.Utils.ReadEnum<DataProvider>(node, "DataProvider", c_DefDataProvider);
			_factoryName = Legacy.Utils.ReadString(node, "FactoryName", null);
			_isolationLevel = Legacy.Utils.ReadEnum<IsolationLevel>(node, "IsolationLevel", c_DefIsolationLevel);
			_commandTimeOut = Legacy.Utils.ReadInt(node, "CommandTimeOut", c_DefCommandTimeOut);
			_maxRecords = Legacy.Utils.ReadInt(node, "MaxRecords", c_DefMaxRecords);
			_parameterPassingMode = Legacy.Utils.ReadEnum<ParameterPassingMode>(node, "ParameterPassingMode", c_DefParameterPassingMode);
			_encloseParameterValues = Legacy.Utils.ReadBool(node, "EncloseParameterValues", c_DefEncloseParameterValues);
			_filter = Legacy.Utils.ReadString(node, "Filter", null);
			_filterSyntax = Legacy.Utils.ReadEnum<FilterExpressionSyntax>(node, "FilterSyntax", c_DefFilterSyntax);
			ReleaseLinkData();
		}

		#endregion load
	}
}

namespace TalleRen
{
	/// <summary>
	/// Specifies which data link a <see cref="DataSource"/> uses to fetch its records.
	/// </summary>
	public enum DataProvider
	{
		/// <summary>
		/// The link is chosen from the connection string: an XML file, an external object assembly,
		/// then the installed ADO.NET providers that accept the connection.
		/// </summary>
		Standard,
		/// <summary>
		/// OLE DB (Windows only).
		/// </summary>
		OLEDB,
		/// <summary>
		/// ODBC.
		/// </summary>
		ODBC,
		/// <summary>
		/// An XML data file; the connection string is the file name, the record source a table in it.
		/// </summary>
		XmlFile,
		/// <summary>
		/// An assembly holding a type that implements <see cref="IC1FlexReportExternalRecordset"/>.
		/// </summary>
		ExternalObject,
		/// <summary>
		/// SQL Server Compact 3.5, through its installed provider factory.
		/// </summary>
		SqlServerCe3_5,
		/// <summary>
		/// SQL Server Compact 4.0, through its installed provider factory.
		/// </summary>
		SqlServerCe4_0,
		/// <summary>
		/// SQLite.
		/// </summary>
		SQLite,
		/// <summary>
		/// Any registered ADO.NET provider factory, named by <see cref="DataSource.FactoryName"/>.
		/// </summary>
		DbProviderFactory,
	}

	/// <summary>
	/// Specifies how <see cref="DataSource.RecordSource"/> is passed to the database. The values
	/// match <see cref="System.Data.CommandType"/>, with 0 for "try each form".
	/// </summary>
	public enum RecordSourceType
	{
		/// <summary>
		/// SQL text is tried first, then a stored procedure, then a table name.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// SQL text.
		/// </summary>
		Text = 1,
		/// <summary>
		/// A stored procedure, optionally with a parameter list: "proc(a, b)".
		/// </summary>
		StoredProcedure = 4,
		/// <summary>
		/// A table name.
		/// </summary>
		TableDirect = 512,
	}

	/// <summary>
	/// Specifies how report parameters are passed into the record source.
	/// </summary>
	public enum ParameterPassingMode
	{
		/// <summary>
		/// Each parameter becomes a positional command parameter ("?").
		/// </summary>
		Default,
		/// <summary>
		/// Parameter values are written into the command text.
		/// </summary>
		Literal,
	}

	/// <summary>
	/// Specifies the syntax of <see cref="DataSource.Filter"/>.
	/// </summary>
	public enum FilterExpressionSyntax
	{
		/// <summary>
		/// ADO.NET <see cref="System.Data.DataView.RowFilter"/> syntax.
		/// </summary>
		ADONet,
		/// <summary>
		/// A report script expression evaluated for each record.
		/// </summary>
		VBScript,
	}
}

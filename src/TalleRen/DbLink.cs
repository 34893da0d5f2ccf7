/*
 * Base for data links that read through an ADO.NET provider factory. Setting FactoryName resolves
 * the factory from the registry, falling back to the subclass's default invariant name. Factory
 * returns that instance or, failing that, the subclass's GetFactory. GetDataObject and
 * GetDataSourceInfo both call CreateCommand, which opens a connection, starts a transaction where
 * the provider allows it, and builds the command from the record source type. They then fill a
 * DataSet through the provider's data adapter and release the command, transaction and connection
 * through CloseCommand.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Text;
using System.Xml.Schema;
using System.ComponentModel;
using System.Data.SqlClient;

namespace TalleRen
{
    /// <summary>
    /// Base class for data links to external data sources.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class DbLink : DataLinkBase
    {
        System.Data.Common.DbProviderFactory _factory;
        string _factoryName;

        /// <summary>
        /// Initializes a new instance of the <see cref="DbLink"/> class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected DbLink(string factoryName = null)
        {
            // Runs the FactoryName setter, which calls the abstract
            // GetDbProviderFactoryInvariantName. That override executes before the derived
            // constructor body, so it must not rely on derived instance state.
            FactoryName = factoryName;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected abstract string GetDbProviderFactoryInvariantName();

        /// <summary>
        /// Probe used by CreateCommand. It really executes the command against the database and
        /// disposes the reader. Any exception means the provider rejected this text or command
        /// type.
        /// </summary>
        bool ExecuteReaderTest(DbCommand command)
        {
            try
            {
                command.ExecuteReader().Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Releases everything CreateCommand built. The connection and transaction are read from
        /// the command before it is disposed. The transaction is rolled back and disposed, then the
        /// connection is disposed. When reading Transaction throws, no rollback is attempted.
        /// </summary>
        void CloseCommand(DbCommand command)
        {
            System.Data.Common.DbConnection con = null;
            System.Data.Common.DbTransaction trans = null;

            if (command != null)
            {
                con = command.Connection;
                try
                {
                    trans = command.Transaction;
                }
                catch (NotImplementedException)
                {
                    // not all providers support this property
                }
                command.Dispose();
            }

            // Rollback runs instead of commit, and the finally disposes the transaction whether or
            // not Rollback succeeded.
            if (trans != null)
            {
                try
                {
                    trans.Rollback();
                }
                catch (OleDbException)
                {
                    // transaction already rolled back, do nothing
                }
                finally
                {
                    trans.Dispose();
                }
            }

            if (con != null)
            {
                con.Dispose();
            }
        }

        void AddStmtParameter(DbCommand command, DataLinkParams dlp, ReportParameter p, StringBuilder sb, string str, string tokenStr, int i, int tokenPos)
        {
            bool enclose = false;
            // Here i is the end of the last non-parameter identifier and tokenPos is where this
            // parameter starts, so the search covers only the text between them. For example, "id
            // in [Ids]" gets parentheses added, giving "id in (?,?)" for two values. "id in
            // ([Ids])" already has one and also ends as "id in (?,?)".
            if (string.Compare(tokenStr, "in", true) == 0)
            {
                enclose = str.IndexOf('(', i, tokenPos - i) == -1;
                if (enclose && dlp.ParameterPassingMode == ParameterPassingMode.Literal && dlp.EncloseParameterValues)
                {
                    enclose = false;
                }
            }
            if (enclose)
            {
                sb.Append("(");
            }

            switch (dlp.ParameterPassingMode)
            {
                // Default mode writes positional "?" placeholders and adds the matching
                // DbParameters in the same order. A null value gives one DBNull parameter, and so
                // does an empty array. A non-array value gives one parameter.
                case ParameterPassingMode.Default:
                    if (C1.Document.Utils.IsNull(p.Value))
                    {
                        sb.Append("?");
                        command.Parameters.Add(CreateParameter(command, p, DBNull.Value));
                    }
                    else
                    {
                        Array array = p.Value as Array;
                        if (array == null)
                        {
                            sb.Append("?");
                            command.Parameters.Add(CreateParameter(command, p, p.Value));
                        }
                        else
                        {
                            int len = array.Length;
                            if (len == 0)
                            {
                                sb.Append("?");
                                command.Parameters.Add(CreateParameter(command, p, DBNull.Value));
                            }
                            else
                            {
                                // Each element gets its own placeholder, separated by commas, and
                                // null elements become DBNull. Every parameter carries the report
                                // parameter's name, so names repeat. For example, {3, null, 7}
                                // gives "?,?,?" bound to 3, DBNull and 7.
                                for (int j = 0; j < array.GetLength(0); j++)
                                {
                                    object o = array.GetValue(j);
                                    sb.Append("?");
                                    if (C1.Document.Utils.IsNull(o))
                                    {
                                        command.Parameters.Add(CreateParameter(command, p, DBNull.Value));
                                    }
                                    else
                                    {
                                        command.Parameters.Add(CreateParameter(command, p, o));
                                    }
                                    if (j < array.GetLength(0) - 1)
                                    {
                                        sb.Append(",");
                                    }
                                }
                            }
                        }
                    }
                    break;

                // Literal mode adds no parameters. The text that ParameterValueToString makes from
                // the value goes straight into the statement.
                case ParameterPassingMode.Literal:
                    string arg = ParameterValueToString(dlp, p);
                    sb.Append(arg);
                    break;

                default:
                    throw new NotImplementedException();
            }

            if (enclose)
            {
                sb.Append(")");
            }
        }

        /// <summary>
        /// Copies the statement into a builder in one pass. Each report parameter reference,
        /// written as [Name] or as a bare identifier equal to a parameter name, is replaced by
        /// placeholders or literal text through AddStmtParameter. Everything else is copied
        /// unchanged.
        /// </summary>
        void ReplaceStatementParameters(DbCommand command, DataLinkParams dlp, string cmd)
        {
            // CreateCommand calls this several times on the same command while probing, so
            // parameters from an earlier attempt must be dropped first.
            command.Parameters.Clear();
            if (string.IsNullOrEmpty(cmd) || dlp.Parameters == null || dlp.Parameters.Count <= 0)
            {
                command.CommandText = cmd;
                return;
            }

            // Tracks the last identifier that was not a parameter, and its end, for the IN check.
            // The empty starting value never equals "in", so the -1 is never used as a search
            // start.
            int tokenPos = -1;
            string tokenStr = string.Empty;

            string str = cmd;
            StringBuilder sb = new StringBuilder(str.Length);
            int i = 0;
            while (i < str.Length)
            {
                char ch = str[i];

                // we look for a parameter name inside brackets
                if (ch == '[')
                {
                    // handle the "[" ... "]" case
                    int start = i;
                    while (i < str.Length && str[i] != ']')
                        i++;
                    // With no closing bracket, i has reached the end, so the rest of the statement
                    // from the "[" is copied verbatim and the loop ends.
                    if (i >= str.Length)
                    {
                        // no closing bracket, ignore the "["
                        sb.Append(str, start, i - start);
                    }
                    else
                    {
                        // bracket found
                        ReportParameter p = (ReportParameter)dlp.Parameters.FindByName(str.Substring(start + 1, i - start - 1));
                        // Bracketed text that names no parameter, such as a quoted column, is kept
                        // with both brackets.
                        if (p == null)
                        {
                            // not a valid parameter
                            sb.Append(str, start, i - start + 1);
                        }
                        else
                        {
                            AddStmtParameter(command, dlp, p, sb, str, tokenStr, tokenPos, start);
                        }
                        // Steps past the closing "]".
                        i++;
                    }
                }
                else if (StringParser.IsIdentStartChar(ch))
                {
                    // use an identifier as a possible keyword or parameter name
                    int start = i;
                    while (i < str.Length && StringParser.IsIdentChar(str[i]))
                        i++;
                    ReportParameter p = (ReportParameter)dlp.Parameters.FindByName(str.Substring(start, i - start));
                    if (p == null)
                    {
                        // not a valid parameter => remember last token for NOT IN, BETWEEN ... AND, !=
                        tokenStr = str.Substring(start, i - start);
                        tokenPos = i;
                        sb.Append(str, start, i - start);
                    }
                    else
                    {
                        AddStmtParameter(command, dlp, p, sb, str, tokenStr, tokenPos, start);
                    }
                }
                else
                {
                    sb.Append(str[i]);
                    i++;
                }
            }

            command.CommandText = sb.ToString();
        }

        /// <summary>
        /// Handles a procedure call written as "Name(arg, [arg two])". Each argument must name a
        /// report parameter. On success the arguments become command parameters and the text before
        /// "(" becomes the command text. When parsing gives up, the full statement is left as
        /// command text and no parameters are added.
        /// </summary>
        void SetStoredProcParameters(DbCommand command, DataLinkParams dlp, string storedProcStmt)
        {
            // remove current parameters
            command.Parameters.Clear();

            // fast path at the beginning...
            if (string.IsNullOrEmpty(storedProcStmt) || dlp.Parameters == null || dlp.Parameters.Count <= 0)
            {
                command.CommandText = storedProcStmt;
                return;
            }

            // Set before parsing, so every early return below leaves the original statement in
            // place.
            command.CommandText = (storedProcStmt);

            // analyze the parameter list in parentheses at the end
            string s = storedProcStmt;
            int iQuestion = -1, i;
            // The backward scan meets the last ")" first and stops at the nearest "(" before it.
            // Text after that ")" is not examined.
            for (i = s.Length - 1; i >= 0; i--)
            {
                if (s[i] == ')')
                {
                    if (iQuestion == -1)
                        iQuestion = i;
                    else
                        return; // only zero or one ')' at the end is supported
                }
                if (s[i] == '(')
                    break;
            }
            // Either there is no ")" at all, or there is no "(" before it.
            if (i < 0 || iQuestion < 0)
                return;     // nothing to do

            List<ReportParameter> par = new List<ReportParameter>();

            // Scans from the "(" up to the ")". The "(", commas and spaces fall through to the
            // last branch. An unknown name or an unclosed "[" abandons the whole list.
            for (int pos = i; pos < iQuestion; )
            {
                char ch = s[pos];
                // we look for a parameter name inside brackets
                if (ch == '[')
                {
                    // handle the "[" ... "]" case
                    int start = pos;
                    while (pos < iQuestion && s[pos] != ']')
                        pos++;
                    if (pos >= iQuestion)
                    {
                        return;
                    }
                    ReportParameter p = (ReportParameter)dlp.Parameters.FindByName(s.Substring(start + 1, pos - start - 1));
                    if (p == null)
                    {
                        return;
                    }
                    par.Add(p);
                    pos++;
                }
                else if (StringParser.IsIdentStartChar(ch))
                {
                    // use an identifier as a possible parameter name
                    int start = pos;
                    while (pos < iQuestion && StringParser.IsIdentChar(s[pos]))
                        pos++;
                    ReportParameter p = (ReportParameter)dlp.Parameters.FindByName(s.Substring(start, pos - start));
                    if (p == null)
                    {
                        return;
                    }
                    else
                    {
                        par.Add(p);
                    }
                }
                else
                {
                    // other (non-parameter-relevant) characters
                    pos++;
                }
            }
            
            // Values are bound in argument order. A null value or an empty array becomes DBNull,
            // and a one-element array becomes its element. An array with more elements throws the
            // multi-value stored procedure error.
            for (int j = 0; j < par.Count; j++)
            {
                ReportParameter p = par[j];
                if (C1.Document.Utils.IsNull(p.Value))
                {
                    command.Parameters.Add(CreateParameter(command, p, DBNull.Value));
                }
                else
                {
                    Array array = p.Value as Array;
                    if (array == null)
                    {
                        command.Parameters.Add(CreateParameter(command, p, p.Value));
                    }
                    else
                    {
                        int len = array.Length;
                        if (len == 0)
                        {
                            command.Parameters.Add(CreateParameter(command, p, DBNull.Value));
                        }
                        else
                        {
                            if (array.GetLength(0) > 1)
                            {
                                throw new Exception(string.Format(
                                    Strings.DataSourceCanNotUseMultiValueParameterInStoredProcedure,
                                    p.Name));
                            }
                            object o = array.GetValue(0);
                            if (C1.Document.Utils.IsNull(o))
                            {
                                command.Parameters.Add(CreateParameter(command, p, DBNull.Value));
                            }
                            else
                            {
                                command.Parameters.Add(CreateParameter(command, p, o));
                            }
                        }
                    }
                }
            }

            // The argument list is dropped only after binding succeeds. For example,
            // "GetOrders(Start, [End Date])" becomes command text "GetOrders" with two parameters.
            command.CommandText = storedProcStmt.Substring(0, i);
        }

        /// <summary>
        /// Throws when no factory is available and returns null when there is no connection string.
        /// Otherwise it returns a command on an open connection, which the caller must release
        /// through CloseCommand. If any step fails, it rolls back and disposes what it created,
        /// then rethrows.
        /// </summary>
        DbCommand CreateCommand(DataLinkParams dlp)
        {
            if (Factory == null)
            {
                throw new Exception(string.Format(
                    Strings.DataSourceAdoNetProviderNotRegistered,
                    GetDbProviderFactoryInvariantName()));
            }
            // Both callers treat a null command as "no data" and return without reading.
            if (string.IsNullOrEmpty(dlp.ConnectionString))
            {
                return null;
            }

            System.Data.Common.DbConnection con = null;
            DbCommand command = null;
            try
            {
                // create the connection and a data adapter with auto schema
                con = CreateConnection(dlp);
                con.Open();

                // create a command
                command = con.CreateCommand();
                // When BeginTransaction throws, the command has no transaction, and the later
                // rollback steps find none.
                try
                {
                    // for improved performance with large queries
                    command.Transaction = con.BeginTransaction(dlp.IsolationLevel);
                }
                catch
                {
                    // unfortunately not supported by all providers
                }

                // A negative value keeps the provider's default timeout. Zero is passed on, which
                // ADO.NET treats as no limit.
                if (dlp.CommandTimeOut >= 0)
                {
                    command.CommandTimeout = dlp.CommandTimeOut;
                }

                switch (dlp.RecordSourceType)
                {
                    case RecordSourceType.TableDirect:
                        // throws an exception when the provider doesn't support TableDirect, use "select *" instead
                        try
                        {
                            command.CommandType = CommandType.TableDirect;
                            command.CommandText = dlp.RecordSource;
                        }
                        catch
                        {
                            // The provider rejected TableDirect, so the table is read with "select
                            // *" and the command is returned without a probe.
                            command.CommandText = "select * from " + dlp.RecordSource;
                            return command;
                        }
                        command.CommandText = dlp.RecordSource;
                        // fix for some data providers which don't support the "table direct" property
                        if (ExecuteReaderTest(command)) { return command; }
                        // The probe failed. A bracketed name is unbracketed, and the command is
                        // returned untested with its type still TableDirect.
                        if (StringParser.IsBracket(dlp.RecordSource)) { command.CommandText = StringParser.Unbracket(dlp.RecordSource); }
                        break;

                    case RecordSourceType.StoredProcedure:
                        command.CommandType = CommandType.StoredProcedure;
                        // Reduces the statement to the procedure name and turns its arguments into
                        // parameters.
                        SetStoredProcParameters(command, dlp, dlp.RecordSource);
                        break;

                    case RecordSourceType.Text:
                        command.CommandType = CommandType.Text;
                        ReplaceStatementParameters(command, dlp, dlp.RecordSource);
                        break;

                    // For an unknown source type, four forms are tried in order: the text as a
                    // query, the text as a stored procedure, "select * from" the bracketed name,
                    // and finally the stored procedure again, untested. Each probe executes the
                    // command, so a source that succeeds has already run once before the caller
                    // fills from it.
                    case RecordSourceType.Unknown:
                    default:
                        // first try select statement
                        command.CommandType = CommandType.Text;
                        ReplaceStatementParameters(command, dlp, dlp.RecordSource);
                        if (ExecuteReaderTest(command)) return command;
                        // Some providers reject setting CommandType.StoredProcedure with
                        // NotSupportedException, and that attempt is then skipped.
                        try
                        {
                            command.CommandType = CommandType.StoredProcedure;
                            ReplaceStatementParameters(command, dlp, dlp.RecordSource);
                            if (ExecuteReaderTest(command)) return command;
                        }
                        catch (NotSupportedException)
                        {
                        }
                        
                        // not a select statement, try table name:
                        command.CommandType = CommandType.Text;
                        // A plain table or view name such as Orders succeeds here after failing as
                        // a statement.
                        ReplaceStatementParameters(command, dlp, "select * from " + StringParser.BracketSqlObject(dlp.RecordSource));
                        if (ExecuteReaderTest(command)) { return command; }
                        // not a valid sql, try stored procedure:
                        // this also works for Oracle sp calls "begin ...end" but not for a select from Oracle Repget function
                        command.CommandType = CommandType.StoredProcedure;
                        // This last form is returned without a probe, so any error appears only
                        // when the caller executes it.
                        ReplaceStatementParameters(command, dlp, dlp.RecordSource);
                        // MSSQLServer doesn't detect syntax error => try it with exec
                        if (!string.IsNullOrEmpty(command.CommandText) && command.CommandText.TrimStart().ToLower().StartsWith("exec"))
                        {
                            command.CommandType = CommandType.Text;
                        }
                        // finally pass it as it is ... in case it's an Oracle function select from
                        break;
                }
                return command;
            }
            catch (Exception)
            {
                // release possibly open resources ... then rethrow original exception
                if (command != null)
                {
                    if (command.Transaction != null)
                    {
                        command.Transaction.Rollback();
                        if (command.Transaction != null)
                            command.Transaction.Dispose();
                    }
                    command.Dispose();
                }
                if (con != null)
                {
                    con.Dispose();
                }
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

		/// <summary>
		/// The base returns null. A link whose invariant name is not registered has no factory
		/// unless a subclass overrides this, and CreateCommand then throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual DbProviderFactory GetFactory()
		{
			return null;
		}

		/// <summary>
		/// The parameter is named after the report parameter. Subclasses override this to change
		/// naming, as SQLiteLink does for repeated names.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual DbParameter CreateParameter(DbCommand command, ReportParameter rp, object value)
		{
			DbParameter p = command.CreateParameter();
			p.ParameterName = rp.Name;
			p.Value = value;
			return p;
		}

		/// <summary>
		/// In this class it runs only after CreateCommand has confirmed a factory.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual DbDataAdapter CreateDataAdapter()
        {
            return Factory.CreateDataAdapter();
        }

		/// <summary>
		/// Fills at most one row, enough to derive the schema that the table overload of
		/// GetDataSourceInfo records in dsi. A null command leaves dsi unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        protected override void GetDataSourceInfo(DataLinkParams dlp, DataSourceInfo dsi)
        {
            DbCommand command = CreateCommand(dlp);
            if (command == null)
                return;
            DataSet ds = null;
            DbDataAdapter adapter = null;
            try
            {
                ds = new DataSet();
                ds.Tables.Add("Schema");
                adapter = CreateDataAdapter();
                adapter.SelectCommand = command;
                // MDB does not provide KeyInfo unless it reads at least one row.
                adapter.Fill(ds, 0, 1, "Schema");
                GetDataSourceInfo(ds.Tables["Schema"], dsi);
            }
            finally
            {
                // The dataset is not returned, so it is disposed here together with the command,
                // its transaction, its connection and the adapter.
                if (ds != null)
                {
                    ds.Dispose();
                }
                CloseCommand(command);
                if (adapter != null)
                {
                    adapter.Dispose();
                }
            }
        }

		/// <summary>
		/// Succeeds only if the connection opens. A missing connection string gives false, and so
		/// does any exception, including one from a missing factory.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Validate(DataLinkParams dlp)
        {
            if (string.IsNullOrEmpty(dlp.ConnectionString))
            {
                return false;
            }
            DbConnection con = null;
            try
            {
                // open and close the connection
                con = CreateConnection(dlp);
                con.Open();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (con != null)
                {
                    con.Dispose();
                }
            }
        }

		/// <summary>
		/// The connection is created but not opened. Special folder tags in the connection string
		/// are resolved against the report's base path.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public virtual DbConnection CreateConnection(DataLinkParams dlp)
        {
            var con = Factory.CreateConnection();
            con.ConnectionString = FileNameParser.ReplaceSpecialFolderTags(dlp.ConnectionString, FlexReport.GetActualBasePath(dlp.Report));
            return con;
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        public override object GetDataObject(DataLinkParams dlp)
        {
            DbCommand command = CreateCommand(dlp);
            if (command == null)
                return null;

            DataSet ds = null;
            DbDataAdapter adapter = null;
            try
            {
                ds = new DataSet();
                ds.Tables.Add("RecordSource");
                adapter = CreateDataAdapter();
                adapter.SelectCommand = command;
                // A positive MaxRecords caps the rows read, for example 100 reads the first 100.
                // Zero or a negative value reads every row.
                if (dlp.MaxRecords > 0)
                {
                    adapter.Fill(ds, 0, dlp.MaxRecords, "RecordSource");
                }
                else
                {
                    adapter.Fill(ds, "RecordSource");
                }
                // The filled table is returned, and its DataSet is not disposed here.
                return ds.Tables[0];
            }
            finally
            {
                // Runs after the fill, when the rows are already in memory, so the command,
                // transaction and connection can be released.
                CloseCommand(command);
                if (adapter != null)
                {
                    adapter.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="System.Data.Common.DbProviderFactory"/> for the specific data source.
        /// </summary>
        public System.Data.Common.DbProviderFactory Factory
        {
            get
            {
                // When no factory was resolved from the registry, GetFactory is called again on
                // every access.
                return _factory ?? GetFactory();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="DbLink"/>'s factory method is available. In .Net 2.0 environments even if 
        /// the ADO.NET system part is available, the concrete DB factory may be missing.
        /// </summary>
        public override bool Available
        {
            get
            {
                // Counts only a factory resolved from the registry. A factory available only
                // through GetFactory does not make the link available.
                return _factory != null;
            }
        }

        /// <summary>
        /// Gets or sets the name of a user-defined ADO.NET provider which could replace 
        /// default <see cref="DbLink"/>'s one.
        /// </summary>
        public string FactoryName
        {
            get
            {
                return _factoryName;
            }
            // A blank value selects the subclass's default invariant name, and the resolved name
            // is stored. After construction with null, the getter therefore returns, for example,
            // "System.Data.Odbc". An unregistered name or any exception clears both fields, so the
            // name reads "" rather than null.
            set
            {
                try
                {
                    string factoryInvariantName = value;
                    // By default use standard Db factory invariant name
                    if (string.IsNullOrWhiteSpace(factoryInvariantName))
                        factoryInvariantName = GetDbProviderFactoryInvariantName();

                    if (DbFactoriesHelper.IsDbFactoryInstalled(factoryInvariantName))
                    {
                        _factory = DbFactoriesHelper.GetFactory(factoryInvariantName);
                        _factoryName = factoryInvariantName;
                    }
                    else
                    {
                        _factory = null;
                        _factoryName = "";
                    }
                }
                catch
                {
                    _factory = null;
                    _factoryName = "";
                }
            }
        }
        /// <summary>
        /// Gets list of names of user-defined ADO.NET providers that can be set as
        /// <see cref="DbLink"/>.<see cref="DbLink.FactoryName"/>. Also these names can be used
        /// for more specialized data sources like <see cref="SqlServerLink"/>,
        /// <see cref="SqlServerCe3_5Link"/>, <see cref="SqlServerCe4_0Link"/>,
        /// <see cref="OledbLink"/>, <see cref="OracleLink"/>, <see cref="MySqlLink"/>.
        /// </summary>
        /// <returns>array of provider names.</returns>
        public static string[] GetFactoryNames()
        {
            // Includes the four providers that DbFactoriesHelper registers, plus any others
            // present in the registry.
            return DbFactoriesHelper.GetFactoryNames();
        }
    }
}

/*
 * Registers the ADO.NET provider factories the library references with DbProviderFactories and
 * looks providers up there by invariant name. It also defines data scopes, each pairing a source
 * object with a name and a data handler, holding a parent scope and caching values keyed by source
 * object. HandlerScope takes its source, name and handler from a ReportDataHandler. ReportScope
 * wraps the report under the fixed name "Report" and uses the report's main data handler.
 */
using System.Collections.Generic;
using TalleRen;

namespace TalleRen
{
    /// <summary>
    /// Looks up ADO.NET providers in <see cref="System.Data.Common.DbProviderFactories"/>; the
    /// providers the library references (SQLite, ODBC, OLE DB, SQL Server) are registered there first.
    /// </summary>
    public class DbFactoriesHelper
    {
        /// <summary>
        /// Runs once, before the first use of any static member of this class, so every lookup made
        /// through the helper already sees these four providers.
        /// </summary>
        static DbFactoriesHelper()
        {
            Register("System.Data.SQLite", System.Data.SQLite.SQLiteFactory.Instance);
            Register("System.Data.Odbc", System.Data.Odbc.OdbcFactory.Instance);
            Register("System.Data.OleDb", System.Data.OleDb.OleDbFactory.Instance);
            Register("System.Data.SqlClient", System.Data.SqlClient.SqlClientFactory.Instance);
        }

        /// <summary>
        /// A name registered already (by the application) is kept; a provider without a factory on
        /// this platform (OLE DB off Windows) is left out.
        /// </summary>
        static void Register(string invariantName, System.Data.Common.DbProviderFactory factory)
        {
            System.Data.Common.DbProviderFactory f;
            // A null factory is never registered. An invariant name that TryGetFactory already
            // resolves keeps its existing registration.
            if (factory != null && !System.Data.Common.DbProviderFactories.TryGetFactory(invariantName, out f))
                System.Data.Common.DbProviderFactories.RegisterFactory(invariantName, factory);
        }

        public static string[] GetFactoryNames()
        {
            List<string> names = new List<string>();
            // GetFactoryClasses returns one row per registered provider, and its InvariantName
            // column holds the name that GetFactory and TryGetFactory accept.
            foreach (System.Data.DataRow row in System.Data.Common.DbProviderFactories.GetFactoryClasses().Rows)
                names.Add((string)row["InvariantName"]);
            return names.ToArray();
        }

        public static System.Data.Common.DbProviderFactory GetFactory(string factoryName)
        {
            // DbProviderFactories.GetFactory throws for an unregistered name. IsDbFactoryInstalled
            // is the non-throwing check.
            return System.Data.Common.DbProviderFactories.GetFactory(factoryName);
        }

        public static bool IsDbFactoryInstalled(string factoryName)
        {
            System.Data.Common.DbProviderFactory f;
            // A null or empty name returns false without consulting the registry.
            return !string.IsNullOrEmpty(factoryName) && System.Data.Common.DbProviderFactories.TryGetFactory(factoryName, out f);
        }
    }

	public abstract class DataScope
	{
		private DataScope _parent;

		/// <summary>
		/// Per-scope cache from a source object to its linked value. It is reached only through
		/// TryGetValue and AddValue.
		/// </summary>
		Dictionary<object, object> _links = new Dictionary<object, object>();

		internal bool TryGetValue(object source, out object value)
		{
			return _links.TryGetValue(source, out value);
		}

		internal void AddValue(object source, object value)
		{
			// Dictionary.Add throws ArgumentException for a source that is already linked and
			// ArgumentNullException for a null source.
			_links.Add(source, value);
		}

		public abstract object Source
		{
			get;
		}

		public DataScope Parent 
		{
			get { return _parent; }
			// Only code inside this assembly can attach a scope to a parent.
			internal set { _parent = value; }
		}

		public abstract string Name
		{
			get;
		}

		public abstract DataHandler DataHandler
		{
			get;
		}
	}
}

/// <summary>
/// Scope over one report data handler. Source and Name both read the handler's Source, so Name
/// throws NullReferenceException when that source is null.
/// </summary>
internal class HandlerScope : DataScope 
{
	ReportDataHandler _handler;

	public HandlerScope(ReportDataHandler handler)
	{
		_handler = handler;
	}

	public override object Source
	{
		get
		{
			return _handler.Source;
		}
	}

	public override string Name
	{
		get 
		{ 
			return _handler.Source.Name; 
		}
	}

	public override DataHandler DataHandler
	{
		get
		{
			return _handler;
		}
	}
}

/// <summary>
/// Scope for the report itself. Its name is the constant ReportName whatever report it wraps.
/// </summary>
internal class ReportScope : DataScope 
{
    /// <summary>
    /// Internal name for the report scope, can not be changed.
    /// </summary>
    public const string ReportName = "Report";

	FlexReport _report;

	public ReportScope(FlexReport report)
	{
		_report = report;
	}

	public override object Source
	{
		get
		{
			return _report;
		}
	}

	public override string Name
	{
		get
		{
            return ReportName;
		}
	}

	public override DataHandler DataHandler
	{
		get
		{
			// The report scope resolves data through the report's main data handler.
			return _report.MainDataHandler;
		}
	}
}

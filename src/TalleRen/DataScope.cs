using System.Collections.Generic;
using TalleRen;

namespace TalleRen
{
    public class DbFactoriesHelper
    {
        public static string[] GetFactoryNames()
        {
            return new string[0];
        }

        public static System.Data.Common.DbProviderFactory GetFactory(string factoryName)
        {
            return null;
        }

        public static bool IsDbFactoryInstalled(string factoryName)
        {
            return false;
        }
    }

	/// <summary>
	/// A named data context; Parent links nested scopes toward the report.
	/// </summary>
	public abstract class DataScope
	{
		private DataScope _parent;

		/// <summary>
		/// A per-scope cache keyed by source object; AddValue throws if the key already exists.
		/// </summary>
		Dictionary<object, object> _links = new Dictionary<object, object>();

		internal bool TryGetValue(object source, out object value)
		{
			return _links.TryGetValue(source, out value);
		}

		internal void AddValue(object source, object value)
		{
			_links.Add(source, value);
		}

		public abstract object Source
		{
			get;
		}

		public DataScope Parent 
		{
			get { return _parent; }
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
			// The name comes from the handler's source and is read on each access.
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
/// Outermost scope, with the report itself as source.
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
			return _report._dataHandler;
		}
	}
}

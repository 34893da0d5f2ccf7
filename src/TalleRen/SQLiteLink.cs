/*
 * Binds the SQLite provider and adapts two steps to it. CreateParameter gives repeated report
 * parameters distinct names, because DbLink adds one parameter per element of a multi-value
 * parameter, each under the same name. CreateConnection adds FailIfMissing=True unless the
 * connection string already mentions that key. A missing database file then makes Open throw
 * instead of creating an empty database.
 */
using System;
using System.Data.OleDb;
using System.Data.Common;
using System.Data.SQLite;
using System.ComponentModel;

namespace TalleRen
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    
    public class SQLiteLink : DbLink
    {
        static SQLiteLink _instance;
		[EditorBrowsable(EditorBrowsableState.Never)]

        /// <summary>
        /// Gets the singleton instance of the <see cref="SQLiteLink"/> class.
        /// </summary>
        public static SQLiteLink Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SQLiteLink();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SQLiteLink"/> class.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        protected SQLiteLink()
        { 
        }

        protected override string GetDbProviderFactoryInvariantName()
        {
            return "System.Data.SQLite";
        }

        protected override DbProviderFactory GetFactory()
        {
            return SQLiteFactory.Instance;
        }

		protected override DbParameter CreateParameter(DbCommand command, ReportParameter rp, object value)
		{
            // Checked before the base call, against the parameters already on the command.
            var parameterAlreadyInHolder = command.Parameters.Contains(rp.Name);
            var p = base.CreateParameter(command, rp, value);
            if (parameterAlreadyInHolder)
            {
                int i = 1;
                string parameterName;
                do
                {
                    // Appends 1, 2 and so on until a free name is found. For example, with "Id"
                    // and "Id1" taken, the new parameter becomes "Id2". The search stops once the
                    // counter reaches _maxParametersCount, even if that name is taken.
                    parameterName = rp.Name + (i++).ToString();
                } while (command.Parameters.Contains(parameterName) && i < _maxParametersCount);
                p.ParameterName = parameterName;
            }
			return p;

		}
        const int _maxParametersCount = 10000;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override DbConnection CreateConnection(DataLinkParams dlp)
        {
            string cs = FileNameParser.ReplaceSpecialFolderTags(dlp.ConnectionString, FlexReport.GetActualBasePath(dlp.Report));
            // The key is searched anywhere in the string, ignoring case. For example, "Data
            // Source=a.db" becomes "Data Source=a.db;FailIfMissing=True".
            if (cs.IndexOf("FailIfMissing", StringComparison.OrdinalIgnoreCase) < 0)
            {
                if (!cs.EndsWith(";")) cs += ";";
                cs += "FailIfMissing=True";
            }

            DbConnection con = Factory.CreateConnection();
            con.ConnectionString = cs;
            return con;
        }
	}
}

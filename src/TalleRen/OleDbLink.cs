/*
 * Binds the OLE DB provider under the invariant name "System.Data.OleDb", with
 * OleDbFactory.Instance as the fallback factory. Connections are built directly as
 * OleDbConnection, not through the factory. The connection string passes through
 * AdjustOleDbConnStrng unchanged after special folder tags are resolved against the report's base
 * path.
 */
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Xml.Schema;
using System.ComponentModel;
using System.Data.Common;

namespace TalleRen
{
    [EditorBrowsable(EditorBrowsableState.Never)]

    public class OledbLink : DbLink
    {
        static OledbLink _instance;
		[EditorBrowsable(EditorBrowsableState.Never)]

        public static OledbLink Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new OledbLink();
                }

                return _instance;
            }
        }
		[EditorBrowsable(EditorBrowsableState.Never)]
        protected OledbLink()
        {
        }

        static string AdjustOleDbConnStrng(string str)
        {
            return str;
        }

        protected override string GetDbProviderFactoryInvariantName()
        {
            return "System.Data.OleDb";
        }

        protected override DbProviderFactory GetFactory()
        {
            return OleDbFactory.Instance;
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        public override DbConnection CreateConnection(DataLinkParams dlp)
        {
            var str = FileNameParser.ReplaceSpecialFolderTags(dlp.ConnectionString, FlexReport.GetActualBasePath(dlp.Report));
            return new OleDbConnection(AdjustOleDbConnStrng(str));
        }
    }
}

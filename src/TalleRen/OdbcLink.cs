using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.Common;
using System.ComponentModel;

namespace TalleRen
{
    /// <summary>
    /// Singleton link for ODBC data sources.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]

    public class OdbcLink : DbLink
    {
        static OdbcLink _instance;
		[EditorBrowsable(EditorBrowsableState.Never)]

        /// <summary>
        /// Gets the singleton instance of the <see cref="OdbcLink"/> class.
        /// </summary>
        public static OdbcLink Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new OdbcLink();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OdbcLink"/> class.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        protected OdbcLink()
        {
        }

        protected override string GetDbProviderFactoryInvariantName()
        {
            return "System.Data.Odbc";
        }

        /// <summary>
        /// Built-in factory, used when no installed factory was found.
        /// </summary>
        protected override DbProviderFactory GetFactory()
        {
            return OdbcFactory.Instance;
        }
    }
}

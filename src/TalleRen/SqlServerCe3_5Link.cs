using System.Data.Common;
using System.ComponentModel;

namespace TalleRen
{
    /// <summary>
    /// Singleton link for SQL Server Compact 3.5, found only through the installed provider
    /// factory.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]

    public class SqlServerCe3_5Link : DbLink
    {
        static SqlServerCe3_5Link _instance;
		[EditorBrowsable(EditorBrowsableState.Never)]

        /// <summary>
        /// Gets the singleton instance of the <see cref="SqlServerCe3_5Link"/> class.
        /// </summary>
        public static SqlServerCe3_5Link Instance
        {
            // Lazy creation with no locking; simultaneous first calls may create separate
            // instances.
            get
            {
                if (_instance == null)
                {
                    _instance = new SqlServerCe3_5Link();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerCe3_5Link"/> class.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        protected SqlServerCe3_5Link()
        {
        }

        /// <summary>
        /// GetFactory is not overridden, so without an installed provider Factory is null and
        /// CreateCommand throws.
        /// </summary>
        protected override string GetDbProviderFactoryInvariantName()
        {
            return "System.Data.SqlServerCe.3.5";
        }


    }

    /// <summary>
    /// Singleton link for SQL Server Compact 4.0; the same factory rules as the 3.5 link apply.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SqlServerCe4_0Link : DbLink
    {
        static SqlServerCe4_0Link _instance;
        [EditorBrowsable(EditorBrowsableState.Never)]
        /// <summary>
        /// Gets the singleton instance of the <see cref="SqlServerCe4_0Link"/> class.
        /// </summary>
        public static SqlServerCe4_0Link Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SqlServerCe4_0Link();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerCe4_0Link"/> class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected SqlServerCe4_0Link()
        {
        }

        protected override string GetDbProviderFactoryInvariantName()
        {
            return "System.Data.SqlServerCe.4.0";
        }
    }

}

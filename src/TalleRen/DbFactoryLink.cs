/*
 * Provides a data link for any provider registered with DbProviderFactories, identified by
 * invariant name. Instances keeps one shared link per name. Each call first adds links for every
 * currently registered name, so providers registered later are picked up on the next call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.ComponentModel;
using System.Data.OleDb;

namespace TalleRen
{
    public class DbFactoryLink: DbLink
    {
        #region singleton pattern
        /// <summary>
        /// Keyed by invariant name; entries are added but never removed.
        /// </summary>
        static Hashtable s_factoryLinksCache = new Hashtable();

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static DbFactoryLink Instances(string factoryName)
        {
            foreach (string name in DbFactoriesHelper.GetFactoryNames())
            {
                if (s_factoryLinksCache[name] == null)
                    s_factoryLinksCache[name] = new DbFactoryLink(name);
            }
            // A null name is checked here because a Hashtable throws on a null key. An
            // unregistered name finds no entry, and both cases end in KeyNotFoundException.
            DbFactoryLink instance = factoryName != null ? s_factoryLinksCache[factoryName] as DbFactoryLink : null;
            if (instance == null)
                throw new KeyNotFoundException("The DB factory with name \"" + factoryName + "\" is not found.");
            return instance; 
        }

        #endregion

        public DbFactoryLink(string factoryName)
            : base(factoryName)
        {
        }

        protected override string GetDbProviderFactoryInvariantName()
        {
            return FactoryName;
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override DbConnection CreateConnection(DataLinkParams dlp)
        {
            var con = Factory.CreateConnection();
            // The builder parses the string into key/value pairs and writes it back out. A
            // malformed string therefore throws here, before special folder tags are replaced
            // relative to the report's base path.
            var conStrBuilder = new System.Data.Common.DbConnectionStringBuilder() { ConnectionString = dlp.ConnectionString };
            con.ConnectionString = FileNameParser.ReplaceSpecialFolderTags(conStrBuilder.ConnectionString, FlexReport.GetActualBasePath(dlp.Report));
            return con;
        }

    }
}

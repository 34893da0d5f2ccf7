/*
 * Reads report data from an XML file or resource. The connection string locates it relative to the
 * report's base path. The record source, after parameter substitution and unbracketing, names a
 * table in the DataSet read from it. GetDataTable throws a formatted error when the source cannot
 * be opened or the table is missing, and trims the table to MaxRecords when that is positive.
 * Validate reads only the schema and turns any failure into false.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Xml.Schema;
using System.ComponentModel;

namespace TalleRen
{
    [EditorBrowsable(EditorBrowsableState.Never)]

    public class XmlLink : DataLinkBase
    {
        static XmlLink _instance;
		[EditorBrowsable(EditorBrowsableState.Never)]

        /// <summary>
        /// Gets the singleton instance of the <see cref="XmlLink"/> class.
        /// </summary>
        public static XmlLink Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new XmlLink();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlLink"/> class.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        protected XmlLink()
        {
        }

        DataTable GetDataTable(DataLinkParams dlp)
        {
            DataSet ds = null;
            try
            {
                var rn = ResourceNameParser.Open(dlp.ConnectionString, FlexReport.GetActualBasePath(dlp.Report));
                if (rn == null)
                    throw new Exception(string.Format(Strings.XmlLinkCanNotOpenFile, dlp.ConnectionString));
                // The resource stream is disposed as soon as the DataSet has been read, before the
                // table lookup.
                using (rn)
                {
                    ds = DbUtils.ReadXmlDataSet(rn.Stream);
                }
                string s = DefaultReplaceParameters(dlp, dlp.RecordSource);
                // IndexOf returns -1 for an absent table, which leads to the table-not-found error
                // below.
                int i = ds.Tables.IndexOf(StringParser.Unbracket(s));
                if (i < 0)
                {
                    throw new Exception(string.Format(Strings.XmlLinkTableNotFound, dlp.ConnectionString, s));
                }

                DataTable res = ds.Tables[i];

                // Removes rows from the end. For example, 250 rows with MaxRecords 100 drop the
                // last 150. BeginLoadData suspends notifications, index maintenance and
                // constraints while they are removed.
                if (dlp.MaxRecords > 0 && res.Rows.Count > dlp.MaxRecords)
                {
                    res.BeginLoadData();
                    while (res.Rows.Count > dlp.MaxRecords)
                    {
                        res.Rows.RemoveAt(res.Rows.Count - 1);
                    }
                    res.EndLoadData();
                }

                return res;
            }
            finally
            {
                if (ds != null)
                {
                    ds.Dispose();
                }
            }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        protected override void GetDataSourceInfo(DataLinkParams dlp, DataSourceInfo dsi)
        {
            var dt = GetDataTable(dlp);
            if (dt == null)
                return;
            GetDataSourceInfo(dt, dsi);
            // The table is used only to fill dsi here, so it is disposed instead of returned.
            dt.Dispose();
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        public override object GetDataObject(DataLinkParams dlp)
        {
            return GetDataTable(dlp);
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Validate(DataLinkParams dlp)
        {
            DataSet ds = null;
            try
            {
                var rn = ResourceNameParser.Open(dlp.ConnectionString, FlexReport.GetActualBasePath(dlp.Report));
                if (rn == null)
                    return false;
                using (rn)
                {
                    // Only the schema is read, which is enough to confirm the source parses as XML
                    // data.
                    ds = DbUtils.ReadXmlSchema(rn.Stream);
                    return true;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (ds != null)
                {
                    ds.Dispose();
                }
            }
        }
    }
}

/*
 * Reads report data from a recordset supplied by a type in an external assembly. The connection
 * string names the assembly, either as a file resolved against the report's base path or as an
 * assembly name. The record source, after parameter substitution, holds the type name, optionally
 * followed by ";" and a parameter string handed to the new instance. Every failed step returns
 * null instead of throwing, and Validate only checks that the assembly loads.
 */
using System;
using System.Data.OleDb;
using System.ComponentModel;
using System.Data.Odbc;
using System.Reflection;

namespace TalleRen
{
    [EditorBrowsable(EditorBrowsableState.Never)]

    public class ExternalObjectLink : DataLinkBase
    {
        static ExternalObjectLink _instance;
		[EditorBrowsable(EditorBrowsableState.Never)]

        /// <summary>
        /// Gets the singleton instance of the <see cref="ExternalObjectLink"/> class.
        /// </summary>
        public static ExternalObjectLink Instance
        {
            get
            {
                // Created on first access and reused afterwards. The constructor is protected, so
                // other instances come only from subclasses.
                if (_instance == null)
                {
                    _instance = new ExternalObjectLink();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalObjectLink"/> class.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        protected ExternalObjectLink()
        { 
        }

        IC1FlexReportRecordset GetRecordset(DataLinkParams dlp)
        {
            string str = DefaultReplaceParameters(dlp, dlp.RecordSource);
            // Splits at the first ";" only. For example, "Ns.Orders;a=1;b=2" gives the type
            // "Ns.Orders" and the parameter string "a=1;b=2".
            int i = str.IndexOf(';');
            string typeName;
            string reportParams;
            if (i == -1)
            {
                typeName = str;
                reportParams = null;
            }
            else
            {
                typeName = str.Substring(0, i);
                reportParams = str.Substring(i + 1);
            }
            // The assembly is located again on every call.
            Assembly ass = GetExternalAssembly(dlp.ConnectionString, dlp.Report);
            if (ass == null)
                return null;
            // The type name must match exactly, including case. A missing type yields null instead
            // of an exception.
            Type type = ass.GetType(typeName, false, false);
            if (type == null)
                return null;
            // The interface is matched by its simple name, with case sensitivity.
            if (type.GetInterface("IC1FlexReportExternalRecordset", false) == null)
                return null;
            // Types without a parameterless constructor are rejected, since no arguments can be
            // supplied.
            ConstructorInfo ctor = C1.Document.Utils.GetParameterlessCtor(type);
            if (ctor == null)
                return null;
            try
            {
                IC1FlexReportExternalRecordset rs = ctor.Invoke(null) as IC1FlexReportExternalRecordset;
                if (rs == null)
                    return null;
                rs.Params = reportParams;
                return rs.GetRecordset();
            }
            catch
            {
                // An exception from the constructor or from GetRecordset also becomes null.
                return null;
            }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        protected override void GetDataSourceInfo(DataLinkParams dlp, DataSourceInfo dsi)
        {
            GetDataSourceInfo(GetRecordset(dlp), dsi);
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        public static Assembly GetExternalAssembly(string fileName, FlexReport report)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;
            // A string starting with "Provider=" is a database connection string, not an assembly,
            // so no load is attempted.
            if (fileName.StartsWith("Provider=", StringComparison.OrdinalIgnoreCase))
                return null;
            try
            {
                // When Open yields no file, the string is tried as an assembly name instead of a
                // path.
                FileNameParser fn = FileNameParser.Open(fileName, FlexReport.GetActualBasePath(report), false);
                if (fn == null)
                {
                    return Assembly.Load(new AssemblyName(fileName));
                }
                else
                {
                    return Assembly.LoadFile(fn.FullFileName);
                }
            }
            catch
            {
                // Load failures of any kind are reported as null.
                return null;
            }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        public override object GetDataObject(DataLinkParams dlp)
        {
            return GetRecordset(dlp);
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Validate(DataLinkParams dlp)
        {
            return GetExternalAssembly(dlp.ConnectionString, dlp.Report) != null;
        }
    }
}

/*
 * Carries a data source's connection settings as a value and picks the link object that serves a
 * given provider. DataLinkBase.GetDataLink resolves DataProvider.Standard by probing each link's
 * Validate in a fixed order, then returns the matching link instance. The base class also turns
 * report parameters into query text: DefaultReplaceParameters scans a string for bracketed or bare
 * parameter names and substitutes each value as formatted by ParameterValueToString.
 * GetDataSourceInfo lists the fields of tables, views, recordsets and lists, splitting them into
 * image and text fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Globalization;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using TalleRen.ScriptEngine;
using System.Reflection;
using System.Data.Common;
using C1.Document;
using GrapeCity.Documents.Drawing;
using System.ComponentModel;

namespace TalleRen
{
  /// <summary>
  /// Snapshot of a data source's connection and query settings; being a struct, it is copied
  /// whenever it is passed by value.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
	[EditorBrowsable(EditorBrowsableState.Never)]
  public struct DataLinkParams
  {
		[EditorBrowsable(EditorBrowsableState.Never)]
    public DataProvider DataProvider;
		[EditorBrowsable(EditorBrowsableState.Never)]
    public string ConnectionString;
		[EditorBrowsable(EditorBrowsableState.Never)]
    public string FactoryName;
		[EditorBrowsable(EditorBrowsableState.Never)]
    public IsolationLevel IsolationLevel;
		[EditorBrowsable(EditorBrowsableState.Never)]
    public int CommandTimeOut;
		[EditorBrowsable(EditorBrowsableState.Never)]
    public int MaxRecords;
		[EditorBrowsable(EditorBrowsableState.Never)]
    public RecordSourceType RecordSourceType;
		[EditorBrowsable(EditorBrowsableState.Never)]
    public string RecordSource;
		[EditorBrowsable(EditorBrowsableState.Never)]
    public FlexReport Report;
		[EditorBrowsable(EditorBrowsableState.Never)]
    public ParameterPassingMode ParameterPassingMode;
		[EditorBrowsable(EditorBrowsableState.Never)]
    public bool EncloseParameterValues;

		/// <summary>
		/// Copies every setting from dataSource and takes its ParentReport as Report.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DataLinkParams(DataSource dataSource)
    {
      FactoryName = dataSource.FactoryName;
      DataProvider = dataSource.DataProvider;
      ConnectionString = dataSource.ConnectionString;
      IsolationLevel = dataSource.IsolationLevel;
      CommandTimeOut = dataSource.CommandTimeOut;
      MaxRecords = dataSource.MaxRecords;
      RecordSourceType = dataSource.RecordSourceType;
      RecordSource = dataSource.RecordSource;
      ParameterPassingMode = dataSource.ParameterPassingMode;
      EncloseParameterValues = dataSource.EncloseParameterValues;

      Report = dataSource.ParentReport;
    }

		/// <summary>
		/// Builds the same snapshot from explicit values instead of from a DataSource.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DataLinkParams(DataProvider dataProvider, string connectionString,
      string factoryName, IsolationLevel isolationLevel,
      int commandTimeOut, int maxRecords,
      RecordSourceType recordSourceType, string recordSource,
      ParameterPassingMode parameterPassingMode,
      bool encloseParameterValues,
      FlexReport report)
    {
      DataProvider = dataProvider;
      ConnectionString = connectionString;
      FactoryName = factoryName;
      IsolationLevel = isolationLevel;
      CommandTimeOut = commandTimeOut;
      MaxRecords = maxRecords;
      RecordSourceType = recordSourceType;
      RecordSource = recordSource;
      Report = report;
      EncloseParameterValues = encloseParameterValues;
      ParameterPassingMode = parameterPassingMode;
    }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ReportParameterCollection Parameters
    {
      get
      {
        // Parameters is null when no report is set, and DefaultReplaceParameters then returns the
        // text unchanged.
        if (Report != null)
          return Report.Parameters;
        else
          return null;
      }
    }
  }

	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class DataLinkBase
  {
    /// <summary>
    /// Quotes and parentheses are added only when EncloseParameterValues is set: text and dates are
    /// quoted, and multi-value lists are parenthesised.
    /// </summary>
    internal const string QuoteOpen = @"'";
    internal const string QuoteClose = @"'";
    internal const string ParenOpen = @"(";
    internal const string ParenClose = @")";

    /// <summary>
    /// Strings to delimit MultiValue collections 
    /// </summary>
    public const string c_MultiValueParamValueDelimiter = ",";

    /// <summary>
    /// Open deliiter to keep identifiers separated from other strings
    /// </summary>
    public const char c_IdentOpenBracket = '[';
    /// <summary>
    /// Close deliiter to keep identifiers separated from other strings
    /// </summary>
    public const char c_IdentCloseBracket = ']';

		[EditorBrowsable(EditorBrowsableState.Never)]
		public abstract bool Validate(DataLinkParams dlp);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public abstract object GetDataObject(DataLinkParams dlp);

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected DataLinkBase()
    {
    }

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void GetDataSourceInfo(DataLinkParams dlp, DataSourceInfo dsi)
    {
      // The base implementation reports no fields and no error; derived links can override it to
      // fill dsi.
      dsi.Reset(null);
    }

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual string DateTimeToString(DataLinkParams dlp, DateTime value)
    {
      // Dates use the current culture, unlike the numbers below, so the text depends on the
      // machine's settings.
      string s = value.ToString(CultureInfo.CurrentCulture);
      if (dlp.EncloseParameterValues)
        s = QuoteOpen + s + QuoteClose;
      return s;
    }

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual string ParameterValueToString(DataLinkParams dlp, object value)
    {
      // Numbers use the invariant culture, so 1.5 becomes "1.5" even where the decimal separator
      // is a comma; numbers and booleans are never quoted.
      if (value is double)
        return ((double)value).ToString(CultureInfo.InvariantCulture);
      if (value is float)
        return ((float)value).ToString(CultureInfo.InvariantCulture);
      if (value is decimal)
        return ((decimal)value).ToString(CultureInfo.InvariantCulture);
      if (value is sbyte)
        return ((sbyte)value).ToString(CultureInfo.InvariantCulture);
      if (value is byte)
        return ((byte)value).ToString(CultureInfo.InvariantCulture);
      if (value is short)
        return ((short)value).ToString(CultureInfo.InvariantCulture);
      if (value is int)
        return ((int)value).ToString(CultureInfo.InvariantCulture);
      if (value is long)
        return ((long)value).ToString(CultureInfo.InvariantCulture);
      if (value is ushort)
        return ((ushort)value).ToString(CultureInfo.InvariantCulture);
      if (value is uint)
        return ((uint)value).ToString(CultureInfo.InvariantCulture);
      if (value is ulong)
        return ((ulong)value).ToString(CultureInfo.InvariantCulture);
      if (value is bool)
        return (bool)value ? "true" : "false";
      if (value is DateTime)
        return DateTimeToString(dlp, (DateTime)value);

      // Any other value falls back to ToString. With enclosing on, embedded quotes are doubled, so
      // O'Brien becomes 'O''Brien'.
      string s = value.ToString();
      if (dlp.EncloseParameterValues)
      {
        s = s.Replace(QuoteOpen, QuoteOpen + QuoteOpen); // duplicate single quote
        s = string.Format("{0}{1}{0}", QuoteOpen, s);
      }
      return s;
    }

    /// <summary>
    /// Supplies a value when a parameter has none. Dates default to the current time, and a
    /// DataType outside the listed cases throws InvalidOperationException.
    /// </summary>
    protected virtual object GetDefParameterValue(ReportParameter parameter)
    {
      switch (parameter.DataType)
      {
        case ParameterType.Boolean:
          return false;
        case ParameterType.DateTime:
        case ParameterType.Date:
        case ParameterType.Time:
          return DateTime.Now;
        case ParameterType.Float:
          return 0.0;
        case ParameterType.Int:
          return 0;
        case ParameterType.String:
          return String.Empty;
      }
      throw new InvalidOperationException();
    }

		/// <summary>
		/// Formats one parameter for substitution. A null value gives the type's default, and an
		/// array is joined with commas, with each null element replaced by the default. With
		/// EncloseParameterValues on, an Int array {1, 2, 3} gives "(1,2,3)" and a null multi-value
		/// Int gives "(0)"; a single non-array value is parenthesised only for a multi-value
		/// parameter.
		/// </summary>
		protected virtual string ParameterValueToString(DataLinkParams dlp, ReportParameter p)
    {
      string s;

      if (C1.Document.Utils.IsNull(p.Value))
      {
        s = ParameterValueToString(dlp, GetDefParameterValue(p));
        if (p.MultiValue && dlp.EncloseParameterValues)
          s = ParenOpen + s + ParenClose;
      }
      else
      {
        Array arr = p.Value as Array;
        if (arr == null)
        {
          s = ParameterValueToString(dlp, p.Value);
          if (p.MultiValue && dlp.EncloseParameterValues)
            s = ParenOpen + s + ParenClose;
        }
        else
        {
          // An empty array falls back to the default value, which still goes inside parentheses
          // when enclosing is on.
          if (arr.Length == 0)
            s = ParameterValueToString(dlp, GetDefParameterValue(p));
          else
          {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < arr.GetLength(0); i++)
            {
              object o = arr.GetValue(i);
              if (C1.Document.Utils.IsNull(o))
                sb.Append(ParameterValueToString(dlp, GetDefParameterValue(p)));
              else
                sb.Append(ParameterValueToString(dlp, o));
              sb.Append(c_MultiValueParamValueDelimiter);
            }
            // Removes the delimiter appended after the last element.
            sb.Remove(sb.Length - 1, 1);
            s = sb.ToString();
          }
          if (dlp.EncloseParameterValues)
            s = ParenOpen + s + ParenClose;
        }
      }
      return s;
    }

    /// <summary>
    /// Replaces parameter references in s. A bracketed name such as [Id] is replaced when a
    /// parameter of that name is found and otherwise kept literally. Outside brackets, parameter
    /// names are matched case-insensitively at every position, even inside longer words, and the
    /// first matching parameter in collection order wins. With parameter Id = 5 and enclosing off,
    /// "x=[Id] and [Foo]" becomes "x=5 and [Foo]".
    /// </summary>
    protected string DefaultReplaceParameters(DataLinkParams dlp, string s)
    {
      if (string.IsNullOrEmpty(s) || dlp.Parameters == null || dlp.Parameters.Count <= 0)
        return s;
      StringBuilder sb = new StringBuilder(s.Length);
      int nPos = 0;
      while (nPos < s.Length)
      {
        if (s[nPos] == c_IdentOpenBracket)
        {
          int nOldPos = nPos;
          while (nPos < s.Length && s[nPos] != c_IdentCloseBracket)
            nPos++;
          // An unclosed bracket copies the rest of the text unchanged and ends the scan.
          if (nPos >= s.Length) // Not a valid format.
          {
            sb.Append(s, nOldPos, nPos - nOldPos);
          }
          else
          {
            string str = s.Substring(nOldPos + 1, nPos - nOldPos - 1);
            ReportParameter p = (ReportParameter)dlp.Parameters.FindByName(str);
            if (p == null)
            {
              sb.Append(s, nOldPos, nPos - nOldPos + 1);
            }
            else
            {
              sb.Append(ParameterValueToString(dlp, p));
            }
            // Steps over the closing bracket.
            nPos++;
          }
        }
        else
        {
          int i;
          for (i = 0; i < dlp.Parameters.Count; i++)
          {
            string str = dlp.Parameters[i].Name;
            if (string.IsNullOrEmpty(str))
              continue;
            // Compares only str.Length characters at nPos, so the name can match the start of a
            // longer word.
            if (string.Compare(s, nPos, str, 0, str.Length, StringComparison.OrdinalIgnoreCase) == 0)
              break;
          }
          if (i < dlp.Parameters.Count)
          {
            sb.Append(ParameterValueToString(dlp, dlp.Parameters[i]));
            nPos += dlp.Parameters[i].Name.Length;
          }
          else
          {
            sb.Append(s[nPos]);
            nPos++;
          }
        }
      }
      return sb.ToString();
    }

		public static DbFactoriesHelper DbFactoriesHelper = new DbFactoriesHelper();

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsImageField(Type fieldType)
    {
      // Raw byte arrays and IImage values count as images; every other type is a text field.
      return fieldType == typeof(byte[]) || fieldType == typeof(IImage);
    }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void GetDataSourceInfo(DataTable dataTable, DataSourceInfo dsi)
    {
      // Each column goes into Fields and into exactly one of ImageFields or TextFields.
      foreach (DataColumn col in dataTable.Columns)
      {
        FieldInfo fi = new FieldInfo(col.ColumnName, col.DataType, col.MaxLength);
        dsi.Fields.Add(fi);
        if (IsImageField(col.DataType))
          dsi.ImageFields.Add(fi);
        else
          dsi.TextFields.Add(fi);
      }
    }

		/// <summary>
		/// Accepts a DataTable, a DataView (through its table), a recordset interface or an IList;
		/// anything else throws DataAccessException. An IList with no readable properties yields no
		/// fields.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void GetDataSourceInfo(object dataObject, DataSourceInfo dsi)
    {
      if (dataObject is DataTable)
        GetDataSourceInfo((DataTable)dataObject, dsi);
      else if (dataObject is DataView)
        GetDataSourceInfo(((DataView)dataObject).Table, dsi);
      else if (dataObject is IC1FlexReportRecordset)
      {
        IC1FlexReportRecordset recordset = (IC1FlexReportRecordset)dataObject;
        string[] names = recordset.GetFieldNames();
        Type[] types = recordset.GetFieldTypes();
        // Pairs names and types by index, so the two arrays are expected to have the same length.
        for (int j = 0; j < names.Length; j++)
        {
          FieldInfo fi = new FieldInfo(names[j], types[j]);
          dsi.Fields.Add(fi);
          if (IsImageField(fi.DataType))
            dsi.ImageFields.Add(fi);
          else
            dsi.TextFields.Add(fi);
        }
      }
      else if (dataObject is IList)
      {
        PropertyInfo[] pi = ListSource.GetReadableProperties((IList)dataObject);
        if (pi != null && pi.Length > 0)
        {
          for (int nCol = 0; nCol < pi.Length; nCol++)
          {
            FieldInfo fi = new FieldInfo(pi[nCol].Name, pi[nCol].PropertyType);
            dsi.Fields.Add(fi);
            if (IsImageField(fi.DataType))
              dsi.ImageFields.Add(fi);
            else
              dsi.TextFields.Add(fi);
          }
        }
      }
      else
      {
        throw new DataAccessException(string.Format(Strings.DataSourceObjectCannotUsed, dataObject.ToString()));
      }
    }

		/// <summary>
		/// Resolves Standard to a concrete provider by probing, then maps the provider to its
		/// link's Instance; DbProviderFactory links are looked up by factory name. An unknown
		/// provider throws ArgumentException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static DataLinkBase GetDataLink(DataLinkParams dlp)
    {
      DataProvider dp = dlp.DataProvider;
      if (dp == DataProvider.Standard)
        dp = GetDataProviderForConnectionString(dlp);
      switch (dp)
      {
        case DataProvider.ExternalObject:
          return ExternalObjectLink.Instance;
        case DataProvider.ODBC:
          return OdbcLink.Instance;
        case DataProvider.OLEDB:
          return OledbLink.Instance;
        case DataProvider.SqlServerCe3_5:
          return SqlServerCe3_5Link.Instance;
        case DataProvider.SqlServerCe4_0:
          return SqlServerCe4_0Link.Instance;
        case DataProvider.SQLite:
          return SQLiteLink.Instance;
        case DataProvider.XmlFile:
          return XmlLink.Instance;
        case DataProvider.DbProviderFactory:
          return DbFactoryLink.Instances(dlp.FactoryName);
        default:
          throw new ArgumentException();
      }
    }

		/// <summary>
		/// The probing order settles any overlap: the first link that is available and validates
		/// dlp wins, in the order XML, external object, OLE DB, SQL Server CE 3.5, SQL Server CE
		/// 4.0, SQLite, ODBC, then the named factory. When none accepts, OLE DB is returned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static DataProvider GetDataProviderForConnectionString(DataLinkParams dlp)
    {
      if (XmlLink.Instance.Available && XmlLink.Instance.Validate(dlp))
        return DataProvider.XmlFile;
      if (ExternalObjectLink.Instance.Available && ExternalObjectLink.Instance.Validate(dlp))
        return DataProvider.ExternalObject;
      if (OledbLink.Instance.Available && OledbLink.Instance.Validate(dlp))
        return DataProvider.OLEDB;
      if (SqlServerCe3_5Link.Instance.Available && SqlServerCe3_5Link.Instance.Validate(dlp))
        return DataProvider.SqlServerCe3_5;
      if (SqlServerCe4_0Link.Instance.Available && SqlServerCe4_0Link.Instance.Validate(dlp))
        return DataProvider.SqlServerCe4_0;
      if (SQLiteLink.Instance.Available && SQLiteLink.Instance.Validate(dlp))
        return DataProvider.SQLite;
      if (OdbcLink.Instance.Available && OdbcLink.Instance.Validate(dlp))
        return DataProvider.ODBC;
      // The factory link is probed only when a factory name is set.
      if (dlp.FactoryName != null
        && DbFactoryLink.Instances(dlp.FactoryName).Available
        && DbFactoryLink.Instances(dlp.FactoryName).Validate(dlp))
        return DataProvider.DbProviderFactory;
      return DataProvider.OLEDB;
    }

		/// <summary>
		/// Wraps the protected overload so that a failure is stored in the returned info through
		/// Reset(ex) instead of being thrown.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual DataSourceInfo GetDataSourceInfo(DataLinkParams dlp)
    {
      DataSourceInfo dsi = new DataSourceInfo();
      try
      {
        GetDataSourceInfo(dlp, dsi);
      }
      catch (Exception ex)
      {
        dsi.Reset(ex);
      }
      return dsi;
    }

		/// <summary>
		/// Links report themselves usable by default; probing skips any link that overrides this to
		/// return false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool Available
    {
      get
      {
        return true;
      }
    }
  }
}

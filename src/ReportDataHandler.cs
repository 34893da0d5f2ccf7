/*
 * Gives a report's data handlers the data source they were built for and, through it, that
 * source's parent report.
 */
using TalleRen;
using TalleRen.ScriptEngine;

internal abstract partial class ReportDataHandler : DataHandler
{
  public ReportDataHandler(DataSource datasource)
  {
    m_DataSource = datasource;
  }

  public DataSource Source
  {
    get
    {
      return m_DataSource;
    }
  }

  public FlexReport Report
  {
    get
    {
      return m_DataSource.ParentReport;
    }
  }
}

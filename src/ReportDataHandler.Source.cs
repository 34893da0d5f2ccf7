using TalleRen;

internal abstract partial class ReportDataHandler
{
  /// <summary>
  /// The data source whose records the handler walks.
  /// </summary>
  protected DataSource m_DataSource;
}

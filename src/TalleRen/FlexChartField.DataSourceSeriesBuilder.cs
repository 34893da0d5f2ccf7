namespace TalleRen
{
	public partial class FlexChartField
	{
		private partial class DataSourceSeriesBuilder
		{
			/// <summary>
			/// The data source whose records this builder's series are read from.
			/// </summary>
			public DataSource Source;
		}
	}
}

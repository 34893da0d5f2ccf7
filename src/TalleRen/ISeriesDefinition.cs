namespace TalleRen
{
	/// <summary>
	/// Marks the parts that define a chart's series and their look (series, axes, legend, titles, data labels).
	/// </summary>
	public interface ISeriesDefinition
	{
	}
}

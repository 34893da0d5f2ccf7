namespace TalleRen
{
	/// <summary>
	/// An object that belongs to a chart field.
	/// </summary>
	public interface IFieldProvider
	{
		/// <summary>
		/// Gets the chart field.
		/// </summary>
		FlexChartFieldBase Field { get; }
	}
}

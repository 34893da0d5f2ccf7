namespace TalleRen
{
	/// <summary>
	/// An object that holds parameter values for a report (a subreport field or a hyperlink to a report).
	/// </summary>
	public interface IReportParameterValuesOwner
	{
		/// <summary>
		/// Gets the report the parameter values are for.
		/// </summary>
		FlexReport Report { get; }
	}
}

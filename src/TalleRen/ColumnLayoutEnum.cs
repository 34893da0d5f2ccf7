namespace TalleRen
{
	/// <summary>
	/// Determines how the sections flow through the columns of a multi-column report.
	/// </summary>
	public enum ColumnLayoutEnum
	{
		/// <summary>Down the first column, then down the next.</summary>
		Down = 0,
		/// <summary>Across the columns, then down to the next row.</summary>
		AcrossDown = 1,
		/// <summary>Like <see cref="AcrossDown"/>, for labels (the report's LabelOffset skips
		/// used labels).</summary>
		Labels = 2,
	}
}

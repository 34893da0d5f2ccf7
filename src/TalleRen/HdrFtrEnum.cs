namespace TalleRen
{
	/// <summary>
	/// Determines on which pages the page header or the page footer is shown.
	/// </summary>
	public enum HdrFtrEnum
	{
		/// <summary>On all pages.</summary>
		AllPages = 0,
		/// <summary>On all pages except the one with the report header.</summary>
		NotWithReportHdr = 1,
		/// <summary>On all pages except the one with the report footer.</summary>
		NotWithReportFtr = 2,
		/// <summary>On all pages except those with the report header or the report footer.</summary>
		NotWithReportHdrFtr = 3,
	}
}

namespace TalleRen
{
	/// <summary>
	/// Determines on which pages the watermark (or the overlay) is shown.
	/// </summary>
	public enum WatermarkVisibility
	{
		/// <summary>On all pages.</summary>
		AllPages = 0,
		/// <summary>On the first page only.</summary>
		FirstPage = 1,
		/// <summary>On all pages but the first.</summary>
		AllButFirstPage = 2,
		/// <summary>On no page.</summary>
		Hidden = 3,
	}
}

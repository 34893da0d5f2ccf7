namespace TalleRen
{
	/// <summary>
	/// Specifies on which pages a picture of the older layout format (the watermark) is shown.
	/// </summary>
	public enum PictureShowEnum
	{
		/// <summary>
		/// On every page.
		/// </summary>
		AllPages = 0,
		/// <summary>
		/// On the first page only.
		/// </summary>
		FirstPage,
		/// <summary>
		/// On every page but the first.
		/// </summary>
		AllButFirstPage,
		/// <summary>
		/// On no page.
		/// </summary>
		NoPages,
	}
}

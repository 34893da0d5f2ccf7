namespace TalleRen
{
	/// <summary>
	/// Specifies where a picture (or a check mark or barcode) stands within its field.
	/// </summary>
	public enum PictureAlignEnum
	{
		/// <summary>
		/// Top left corner.
		/// </summary>
		LeftTop = 0,
		/// <summary>
		/// Top, centered horizontally.
		/// </summary>
		CenterTop,
		/// <summary>
		/// Top right corner.
		/// </summary>
		RightTop,
		/// <summary>
		/// Left, centered vertically.
		/// </summary>
		LeftMiddle,
		/// <summary>
		/// Centered both ways.
		/// </summary>
		CenterMiddle,
		/// <summary>
		/// Right, centered vertically.
		/// </summary>
		RightMiddle,
		/// <summary>
		/// Bottom left corner.
		/// </summary>
		LeftBottom,
		/// <summary>
		/// Bottom, centered horizontally.
		/// </summary>
		CenterBottom,
		/// <summary>
		/// Bottom right corner.
		/// </summary>
		RightBottom,
	}
}

namespace TalleRen
{
	/// <summary>
	/// Specifies what a <see cref="PictureHolder"/> holds.
	/// </summary>
	public enum PictureHolderType
	{
		/// <summary>
		/// Nothing.
		/// </summary>
		Empty = 0,
		/// <summary>
		/// An image object.
		/// </summary>
		Image,
		/// <summary>
		/// The name of an image file.
		/// </summary>
		File,
		/// <summary>
		/// The URL of an image.
		/// </summary>
		Url,
		/// <summary>
		/// An expression giving the image, its bytes, or its file name or URL.
		/// </summary>
		Expression,
		/// <summary>
		/// A string not yet known to be a file, a URL or an expression.
		/// </summary>
		UnparsedString,
	}
}

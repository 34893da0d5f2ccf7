namespace TalleRen
{
	/// <summary>
	/// Specifies how a picture is sized within its field.
	/// </summary>
	public enum PictureScaleEnum
	{
		/// <summary>
		/// Shown at its own size, cut at the field's edges.
		/// </summary>
		Clip = 0,
		/// <summary>
		/// Stretched to fill the field; the aspect ratio is not kept.
		/// </summary>
		Stretch,
		/// <summary>
		/// Scaled to fit the field, keeping the aspect ratio.
		/// </summary>
		Scale,
		/// <summary>
		/// Repeated to fill the field.
		/// </summary>
		Tile,
		/// <summary>
		/// Not shown.
		/// </summary>
		Hide,
	}
}

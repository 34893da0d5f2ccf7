namespace TalleRen
{
	/// <summary>
	/// Specifies whether the data of a font used by a report is saved with the report.
	/// </summary>
	public enum FontEmbedType
	{
		/// <summary>
		/// The font data is not saved.
		/// </summary>
		None = 0,
		/// <summary>
		/// The font data is saved with the report.
		/// </summary>
		Full,
	}
}

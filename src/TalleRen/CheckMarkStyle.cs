namespace TalleRen
{
	/// <summary>
	/// Specifies how the check mark of a <see cref="CheckBoxField"/> is drawn.
	/// </summary>
	public enum CheckMarkStyle
	{
		/// <summary>
		/// A box with a check mark symbol.
		/// </summary>
		CheckBox = 0,
		/// <summary>
		/// A box with a cross symbol.
		/// </summary>
		CrossBox,
		/// <summary>
		/// A radio button symbol.
		/// </summary>
		RadioButton,
		/// <summary>
		/// The symbols set by CheckedSymbol, UncheckedSymbol and IndeterminateSymbol, in the check mark's font.
		/// </summary>
		CustomSymbol,
		/// <summary>
		/// The standard check box images embedded in the library.
		/// </summary>
		Standard,
		/// <summary>
		/// The images set by CheckedImage, UncheckedImage and IndeterminateImage.
		/// </summary>
		CustomImage,
	}
}

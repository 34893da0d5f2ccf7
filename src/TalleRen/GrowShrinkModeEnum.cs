namespace TalleRen
{
	/// <summary>
	/// Method used to move fields when CanGrow/CanShrink fields change their size.
	/// </summary>
	public enum GrowShrinkModeEnum
	{
		/// <summary>A field moves with the fields that overlap it across the direction of
		/// growth.</summary>
		TalleRen = 0,
		/// <summary>A field moves with every field before it in the direction of growth, sibling
		/// fields beside it included.</summary>
		IncludingSiblingFields = 1,
		/// <summary>Fields do not move each other.</summary>
		None = 2,
	}
}

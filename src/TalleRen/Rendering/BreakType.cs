namespace TalleRen.Rendering
{
	/// <summary>
	/// Kind of a break between the pieces of a brick.
	/// </summary>
	public enum BreakType
	{
		/// <summary>No break.</summary>
		None = 0,
		/// <summary>The content after the break starts on a new page.</summary>
		Page = 1,
		/// <summary>The content after the break starts in the next column (or on a new page
		/// after the last column).</summary>
		Column = 2,
	}
}

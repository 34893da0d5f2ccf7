namespace TalleRen
{
	/// <summary>
	/// Determines how a field's vertical position follows the height of its sub-section.
	/// </summary>
	public enum AnchorEnum
	{
		/// <summary>Keeps its distance to the top of the sub-section (the default).</summary>
		Top = 0,
		/// <summary>Keeps its distance to the bottom of the sub-section.</summary>
		Bottom = 1,
		/// <summary>Keeps its distances to both edges, stretching with the sub-section.</summary>
		TopAndBottom = 2,
		/// <summary>Not anchored to either edge.</summary>
		None = 3,
	}
}

namespace TalleRen
{
	/// <summary>
	/// Specifies how the groups of a <see cref="Group"/> are ordered.
	/// </summary>
	public enum SortEnum
	{
		/// <summary>
		/// Groups keep the order in which their first records come.
		/// </summary>
		NoSort = 0,
		/// <summary>
		/// Same as <see cref="NoSort"/>.
		/// </summary>
		None = NoSort,
		/// <summary>
		/// Ascending order.
		/// </summary>
		Ascending = 1,
		/// <summary>
		/// Descending order.
		/// </summary>
		Descending = 2,
	}

	/// <summary>
	/// Specifies the direction of a <see cref="SortDefinition"/>.
	/// </summary>
	public enum SortDirection
	{
		/// <summary>
		/// Ascending order.
		/// </summary>
		Ascending,
		/// <summary>
		/// Descending order.
		/// </summary>
		Descending,
	}
}

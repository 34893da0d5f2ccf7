namespace TalleRen
{
	/// <summary>
	/// Determines what a group keeps together on one page.
	/// </summary>
	public enum KeepTogetherEnum
	{
		/// <summary>Nothing is kept together.</summary>
		KeepNothing = 0,
		/// <summary>The whole group, from its header to its footer.</summary>
		KeepWholeGroup = 1,
		/// <summary>The group header with the first detail.</summary>
		KeepFirstDetail = 2,
	}
}

namespace TalleRen
{
	/// <summary>
	/// A level of grouped records: a <see cref="GroupNodeList"/> of subgroups or, at the innermost
	/// level, a <see cref="BookmarkList"/> of record bookmarks.
	/// </summary>
	public interface IGroupNodeList
	{
		/// <summary>
		/// Gets the number of items at this level.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Gets the number of records under this level.
		/// </summary>
		int GetRecordCount();

		/// <summary>
		/// Gets the bookmark of the first record under this level.
		/// </summary>
		int GetFirstRecord();

		/// <summary>
		/// Gets the bookmark of the last record under this level.
		/// </summary>
		int GetLastRecord();

		/// <summary>
		/// Gets a subgroup of this level.
		/// </summary>
		GroupNode GetNode(int index);
	}
}

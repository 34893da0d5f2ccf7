namespace TalleRen
{
	/// <summary>
	/// Determines whether an object (section, sub-section or field) may be split between pages
	/// or columns.
	/// </summary>
	public enum SplitBehavior
	{
		/// <summary>The object is split whenever it does not fit.</summary>
		SplitIfNeeded = 0,
		/// <summary>The object is moved to the next page if it does not fit, and split only
		/// when it does not fit on an empty page either.</summary>
		KeepTogether = 1,
		/// <summary>Like <see cref="KeepTogether"/>, and the object is also kept with what
		/// follows it.</summary>
		KeepTogetherPreventOrphans = 2,
		/// <summary>The object is never split.</summary>
		Never = 3,
	}
}

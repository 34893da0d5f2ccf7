using System.Collections.Generic;

namespace TalleRen
{
	/// <summary>
	/// Represents a list of group definitions.
	/// </summary>
	public class GroupDefList : List<GroupDef>
	{
		/// <summary>
		/// Specifies whether there is at least one group with filter specified.
		/// </summary>
		public bool HasFilterExpressions;

		/// <summary>
		/// Specifies whether there is at least one group with sort order specified.
		/// </summary>
		public bool HasSortExpressions;
	}
}

using System;

namespace TalleRen
{
	/// <summary>
	/// Determines how an object's size follows its content (flags).
	/// </summary>
	[Flags]
	public enum AutoSizeBehavior
	{
		/// <summary>The size is fixed.</summary>
		None = 0,
		/// <summary>The object may grow to show all its content.</summary>
		CanGrow = 1,
		/// <summary>The object may shrink to fit its content.</summary>
		CanShrink = 2,
		/// <summary>The object may grow and shrink.</summary>
		GrowAndShrink = CanGrow | CanShrink,
	}
}

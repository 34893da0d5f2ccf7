namespace TalleRen
{
	/// <summary>
	/// Page orientation.
	/// </summary>
	public enum OrientationEnum
	{
		/// <summary>Taken from the paper size and the report width.</summary>
		Auto = 0,
		/// <summary>Portrait.</summary>
		Portrait = 1,
		/// <summary>Landscape.</summary>
		Landscape = 2,
	}
}

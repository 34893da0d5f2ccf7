namespace TalleRen.Rendering
{
	/// <summary>
	/// A break position inside a brick, relative to the top (or left) of the top-level brick.
	/// </summary>
	public class Break
	{
		/// <summary>
		/// Position of the break.
		/// </summary>
		public double Position;
		/// <summary>
		/// Kind of the break.
		/// </summary>
		public BreakType BreakType;
		/// <summary>
		/// True if the break comes before the content that starts at <see cref="Position"/>;
		/// false if it comes after the content that ends there.
		/// </summary>
		public bool Before;

		public Break(double position, BreakType breakType, bool before)
		{
			Position = position;
			BreakType = breakType;
			Before = before;
		}
	}
}

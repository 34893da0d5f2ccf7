namespace TalleRen
{
	/// <summary>
	/// A list of named report objects that can be searched by name.
	/// </summary>
	public interface IStrongNamedList
	{
		/// <summary>
		/// Returns the index of the item with the specified name, or -1.
		/// </summary>
		int IndexByName(string name);

		/// <summary>
		/// Gets the item at the specified index.
		/// </summary>
		object this[int index] { get; }
	}
}

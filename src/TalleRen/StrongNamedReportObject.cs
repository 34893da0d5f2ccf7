using System;
using C1.Document;

namespace TalleRen
{
	/// <summary>
	/// Base class for report data objects that can be uniquely identified by their names.
	/// </summary>
	public abstract class StrongNamedReportObject : ReportObject
	{
		/// <summary>
		/// Test if the given <see cref="Name"/> can be set and throw an exception is not
		/// </summary>
		/// <param name="name">Name to validate</param>
		internal override void OnNameChanging(string name)
		{
			// A name must be non-empty, and it must be unique within the owning list, compared
			// case-insensitively.
			if (string.IsNullOrEmpty(name))
				throw new Exception(string.Format(C1.Document.Strings.NameCantBeNullOrEmpty, GetType().Name));

			var list = this.OwnerList;
			if (list != null)
			{
				int index = list.IndexByName(name);
				// Finding the item itself is allowed. This lets an item re-set its own name or
				// change only its case.
				if (index >= 0 && list[index] != this)
					throw new Exception(string.Format(C1.Document.Strings.NameAlreadyExists, GetType().Name, name));
			}
		}

		/// <summary>
		/// Collection specialization that knows how to find the collection that contains the item
		/// </summary>
		internal abstract IStrongNamedList OwnerList { get; }
	}
}

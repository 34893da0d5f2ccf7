using System;
using C1.Document;
using C1.Document.Serialization;

namespace TalleRen
{
	/// <summary>
	/// Base class for uniquely-named report object containers.
	/// </summary>
	/// <typeparam name="TItem">The types of contained objects - must be derived from <see cref="StrongNamedReportObject"/></typeparam>
	public abstract class ReportObjectNamedList<TItem> : ReportObjectList<TItem>, IStrongNamedList where TItem : StrongNamedReportObject
	{
		#region ReportObjectCollection

		/// <summary>
		/// Rejects null items and names already present, ignoring case. Deserialization adds
		/// through AddItem, so it does not pass through this check.
		/// </summary>
		internal override void AddAndNotify(TItem item)
		{
			if (item == null) throw new ArgumentException();
			var index = IndexByName(item.Name);
			if (index >= 0)
				throw new Exception(string.Format(C1.Document.Strings.NameAlreadyExists, item.GetType().Name, item.Name));

			base.AddAndNotify(item);
		}

		#endregion
		#region IStrongNamedList

		int IStrongNamedList.IndexByName(string name)
		{
			return IndexByName(name);
		}

		object IStrongNamedList.this[int index]
		{
			get { return this[index]; }
		}

		#endregion
	}
}

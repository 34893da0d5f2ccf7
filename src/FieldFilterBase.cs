using System;
using System.Collections.Generic;

using TalleRen;

/// <summary>
/// A filtered view over the report's FieldList: it stores nothing itself, and membership is
/// decided by MatchesSection.
/// </summary>
internal abstract class FieldFilterBase : FieldCollection
{
	#region Protected interface

	internal abstract bool MatchesSection(FieldBase rctl);

	#endregion

	#region Internal overrides of base class

	internal override void AddUntyped(object item)
	{
		// Direct insertion is blocked; fields enter through AddItem, which puts them into
		// FieldList.
		throw new InvalidOperationException();
	}

	internal override void AddItem(FieldBase item)
	{
		FlexReport report = Report;

		item.ParentReport = report;

		// With no report the field only has its parent cleared to null and is not stored anywhere.
		if(report != null)
			report.FieldList.Add(item);
	}

	internal override void RemoveItemAt(int index)
	{
		FlexReport report = Report;

		if(report != null)
		{
			// The index is local to this view, so the indexer maps it to the matching field in
			// FieldList.
			FieldBase rctl = this[index];

			if (rctl != null)
			{
				rctl.ParentReport = null;
				report.FieldList.Remove(rctl);
			}
		}
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not shift the entries still to be visited; only matching
	/// fields are removed.
	/// </summary>
	internal override void ClearItems()
	{
		FlexReport report = Report;

		for(int i = report.FieldList.Count - 1; i >= 0; i--)
		{
			if(MatchesSection(report.FieldList[i]))
			{
				report.FieldList[i].ParentReport = null;
				report.FieldList.RemoveAt(i);
			}
		}
	}

	public override FieldBase this[int index]
	{
		get
		{
			if (index < 0)
				throw new ArgumentException(string.Format(Strings.IndexOutOfRange, index));

			FlexReport report = Report;

			if (report == null)
				throw new ArgumentException(string.Format(Strings.IndexOutOfRange, index));

			// Counts only matching fields: for example, with matches at FieldList positions 1
			// and 4, index 1 returns position 4.
			int current = -1;
			foreach (FieldBase rctl in report.FieldList)
			{
				if (MatchesSection(rctl))
				{
					current++;
					if (current == index)
						return rctl;
				}
			}

			// Indices past the last match raise ArgumentException rather than
			// ArgumentOutOfRangeException.
			throw new ArgumentException(string.Format(Strings.IndexOutOfRange, index));
		}
	}

	/// <summary>
	/// Recounted on every call by scanning all embedded fields, so the cost grows with the report's
	/// field count.
	/// </summary>
	public override int Count
	{
		get
		{
			FlexReport report = Report;

			if (report == null)
				return 0;

			int count = 0;
			foreach (FieldBase rctl in report.FieldList)
			{
				if (MatchesSection(rctl))
					count++;
			}
			return count;
		}
	}

	#endregion
}

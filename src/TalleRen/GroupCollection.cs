using System.Collections;

namespace TalleRen
{
	/// <summary>
	/// Represents the collection of <see cref="Group"/> objects of a report.
	/// </summary>
	/// <remarks>
	/// Group i has its header at section 5 + 2 * i and its footer right after it, so adding or
	/// removing a group also adds or removes these two sections.
	/// </remarks>
	public class GroupCollection : ReportObjectList<Group>
	{
		private FlexReport _report;

		internal GroupCollection(FlexReport report)
		{
			_report = report;
		}

		#region ReportObjectCollection

		internal override void ClearItems()
		{
			foreach (Group group in Items)
				group.ParentReport = null;
			Items.Clear();
		}

		internal override void AddItem(Group item)
		{
			item.ParentReport = _report;
			Items.Add(item);
		}

		internal override void RemoveItemAt(int index)
		{
			Items[index].ParentReport = null;
			Items.RemoveAt(index);
		}

		/// <summary>
		/// The new group goes last; its header and footer sections are added after the existing ones.
		/// </summary>
		internal override void AddAndNotify(Group item)
		{
			AddItem(item);
			_report.Sections.AddGroupSections(Count);
			NotifyChanged();
		}

		/// <summary>
		/// Removes the group, its header and footer sections and the fields in them; the sections and
		/// fields of the groups after it move up by two section types.
		/// </summary>
		internal override void RemoveAtAndNotify(int index)
		{
			int header = 5 + 2 * index;
			FieldCollection fields = _report.Fields;
			for (int i = fields.Count - 1; i >= 0; i--)
			{
				FieldBase field = fields[i];
				int section = (int)field.Section;
				if (section == header || section == header + 1)
					((IList)fields).RemoveAt(i);
				else if (section > header + 1)
					field.Section = (SectionTypeEnum)(section - 2);
			}

			SectionCollection sections = _report.Sections;
			if (header + 1 < sections.Count)
				sections.RemoveItemAt(header + 1);
			if (header < sections.Count)
				sections.RemoveItemAt(header);
			for (int i = header; i < sections.Count; i++)
				sections[i].Type = (SectionTypeEnum)i;

			RemoveItemAt(index);
			NotifyChanged();
		}

		internal override void ClearAndNotify()
		{
			for (int i = Count - 1; i >= 0; i--)
				RemoveAtAndNotify(i);
		}

		#endregion

		/// <summary>
		/// Gets the <see cref="FlexReport"/> that contains this <see cref="GroupCollection"/>.
		/// </summary>
		public override FlexReport Report
		{
			get { return _report; }
		}

		/// <summary>
		/// Describes the groups for <see cref="DataHandler.Group"/>, outermost first. Without a sort
		/// expression the groups are ordered by their GroupBy values.
		/// </summary>
		internal GroupDefList GetGroupDescriptions()
		{
			GroupDefList list = new GroupDefList();
			foreach (Group group in Items)
			{
				list.Add(new GroupDef
				{
					Source = group,
					GroupName = group.Name,
					Expression = group.GroupBy,
					Sorting = group.Sort,
					SortExpression = group.SortExpression
				});
			}
			return list;
		}
	}
}

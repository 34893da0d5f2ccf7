using System;
using TalleRen;
using TalleRen.Design;
using TalleRen.Rendering;

internal class SubSectionFieldCollection : FieldFilterBase {
	private SubSection m_Owner;
	internal SubSectionFieldCollection(SubSection owner)
	{
		this.m_Owner = owner;
	}

	internal override void AddItem(FieldBase field)
	{
		base.AddItem(field);

		// записываем раздел и подсекцию, в которую добавили.
		field._section = this.m_Owner.ParentSection.Type;
		field._subSectionIndex = this.m_Owner.Index;
	}

	/// <summary>
	/// The section type and the sub-section index must both match.
	/// </summary>
	internal override bool MatchesSection(FieldBase field)
	{
		// не должны перебрасывать поле из другой подсекции.
		// даже если раздел одинаковый.
		return field.Section == this.m_Owner.ParentSection.Type && field.SubSectionIndex == this.m_Owner.Index;
	}

	public override FlexReport Report {
		get {
			return this.m_Owner != null ? this.m_Owner.ParentReport : null;
		}
	}
}

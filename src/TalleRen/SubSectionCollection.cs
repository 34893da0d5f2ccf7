using System;

namespace TalleRen {
	/// <summary>
	/// Represents a collection of <see cref="SubSection"/> objects.
	/// </summary>
	public class SubSectionCollection : ReportObjectList<SubSection> {
		#region private
		private Section m_Parent;

		internal SubSectionCollection(Section parent) {
			this.m_Parent = parent;
		}

		#endregion private

		#region overrides

		internal override void ClearItems() {
			foreach (SubSection item in this.Items) {
				item.ParentSection = null;
			}
			this.Items.Clear();
		}

		internal override void AddItem(SubSection item) {
			item.ParentSection = this.m_Parent;
			this.Items.Add(item);
		}

		internal override void RemoveItemAt(int index) {
			this.Items[index].ParentSection = null;
			this.Items.RemoveAt(index);
		}

		/// <summary>
		/// Field indexes are renumbered before the item shifts, so every field stays with its
		/// sub-section. Example: moving 1 to 3 sets fields at 1 to 3, and fields at 2 and 3 become
		/// 1 and 2.
		/// </summary>
		internal override void MoveItem(int oldIndex, int newIndex) {
			FlexReport rep = this.Report;
			for (int i = 0; i < rep.FieldList.Count; i++) {
				FieldBase fl = rep.FieldList[i];
				if (fl.Section == this.m_Parent.Type) {
					if (fl.SubSectionIndex == oldIndex) {
						fl._subSectionIndex = newIndex;
					} else if (fl.SubSectionIndex > oldIndex && fl.SubSectionIndex <= newIndex) {
						fl.SubSectionIndex--;
					} else if (fl.SubSectionIndex < oldIndex && fl.SubSectionIndex >= newIndex) {
						fl.SubSectionIndex++;
					}
				}
			}
			this.ShiftItem(oldIndex, newIndex);
		}

		/// <summary>
		/// Adds specified item into the collection; the item must not belong to another section.
		/// </summary>
		/// <param name="item">item to be added</param>
		internal override void AddAndNotify(SubSection item) {
			// A sub-section may belong to only one section, and AddItem sets ParentSection.
			if (item.ParentSection != null) {
				throw new Exception(Strings.SubSectionAlreadyHasParentSection);
			}
			base.AddAndNotify(item);
		}

		/// <summary>
		/// Removes the item with the specified index from the collection,
		/// removes its fields from the report and shifts the sub-section indexes of the following fields.
		/// </summary>
		/// <param name="index">index of the item to delete.</param>
		internal override void RemoveAtAndNotify(int index) {

			// A section always keeps at least one sub-section. For the same reason, ClearAndNotify
			// always throws.
			if (this.Items.Count <= 1) {
				throw new Exception(Strings.SubSectionCollectionCanNotBeEmpty);
			}

			FlexReport rep = this.Report;
			// The loop walks backwards because RemoveAt shifts later entries. Fields of the
			// removed index leave the report, and higher indexes drop by one before the item
			// itself is removed.
			for (int i = rep.FieldList.Count - 1; i >= 0; i--) {
				FieldBase fl = rep.FieldList[i];
				if (fl.Section == this.m_Parent.Type) {
					if (fl.SubSectionIndex == index) {
						fl.ParentReport = null;
						rep.FieldList.RemoveAt(i);
					} else if (fl.SubSectionIndex > index) {
						fl.SubSectionIndex -= 1;
					}
				}
			}

			base.RemoveAtAndNotify(index);
		}

		internal override void ClearAndNotify() {
			throw new Exception(Strings.SubSectionCollectionCanNotBeEmpty);
		}

		#endregion overrides

		/// <summary>
		/// Adds a new sub-section to the collection.
		/// </summary>
		public SubSection Add() {
			SubSection f = new SubSection();
			this.AddAndNotify(f);
			return f;
		}

		/// <summary>
		/// Deletes a sub-section with specified <paramref name="index"/> in the collection.
		/// </summary>
		public void RemoveAt(int index) {
			this.RemoveAtAndNotify(index);
		}

		/// <summary>
		/// Deletes a specified sub-section from the collection.
		/// </summary>
		public void Remove(SubSection item) {
			int index = this.IndexOf(item);
			if (index >= 0) {
				this.RemoveAtAndNotify(index);
			}
		}

		/// <include file='.\Doc\ReportObjectList.xml' path='ReportObjectList/Report/*' />
		public override FlexReport Report {
			get {
				return this.m_Parent != null ? this.m_Parent.ParentReport : null;
			}
		}
	}
}

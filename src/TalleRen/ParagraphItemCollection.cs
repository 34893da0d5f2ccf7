using System;
using System.Linq;

using TalleRen.Rendering;
using C1.Document;
using C1.Document.Serialization;
using TalleRen.Serialization;

namespace TalleRen
{
	/// <summary>
	/// Specifies a collection of <see cref="ParagraphItem"/>.
	/// </summary>
	public class ParagraphItemCollection : ReportObjectList<ParagraphItem>
    {
        #region fields
        private ParagraphField _owner;
		#endregion

		#region ctors ...
		internal ParagraphItemCollection(ParagraphField owner)
		{
			_owner = owner;
		}
		#endregion

		#region internal

		/// <summary>
		/// Owners are cleared before the list is emptied, so removed items can be added to another
		/// field.
		/// </summary>
		internal override void ClearItems()
        {
			foreach (ParagraphItem pi in Items)
				pi.Owner = null;
			Items.Clear();
        }

		internal override void AddItem(ParagraphItem obj)
		{
			// Every item in the list has this field as owner; the font parent is set through the
			// Owner setter.
			obj.Owner = _owner;
			Items.Add(obj);
		}

		internal override void RemoveItemAt(int index)
		{
			Items[index].Owner = null;
			Items.RemoveAt(index);
		}

		internal override void MoveItem(int oldIndex, int newIndex)
		{
			ShiftItem(oldIndex, newIndex);
		}

		internal override void AddAndNotify(ParagraphItem item)
		{
			// An item can belong to only one field; it must be removed from its old field before
			// it can be added here.
			if (item.Owner != null)
				throw new Exception(Strings.ParagraphItemAlreadyHasParentParagraphField);
			base.AddAndNotify(item);
		}

		/// <summary>Adds text to the <see cref="ParagraphItemCollection"/>.</summary>
		/// <param name="text">The text to be added.</param>
		/// <returns>The added <see cref="ParagraphText"/> object.</returns>
		public ParagraphText Add(string text)
		{
			ParagraphText pt = new ParagraphText();
			// Sets the value on the new item's own value object, before it is inserted.
			pt.Text.Value = text;
			AddAndNotify(pt);
			return pt;
		}

		/// <summary>Adds a <see cref="ParagraphItem"/> to the <see cref="ParagraphItemCollection"/>.</summary>
		/// <param name="item">The text to be added.</param>
		public void Add(ParagraphItem item)
		{
			AddAndNotify(item);
		}

		/// <summary>Removes the <see cref="ParagraphItem"/> from the collection at the specified index.</summary>
		/// <param name="index">The index of the paragraph item to remove.</param>
		public void RemoveAt(int index)
		{
			RemoveAtAndNotify(index);
		}

		/// <summary>Removes the specified <see cref="ParagraphItem"/> from the object.</summary>
		/// <param name="item">The paragaraph item to remove from the collection.</param>
		public void Remove(ParagraphItem item)
		{
			int i = IndexOf(item);
			if (i >= 0)
				RemoveAtAndNotify(i);
		}

		/// <summary>Removes all <see cref="ParagraphItem"/> objects from the collection.</summary>
		public void Clear()
		{
			ClearItems();
		}
		#endregion

		#region public

		/// <summary>
		/// Gets or sets the <see cref="FlexReport" /> that owns this collection of paragraph items.
		/// </summary>
		/// <value>
		/// The <see cref="FlexReport"/> object that this collection belongs to.
		/// </value>
		public override FlexReport Report
		{
			get
			{
				if (_owner != null)
					return _owner.ParentReport;
				return null;
			}
		}

		#endregion
		
	}
}

using System;

namespace TalleRen 
{
	/// <summary>
	/// Declares methods and properties for a collection of <see cref="FieldBase"/> objects.
	/// </summary>
	public abstract class FieldCollection : ReportObjectCollection<FieldBase> 
	{  
		/// <summary>
		/// This collection always accepts additions and removals; subclasses may narrow what they
		/// hold.
		/// </summary>
		internal override bool IsFixedCollection()
		{
			return false;
		}

		/// <summary>
		///  Creates field with the specified parameters and adds it to the Items collection.
		/// </summary>
		/// <remarks>
		/// This method adds a field of the type <see cref="Field"/>. The <see cref="Field"/> class is included 
		/// into the product for backward compatibility. Instead of using this field type it is recommended
		/// to create special field objects of the <i>*Field</i> type (<i>TextField</i>, <i>TableField</i>, etc).
		/// </remarks>
		/// <param name="name">The name to be assigned to the new field.</param>
		/// <param name="text">Text to be associated with the new field.</param>
		/// <param name="left">Left coordinate for the new field.</param>
		/// <param name="top">Top coordinate for the new field.</param>
		/// <param name="width">The width to be assigned to the new field.</param>
		/// <param name="height">The height to be assigned to the new field.</param>
		[Obsolete("This method adds a field of the legacy 'do-it-all' Field type, which usually is sub-optimal. In most situations it is better to create a suitable specialized field type (such as TextField) and add it to the Fields collection instead.")]
		public Field Add(string name, string text, double left, double top, double width, double height)
		{
			// Zero width or height is accepted; only negative sizes are rejected, before any field
			// is created.
			if(width < 0 || height < 0)
				throw new ArgumentException(Strings.InvalidFieldDimensions);
			// The report creates the field by type name; the result is cast with "as", so a
			// non-Field result would fail on the next line.
			Field rctl = Report.CreateField(null, "Field") as Field;
			rctl.Name = name;
			rctl.Text = text;
			rctl.Left = left;
			rctl.Top = top;
			rctl.Width = width;
			rctl.Height = height;
			// Properties are set before the field joins the collection, so the collection sees the
			// final name and bounds.
			AddItem(rctl);
			return rctl;
		}

		/// <summary>
		/// Creates a field with the specified position and adds it to the <see cref="FieldCollection"/>.
		/// </summary>
		/// <remarks>
		/// This method adds a field of the type <see cref="Field"/>. The <see cref="Field"/> class is included 
		/// into the product for backward compatibility. Instead of using this field type it is recommended
		/// to create special field objects of the <i>*Field</i> type (<i>TextField</i>, <i>TableField</i>, etc).
		/// </remarks>
		/// <param name="name">The name to be assigned to the new field.</param>
		/// <param name="text">Text to be associated with the new field.</param>
		/// <param name="rc">A <see cref="C1.Interop.Rect"/> object that specifies the position and dimensions for new field.</param>
		[Obsolete]
		public Field Add(string name, string text, C1.Interop.Rect rc)
		{
			// Forwards to the coordinate overload, so the same negative-size check applies to the
			// rectangle.
			return Add(name, text, rc.Left, rc.Top, rc.Width, rc.Height);
		}

		/// <summary>
		/// Adds the specified field object to the FieldCollection.
		/// </summary>
		/// <remarks>
		/// If the <i>field</i> has been added to another report, it will be copied.  
		/// The following parameters may be reset while copying:
		/// <list type="table">
		///   <item>
		///   <term><b>Name</b></term>
		///   <description> If the specified name is already in use in the collection, a suffix will be added to it.</description>
		///   </item>
		///   <item>
		///   <term><b>Parent</b></term>
		///   <description> Will be determined by the collection.</description>
		///   </item>
		/// </list>
		/// </remarks>
		/// <param name="field">The field to be added to the collection.</param>
		public FieldBase Add(FieldBase field)
		{
			FieldBase item;
			// A field not yet owned by any report is added as the same instance, so the caller's
			// reference stays live.
			if (field.ParentReport == null)
			{
				item = field;
			}
			else
			{
				// A field already owned by a report is cloned, so the source report keeps its own
				// instance; callers must use the returned object.
				item = field.Clone();
			}

			AddItem(item);

			return item;
		}
		/// <summary>
		/// Removes the specified field from the collection. 
		/// </summary>
		/// <param name="index">The index of the field to be deleted.</param>
		public void RemoveAt(int index)
		{
			// Same as Remove(int); both go through RemoveAtAndNotify.
			RemoveAtAndNotify(index);
		}
		/// <summary>
		/// Removes the specified field from the collection. 
		/// </summary>
		/// <param name="index">Specifies the index of the field to be deleted.</param>
		public void Remove(int index)
		{
			RemoveAtAndNotify(index);
		}
		/// <summary>
		/// Removes the specified field from the collection.
		/// </summary>
		/// <param name="name">Specifies the name of the field to be deleted.</param> 
		public void Remove(string name)
		{
			int nIndex;
			// An unknown name is ignored rather than raising an error.
			if ((nIndex = IndexByName(name)) >= 0)
				RemoveAtAndNotify(nIndex);
		}
		/// <summary>
		/// Removes the specified field from the collection.
		/// </summary>
		/// <param name="item">The field to be deleted.</param>
		public void Remove(FieldBase item)
		{
			int nIndex;
			// A field not in this collection is ignored rather than raising an error.
			if ((nIndex = IndexOf(item)) >= 0)
				RemoveAtAndNotify(nIndex);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Data;

using TalleRen;

#if ClientDebug
namespace TalleRen
{
#endif

	internal class DataViewSource : IndexedDataSource
	{
		private DataView m_View;

		public DataViewSource(DataSource src, DataView view)
			: base(src)
		{
			m_View = view;
			List<DataField> fields = new List<DataField>();
			for (int i = 0; i < m_View.Table.Columns.Count; i++)
			{
				fields.Add(new ViewColumnField(this, i));
			}
			m_Fields = new DataFieldCollection(fields);
		}

		/// <summary>
		/// Gets the view which the data handler acts with.
		/// </summary>
		public DataView View
		{
			get
			{
				return m_View;
			}
		}

		public override int Count
		{
			get
			{
				return m_View.Count;
			}
		}

		private class ViewColumnField : IndexedField
		{
			private DataColumn m_Column;

			public ViewColumnField(DataViewSource owner, int index)
				: base(owner)
			{
				m_Column = owner.View.Table.Columns[index];
			}

			public DataViewSource Owner
			{
				get
				{
					return (DataViewSource)m_Owner;
				}
			}

			public override string Name
			{
				get
				{
					return m_Column.ColumnName;
				}
			}

			public override Type Type
			{
				get
				{
					return m_Column.DataType;
				}
			}

			public override object Value
			{
				get
				{
					if (Owner.m_Current < 0 || Owner.m_Current >= Owner.Count)
						return null;
					return Owner.View[Owner.m_Current][m_Column.Ordinal];
				}
			}
		}
	}

#if ClientDebug
}
#endif

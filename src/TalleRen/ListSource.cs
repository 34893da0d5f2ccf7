using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;

using TalleRen;
using System.Reflection;

#if ClientDebug
namespace TalleRen
{
#endif


	internal class ListSource : IndexedDataSource
	{
		private IList m_List;
		private PropertyInfo[] m_Properties;

		public ListSource(DataSource src, IList list)
			: base(src)
		{
			m_List = list;
			m_Properties = GetReadableProperties(list);
			if (m_Properties == null || m_Properties.Length == 0)
			{
				m_Fields = new DataFieldCollection(new PropertyField[0]);
				return;
			}
			List<DataField> fields = new List<DataField>();
			for (int i = 0; i < m_Properties.Length; i++)
			{
				fields.Add(new PropertyField(this, i));
			}
			m_Fields = new DataFieldCollection(fields);
		}

		internal static PropertyInfo[] GetReadableProperties(IList list)
		{
			if (list.Count <= 0 || C1.Document.Utils.IsNull(list[0]))
				return null;
			PropertyInfo[] props = list[0].GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
			if (props == null || props.Length == 0)
			{
				return null;
			}
			List<PropertyInfo> list1 = new List<PropertyInfo>();
			foreach (PropertyInfo pi in props)
			{
				if (pi.CanRead && pi.GetIndexParameters().Length == 0)
				{
					list1.Add(pi);
				}
			}
			if (list1.Count > 0)
			{
				return list1.ToArray();
			}
			return null;
		}
		public static DataTable ToDataTable(IList list)
		{
			PropertyInfo[] props = GetReadableProperties(list);
			if (props == null || props.Length == 0)
			{
				return null;
			}
			DataTable table = new DataTable();
			table.BeginLoadData();
			int i, c = props.Length;
			for (i = 0; i < c; i++)
			{
				PropertyInfo prop = props[i];
				if (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
				{
					table.Columns.Add(prop.Name, prop.PropertyType.GetGenericArguments()[0]);
					
				}
				else
				{
					table.Columns.Add(prop.Name, prop.PropertyType);
				}
			}
			object[] values = new object[c];
			foreach (object item in list)
			{
				if (item != null)
				{
					for (i = 0; i < c; i++)
					{
						values[i] = props[i].GetValue(item, null);
					}
					table.Rows.Add(values);
				}
			}
			table.EndLoadData();
			return table;
		}

		public IList Items
		{
			get
			{
				return m_List;
			}
		}

		public override int Count
		{
			get
			{
				return m_List.Count;
			}
		}

		class PropertyField : IndexedField
		{
			private PropertyInfo m_Property;

			public PropertyField(ListSource owner, int index)
				: base(owner)
			{
				m_Property = owner.m_Properties[index];
			}
			public ListSource Owner
			{
				get
				{
					return (ListSource)m_Owner;
				}
			}

			public override string Name
			{
				get
				{
					return m_Property.Name;
				}
			}

			public override Type Type
			{
				get
				{
					return m_Property.PropertyType;
				}
			}

			public override object Value
			{
				get
				{
					if (Owner.m_Current < 0 || Owner.m_Current >= Owner.Count)
						return null;
					object obj = Owner.m_List[Owner.m_Current];
					if (obj == null)
						return null;
					return m_Property.GetValue(obj, null);
				}
			}
		}
	}

#if ClientDebug
}
#endif

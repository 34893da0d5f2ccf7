using System;
using System.Collections.Generic;

using TalleRen;
using C1.Document;

#if ClientDebug
namespace TalleRen
{
#endif

	internal class RecordsetSource : ReportDataHandler
	{
		private IC1FlexReportRecordset m_Recordset;
		private string[] m_Names;
		private Type[] m_Types;

		public RecordsetSource(DataSource src, IC1FlexReportRecordset rs)
			: base(src)
		{
			m_Recordset = rs;
			m_Names = m_Recordset.GetFieldNames();
			m_Types = m_Recordset.GetFieldTypes();

			List<DataField> fields = new List<DataField>();
			for (int i = 0; i < m_Names.Length; i++)
			{
				fields.Add(new RecordsetField(this, i));
			}
			m_Fields = new DataFieldCollection(fields);
		}

		#region DataHandler methods
		public override bool BOF()
		{
			return m_Recordset.BOF();
		}

		public override bool EOF()
		{
			return m_Recordset.EOF();
		}

		public override void MoveFirst()
		{
			m_Recordset.MoveFirst();
		}

		public override void MoveLast()
		{
			m_Recordset.MoveLast();
		}

		public override void MovePrevious()
		{
			m_Recordset.MovePrevious();
		}

		public override void MoveNext()
		{
			m_Recordset.MoveNext();
		}

		public override int GetBookmark()
		{
			return m_Recordset.GetBookmark();
		}

		public override void SetBookmark(int bookmark)
		{
			m_Recordset.SetBookmark(bookmark);
		}
		#endregion

		/// <summary>
		/// Gets the interface which the data handler acts with.
		/// </summary>
		public IC1FlexReportRecordset Recordset
		{
			get
			{
				return m_Recordset;
			}
		}

		public override int Count
		{
			get
			{
				return m_Recordset.Count;
			}
		}

		class RecordsetField : DataField
		{
			private RecordsetSource m_Owner;
			private int m_Index;

			public RecordsetField(RecordsetSource owner, int index)
			{
				m_Owner = owner;
				m_Index = index;
			}
			public override string Name
			{
				get
				{
					return m_Owner.m_Names[m_Index];
				}
			}

			public override Type Type
			{
				get
				{
					return m_Owner.m_Types[m_Index];
				}
			}

			public override bool Calculated
			{
				get
				{
					return false;
				}
			}

			public override object Value
			{
				get
				{
					if (m_Owner.EOF())
					{
						return null;
					}
					return m_Owner.Recordset.GetFieldValue(m_Index);
				}
			}
		}
	}


#if ClientDebug
}
#endif

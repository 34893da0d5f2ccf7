using TalleRen;

#if ClientDebug
namespace TalleRen
{
#endif

	/// <summary>
	/// A data handler over records reached by index, 0 to Count - 1; the bookmark is the index.
	/// </summary>
	internal abstract class IndexedDataSource : ReportDataHandler
	{
		internal int m_Current;

		public IndexedDataSource(DataSource src)
			: base(src)
		{
			m_Current = 0;
		}

		#region DataHandler
		public override bool BOF()
		{
			return m_Current == 0;
		}
		public override bool EOF()
		{
			return m_Current >= Count;
		}
		public override void MoveFirst()
		{
			m_Current = 0;
		}
		public override void MoveLast()
		{
			m_Current = Count - 1;
		}
		public override void MovePrevious()
		{
			if (m_Current > 0)
			{
				m_Current--;
			}
		}
		public override void MoveNext()
		{
			if (m_Current < Count)
			{
				m_Current++;
			}
		}
		public override int GetBookmark()
		{
			return m_Current;
		}
		public override void SetBookmark(int bookmark)
		{
			m_Current = bookmark;
		}
		#endregion
	}

	/// <summary>
	/// A field of an <see cref="IndexedDataSource"/>; its value is read at the owner's current index.
	/// </summary>
	internal abstract class IndexedField : DataField
	{
		protected IndexedDataSource m_Owner;

		public IndexedField(IndexedDataSource owner)
		{
			m_Owner = owner;
		}

		public override bool Calculated
		{
			get
			{
				return false;
			}
		}
	}

#if ClientDebug
}
#endif

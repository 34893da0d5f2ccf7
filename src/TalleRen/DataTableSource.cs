using System;
using System.Data;
using System.Collections.Generic;

using C1.Document;
using TalleRen;
using TalleRen.ScriptEngine;
using System.Security.Permissions;
using Strings = TalleRen.Strings;

#if ClientDebug
namespace TalleRen
{
#endif

	internal class DataTableSource : ReportDataHandler
	{
		private DataTable m_Table;
		internal int m_Current;
		internal DataView m_View;

		public DataTableSource(DataSource src, DataTable table, string rowFilter)
			: base(src)
		{
			m_Table = table;
			int statColumn = m_Table.Columns.Count;
			List<int> calcColumns = new List<int>();

			// append calculated fields
			foreach (CalculatedField field in Source.CalculatedFields)
			{
				if (m_Table.Columns.IndexOf(field.Name) >= 0)
				{
					Report.AddToLog(LogEntrySeverity.Warning, Strings.DataSourceFieldAlreadyExists, field.Name, Source.Name);
					calcColumns.Add(-1);
				}
				else
				{
					calcColumns.Add(m_Table.Columns.Add(field.Name, field.Type).Ordinal);
				}
			}

			List<DataField> fields = new List<DataField>();
			for (int i = 0; i < m_Table.Columns.Count; i++)
			{
				fields.Add(new IndexedDataSource(this, m_Table.Columns[i], i >= statColumn));
			}
			m_Fields = new DataFieldCollection(fields);

			m_View = new DataView(m_Table);

			var reportScript = Source.ParentReport.ScriptContext;

			reportScript.PushDataScope(new DataHandlerDataScope(this, src, src.Name));
			reportScript.ParseGlobalScripts();
			m_Table.BeginLoadData();
			try
			{
				m_Core = new FullCursor(this);

				// record filter
				bool bFilterSat = false;
				if (!string.IsNullOrEmpty(rowFilter))
				{
					bFilterSat = SatisfyCalculatedField(rowFilter);
				}

				bool bSourceFilterSat = false;
				ExpressionInfo filterExp = null;
				if (!string.IsNullOrEmpty(Source.Filter))
				{
					bSourceFilterSat = SatisfyCalculatedField(Source.Filter);
					if (Source.FilterSyntax == FilterExpressionSyntax.VBScript)
					{
						filterExp = reportScript.Parse(Source.Filter);
						if (filterExp == null)
							throw new DataAccessException(string.Format(Strings.DataSourceInvalidFilterExpression, Source.Filter, Source.Name));
					}
				}

				if (!bFilterSat && !string.IsNullOrEmpty(rowFilter))
				{
					m_View.RowFilter = rowFilter;
				}

				if (!bSourceFilterSat && !string.IsNullOrEmpty(Source.Filter))
				{
					if (Source.FilterSyntax == FilterExpressionSyntax.ADONet)
						ApplyFilter(m_View, Source.Filter);
					else
						ApplyScriptFilter(reportScript, filterExp);
				}

				if (statColumn < m_Table.Columns.Count)
				{
					ExpressionInfo[] statColumnExp = new ExpressionInfo[Source.CalculatedFields.Count];

					for (int i = 0; i < Source.CalculatedFields.Count; i++)
					{
						CalculatedField col = Source.CalculatedFields[i];
						if (!string.IsNullOrEmpty(col.Expression) && calcColumns[i] >= 0)
						{
							statColumnExp[i] = reportScript.Parse(col.Expression);
							if (statColumnExp[i] == null)
							{
								throw new DataAccessException(string.Format(Strings.DataSourceInvalidCalculatedFieldExpression, col.Expression, col.Name, Source.Name));
							}
						}
					}

					// calculated fields
					m_Current = 0;
					while (m_Current < m_View.Count)
					{
						for (int i = 0; i < Source.CalculatedFields.Count; i++)
						{
							if (statColumnExp[i] != null)
							{
								object val;
								reportScript.Evaluate(statColumnExp[i].Expression, null, out val);
								if (val == null)
								{
									m_View[m_Current][calcColumns[i]] = DBNull.Value;
								}
								else
								{
									m_View[m_Current][calcColumns[i]] = val;
								}
							}
						}
						m_Current++;
					}
				}

				// apply custom filter
				if (bFilterSat && !string.IsNullOrEmpty(rowFilter))
				{
					ApplyFilter(m_View, rowFilter);
				}
				if (bSourceFilterSat && !string.IsNullOrEmpty(Source.Filter))
				{
					if (Source.FilterSyntax == FilterExpressionSyntax.ADONet)
						ApplyFilter(m_View, Source.Filter);
					else
						ApplyScriptFilter(reportScript, filterExp);
				}

				// sorting
				if (Source.SortDefinitions.Count > 0)
				{
					if (m_View.Count > 0 && Source.SortDefinitions.HasExpressions())
					{
						SortedRowList list = Sort(Source.SortDefinitions, reportScript, new FullCursor(this));
						m_Core = new DataSourceBase(this, list);
					}
					else
					{
						m_Core = new UnlimitedCursor(this);
					}
				}
				else
				{
					m_Core = new UnlimitedCursor(this);
				}
			}
			finally
			{
				m_Table.EndLoadData();
				reportScript.PopDataScope();
			}
		}

		private bool SatisfyCalculatedField(string f)
		{
			foreach (CalculatedField cf in Source.CalculatedFields)
			{
				if (StringParser.IndexOfIndent(f, cf.Name, StringParser.Params.DefaultIgnoreCase) >= 0)
				{
					return true;
				}
			}
			return false;
		}

		private void ApplyScriptFilter(ReportScriptContextBase reportScript, ExpressionInfo filterExp)
		{
			m_Core.Position = 0;
			while (m_Core.Position < m_Core.RowCount)
			{
				bool b = reportScript.Evaluate(filterExp.Expression, true);
				if (!b)
				{
					m_View.Delete(m_Core.Position);
				}
				else
				{
					m_Core.Position++;
				}
			}
		}

		private SortedRowList Sort(SortDefinitionCollection sorts, ReportScriptContextBase reportScript, CursorBase cursor)
		{
			List<ExpressionInfo> sortExps = new List<ExpressionInfo>();
			List<SortDirection> dirs = new List<SortDirection>();
			foreach (SortDefinition col in sorts)
			{
				if (!string.IsNullOrEmpty((string)col.Expression))
				{
					ExpressionInfo exp = reportScript.Parse(col.Expression.Value);
					if (exp == null)
					{
						throw new DataAccessException(string.Format(Strings.DataSourceSortExpressionInvalid, col.Expression.Value, sorts.Owner.Name));
					}
					sortExps.Add(exp);
					dirs.Add(col.Direction.Value);
				}
			}
			SortedRowList list = new SortedRowList(sorts);
			int iTotalRecord = cursor.RowCount;
			cursor.Position = 0;
			while (cursor.Position < iTotalRecord)
			{
				object[] sortValues = new object[sortExps.Count];
				for (int i = 0; i < sortExps.Count; i++)
				{
					object val;
					reportScript.Evaluate(sortExps[i].Expression, null, out val);
					sortValues[i] = val;
				}
				int index;
				list.FindRowPosition(reportScript, dirs, sortValues, out index);
				list.InsertRow(index, cursor.Position, sortValues);
				cursor.Position++;
			}

			foreach (SortedRow i in list)
			{
				i.SortValues = null;
			}
			return list;
		}

		private void ApplyFilter(DataView view, string rowFilter)
		{
			if (string.IsNullOrEmpty(m_View.RowFilter))
			{
				m_View.RowFilter = rowFilter;
			}
			else
			{
				// the view.RowFilter can be of syntax A and B, so need paratheses
				m_View.RowFilter = string.Format("({0}) and ({1})", m_View.RowFilter, rowFilter);
			}
		}

		#region DataHandler

		public override bool BOF()
		{
			return m_Core.Position == 0;
		}
		public override bool EOF()
		{
			return m_Core.Position >= m_Core.RowCount;
		}
		public override void MoveFirst()
		{
			m_Core.Position = 0;
		}
		public override void MoveLast()
		{
			m_Core.Position = m_Core.RowCount - 1;
		}
		public override void MovePrevious()
		{
			if (m_Core.Position > 0)
			{
				m_Core.Position--;
			}
		}
		public override void MoveNext()
		{
			if (m_Core.Position < m_Core.RowCount)
			{
				m_Core.Position++;
			}
		}
		public override int GetBookmark()
		{
			return m_Core.Position;
		}

		public override void SetBookmark(int bookmark)
		{
			m_Core.Position = bookmark;
		}
		#endregion

		public override int Count
		{
			get
			{
				return m_Core.RowCount;
			}
		}

		public DataView View
		{
			get
			{
				return m_View;
			}
		}

		private class IndexedDataSource : DataField
		{
			DataTableSource m_Handler;
			DataColumn m_Column;
			bool m_Calculated;

			public IndexedDataSource(DataTableSource handler, DataColumn column, bool calculated)
			{
				m_Handler = handler;
				m_Column = column;
				m_Calculated = calculated;
			}
			public override string Name
			{
				get
				{
					return m_Column.ColumnName;
				}
			}
			public override bool Calculated
			{
				get
				{
					return m_Calculated;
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
					if (m_Handler.m_Current < 0 || m_Handler.m_Current >= m_Handler.m_View.Count)
						return null;
					return m_Handler.m_View[m_Handler.m_Current][m_Column.Ordinal];
				}
			}
		}
		private CursorBase m_Core;
		private abstract class CursorBase
		{
			protected DataTableSource m_Owner;

			public CursorBase(DataTableSource owner)
			{
				m_Owner = owner;
			}

			public abstract int Position
			{
				get;
				set;
			}

			public abstract int RowCount
			{
				get;
			}
		}
		private class FullCursor : CursorBase
		{
			public FullCursor(DataTableSource owner)
				: base(owner)
			{
			}
			public override int Position
			{
				get
				{
					return m_Owner.m_Current;
				}
				set
				{
					m_Owner.m_Current = value;
				}
			}
			public override int RowCount
			{
				get
				{
					return m_Owner.m_View.Count;
				}
			}
		}
		private abstract class LimitedCursorBase : CursorBase
		{
			public LimitedCursorBase(DataTableSource owner)
				: base(owner)
			{
				if (m_Owner.Source.MaxRecords <= 0)
				{
					m_Count = m_Owner.m_View.Count;
				}
				else
				{
					m_Count = Math.Min(m_Owner.Source.MaxRecords, m_Owner.m_View.Count);
				}
			}
			public override int RowCount
			{
				get
				{
					return m_Count;
				}
			}
			private int m_Count;
		}
		private class UnlimitedCursor : LimitedCursorBase
		{
			public UnlimitedCursor(DataTableSource owner)
				: base(owner)
			{
			}
			public override int Position
			{
				get
				{
					return m_Owner.m_Current;
				}
				set
				{
					m_Owner.m_Current = value;
				}
			}
		}
		private class DataSourceBase : LimitedCursorBase
		{
			public DataSourceBase(DataTableSource owner, SortedRowList indexes)
				: base(owner)
			{
				this.indexes = indexes;
			}

			public override int Position
			{
				get
				{
					return this.current;
				}
				set
				{
					this.current = value;
					if (this.current < 0)
					{
						m_Owner.m_Current = -1;
					}
					else if (this.current >= this.RowCount)
					{
						m_Owner.m_Current = this.RowCount;
					}
					else
					{
						m_Owner.m_Current = this.indexes[this.current].Index;
					}
				}
			}

			int current;
			SortedRowList indexes;
		}

		private class SortedRow
		{
			public int Index;
			public object[] SortValues;
		}

		private class SortedRowList : List<SortedRow>
		{

			#region Data structures
			public SortedRowList(SortDefinitionCollection sortdef)
			{
				this.sortdef = sortdef;
			}

			SortDefinitionCollection sortdef;

			#endregion

			#region Sorting
			// returns:
			// - 0: values are equal
			// - +: left is greater than right
			// - -: left is less than right
			int CompareAggValues(TalleRen.ScriptEngine.ScriptEngine script, List<SortDirection> directions, object[] left, object[] right)
			{
				for (int i = 0; i < left.Length; i++)
				{
					int res = script.Compare(left[i], right[i]);
					if (res != 0)
					{
						if (directions[i] == SortDirection.Descending)
							return -res;
						return res;
					}
				}
				return 0;
			}
			public bool FindRowPosition(ReportScriptContextBase script, List<SortDirection> dirs, object[] values, out int index)
			{
				if (this.Count == 0)
				{
					index = 0;
					return false;
				}
				int start = 0;
				int end = this.Count - 1;
				int middle;
				while (start <= end)
				{
					middle = (end - start) / 2 + start;
					int cr = this.CompareAggValues(script.ScriptEngine, dirs, this[middle].SortValues, values);
					if (cr == 0)
					{
						index = middle;
						return true;
					}
					if (cr < 0)
						start = middle + 1;
					else
						end = middle - 1;
				}
				index = start;
				return false;
			}
			public SortedRow InsertRow(int index, int value, object[] values)
			{
				SortedRow item = new SortedRow() { Index = value, SortValues = values };
				this.Insert(index, item);
				return item;
			}
			#endregion
		}
	}
#if ClientDebug
}
#endif

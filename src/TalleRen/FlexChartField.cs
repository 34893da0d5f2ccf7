/*
 * Turns report data into a chart document and holds the chart's data, axis and appearance
 * settings. BuildFlexChart calls buildChartDocumentData, which gives each configured series to one
 * of three builders. A series goes to a group builder when category or series groups exist and the
 * series names neither its own data source nor an X expression. Otherwise it goes to a builder for
 * one data source, or to a plain builder that reads the report's current data scope. The builders
 * run in a fixed order and fill one shared ChartData with X labels and per-series columns of
 * doubles. BuildFlexChart then turns those columns into output series and copies the visual
 * settings onto the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.Chart;
using C1.Document;
using C1.Document.FlexChart;
using C1.Document.Serialization;
using C1.Interop;
using TalleRen.FlexChart;
using TalleRen.ScriptEngine;
using C1Chart = C1.Document.FlexChart.Chart;
using C1Series = C1.Document.FlexChart.Series;

namespace TalleRen
{
	/// <summary>
	/// Represents a field holding a Chart object.
	/// </summary>
	public partial class FlexChartField : FlexChartFieldBase
	{
		#region Nested Classes

		/// <summary>
		/// Shared result that each builder appends to in turn. XItems holds the category labels,
		/// and SeriesResults holds one result per configured series that produced data.
		/// </summary>
		private class ChartData
		{
			public List<object> XItems = new List<object>();
			public List<SeriesResult> SeriesResults = new List<SeriesResult>();
		}

		/// <summary>
		/// One column of numbers for an output series. DataTypeValue is fixed by the first date or
		/// number appended and never changes afterwards; it stays null when only non-numeric values
		/// were seen, and BuildFlexChart then treats the column as Number.
		/// </summary>
		private class DataColumn2
		{
			public DataType? DataTypeValue;
			public List<double> Values = new List<double>();
		}

		/// <summary>
		/// Links a configured series to its output entries. The plain and data-source builders add
		/// exactly one entry per series; the group builder adds one entry per distinct combination
		/// of series-group values.
		/// </summary>
		private class SeriesResult
		{
			public TalleRen.FlexChart.Series Series2;
			public List<SeriesEntry> Entries = new List<SeriesEntry>();
		}

		/// <summary>
		/// Columns layout: index 0 holds the first Y expression, and index j+1 holds Y expression j
		/// for j &gt;= 1. Index 1 holds X values when there is an X expression and otherwise stays
		/// empty. GroupKeys and SortKeys carry only the series-group levels and are set only by the
		/// group builder.
		/// </summary>
		private class SeriesEntry
		{
			public C1Series OutputSeries;
			public object[] GroupKeys;
			public SortKey[] SortKeys;
			public List<DataColumn2> Columns = new List<DataColumn2>();
			
			/// <summary>
			/// Sort value and direction of one series-group level, compared level by level by
			/// SortComparer.
			/// </summary>
			public class SortKey
			{
				public SortEnum Direction;
				public object SortValue;
			}
		}

		/// <summary>
		/// Helper for create chart.
		/// </summary>
		private abstract class SeriesBuilder
		{
			/// <summary>
			/// Appends this builder's X labels and series data to chartData. The flag says whether
			/// this builder is the one that should produce X labels.
			/// </summary>
			public abstract void BuildInto(FlexChartField chart, ChartData chartData, bool xLabelExpressionExpected);

			/// <summary>
			/// Allowed first character of a name: a letter or an underscore.
			/// </summary>
			private static bool isIdentifFirst(char c)
			{
				return c == '_' || char.IsLetter(c);
			}

			/// <summary>
			/// Allowed later characters of a name: letters, digits, underscores and dots.
			/// </summary>
			private static bool isIdentifOther(char c)
			{
				return c == '_' || c == '.' || char.IsLetterOrDigit(c);
			}

			/// <summary>
			/// Fallback series label taken from a Y expression. A bracketed expression returns its
			/// unbracketed text. Otherwise the method skips to the first letter or underscore and
			/// takes the run of name characters after it. For example, "Sum(Sales.Amount)" yields
			/// "Sum", and " _x.y+1" yields "_x.y". Null or empty input, or input with no start
			/// character such as "123", returns null.
			/// </summary>
			protected string ExtractName(string expr)
			{
				if (string.IsNullOrEmpty(expr))
					return null;
				if (StringParser.IsBracket(expr))
					return StringParser.Unbracket(expr);
				int i = 0;
				while (i < expr.Length && !isIdentifFirst(expr[i]))
					++i;
				if (i >= expr.Length)
					return null;
				int start = i;
				while (i < expr.Length && isIdentifOther(expr[i]))
					++i;
				return expr.Substring(start, i - start);
			}

			/// <summary>
			/// Normalises a value before it is stored in XItems. Null-like values become null,
			/// DateTime values pass through, numbers are converted with AsNumber, and anything else
			/// becomes the script context's string form.
			/// </summary>
			protected static object ToScriptValue(ReportScriptContextBase rsc, object value)
			{
				if (C1.Document.Utils.IsNull(value))
					return null;
				if (value is DateTime)
					return value;
				if (C1.Document.Utils.IsNumber(value))
					return C1.Document.Utils.AsNumber(value);
				return rsc.ValueToString(value);
			}

			/// <summary>
			/// Each call adds exactly one value, so a column stays aligned with the records or
			/// categories it was filled from. Dates are stored as OLE automation doubles. Values
			/// that are neither dates nor numbers, such as strings or null, become NaN and leave
			/// the column type unset.
			/// </summary>
			private static void _AppendValue(ReportScriptContextBase rsc, object value, DataColumn2 w)
			{
				double val;
				if (value is DateTime)
				{
					if (!w.DataTypeValue.HasValue)
						w.DataTypeValue = DataType.Date;
					val = ((DateTime)value).ToOADate();
				}
				else if (C1.Document.Utils.IsNumber(value))
				{
					if (!w.DataTypeValue.HasValue)
						w.DataTypeValue = DataType.Number;
					val = C1.Document.Utils.AsNumber(value);
				}
				else
					val = double.NaN;
				w.Values.Add(val);
			}

			/// <summary>
			/// A failed evaluation is treated as null, so it appends NaN rather than skipping the
			/// slot.
			/// </summary>
			protected static void AddExpressionValue(ReportScriptContextBase rsc, Expression expression, DataColumn2 w)
			{
				object evalValue;
				if (!rsc.Evaluate(expression, null, out evalValue))
					evalValue = null;
				_AppendValue(rsc, evalValue, w);
			}

			/// <summary>
			/// Same as AddExpressionValue but evaluates raw expression text; the group builder uses
			/// it with the series' unparsed Y expressions.
			/// </summary>
			protected static void AddStringValue(ReportScriptContextBase rsc, string expression, DataColumn2 w)
			{
				object evalValue;
				if (!rsc.Evaluate(expression, null, out evalValue))
					evalValue = null;
				_AppendValue(rsc, evalValue, w);
			}

			/// <summary>
			/// Series assigned to this builder by buildChartDocumentData, kept in the order they
			/// appear in the field's Series collection.
			/// </summary>
			public List<TalleRen.FlexChart.Series> SeriesList = new List<TalleRen.FlexChart.Series>();

			/// <summary>
			/// Helper to parse series expressions before start add series values.
			/// </summary>
			protected class ExpressionSet
			{
				public ExpressionInfo LabelExpression;
				public List<ExpressionPair> ExpressionPairs = new List<ExpressionPair>();

				public class ExpressionPair
				{
					public ExpressionInfo XExpression;
					public ExpressionInfo[] YExpressions;
				}

				/// <summary>
				/// LabelExpression stays null when no label text is passed. XExpression stays null
				/// for a series without one. Each failure throws with a message naming the
				/// expression and the series, and for Y expressions also the index.
				/// </summary>
				public ExpressionSet(ReportScriptContext rsc, List<TalleRen.FlexChart.Series> serieses, string xLabelExpression)
				{
					if (!string.IsNullOrEmpty(xLabelExpression))
					{
						LabelExpression = rsc.Parse(xLabelExpression);
						if (LabelExpression == null)
							throw new Exception(string.Format(Strings.FlexChartFieldInvalidDataLabelExpression, xLabelExpression));
					}

					for (int i = 0; i < serieses.Count; i++)
					{
						TalleRen.FlexChart.Series series = serieses[i];

						ExpressionInfo xExpr = null;
						if (!string.IsNullOrEmpty(series.XExpression))
						{
							xExpr = rsc.Parse(series.XExpression);
							if (xExpr == null)
								throw new Exception(string.Format(Strings.FlexChartFieldInvalidSeriesXExpression, series.XExpression, series.Name));
						}

						var yExprs = new ExpressionInfo[series.YExpressions.Length];
						for (int j = 0; j < yExprs.Length; ++j)
						{
							yExprs[j] = rsc.Parse(series.YExpressions[j]);
							if (yExprs[j] == null)
								throw new Exception(string.Format(Strings.FlexChartFieldInvalidSeriesYExpression, series.YExpressions[j], j, series.Name));
						}

						ExpressionPairs.Add(new ExpressionPair
							{
								XExpression = xExpr,
								YExpressions = yExprs,
							});
					}
				}
			}
		}

		/// <summary>
		/// Helper for create chart with data from the current group.
		/// </summary>
		private abstract class DataHandlerSeriesBuilder : SeriesBuilder
		{
			/// <summary>
			/// Works in two phases. First it creates one SeriesResult with a single entry for each
			/// series, appended after any results earlier builders added. Then it walks every
			/// record from the first to EOF, adding one label (when a label expression was parsed)
			/// and one value per used column for every record.
			/// </summary>
			protected void FillRecords(FlexChartField chart, DataHandler dataHandler, ChartData chartData, bool xLabelExpressionExpected)
			{
				// Starts at the first record; restoring the handler's prior position is left to
				// the callers.
				dataHandler.MoveFirst();
				ReportScriptContext rsc = chart.ParentReport.ScriptContext;
				var pre = new ExpressionSet(rsc, SeriesList, xLabelExpressionExpected ? chart.XLabelExpression : null);

				// Offset of this builder's first result, so the record loop can find its own
				// entries even when an earlier builder already added results.
				int si0 = chartData.SeriesResults.Count;
				for (int i = 0; i < SeriesList.Count; ++i)
				{
					var s = SeriesList[i];
					var expr = pre.ExpressionPairs[i];

					var oldSerie = new SeriesResult();
					oldSerie.Series2 = s;
					// pre-create real series object to preserve series order regardless of what order pre-parsing will be done
					var serie = new SeriesEntry();
					// The trend calculator is only set for TrendLine series; other series get
					// null.
					serie.OutputSeries = new C1Series { TrendLineCalculator = (s as TalleRen.FlexChart.TrendLine)?.TrendCalculator };
					serie.OutputSeries.Hyperlink = s.Hyperlink.Build();
					serie.OutputSeries.Text = s.Label.Value;
					// With no label text, the series is named after its Y expression via
					// ExtractName.
					if (string.IsNullOrEmpty(serie.OutputSeries.Text))
						serie.OutputSeries.Text = ExtractName(s.YExpression);
					// Column count is 1 + (1 if X exists or there are several Y's) + (Y count -
					// 1). With no X and two Y expressions this gives three columns, and column 1
					// stays empty. With an X and one Y it gives columns 0 and 1.
					serie.Columns.Add(new DataColumn2());
					if (expr.XExpression != null || expr.YExpressions.Length > 1)
						serie.Columns.Add(new DataColumn2());
					for (int j = 1; j < expr.YExpressions.Length; ++j)
						serie.Columns.Add(new DataColumn2());
					s.CopyTo(serie.OutputSeries);
					oldSerie.Entries.Add(serie);
					chartData.SeriesResults.Add(oldSerie);
				}

				while (!dataHandler.EOF())
				{
					// The label is added before the series values, so XItems gets one entry per
					// record. The return value of Evaluate is ignored, so whatever it outputs is
					// stored.
					if (pre.LabelExpression != null)
					{
						object evalValue;
						rsc.Evaluate(pre.LabelExpression.Expression, null, out evalValue);
						chartData.XItems.Add(ToScriptValue(rsc, evalValue));
					}

					for (int i = 0; i < SeriesList.Count; ++i)
					{
						var expr = pre.ExpressionPairs[i];
						var serie = chartData.SeriesResults[si0 + i].Entries[0];

						// Column 1 only receives values when the series has an X expression.
						if (expr.XExpression != null)
							AddExpressionValue(rsc, expr.XExpression.Expression, serie.Columns[1]);

						// first data serie
						AddExpressionValue(rsc, expr.YExpressions[0].Expression, serie.Columns[0]);

						// other data series (error bars, bubble sizes etc.)
						for (int j = 1; j < expr.YExpressions.Length; ++j)
							AddExpressionValue(rsc, expr.YExpressions[j].Expression, serie.Columns[j + 1]);
					}

					dataHandler.MoveNext();
				}
			}
		}

		/// <summary>
		/// Helper for create chart with simple data from the current group.
		/// </summary>
		private class PlainSeriesBuilder : DataHandlerSeriesBuilder
		{
			/// <summary>
			/// Reads the report's current data handler. The scan is wrapped in a BookmarkHolder on
			/// that handler because FillRecords moves its cursor to the first record and on to EOF.
			/// </summary>
			public override void BuildInto(FlexChartField chart, ChartData chartData, bool xLabelExpressionExpected)
			{
				FlexReport report = chart.ParentReport;
				DataHandler dh = report.CurrentDataScope.DataHandler;
				using (new BookmarkHolder(dh))
				{
					FillRecords(chart, dh, chartData, xLabelExpressionExpected);
				}
			}
		}

		/// <summary>
		/// Helper for create chart with data from an external data source.
		/// </summary>
		private partial class DataSourceSeriesBuilder : DataHandlerSeriesBuilder
		{
			/// <summary>
			/// Opens Source and pushes a scope over its handler so series expressions resolve
			/// against it. The finally blocks pop the scope and close the source in reverse order,
			/// even when FillRecords throws.
			/// </summary>
			public override void BuildInto(FlexChartField chart, ChartData chartData, bool xLabelExpressionExpected)
			{
				FlexReport report = chart.ParentReport;
				DataSource ds = Source;
				ds.Open(null);
				try
				{
					DataScope dataScope = new DataHandlerDataScope(ds.DataHandler, ds, ds.Name);
					report.PushDataScope(dataScope);
					try
					{
						FillRecords(chart, dataScope.DataHandler, chartData, xLabelExpressionExpected);
					}
					finally
					{
						report.PopDataScope();
					}
				}
				finally
				{
					ds.Close();
				}
			}
		}

		/// <summary>
		/// Helper for create chart with data from a group.
		/// </summary>
		private class GroupSeriesBuilder : SeriesBuilder
		{
			/// <summary>
			/// Per-call state set by BuildInto and shared with the recursive processGroupNode.
			/// </summary>
			private ChartData chartData;
			private FlexChartField chart;
			private DataHandler dataHandler;
			private FlexReport report;
			private ReportScriptContextBase rsc;

			/// <summary>
			/// When the field has its own data source, this opens it and pushes its scope;
			/// otherwise it saves the current record's bookmark and restores it in the finally
			/// block. It groups the records by category groups and then series groups, walks every
			/// top-level node, and finally sorts each series' entries.
			/// </summary>
			public override void BuildInto(FlexChartField chart, ChartData f, bool xLabelExpressionExpected)
			{
				chartData = f;
				this.chart = chart;
				report = this.chart.ParentReport;

				DataSource ds = this.chart.GetDataSource();
				if (ds != null)
					ds.Open(null);
				try
				{
					int bmWas = -1;
					if (ds != null)
					{
						DataScope dataScope = new DataHandlerDataScope(ds.DataHandler, ds, ds.Name);
						this.report.PushDataScope(dataScope);
					}
					else
						bmWas = report.CurrentDataScope.DataHandler.GetBookmark();
					try
					{
						rsc = report.ScriptContext;
						dataHandler = report.CurrentDataScope.DataHandler;

						GroupDefList gdl = getGroupDefList();
						GroupNodeList gnl = dataHandler.Group(gdl, rsc);
						if (gnl != null && gnl.Count > 0)
						{
							// With no category groups, processGroupNode never adds labels, so one
							// null label is added here. Every series-group entry then holds a
							// single value for that one category.
							if (this.chart.CategoryGroups.Count <= 0)
								chartData.XItems.Add(ToScriptValue(rsc, null));
							// Buffers reused across the whole recursion: each level overwrites its
							// own slot, indexed by level.
							object[] groupValues = new object[gdl.Count];
							SeriesEntry.SortKey[] groupSortValues = new SeriesEntry.SortKey[gdl.Count];
							for (int i = 0; i < gnl.Count; ++i)
								processGroupNode(0, gnl[i], groupValues, groupSortValues);
							// Orders each series' entries by their series-group sort keys.
							var cmp = new SortComparer { scriptContext = rsc };
							foreach (SeriesResult s in chartData.SeriesResults)
								s.Entries.Sort(cmp);
						}
					}
					finally
					{
						if (ds != null)
							this.report.PopDataScope();
						else
							report.CurrentDataScope.DataHandler.SetBookmark(bmWas);
					}
				}
				finally
				{
					if (ds != null)
						ds.Close();
				}
			}

			/// <summary>
			/// Category groups come first and series groups after, so a level index below
			/// CategoryGroups.Count is a category level. A group without a sort expression sorts by
			/// its group expression.
			/// </summary>
			private GroupDefList getGroupDefList()
			{
				var result = new GroupDefList();
				foreach (var g in chart.CategoryGroups)
				{
					result.Add(new GroupDef
						{
							Source = g,
							GroupName = g.Name,
							Expression = g.GroupExpression,
							Sorting = g.Sort,
							SortExpression = string.IsNullOrEmpty(g.SortExpression) ? g.GroupExpression : g.SortExpression,
							FilterExpression = g.FilterExpression,
							FilterOutValue = g.FilterOutName
						});
				}
				foreach (var g in chart.SeriesGroups)
				{
					result.Add(new GroupDef
					{
						Source = g,
						GroupName = g.Name,
						Expression = g.GroupExpression,
						Sorting = g.Sort,
						SortExpression = string.IsNullOrEmpty(g.SortExpression) ? g.GroupExpression : g.SortExpression,
						FilterExpression = g.FilterExpression,
						FilterOutValue = g.FilterOutName
					});
				}
				return result;
			}

			/// <summary>
			/// Returns the first entry whose GroupKeys all equal groupValues starting at startIdx.
			/// An entry with zero keys matches at once, so without series groups each series keeps
			/// a single entry.
			/// </summary>
			private SeriesEntry findChildSeriesEntry(List<SeriesEntry> childs, object[] groupValues, int startIdx)
			{
				foreach (SeriesEntry s in childs)
				{
					int i = 0;
					for (; i < s.GroupKeys.Length && C1.Document.Utils.AreObjectsEqual(s.GroupKeys[i], groupValues[startIdx + i]); ++i)
						;
					if (i >= s.GroupKeys.Length)
						return s;
				}
				return null;
			}

			/// <summary>
			/// Pushes a scope for the node so expressions see that group, and records the node's
			/// value and sort key at its level. At the last category level it adds one X label, and
			/// at the last overall level it evaluates the Y expressions. For example, with category
			/// Year and series Region, each Year node adds a label and each Region node under it
			/// adds one value to that region's entry.
			/// </summary>
			private void processGroupNode(int groupLevel, GroupNode node, object[] groupValues, SeriesEntry.SortKey[] groupSortValues)
			{
				TalleRen.FlexChart.DataGroup dg;
				if (groupLevel < chart.CategoryGroups.Count)
					dg = chart.CategoryGroups[groupLevel];
				else
					dg = chart.SeriesGroups[groupLevel - chart.CategoryGroups.Count];
				GroupDataScope gds = new GroupDataScope(dg, dg.Name, node, dataHandler);
				rsc.PushDataScope(gds);
				try
				{
					groupValues[groupLevel] = node.Value;
					groupSortValues[groupLevel] = new SeriesEntry.SortKey { SortValue = node.SortExpressionValue, Direction = dg.Sort };
					// Without XLabelExpression, the label joins the category values with " - ", so
					// values A and B give "A - B". Otherwise the handler is positioned on the
					// group's first record and the expression's string form is used.
					if (groupLevel == chart.CategoryGroups.Count - 1)
					{
						if (string.IsNullOrEmpty(chart.XLabelExpression))
						{
							string label = rsc.ValueToString(groupValues[0]);
							for (int i = 1; i < chart.CategoryGroups.Count; i++)
								label += " - " + rsc.ValueToString(groupValues[i]);
							chartData.XItems.Add(ToScriptValue(rsc, label));
						}
						else
						{
							dataHandler.SetBookmark(node.List.GetFirstRecord());
							// get 1st record from the group
							object xLabel;
							rsc.Evaluate(chart.XLabelExpression, string.Empty, out xLabel);
							chartData.XItems.Add(ToScriptValue(rsc, rsc.ValueToString(xLabel)));
						}
					}
					// Leaf level: every category and series group has a value for this node.
					if (groupLevel == chart.CategoryGroups.Count + chart.SeriesGroups.Count - 1)
					{
						dataHandler.SetBookmark(node.List.GetFirstRecord());
						// found a category and series group combination, aggregate
						foreach (TalleRen.FlexChart.Series s in SeriesList)
						{
							// Results are created lazily here because a series may first appear in
							// any category.
							SeriesResult serie = chartData.SeriesResults.Find(item => item.Series2 == s);
							if (serie == null)
							{
								serie = new SeriesResult { Series2 = s };
								chartData.SeriesResults.Add(serie);
							}
							// Series state is reset for every leaf before its expressions are
							// evaluated.
							s.ResetState();
							string seriesLabel = s.Label.Value;
							SeriesEntry se = findChildSeriesEntry(serie.Entries, groupValues, chart.CategoryGroups.Count);
							if (se == null)
							{
								se = new SeriesEntry();
								// Keeps only the series-group part of the current values and sort
								// keys as this entry's identity.
								object[] tmp1 = new object[chart.SeriesGroups.Count];
								SeriesEntry.SortKey[] tmp2 = new SeriesEntry.SortKey[chart.SeriesGroups.Count];
								for (int i = 0; i < tmp1.Length; ++i)
								{
									tmp1[i] = groupValues[i + chart.CategoryGroups.Count];
									tmp2[i] = groupSortValues[i + chart.CategoryGroups.Count];
								}
								se.GroupKeys = tmp1;
								se.SortKeys = tmp2;
								se.OutputSeries = new C1Series { TrendLineCalculator = (s as TalleRen.FlexChart.TrendLine)?.TrendCalculator };
								// Label fallback: the series-group values joined with " - ", then
								// the Y expression's name.
								if (string.IsNullOrEmpty(seriesLabel))
								{
									if (chart.SeriesGroups.Count > 0)
									{
										seriesLabel = rsc.ValueToString(groupValues[chart.CategoryGroups.Count]);
										for (int i = chart.CategoryGroups.Count + 1; i < groupValues.Length; ++i)
											seriesLabel += " - " + rsc.ValueToString(groupValues[i]);
									}
									if (string.IsNullOrEmpty(seriesLabel))
										seriesLabel = ExtractName(s.YExpression);
								}
								se.OutputSeries.Hyperlink = s.Hyperlink.Build();
								s.CopyTo(se.OutputSeries);
								se.OutputSeries.Text = seriesLabel;
								se.Columns.Add(new DataColumn2());
								// Column 1 is typed Number but receives no values in this builder,
								// so it ends with null Values.
								se.Columns.Add(new DataColumn2 { DataTypeValue = DataType.Number });
								for (int i = 1; i < s.YExpressions.Length; ++i)
									se.Columns.Add(new DataColumn2());
								serie.Entries.Add(se);
							}

							// Pads categories this entry has not seen yet with NaN so its value
							// lands at the current label's index. For example, if three labels
							// exist and a region first appears now, two NaN values are added and
							// its value goes to index 2.
							while (se.Columns[0].Values.Count < chartData.XItems.Count - 1)
							{
								se.Columns[0].Values.Add(double.NaN);
								for (int i = 1; i < s.YExpressions.Length; ++i)
									se.Columns[i + 1].Values.Add(double.NaN);
							}
							AddStringValue(rsc, s.YExpressions[0], se.Columns[0]);
							for (int i = 1; i < s.YExpressions.Length; ++i)
								AddStringValue(rsc, s.YExpressions[i], se.Columns[i + 1]);
						}
					}
					else
					{
						// A node above the leaf level holds its child nodes.
						GroupNodeList childs = (GroupNodeList)node.List;
						for (int i = 0; i < childs.Count; ++i)
							processGroupNode(groupLevel + 1, childs[i], groupValues, groupSortValues);
					}
				}
				finally
				{
					// The scope is always popped so the next sibling node starts from the same
					// context.
					rsc.PopDataScope();
				}
			}

			/// <summary>
			/// Compares levels in order and skips levels whose direction is None; the first
			/// non-zero result decides, and it is negated for Descending. The direction is taken
			/// from x's keys.
			/// </summary>
			private class SortComparer : IComparer<SeriesEntry>
			{
				public ReportScriptContextBase scriptContext;

				public int Compare(SeriesEntry x, SeriesEntry y)
				{
					for (int i = 0; i < x.SortKeys.Length; i++)
					{
						var sort = x.SortKeys[i].Direction;
						if (sort != SortEnum.None)
						{
							var compResult = scriptContext.ScriptEngine.Compare(x.SortKeys[i].SortValue, y.SortKeys[i].SortValue);
							if (compResult != 0)
							{
								if (sort == SortEnum.Descending)
									compResult = -compResult;
								return compResult;
							}
						}
					}
					return 0;
				}
			}
		}

		#endregion

		/// <summary>
		/// Registers a writer and reader per property name. Writers skip default values:
		/// collections are written only when non-empty, sub-objects only when they report changes,
		/// XLabelExpression only when not empty, and bools, enums and the margin only when they
		/// differ from their defaults.
		/// </summary>
		internal class FlexChartPropsTable<T> : FlexChartFieldBase.PropsTable<FlexChartField>
			where T : FlexChartField
		{
			public FlexChartPropsTable()
			{
				RegisterProp("CategoryGroups"
					, (w, o) =>
					{
						if (o.ShouldSerializeCategoryGroups())
							w.WriteCollection("CategoryGroups", o._categoryGroups, false, false, false, true);
					}
					, (r, o) =>
					{
						r.ReadCollection(o._categoryGroups, null);
					}
				);
				RegisterProp("SeriesGroups"
					, (w, o) =>
					{
						if (o.ShouldSerializeSeriesGroups())
							w.WriteCollection("SeriesGroups", o._seriesGroup, false, false, false, true);
					}
					, (r, o) =>
					{
						r.ReadCollection(o._seriesGroup, null);
					}
				);
				RegisterProp("Series"
					, (w, o) =>
					{
						if (o.ShouldSerializeSeries())
							w.WriteCollection("Series", o._series, false, false, false, true);
					}
					, (r, o) =>
					{
						r.ReadCollection(o._series, null);
					}
				);
				RegisterProp("XLabelExpression"
					, (w, o) =>
					{
						w.WriteIfNotNullOrEmpty("XLabelExpression", o._xLabelExpression);
					}
					, (r, o) =>
					{
						o._xLabelExpression = r.ReadString();
					}
				);
				RegisterProp("AxisX"
					, (w, o) =>
					{
						if (o.ShouldSerializeAxisX())
							w.WriteObject("AxisX", o._axisX, false, false);
					}
					, (r, o) =>
					{
						r.ReadObject(o._axisX, null);
					}
				);
				RegisterProp("AxisY"
					, (w, o) =>
					{
						if (o.ShouldSerializeAxisY())
							w.WriteObject("AxisY", o._axisY, false, false);
					}
					, (r, o) =>
					{
						r.ReadObject(o._axisY, null);
					}
				);
				RegisterProp("DataLabel"
					, (w, o) =>
					{
						if (o.ShouldSerializeDataLabel())
							w.WriteObject("DataLabel", o._dataLabel, false, false);
					}
					, (r, o) =>
					{
						r.ReadObject(o._dataLabel, null);
					}
				);
				RegisterProp("Options"
					, (w, o) =>
					{
						if (o.ShouldSerializeOptions())
							w.WriteObject("Options", o._options, false, false);
					}
					, (r, o) =>
					{
						r.ReadObject(o._options, null);
					}
				);
				RegisterProp("PlotMargin"
					, (w, o) =>
					{
						w.WriteThickness("PlotMargin", o._plotMargin, _old_plotMargin);
					}
					, (r, o) =>
					{
						o._plotMargin = r.ReadThickness();
					}
				);
				RegisterProp("Rotated"
					, (w, o) =>
					{
						w.WriteBool("Rotated", o._rotated, false);
					}
					, (r, o) =>
					{
						o._rotated = r.ReadBool();
					}
				);
				RegisterProp("Stacking"
					, (w, o) =>
					{
						w.WriteEnum("Stacking", o._stacking, C1.Chart.Stacking.None);
					}
					, (r, o) =>
					{
						o._stacking = r.ReadEnum<C1.Chart.Stacking>();
					}
				);
				RegisterProp("ChartType"
					, (w, o) =>
					{
						w.WriteEnum("ChartType", o._chartType, C1.Chart.ChartType.Column);
					}
					, (r, o) =>
					{
						o._chartType = r.ReadEnum<C1.Chart.ChartType>();
					}
				);
			}
		}

		/// <summary>
		/// Default plot margin, used by the constructor, by reset and by the serialization
		/// comparison.
		/// </summary>
		private static readonly Thickness _old_plotMargin = new Thickness();
		/// <summary>
		/// One property table shared by all instances.
		/// </summary>
		private static readonly FlexChartPropsTable<FlexChartField> _propsTable = new FlexChartPropsTable<FlexChartField>();

		/// <summary>
		/// Specifies the delimiter used for building series labels from labels of parent series groups.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string c_SeriesLabelsDelimiter = " - ";

		/// <summary>
		/// Specifies the delimiter used for building category labels from labels of parent category groups.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string c_CategoryLabelsDelimiter = " - ";

		/// <summary>
		/// Defaults exposed through the DefaultValue attributes; the serializer's writers pass the
		/// same values.
		/// </summary>
		private const bool _defaultRotated = false;
		private const C1.Chart.Stacking _defaultStacking = C1.Chart.Stacking.None;
		private const C1.Chart.ChartType _defaultChartType = C1.Chart.ChartType.Column;

		/// <summary>
		/// Owned collections created in the constructor, so they are never null.
		/// </summary>
		private FlexChart.DataGroupCollection _categoryGroups;
		private FlexChart.DataGroupCollection _seriesGroup;
		private FlexChart.SeriesCollection _series;
		private string _xLabelExpression;

		private FlexChart.Axis _axisX;
		private FlexChart.Axis _axisY;
		private FlexChart.DataLabel _dataLabel;
		private FlexChart.ChartOptions _options;
		private Thickness _plotMargin;
		private bool _rotated;
		private C1.Chart.Stacking _stacking;
		private C1.Chart.ChartType _chartType;

		/// <inheritdoc/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void BuildChartVisualProps(ChartBase dst)
		{
			// The base values are set first; dst must be a C1Chart or the cast throws.
			base.BuildChartVisualProps(dst);

			C1Chart dc = (C1Chart)dst;
			AxisX.CopyTo(dc.AxisX);
			AxisY.CopyTo(dc.AxisY);
			Options.CopyTo(dc.Options);
			DataLabel.CopyTo(dc.DataLabel);
			dc.PlotMargin = _plotMargin;
			dc.Stacking = _stacking;
			dc.Rotated = _rotated;
			dc.ChartType = _chartType;
		}

		/// <inheritdoc/>
		protected override ChartBase BuildFlexChart()
		{
			// Data is built before any output series exists. Output order follows the Series
			// collection, not builder order, and a series' entries keep their list order (sorted
			// for grouped data). Each column becomes a SeriesColumn; an empty column gets null
			// Values and an untyped one gets Number.
			ChartData chartData = buildChartDocumentData();
			C1Chart res = new C1Chart();
			res.XItems = chartData.XItems;
			res.Series.Clear();
			foreach (TalleRen.FlexChart.Series s in Series)
			{
				SeriesResult f = chartData.SeriesResults.Find(item => item.Series2 == s);
				if (f != null)
				{
					foreach (var item in f.Entries)
					{
						res.Series.Add(item.OutputSeries);
						foreach (var data in item.Columns)
							item.OutputSeries.Columns.Add(
								new SeriesColumn { DataType = data.DataTypeValue ?? DataType.Number, Values = data.Values.Count > 0 ? data.Values.ToArray() : null }
							);
					}
				}
			}

			BuildChartVisualProps(res);
			return res;
		}

		#region Data

		/// <summary>
		/// Routes each series to a builder. For example, with groups defined, a series with no data
		/// source and no X expression goes to the group builder, while one with an X expression
		/// goes to a data-source builder when the field has a data source and to the plain builder
		/// when it does not.
		/// </summary>
		private ChartData buildChartDocumentData()
		{
			GroupSeriesBuilder data_Group = null;
			PlainSeriesBuilder data_Simple = null;
			List<DataSourceSeriesBuilder> data_XDocs = null;

			// At first check, do we need groups.
			bool needGroups = CategoryGroups.Count > 0 || SeriesGroups.Count > 0;

			// Initialize all necessary blocks.
			foreach (var s in Series)
			{
				// Every series must have Y expressions; the first one without them aborts the
				// build.
				if (!s.HasYExpressions)
					throw new Exception(string.Format(Strings.FlexChartSeriesYExpressionsNotSpecified, s.Name));

				if ((!needGroups) ||
					(!string.IsNullOrEmpty(s.DataSourceName)) ||
					(!string.IsNullOrEmpty(s.XExpression)))
				{
					if (!string.IsNullOrEmpty(s.DataSourceName))
					{
						// A named data source that does not exist aborts the build with the series
						// name in the message.
						DataSource ds = ParentReport.DataSources.FindByName(s.DataSourceName);
						if (ds == null)
							throw new Exception(string.Format(Strings.FlexChartSeriesDataSourceNotFound, s.DataSourceName, s.Name));
						addSerieTo(ref data_XDocs, ds, s);
					}
					else
					{
						DataSource ds = GetDataSource();
						if (ds != null)
							addSerieTo(ref data_XDocs, ds, s);
						else
						{
							if (data_Simple == null)
								data_Simple = new PlainSeriesBuilder();
							data_Simple.SeriesList.Add(s);
						}
					}
				}
				else
				{
					if (data_Group == null)
						data_Group = new GroupSeriesBuilder();
					data_Group.SeriesList.Add(s);
				}
			}

			// we need to prepare all X-labels before create containers for series values
			ChartData chartData = new ChartData();
			// The group builder runs first and always gets the label flag; the plain builder gets
			// it only when there is no group builder, so labels come from a single builder.
			if (data_Group != null)
				data_Group.BuildInto(this, chartData, true);
			if (data_Simple != null)
				data_Simple.BuildInto(this, chartData, data_Group == null);
			if (data_XDocs != null)
			{
				// Data-source series supply X labels only when they are the only builders; only
				// the first data-source builder is then given the flag, so labels come from one
				// source.
				bool xLabelExpressionExpected = data_Group == null && data_Simple == null;
				foreach (DataSourceSeriesBuilder item in data_XDocs)
				{
					item.BuildInto(this, chartData, xLabelExpressionExpected);
					xLabelExpressionExpected = false;
				}
			}

			return chartData;
		}

		/// <summary>
		/// Creates the list on first use and keeps one builder per distinct DataSource, appending
		/// series in the order they are met.
		/// </summary>
		private void addSerieTo(ref List<DataSourceSeriesBuilder> list, DataSource ds, TalleRen.FlexChart.Series s)
		{
			if (list == null)
				list = new List<DataSourceSeriesBuilder>();
			DataSourceSeriesBuilder w = list.Find(item => item.Source == ds);
			if (w == null)
			{
				w = new DataSourceSeriesBuilder { Source = ds };
				list.Add(w);
			}
			w.SeriesList.Add(s);
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="FlexChartField"/> class.
		/// </summary>
		public FlexChartField()
		{
			// Sub-objects are created once and owned by this field; AssignFrom copies into them
			// rather than replacing them.
			_categoryGroups = new FlexChart.DataGroupCollection { Owner = this };
			_seriesGroup = new FlexChart.DataGroupCollection { Owner = this };
			_series = new FlexChart.SeriesCollection { Owner = this };

			_axisX = new FlexChart.AxisX(this);
			_axisY = new FlexChart.AxisY(this);
			_dataLabel = new FlexChart.DataLabel(this);
			_options = new FlexChart.ChartOptions(this);
			_plotMargin = _old_plotMargin;
		}

		#region Should serialize

		/// <summary>
		/// Paired ShouldSerialize and Reset members tell the serializer and property tools whether
		/// a value differs from its default and how to restore it.
		/// </summary>
		internal bool ShouldSerializeXLabelExpression()
		{
			return !string.IsNullOrEmpty(_xLabelExpression);
		}

		internal void ResetXLabelExpression()
		{
			_xLabelExpression = null;
		}

		internal bool ShouldSerializeCategoryGroups()
		{
			return _categoryGroups.Count > 0;
		}

		internal bool ShouldSerializeSeriesGroups()
		{
			return _seriesGroup.Count > 0;
		}

		internal bool ShouldSerializeSeries()
		{
			return _series.Count > 0;
		}

		internal bool ShouldSerializeAxisX()
		{
			return _axisX.ShouldSerialize();
		}

		internal void ResetAxisX()
		{
			_axisX.ResetAll();
		}

		internal bool ShouldSerializeAxisY()
		{
			return _axisY.ShouldSerialize();
		}

		internal void ResetAxisY()
		{
			_axisY.ResetAll();
		}

		internal bool ShouldSerializeDataLabel()
		{
			return _dataLabel.ShouldSerialize();
		}

		internal void ResetDataLabel()
		{
			_dataLabel.Reset();
		}

		internal bool ShouldSerializeOptions()
		{
			return _options.ShouldSerialize();
		}

		internal void ResetOptions()
		{
			_options.Reset();
		}

		internal bool ShouldSerializePlotMargin()
		{
			// Compared with the shared default, so the margin is written only when it has been
			// changed.
			return _plotMargin != _old_plotMargin;
		}

		internal void ResetPlotMargin()
		{
			_plotMargin = _old_plotMargin;
		}

		#endregion

		/// <inheritdoc/>
		protected override IC1PropsTable GetPropsTable()
		{
			return _propsTable;
		}

		/// <inheritdoc/>
		protected internal override void AfterRender()
		{
			// Base clean-up runs first, then each series runs its own.
			base.AfterRender();

			foreach (FlexChart.Series s in Series)
			{
				s.AfterRender();
			}
		}

		/// <inheritdoc/>
		protected internal override void ResetState()
		{
			base.ResetState();

			foreach (FlexChart.Series s in Series)
			{
				s.ResetState();
			}
		}

		/// <inheritdoc/>
		protected internal override ReportObject CreateSame()
		{
			return new FlexChartField();
		}

		/// <inheritdoc/>
		public override void AssignFrom(ReportObject source, bool assignName)
		{
			// Only a FlexChartField source copies chart settings; from any other source only the
			// base state is assigned. Collections and sub-objects are copied into this field's own
			// instances.
			base.AssignFrom(source, assignName);

			FlexChartField src = source as FlexChartField;
			if (src != null)
			{
				_categoryGroups.AssignFrom(src._categoryGroups);
				_seriesGroup.AssignFrom(src.SeriesGroups);
				_series.AssignFrom(src._series);
				_xLabelExpression = src._xLabelExpression;

				_axisX.AssignFrom(src._axisX);
				_axisY.AssignFrom(src._axisY);
				_dataLabel.AssignFrom(src._dataLabel);
				_options.AssignFrom(src._options);
				_plotMargin = src._plotMargin;
				_rotated = src._rotated;
				_stacking = src._stacking;
				_chartType = src._chartType;
			}
		}

		#region Public Properties

		/// <summary>
		/// Gets a value of the collection containing category groups providing labels for X-Axis.
		/// </summary>
		[C1Category("Data")]
		[C1Description("FlexChartField.CategoryGroups", "The collection of category groups which provide labels for X-Axis.")]
		public FlexChart.DataGroupCollection CategoryGroups
		{
			get
			{
				return _categoryGroups;
			}
		}

		/// <summary>
		/// Gets a value of the collection containing groups use by <see cref="Series"/>.
		/// </summary>
		[C1Category("Data")]
		[C1Description("FlexChartField.SeriesGroups", "The collection of optional series group for extra levels of data.")]
		public FlexChart.DataGroupCollection SeriesGroups
		{
			get
			{
				return _seriesGroup;
			}
		}

		/// <summary>
		/// Gets a value of the collection containing series values.
		/// </summary>
		[C1Category("Data")]
		[C1Description("FlexChartField.Series", "The collection of series.")]
		public FlexChart.SeriesCollection Series
		{
			get
			{
				return _series;
			}
		}

		/// <summary>
		/// Gets or sets a value of the expression used to generate labels on <b>X</b> axis.
		/// </summary>
		/// <remarks><para>
		/// Use name of field or group in expression to retrieve data from\for that field or group.
		/// </para><para>
		/// <see cref="XLabelExpression"/> is not necessary if <see cref="CategoryGroups"/> is not set.
		/// </para></remarks>
		[C1Category("Data")]
		[C1Description("FlexChartField.XLabelExpression", "Specifies an expression used to generate labes on X axis.")]
		public string XLabelExpression
		{
			get
			{
				return _xLabelExpression;
			}
			set
			{
				// Setting the same value returns early, so OnPropertyChanged fires only on a real
				// change.
				if (_xLabelExpression == value)
					return;
				_xLabelExpression = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets a value of the horizontal axes.
		/// </summary>
		[C1Category("Chart")]
		[C1Description("FlexChartField.AxisX", "Specifies the chart x-axis.")]
		public FlexChart.Axis AxisX
		{
			get
			{
				return _axisX;
			}
		}

		/// <summary>
		/// Gets a value of the vertical axes.
		/// </summary>
		[C1Category("Chart")]
		[C1Description("FlexChartField.AxisY", "Specifies the chart y-axis.")]
		public FlexChart.Axis AxisY
		{
			get
			{
				return _axisY;
			}
		}

		/// <summary>
		/// Gets a value of data labels.
		/// </summary>
		[C1Category("Chart")]
		[C1Description("FlexChartField.DataLabel", "Specifies the chart data label.")]
		public FlexChart.DataLabel DataLabel
		{
			get
			{
				return _dataLabel;
			}
		}

		/// <summary>
		/// Gets a value of the chart options.
		/// </summary>
		[C1Category("Chart")]
		[C1Description("FlexChartField.Options", "Specifies various chart options.")]
		public FlexChart.ChartOptions Options
		{
			get
			{
				return _options;
			}
		}

		/// <summary>
		/// Gets or sets a value of distances between the edges of the control and the chart plotting area. 
		/// </summary>
		[C1Category("Chart")]
		[C1Description("FlexChartField.PlotMargin", "Specifies the plot area margin.")]
		public Thickness PlotMargin
		{
			get
			{
				return _plotMargin;
			}
			set
			{
				// Same early return for the margin, using Thickness equality.
				if (_plotMargin == value)
					return;
				_plotMargin = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to flip the axes so that <b>X</b> is vertical and <b>Y</b> is horizontal.
		/// </summary>
		/// <remarks><para>
		/// When the chart is rotated, the influences the behavior and the appearance of other chart properties, e.g. the
		/// <see cref="AxisX"/> is relevant to the vertical axes and the <see cref="AxisY"/> is relevant to the horizontal axes.
		/// </para></remarks>
		[DefaultValue(_defaultRotated)]
		[C1Category("Chart")]
		[C1Description("FlexChartField.Rotated", "Specifies a value indicating whether to flip the axes so that X is vertical and Y is horizontal.")]
		public bool Rotated
		{
			get
			{
				return _rotated;
			}
			set
			{
				if (_rotated == value)
					return;
				_rotated = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value of the series stacking.
		/// </summary>
		[DefaultValue(_defaultStacking)]
		[C1Category("Chart")]
		[C1Description("FlexChartField.Stacking", "Specifies the data stacking.")]
		public virtual C1.Chart.Stacking Stacking
		{
			get
			{
				return _stacking;
			}
			set
			{
				if (_stacking == value)
					return;
				_stacking = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value of the type of the chart.
		/// </summary>
		[DefaultValue(_defaultChartType)]
		[C1Category("Chart")]
		[C1Description("FlexChartField.ChartType", "Specifies the chart type.")]
		public C1.Chart.ChartType ChartType
		{
			get
			{
				return _chartType;
			}
			set
			{
				if (_chartType == value)
					return;
				_chartType = value;
				OnPropertyChanged();
			}
		}
		#endregion
	}
}

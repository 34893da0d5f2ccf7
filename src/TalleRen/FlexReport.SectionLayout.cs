/*
 * Lays out report sections on one continuous page: each section is turned into a brick, positioned
 * below the previous one, and split at breaks or at the footer edge where needed. RenderReport
 * drives the pass. InitializeRendering opens the data source, then come the report header and page
 * header, then groups (recursively through RenderGroup) or detail records, then the report footer
 * and page footer, and finally BuildRenderPage. All methods share the layout cursor
 * (CurrentBottom, MaxBottom, CurrentLeft, ColumnIndex), NewPageFlag, CurrentColumnMode,
 * pendingBreakType and HorizontalBreaks, so they must run in that order. The buffered methods hold
 * sections in a PageSectionState and replay them once a keep-together unit is complete or no
 * longer fits.
 */
namespace TalleRen
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using C1.Document;
	using C1.Document.Serialization;
	using TalleRen;
	using TalleRen.Rendering;

	public partial class FlexReport : C1DocumentSource, IC1Serializable, GroupOrSection
	{
		/// <summary>
		/// Visibility is read only after LayoutSection has run. A hidden section yields null, which
		/// RenderSectionBand and RenderSectionOnce turn into a false result.
		/// </summary>
		private SectionBrick PrepareSection(Section section)
		{
			section.LayoutSection(true, true);
			if (!section.Visible)
			{
				return null;
			}
			return section.CreateBrick();
		}

		private double ComputeSectionHeight(SectionBrick sectionBrick)
		{
			// A section printed at the page bottom must fit whole. Otherwise only the part up to
			// and including the first bottom-printed sub-section has to fit, because that
			// sub-section goes to the page bottom anyway.
			if (sectionBrick.PrintAtPageBottom) return sectionBrick.Height;
			// Height up to the first sub-section that is printed at the page bottom.
			double height = 0;
			// Example: sub-section heights 10, 20 and 30, with only the second printed at the page
			// bottom, give 30. If none is printed at the bottom, the loop sums all three to 60.
			for (int i = 0; i < sectionBrick.SubSections.Count; i++)
			{
				height += sectionBrick.SubSections[i].Height;
				if (sectionBrick.SubSections[i].PrintAtPageBottom)
					break;
			}
			return height;
		}

		/// <summary>
		/// Stacks sub-sections start to end-1 from y downward at x 0, each spanning the section's
		/// client width. The y offset is passed by reference so a caller can move it between two
		/// calls and continue stacking from the new offset.
		/// </summary>
		private void PositionBricks(SectionBrick sectionBrick, int start, int end, ref double y)
		{
			double width = sectionBrick.ClientWidth;
			for (int i = start; i < end; i++)
			{
				SubSectionBrick subSection = sectionBrick.SubSections[i];
				subSection.Bounds = new C1.Interop.Rect(0, y, width, subSection.Height);
				y += subSection.Height;
			}
		}

		private void PlaceSection(SectionBrick sectionBrick, ColumnLayoutState column, double left, double top, double right, double bottom)
		{
			if (sectionBrick.PrintAtPageBottom)
			{
				// A section printed at the page bottom is anchored to the bottom edge and clipped to
				// the available height.
				double height = Math.Min(bottom - top, sectionBrick.Height);
				// Example: with 50 units available and a section 80 high, the height becomes 50
				// and the section starts exactly at top. With 100 available, it keeps its 80 and
				// ends at bottom.
				sectionBrick.Bounds = new C1.Interop.Rect(left, bottom - height, right - left, height);
				double y = 0;
				this.PositionBricks(sectionBrick, 0, sectionBrick.SubSections.Count, ref y);
			}
			else
			{
				// bottomIndex becomes the first sub-section printed at the page bottom, or Count
				// if there is none.
				int bottomIndex = 0;
				while (bottomIndex < sectionBrick.SubSections.Count && !sectionBrick.SubSections[bottomIndex].PrintAtPageBottom)
				{
					bottomIndex++;
				}
				if (bottomIndex >= sectionBrick.SubSections.Count)
				{
					sectionBrick.Bounds = new C1.Interop.Rect(left, top, right - left, sectionBrick.Height);
					double y = 0;
					this.PositionBricks(sectionBrick, 0, sectionBrick.SubSections.Count, ref y);
				}
				else
				{
					// The section is stretched to the full span from top to bottom so that the
					// bottom-printed sub-section can be pushed down to the client bottom.
					sectionBrick.Bounds = new C1.Interop.Rect(left, top, right - left, bottom - top);
					double y = 0;
					this.PositionBricks(sectionBrick, 0, bottomIndex, ref y);
					double clientHeight = sectionBrick.ClientHeight;
					// Example: client height 100, sub-sections before bottomIndex total 50, bottom
					// sub-section 15. Since 15 is less than 50, y jumps to 85 and that sub-section
					// fills 85 to 100. If it does not fit in the gap, it follows directly at 50.
					// Any later sub-sections are stacked after it.
					if (FloatComparison.LessThan(sectionBrick.SubSections[bottomIndex].Height, clientHeight - y))
					{
						y = clientHeight - sectionBrick.SubSections[bottomIndex].Height;
					}
					this.PositionBricks(sectionBrick, bottomIndex, sectionBrick.SubSections.Count, ref y);
				}
			}
			column.Bricks.Add(sectionBrick);
			this.TrackRenderFragments(sectionBrick);
			// Placing any section other than a page header or footer marks every entry on
			// GroupStackValue inactive.
			if (sectionBrick.SectionType != SectionTypeEnum.PageFooter && sectionBrick.SectionType != SectionTypeEnum.PageHeader)
			{
				foreach (GroupEntry entry in GroupStackValue)
				{
					entry.IsActive = false;
				}
			}
		}

		/// <summary>
		/// Places a section into the current column cell without splitting it. A new page is
		/// started only when the part that must fit (see ComputeSectionHeight) exceeds the space
		/// down to FooterTop and the page is not already fresh.
		/// </summary>
		private void RenderColumnSection(SectionBrick sectionBrick)
		{
			if (FloatComparison.GreaterThan(this.ComputeSectionHeight(sectionBrick), CurrentPageState.FooterTop - CurrentBottom) && !NewPageFlag)
			{
				this.StartNewPage(false, sectionBrick);
			}
			this.DoPrintSection(sectionBrick.Source);
			sectionBrick.Source.ApplyStyle(sectionBrick);
			// The data scope and bookmark are captured after DoPrintSection and before placement,
			// matching the first-part handling in SplitAndRender.
			DataScopeValue = CurrentDataScope;
			BookmarkIndex = DataHandlerValue.GetBookmark();
			this.PlaceSection(sectionBrick, CurrentPageState.ColumnLayouts[0], CurrentLeft, CurrentBottom, CurrentLeft + CurrentPageState.ColumnWidth, CurrentPageState.FooterTop);
			MaxBottom = Math.Max(MaxBottom, sectionBrick.Bottom);
			// Columns fill left to right. After the last column, the cursor wraps to column 1 and
			// drops to MaxBottom, the lowest bottom in the row. Example: with 3 columns,
			// ColumnIndex 3 resets to 1, while 1 or 2 step right by ColumnWidth.
			if (ColumnIndex >= CurrentPageState.Columns)
			{
				ColumnIndex = 1;
				CurrentBottom = MaxBottom;
				CurrentLeft = CurrentPageState.ColumnLayouts[0].MarginLeft;
				NewPageFlag = false;
				return;
			}
			ColumnIndex++;
			CurrentLeft += CurrentPageState.ColumnWidth;
		}

		/// <summary>
		/// Commits a whole brick or a split-off part between top and bottom. Without column layout
		/// it goes through RenderBrickSplit; otherwise it is placed in the current column cell.
		/// </summary>
		private void CommitSection(SectionBrick sectionBrick, double top, double bottom)
		{
			if (CurrentColumnMode == ColumnLayoutMode.None)
			{
				this.RenderBrickSplit(sectionBrick, top, bottom);
			}
			else
			{
				this.PlaceSection(sectionBrick, CurrentPageState.ColumnLayouts[0], CurrentLeft, top, CurrentLeft + CurrentPageState.ColumnWidth, bottom);
			}
			// NewPageFlag is cleared only when the brick actually reaches below the cursor. A
			// zero-height part leaves a fresh page still counted as fresh.
			if (FloatComparison.GreaterThan(sectionBrick.Bottom, CurrentBottom))
			{
				NewPageFlag = false;
			}
			CurrentBottom = sectionBrick.Bottom;
			MaxBottom = Math.Max(MaxBottom, CurrentBottom);
			if (CurrentColumnMode == ColumnLayoutMode.None)
			{
				LastColumnBottom = CurrentBottom;
			}
		}

		/// <summary>
		/// Loops until the whole brick is committed. Each pass either commits a split-off part and
		/// continues on a new page, starts a new page, disables keep-together, or commits the rest
		/// and returns. The firstPart blocks make DoPrintSection, ApplyStyle and the scope and
		/// bookmark capture happen once, before the first committed part.
		/// </summary>
		private void SplitAndRender(SectionBrick sectionBrick)
		{
			SplitPositionBase splitPosition;
			SplitContext context = new SplitContext(this);
			bool firstPart = true;
			while (true)
			{
				double available = CurrentPageState.FooterTop - CurrentBottom;
				// Explicit breaks are tried only when the first one lies within the available
				// space. Each break up to that space is asked for a split, passing the room left
				// after it. The loop exits with i on the break that produced the split.
				if (HorizontalBreaks.Count > 0 && FloatComparison.LessOrEqual(HorizontalBreaks[0].Position, available))
				{
					int i = 0;
					splitPosition = null;
					for (; i < HorizontalBreaks.Count && FloatComparison.LessOrEqual(HorizontalBreaks[i].Position, available); i++)
					{
						splitPosition = sectionBrick.VFindSplitPosition(new RequestedSplitPosition(HorizontalBreaks[i], available - HorizontalBreaks[i].Position), context);
						if (splitPosition != null)
						{
							break;
						}
					}

					if (splitPosition != null)
					{
						if (firstPart)
						{
							this.DoPrintSection(sectionBrick.Source);
							sectionBrick.Source.ApplyStyle(sectionBrick);
							firstPart = false;
							DataScopeValue = CurrentDataScope;
							BookmarkIndex = DataHandlerValue.GetBookmark();
						}
						// VSplit returns the part before the split position. The remaining part
						// stays in sectionBrick, and its breaks are rebuilt against its new height
						// before the next pass.
						SectionBrick partBefore = (SectionBrick)sectionBrick.VSplit(splitPosition);
						this.CommitSection(partBefore, CurrentBottom, CurrentPageState.FooterTop);
						this.StartNewPage(HorizontalBreaks[i].BreakType == BreakType.Column, sectionBrick);
						HorizontalBreaks.Clear();
						sectionBrick.VBuildBreaks(this, HorizontalBreaks, sectionBrick.Height, 0, 0, sectionBrick.Height);
						HorizontalBreaks.RemoveMinAndMax(sectionBrick.Height);
						continue;
					}

					// No split was accepted and i is one past the last break inside the space. If
					// that break sits exactly at the available height, a fresh page takes the
					// whole brick as is; otherwise a new page is started and the loop retries.
					if (FloatComparison.AlmostEquals(HorizontalBreaks[i - 1].Position, available))
					{
						if (NewPageFlag)
						{
							if (firstPart)
							{
								this.DoPrintSection(sectionBrick.Source);
								sectionBrick.Source.ApplyStyle(sectionBrick);
								firstPart = false;
								DataScopeValue = CurrentDataScope;
								BookmarkIndex = DataHandlerValue.GetBookmark();
							}
							this.CommitSection(sectionBrick, CurrentBottom, CurrentPageState.FooterTop);
							return;
						}
						this.StartNewPage(true, sectionBrick);
						continue;
					}
				}

				// Reached when no break applies or the break attempts above fell through without a
				// split.
				if (sectionBrick.FitsHeight(available))
				{
					if (firstPart)
					{
						this.DoPrintSection(sectionBrick.Source);
						sectionBrick.Source.ApplyStyle(sectionBrick);
						firstPart = false;
						DataScopeValue = CurrentDataScope;
						BookmarkIndex = DataHandlerValue.GetBookmark();
					}
					this.CommitSection(sectionBrick, CurrentBottom, CurrentPageState.FooterTop);
					return;
				}

				// Asks for a split at the available height with no offset.
				splitPosition = sectionBrick.VFindSplitPosition(new RequestedSplitPosition(available, 0), context);
				if (splitPosition != null)
				{
					if (firstPart)
					{
						this.DoPrintSection(sectionBrick.Source);
						sectionBrick.Source.ApplyStyle(sectionBrick);
						firstPart = false;
						DataScopeValue = CurrentDataScope;
						BookmarkIndex = DataHandlerValue.GetBookmark();
					}
					SectionBrick partBefore = (SectionBrick)sectionBrick.VSplit(splitPosition);
					this.CommitSection(partBefore, CurrentBottom, CurrentPageState.FooterTop);
					this.StartNewPage(true, sectionBrick);
					HorizontalBreaks.Clear();
					sectionBrick.VBuildBreaks(this, HorizontalBreaks, sectionBrick.Height, 0, 0, sectionBrick.Height);
					HorizontalBreaks.RemoveMinAndMax(sectionBrick.Height);
				}
				else if (context.HasKeepTogether())
				{
					// Keep-together blocks the split. On a page that is already fresh,
					// keep-together is switched off so the next pass may split. Otherwise the
					// block moves to a new page first.
					if (NewPageFlag)
					{
						context.DisableKeepTogether();
					}
					else
					{
						this.StartNewPage(true, sectionBrick);
					}
				}
				else
				{
					// the section does not fit even on a fresh page; stop splitting to avoid an endless loop
					if (NewPageFlag)
					{
						break;
					}
					this.StartNewPage(true, sectionBrick);
				}
			}

			// Reached only from the break on a fresh page. The whole remaining brick is committed
			// even though it does not fit.
			if (firstPart)
			{
				this.DoPrintSection(sectionBrick.Source);
				sectionBrick.Source.ApplyStyle(sectionBrick);
				firstPart = false;
				DataScopeValue = CurrentDataScope;
				BookmarkIndex = DataHandlerValue.GetBookmark();
			}
			this.CommitSection(sectionBrick, CurrentBottom, CurrentPageState.FooterTop);
		}

		/// <summary>
		/// Handles page and column breaks around one section, then renders it through the column or
		/// split path. A break at the section's end is not applied here; it is stored in
		/// pendingBreakType and acted on when the next section arrives. Every path returns true.
		/// </summary>
		private bool RenderSection(SectionBrick sectionBrick)
		{
			OutlineBuilder.ProcessBrick(sectionBrick);
			// A change of column mode on a multi-column page restarts at column 1 below the lowest
			// placed content.
			if (CurrentPageState.Columns > 1 && CurrentColumnMode != sectionBrick.ColumnMode)
			{
				CurrentBottom = MaxBottom;
				CurrentLeft = CurrentPageState.ColumnLayouts[0].MarginLeft;
				CurrentColumnMode = sectionBrick.ColumnMode;
				ColumnIndex = 1;
			}

			Break break1 = null;
			Break break2 = null;
			// A pending Column break starts a new page only if the current one is not fresh. A
			// pending Page break also does so when the cursor is in column 2 or later of a fresh
			// page.
			if ((pendingBreakType == BreakType.Column && !NewPageFlag)
				|| (pendingBreakType == BreakType.Page && (!NewPageFlag || ColumnIndex > 1)))
			{
				this.StartNewPage(pendingBreakType == BreakType.Column, sectionBrick);
			}
			HorizontalBreaks.Clear();
			sectionBrick.VBuildBreaks(this, HorizontalBreaks, sectionBrick.Height, 0, 0, sectionBrick.Height);
			if (HorizontalBreaks.Count > 0)
			{
				// Only a break marked Before at offset 0 is taken out as a leading break, and only
				// one not marked Before at the full height as a trailing break. All other breaks
				// stay in HorizontalBreaks for SplitAndRender.
				if (FloatComparison.AlmostEquals(HorizontalBreaks[0].Position, 0) && HorizontalBreaks[0].Before)
				{
					break1 = HorizontalBreaks[0];
					HorizontalBreaks.RemoveAt(0);
				}
				if (HorizontalBreaks.Count > 0 && FloatComparison.AlmostEquals(HorizontalBreaks[HorizontalBreaks.Count - 1].Position, sectionBrick.Height)
					&& !HorizontalBreaks[HorizontalBreaks.Count - 1].Before)
				{
					break2 = HorizontalBreaks[HorizontalBreaks.Count - 1];
					HorizontalBreaks.RemoveAt(HorizontalBreaks.Count - 1);
				}
			}
			if (break1 != null)
			{
				if ((break1.BreakType == BreakType.Column && !NewPageFlag)
					|| (break1.BreakType == BreakType.Page
					    && (!NewPageFlag || ColumnIndex > 1)))
				{
					this.StartNewPage(break1.BreakType == BreakType.Column, sectionBrick);
				}
			}

			// Multi-column Col mode places the section unsplit in a column cell; every other case
			// goes through page splitting.
			if (CurrentColumnMode == ColumnLayoutMode.Col && LayoutInfo.Columns > 1)
			{
				this.RenderColumnSection(sectionBrick);
			}
			else
			{
				this.SplitAndRender(sectionBrick);
			}

			if (break2 != null)
			{
				pendingBreakType = break2.BreakType;
			}
			else
			{
				pendingBreakType = BreakType.None;
			}

			this.ArrangeBrick(sectionBrick);
			return true;
		}

		private bool RenderSectionBand(Section section)
		{
			SectionBrick sectionBrick = this.PrepareSection(section);
			if (sectionBrick == null)
			{
				return false;
			}

			return this.RenderSection(sectionBrick);
		}

		/// <summary>
		/// With groups, the position comes from the group tree's first record by bookmark. Without
		/// groups, or with an empty group list, it uses MoveFirst.
		/// </summary>
		private void MoveToFirstRecord()
		{
			if (GroupNodes == null || GroupNodes.Count <= 0)
			{
				DataHandlerValue.MoveFirst();
				return;
			}
			DataHandlerValue.SetBookmark(GroupNodes.GetFirstRecord());
		}

		private void MoveToLastRecord()
		{
			if (GroupNodes == null || GroupNodes.Count <= 0)
			{
				DataHandlerValue.MoveLast();
				return;
			}
			DataHandlerValue.SetBookmark(GroupNodes.GetLastRecord());
		}

		/// <summary>
		/// DataSourceNameValue is used as the data source name. An empty name, a name not found and a
		/// failed open all end with the empty handler and no groups, so rendering can go on. Lookup
		/// and open failures are reported through DoOnError.
		/// </summary>
		private void OpenDataSource(string filter)
		{
			// Without a name, ActiveDataSource stays null, so CloseDataSource has nothing to
			// close.
			if (string.IsNullOrEmpty(DataSourceNameValue))
			{
				ActiveDataSource = null;
				DataHandlerValue = EmptyDataHandler.Instance;
				GroupNodes = null;
				dataScope = new ReportScope(this);
				ReportScriptContextValue.SetDataScope(dataScope);
				this.StartDataSource();
			}
			else
			{
				ActiveDataSource = DataSources.FindByName(DataSourceNameValue);
				if (ActiveDataSource == null)
				{
					DoOnError(new DataAccessException(string.Format(Strings.DataSourceNotFound, DataSourceNameValue)), true);
					DataHandlerValue = EmptyDataHandler.Instance;
					GroupNodes = null;
					dataScope = new ReportScope(this);
					ReportScriptContextValue.SetDataScope(dataScope);
					this.StartDataSource();
				}
				else
				{
					try
					{
						ActiveDataSource.Open(filter);
						DataHandlerValue = ActiveDataSource.DataHandler;
						dataScope = new ReportScope(this);
						ReportScriptContextValue.SetDataScope(dataScope);
						this.StartDataSource();
						if (GroupsList.Count > 0)
						{
							try
							{
								// Grouping runs only when groups are defined. A
								// DataAccessException is rethrown unchanged, and any other error
								// is wrapped with the grouping message. Both then reach the outer
								// catch.
								GroupNodes = DataHandlerValue.Group(GroupsList.GetGroupDescriptions(), ReportScriptContextValue);
							}
							catch (DataAccessException)
							{
								throw;
							}
							catch (Exception ex)
							{
								throw new Exception(string.Format(Strings.DataSourceGroupingError, ex.Message), ex);
							}
						}
					}
					catch (Exception ex)
					{
						// ActiveDataSource stays assigned in this branch, so CloseDataSource still
						// calls Close on it.
						DoOnError(new DataAccessException(string.Format(Strings.DataSourceCanNotOpen, DataSourceNameValue, ex.Message), ex), true);
						DataHandlerValue = EmptyDataHandler.Instance;
						GroupNodes = null;
						dataScope = new ReportScope(this);
						ReportScriptContextValue.SetDataScope(dataScope);
					}
				}
			}
			// Runs after every branch. The report footer's precalculated field values are
			// therefore taken with the handler on its first record, and an empty handler triggers
			// NoReportData.
			this.MoveToFirstRecord();
			SectionsList.Footer.PrecalculateFieldValues();
			if (DataHandlerValue.Empty)
			{
				this.NoReportData();
			}
		}

		private void CloseDataSource()
		{
			if (ActiveDataSource != null)
			{
				ActiveDataSource.Close();
				ActiveDataSource = null;
			}
			// The handler is set to null, not to the empty handler, so nothing may read
			// DataHandlerValue until OpenDataSource runs again.
			DataHandlerValue = null;
			GroupNodes = null;
		}

		private void PushFrame(GroupRenderNode node)
		{
			// Frames form a singly linked stack through outer. PopFrame clears the link so a popped
			// node keeps no reference to the frames below it.
			node.outer = CurrentSectionStateValue;
			CurrentSectionStateValue = node;
		}

		private void PopFrame()
		{
			// Must follow a matching PushFrame. With no frame, CurrentSectionStateValue is null
			// and this line throws.
			GroupRenderNode previous = CurrentSectionStateValue.outer;
			CurrentSectionStateValue.outer = null;
			CurrentSectionStateValue = previous;
		}

		/// <summary>
		/// Resets every data source of this report, then recurses into each subreport reached
		/// through a Field or a SubreportField.
		/// </summary>
		private void ResetDataSources()
		{
			foreach (DataSource dataSource in DataSources)
			{
				dataSource.ResetState();
			}
			foreach (FieldBase fieldBase in FieldsList)
			{
				Field field = fieldBase as Field;
				if (field != null && field.Subreport != null)
				{
					field.Subreport.ResetDataSources();
				}
				else
				{
					SubreportField subreportField = fieldBase as SubreportField;
					if (subreportField != null && subreportField.Subreport != null)
					{
						subreportField.Subreport.ResetDataSources();
					}
				}
			}
		}

		/// <summary>
		/// The measurement context created here is disposed in FinalizeRendering. Parameter
		/// validation throws before any data source is opened. Global scripts are parsed only after
		/// OpenDataSource has set the data scope.
		/// </summary>
		protected virtual void InitializeRendering(IExecutionContext context)
		{
			lock (syncLock)
			{
				CurrentRenderState.Reset();
			}

			CancelValue = false;
			_measureContext = new C1.Document.Util.C1TextMeasurementContext();
			AnchorCounter = 0;

			this.ResetDataSources();

			scriptEngine.Reset();
			ReportScriptContextValue.Reset();

			OutlineBuilder = new global::RenderState();
			OutlineBuilder.Report = this;

			this.DoStartReport();

			List<C1.Document.ParameterValidationError> validationErrors = new List<C1.Document.ParameterValidationError>();
			this.InternalValidateParameters(validationErrors, context);
			if (validationErrors != null && validationErrors.Count > 0)
			{
				throw new System.Exception(Strings.InvalidReportParameters);
			}

			this.SortFields();

			WatermarkValue.RebuildStyle();
			OverlayValue.RebuildStyle();

			foreach (Section section in SectionsList)
			{
				section.BeforeRender();
			}
			foreach (Group group in GroupsList)
			{
				group.DeinitLabel();
			}
			foreach (DataSource dataSource in DataSources)
			{
				dataSource.BeginRender();
			}
			foreach (C1.Document.Parameter p in this.Parameters)
			{
				((TalleRen.ReportParameter)p).NotifyChanged();
			}

			this.OpenDataSource(null);
			this.ScriptContext.ParseGlobalScripts();
			context.LongOperationThrowIfCancelled(0.01);
		}

		/// <summary>
		/// Undoes InitializeRendering in roughly reverse order. Scripts are reset before the data
		/// source is closed, and the measurement context is disposed last.
		/// </summary>
		protected virtual void FinalizeRendering()
		{
			ReportScriptContextValue.Reset();
			scriptEngine.Reset();
			this.CloseDataSource();

			OutlineBuilder = new global::RenderState();
			OutlineBuilder.Report = this;
			WatermarkValue.ClearStyle();
			OverlayValue.ClearStyle();

			foreach (Section section in SectionsList)
			{
				section.AfterRender();
			}
			foreach (Group group in GroupsList)
			{
				group.DeinitLabelState();
			}
			foreach (DataSource dataSource in DataSources)
			{
				dataSource.EndRender();
			}
			foreach (C1.Document.Parameter p in this.Parameters)
			{
				((TalleRen.ReportParameter)p).DeinitValues();
			}

			if (this._measureContext != null)
			{
				this._measureContext.Dispose();
				this._measureContext = null;
			}
		}

		/// <summary>
		/// Page headers and footers are ignored. For other bricks, the current frame records its
		/// first fragment once and its last fragment every time. The last fragment is also copied
		/// to every outer frame, so each group frame spans up to the latest fragment of any nested
		/// group.
		/// </summary>
		private void TrackRenderFragments(SectionBrick sectionBrick)
		{
			if (CurrentSectionStateValue != null)
			{
				if (sectionBrick.SectionType != SectionTypeEnum.PageHeader &&
				   sectionBrick.SectionType != SectionTypeEnum.PageFooter)
				{
					if (CurrentSectionStateValue.firstFragment == null)
					{
						CurrentSectionStateValue.firstFragment = sectionBrick.RenderFragment;
					}
					CurrentSectionStateValue.lastFragment = sectionBrick.RenderFragment;
					GroupRenderNode node = CurrentSectionStateValue.outer;
					while (node != null)
					{
						node.lastFragment = sectionBrick.RenderFragment;
						node = node.outer;
					}
				}
			}
		}

		/// <summary>
		/// Places the brick at its natural height with no splitting or clipping, appends it to the
		/// first column layout, and grows ReportSizeValue to enclose its right and bottom edges.
		/// </summary>
		private void PlaceFixedSection(SectionBrick sectionBrick, double left, double top, double width)
		{
			OutlineBuilder.ProcessBrick(sectionBrick);

			sectionBrick.Bounds = new C1.Interop.Rect(left, top, width, sectionBrick.Height);
			double y = 0;
			this.PositionBricks(sectionBrick, 0, sectionBrick.SubSections.Count, ref y);

			CurrentPageState.ColumnLayouts[0].Bricks.Add(sectionBrick);

			ReportSizeValue.Width = Math.Max(ReportSizeValue.Width, sectionBrick.Right);
			ReportSizeValue.Height = Math.Max(ReportSizeValue.Height, sectionBrick.Bottom);

			this.TrackRenderFragments(sectionBrick);
		}

		private bool PlaceFlowSection(SectionBrick sectionBrick)
		{
			if (CurrentPageState.Columns > 1 && CurrentColumnMode != sectionBrick.ColumnMode)
			{
				CurrentBottom = MaxBottom;
				CurrentLeft = CurrentPageState.ColumnLayouts[0].MarginLeft;
				CurrentColumnMode = sectionBrick.ColumnMode;
				ColumnIndex = 1;
			}

			if (CurrentColumnMode == ColumnLayoutMode.None)
			{
				// Without column layout, the width is the larger of all columns together and the
				// brick's own width. Example: ColumnWidth 200 and 3 columns give 600, unless the
				// brick is wider.
				this.PlaceFixedSection(sectionBrick, CurrentLeft, CurrentBottom, Math.Max(CurrentPageState.ColumnWidth * CurrentPageState.Columns, sectionBrick.Width));
			}
			else
			{
				this.PlaceFixedSection(sectionBrick, CurrentLeft, CurrentBottom, CurrentPageState.ColumnWidth);
			}

			if (CurrentColumnMode == ColumnLayoutMode.Col && LayoutInfo.Columns > 1)
			{
				MaxBottom = Math.Max(MaxBottom, sectionBrick.Bottom);
				if (ColumnIndex >= CurrentPageState.Columns)
				{
					ColumnIndex = 1;
					CurrentBottom = MaxBottom;
					CurrentLeft = CurrentPageState.ColumnLayouts[0].MarginLeft;
					NewPageFlag = false;
				}
				else
				{
					ColumnIndex++;
					CurrentLeft += CurrentPageState.ColumnWidth;
				}
			}
			else
			{
				// Outside multi-column Col mode, MaxBottom is set equal to the new cursor, not to
				// the larger of the two.
				CurrentBottom = sectionBrick.Bottom;
				MaxBottom = CurrentBottom;
				if (CurrentColumnMode == ColumnLayoutMode.None)
				{
					LastColumnBottom = CurrentBottom;
				}
			}

			this.ArrangeBrick(sectionBrick);
			return true;
		}

		/// <summary>
		/// This is the flowing, non-splitting path that RenderReport, RenderGroup and
		/// RenderDetailRecords use. It returns false only when the section is hidden.
		/// </summary>
		private bool RenderSectionOnce(Section section)
		{
			SectionBrick sectionBrick = this.PrepareSection(section);
			if (sectionBrick == null)
			{
				return false;
			}

			this.DoPrintSection(section);
			section.ApplyStyle(sectionBrick);
			return this.PlaceFlowSection(sectionBrick);
		}

		private bool RenderPageHeaderFooter(Section section, HdrFtrEnum xRenderWithFullHdrFtr, bool reportHeaderRendered, bool reportFooterRendered)
		{
			// Layout uses (false, true), unlike PrepareSection's (true, true).
			section.LayoutSection(false, true);
			if (!section.Visible) return false;

			this.DoPrintSection(section);

			if (reportHeaderRendered)
			{
				// The page header or footer is skipped on pages that carry the report header or
				// footer, as LayoutInfo says. DoPrintSection has already run even when the
				// method returns false here.
				if (xRenderWithFullHdrFtr == HdrFtrEnum.NotWithReportHdr || HdrFtrEnum.NotWithReportHdrFtr == xRenderWithFullHdrFtr) return false;
			}
			if (reportFooterRendered)
			{
				if (xRenderWithFullHdrFtr == HdrFtrEnum.NotWithReportFtr || HdrFtrEnum.NotWithReportHdrFtr == xRenderWithFullHdrFtr) return false;
			}

			// A null brick is reported as not rendered.
			SectionBrick sectionBrick = section.CreateBrick();
			if (sectionBrick == null)
			{
				return false;
			}

			section.ApplyStyle(sectionBrick);
			return this.PlaceFlowSection(sectionBrick);
		}

		/// <summary>
		/// Renders one group node recursively. It positions the handler on the node's first record,
		/// pushes a data scope, a frame and an optional outline level, and renders the header. It
		/// then renders either the child groups or the detail records, then the footer, and finally
		/// pops everything in reverse order.
		/// </summary>
		private void RenderGroup(IExecutionContext cancellationContext, GroupCollection groups, int groupLevel, GroupNode currentRecord, bool lastInParent, RecordProgress context)
		{
			Group group = groups[groupLevel];
			group.ResetLabelValue();

			context.Handler.SetBookmark(currentRecord.List.GetFirstRecord());
			GroupDataScope groupScope = new GroupDataScope(group, group.Name, currentRecord, context.Handler);
			ReportScriptContextValue.PushDataScope(groupScope);

			this.PushFrame(new GroupRenderNode() { group = group });
			group.SectionFooter.PrecalculateFieldValues();

			OutlineInfo oi = OutlineInfo.Build(group.OutlineLabel, group.Name, group.OutlineParent);
			if (oi != null)
			{
				OutlineBuilder.BeginOutline(oi, null);
			}

			this.RenderSectionOnce(group.SectionHeader);

			if (groupLevel < groups.Count - 1)
			{
				// The list is expected to hold at least one child node. Only its last child
				// inherits lastInParent.
				GroupNodeList currentRecordList = (GroupNodeList)currentRecord.List;
				for (int i = 0; i < currentRecordList.Count - 1; i++)
				{
					RenderGroup(cancellationContext, groups, groupLevel + 1, currentRecordList[i], false, context);
				}
				RenderGroup(cancellationContext, groups, groupLevel + 1, currentRecordList[currentRecordList.Count - 1], lastInParent, context);
			}
			else
			{
				this.RenderDetailRecords(cancellationContext, groupScope.DataHandler, context);
			}

			// Example: level 0 gives 6, level 1 gives 8. Fields whose section value is at least
			// this mask, or whose section is Detail, get OnBeforeBuild.
			int levelMask = groupLevel * 2 + 6;
			foreach (FieldBase field in FieldsList)
			{
				if ((int)field.Section >= levelMask || field.Section == SectionTypeEnum.Detail)
				{
					field.OnBeforeBuild();
				}
			}
			// The footer is rendered with the handler on the group's last record.
			groupScope.DataHandler.MoveLast();

			this.RenderSectionOnce(group.SectionFooter);

			if (oi != null)
			{
				OutlineBuilder.EndOutline();
			}
			this.PopFrame();
			ReportScriptContextValue.PopDataScope();
		}

		/// <summary>
		/// Renders the detail section for each record of the specified data handler.
		/// </summary>
		/// <param name="cancellationContext">Operation cancellation support.</param>
		/// <param name="dataHandler">The Data handler that corresponds the group node.</param>
		/// <param name="context">The record progress state.</param>
		private void RenderDetailRecords(IExecutionContext cancellationContext, DataHandler dataHandler, RecordProgress context)
		{
			int recordCnt = 0;
			int recordPerPage = RecordsPerPage;
			Section detailSection = this.SectionsList.Detail;
			dataHandler.MoveFirst();
			// Rendering continues past EOF until RecordsPerPage details have been produced.
			// Example: 3 records with RecordsPerPage 5 give 5 detail renders, the last two at EOF.
			// With RecordsPerPage zero or less, rendering stops at EOF.
			while ((!dataHandler.EOF()) || (recordCnt < recordPerPage))
			{
				this.RenderSectionOnce(detailSection);
				recordCnt++;

				context.RecordsDone++;
				// Progress is reported only while RecordsDone is within RecordCount. Padding
				// records past the count send no value, which would be above 0.9.
				if (context.RecordsDone <= context.RecordCount)
				{
					// Example: RecordCount 200 and RecordsDone 50 report 0.1 + 0.8 × 0.25 = 0.3. A
					// RecordCount of 0 fails the check above, so no division by zero occurs.
					cancellationContext.LongOperationThrowIfCancelled(0.1 + 0.8 * context.RecordsDone / context.RecordCount);
				}

				dataHandler.MoveNext();
			}
		}

		/// <summary>
		/// Builds page index 0 from the first column's bricks. The page and its render section are
		/// created on the first call and reused afterwards. Page size is the report extent, with
		/// the width at least the column page width.
		/// </summary>
		private void BuildRenderPage()
		{
			lock (syncLock)
			{
				ColumnLayoutState column = CurrentPageState.ColumnLayouts[0];
				C1Page page;
				RenderSection renderSection;
				RenderSectionFragment sectionFragment;
				if (CurrentRenderState.Pages.Count <= 0)
				{
					page = new C1Page(RenderDocument);
					page.Owner = this;
					page.PageIndex = 0;
					page.X = 0;
					page.Y = 0;
					page.PageNo = column.PageNo;
					page.PageCount = column.PageCount;
					page.Margins = new C1.Interop.Thickness(0, 0, 0, 0);
					renderSection = new RenderSection();
					CurrentRenderState.Document.Body.Sections.Add(renderSection);
					sectionFragment = new RenderSectionFragment(renderSection);
					page.Fragments.Add(sectionFragment);
				}
				else
				{
					page = CurrentRenderState.Pages[0];
					renderSection = CurrentRenderState.Document.Body.Sections[0];
					sectionFragment = (RenderSectionFragment)page.Fragments[0];
				}
				page.FullWidth = Math.Max(ReportSizeValue.Width, CurrentColumn.PageWidth);
				page.FullHeight = ReportSizeValue.Height;
				sectionFragment.Bounds = new C1.Interop.Rect(0, 0, page.FullWidth, page.FullHeight);
				foreach (SectionBrick sectionBrick in column.Bricks)
				{
					// Only bricks whose render object has no owner are attached. Page header and
					// footer objects go into the default page layout; all others become children
					// of the render section.
					if (sectionBrick.RenderObject.Owner == null)
					{
						if (sectionBrick.SectionType == SectionTypeEnum.PageHeader)
						{
							renderSection.PageLayouts.Default.PageHeader = sectionBrick.RenderObject;
						}
						else if (sectionBrick.SectionType == SectionTypeEnum.PageFooter)
						{
							renderSection.PageLayouts.Default.PageFooter = sectionBrick.RenderObject;
						}
						else
						{
							renderSection.ChildObjects.Add(sectionBrick.RenderObject);
						}
					}
					sectionFragment.ChildFragments.Add(sectionBrick.RenderFragment);
				}
				RenderFragment watermarkFragment = WatermarkValue.RenderWatermark(page, "Watermark");
				if (watermarkFragment != null)
				{
					renderSection.PageLayouts.Default.Watermark = watermarkFragment.RenderObject;
				}
				CurrentRenderState.Pages.Add(page);
			}
			// Page count is announced outside the lock and only once pages are loaded.
			if (IsPagesLoaded)
			{
				base.PageCount = 1;
				base.FirePageCountChanged();
				OnPagesLoaded(0, 1);
			}
		}

		/// <summary>
		/// The state set up in the try block is cleared in finally, so FinalizeRendering and
		/// DoEndReport also run after a cancellation or exception.
		/// </summary>
		private void RenderReport(IExecutionContext context)
		{
			try
			{
				DeferredActions = new List<DeferredAction>();
				InitializeRendering(context);
				ReportSizeValue = C1.Document.Utils.ZeroSize;
				CurrentPageState = new PageLayoutState();
				CurrentPageState.PageY = 0;
				CurrentPageState.ResetPageLayout(LayoutInfo);
				CurrentColumn = new ColumnLayoutState();
				CurrentColumn.PageX = 0;
				CurrentColumn.PageNo = 1;
				CurrentColumn.PageCount = PageCounter;
				CurrentColumn.ResetColumnLayout(LayoutInfo);
				CurrentPageState.ColumnLayouts.Add(CurrentColumn);
				CurrentBottom = CurrentPageState.BodyTop;
				LastColumnBottom = CurrentBottom;
				MaxBottom = CurrentPageState.BodyTop;
				CurrentLeft = CurrentColumn.MarginLeft;
				ColumnIndex = 1;
				this.DoStartPage();
				// Layout and cursor are reset again after DoStartPage, so the body starts from
				// values computed after that call.
				CurrentPageState.ResetPageLayout(LayoutInfo);
				CurrentColumn.ResetColumnLayout(LayoutInfo);
				CurrentBottom = CurrentPageState.BodyTop;
				MaxBottom = CurrentPageState.BodyTop;
				CurrentLeft = CurrentColumn.MarginLeft;
				this.MoveToFirstRecord();

				bool reportFooterRendered = false;
				bool reportHeaderRendered = this.RenderSectionOnce(SectionsList.Header);
				context.LongOperationThrowIfCancelled(0.05);
				// The report header's result decides whether the page header is skipped. The page
				// footer is rendered last so that it knows whether the report footer was rendered.
				this.RenderPageHeaderFooter(SectionsList.PageHeader, LayoutInfo.PageHeader, reportHeaderRendered, reportFooterRendered);
				context.LongOperationThrowIfCancelled(0.1);
				if (DataHandlerValue == EmptyDataHandler.Instance)
				{
					// With the empty handler, the detail section is rendered once without any
					// record.
					this.RenderSectionOnce(SectionsList.Detail);
				}
				else
				{
					RecordProgress state = new RecordProgress() { RecordCount = DataHandlerValue.Count, Handler = DataHandlerValue };
					if (GroupNodes != null)
					{
						for (int i = 0; i < GroupNodes.Count - 1; i++)
						{
							this.RenderGroup(context, GroupsList, 0, GroupNodes[i], false, state);
						}
						// Only the last top-level group gets lastInParent set to true.
						this.RenderGroup(context, GroupsList, 0, GroupNodes[GroupNodes.Count - 1], true, state);
					}
					else
					{
						this.RenderDetailRecords(context, DataHandlerValue, state);
					}
				}
				this.MoveToLastRecord();
				reportFooterRendered = this.RenderSectionOnce(SectionsList.Footer);
				this.RenderPageHeaderFooter(SectionsList.PageFooter, LayoutInfo.PageFooter, reportHeaderRendered, reportFooterRendered);
				this.BuildRenderPage();
				OnEndPage(1);
				// Deferred actions run after the page has been built.
				foreach (DeferredAction action in DeferredActions)
				{
					action.Execute(this);
				}
				RenderDocument.DocumentInfo = ReportInfoValue.ToDocumentInfo();
			}
			finally
			{
				this.DoEndReport();
				FinalizeRendering();
				CurrentPageState = null;
				CurrentColumn = null;
				CurrentSectionStateValue = null;
				DeferredActions = null;
				DefaultStyle = null;
				DefaultChildStyle = null;
				DefaultAltStyle = null;
			}
		}

		/// <summary>
		/// Returns false if the visible entries' heights together exceed the space down to
		/// FooterTop. Also false if a visible entry that has a visible entry after it prints at the
		/// bottom, or if the last visible entry has AnyPrintAtBottom without
		/// SubSectionPrintAtBottom. Example: available 100 and visible heights 40 and 70 sum to
		/// 110, so false. An empty list gives true.
		/// </summary>
		private bool CanFitKeepTogether(List<PageSectionState.SectionRenderInfo> entries)
		{
			double height = 0;
			double available = CurrentPageState.FooterTop - CurrentBottom;
			int i = 0;
			while (i < entries.Count)
			{
				PageSectionState.SectionRenderInfo entry = entries[i];
				if (!entry.Visible)
				{
					i++;
					continue;
				}
				height += entry.Height;
				if (FloatComparison.GreaterThan(height, available))
				{
					return false;
				}
				i++;
				while (i < entries.Count && !entries[i].Visible)
				{
					i++;
				}
				if (i >= entries.Count)
				{
					if (entry.AnyPrintAtBottom && !entry.SubSectionPrintAtBottom)
					{
						return false;
					}
				}
				else if (entry.PrintAtBottom || entry.AnyPrintAtBottom)
				{
					return false;
				}
			}
			return true;
		}

		private XmlNodeList LoadReportXml(XmlDocumentWrapperBase xmlDoc)
		{
			// The path is relative to the document node, so only Report elements under a root
			// Reports element are found. All of them are returned, including unnamed ones.
			XmlNodeList nodeReports = xmlDoc.Document.SelectNodes("Reports/Report");
			foreach (XmlNode nodeReport in nodeReports)
			{
				// Reports without a Name element are left out of CachedReportDefinitions. A later
				// report with the same name overwrites the earlier one.
				XmlNode nodeReportName = nodeReport.SelectSingleNode("Name");
				string reportName = nodeReportName?.InnerText;
				if (reportName != null)
					CachedReportDefinitions[reportName] = nodeReport.OuterXml;
			}
			return nodeReports;
		}

		/// <summary>
		/// Replays buffered sections through RenderSectionBand, the splitting path. Before each one
		/// it restores the entry's data scope, handler bookmark, frame, group depth (capped at the
		/// stack count) and recorded field values. Kind is then reset to Undefined, so later
		/// sections render directly again.
		/// </summary>
		private void FlushKeepTogetherBuffer(PageSectionState state)
		{
			// This bookmark is taken before the replay and set again afterwards, on the handler of
			// the data scope current at that point.
			int bookmark = ReportScriptContextValue.DataScope.DataHandler.GetBookmark();
			foreach (var rd in state.Entries)
			{
				ReportScriptContextValue.SetDataScope(rd.Scope);
				rd.Handler.SetBookmark(rd.Bookmark);
				CurrentSectionStateValue = rd.Context;
				GroupStackValue.Depth = Math.Min(rd.GroupDepth, GroupStackValue.Count);
				if (rd.FieldValues != null)
				{
					foreach (Tuple<FieldBase, object> recordedValue in rd.FieldValues)
					{
						recordedValue.Item1.SetRenderData(recordedValue.Item2);
					}
				}
				this.RenderSectionBand(rd.Section);
			}
			state.Entries.Clear();
			state.Kind = SectionTypeEnum.Undefined;
			ReportScriptContextValue.DataScope.DataHandler.SetBookmark(bookmark);
		}

		/// <summary>
		/// Outside a keep-together unit, the section renders at once and its result is returned.
		/// Inside one, the section's non-null field render data is snapshotted, the section is
		/// buffered, and false is returned whether or not the buffer is flushed.
		/// </summary>
		private bool BufferSection(Section section, PageSectionState state, DataHandler handler)
		{
			if (state.Kind == SectionTypeEnum.Undefined)
			{
				return this.RenderSectionBand(section);
			}
			List<Tuple<FieldBase, object>> fieldValues = null;
			foreach (FieldBase field in section.Fields)
			{
				object value = field.GetRenderData();
				if (value != null)
				{
					if (fieldValues == null)
					{
						fieldValues = new List<Tuple<FieldBase, object>>();
					}
					fieldValues.Add(new Tuple<FieldBase, object>(field, value));
				}
			}
			section.LayoutSection(false, true);
			state.Entries.Add(new PageSectionState.SectionRenderInfo(this, handler, section, fieldValues));
			// While everything still fits, the buffer is flushed only when a section of the
			// awaited Kind arrives. Otherwise it keeps waiting.
			if (this.CanFitKeepTogether(state.Entries))
			{
				if (section.Type == state.Kind)
				{
					this.FlushKeepTogetherBuffer(state);
				}
			}
			else
			{
				// The buffer no longer fits, so a new page is started with the group depth of the
				// first buffered entry, the depth is restored, and the whole buffer is replayed on
				// the new page.
				int depth = GroupStackValue.Depth;
				GroupStackValue.Depth = state.Entries[0].GroupDepth;
				this.StartNewPage(true, null);
				GroupStackValue.Depth = depth;
				this.FlushKeepTogetherBuffer(state);
			}
			return false;
		}

		/// <summary>
		/// A footer that is visible and repeating is measured against the group's last record, and
		/// its height is reserved. A multi-column footer with column layout lowers only FooterTop
		/// (Kind Footer); otherwise both BodyBottom and FooterTop are lowered (Kind Detail). A
		/// footer that is not repeated, or a multi-column column-layout footer when the layout is
		/// not Down, gets no reservation and keeps the default Kind.
		/// </summary>
		private GroupEntry CreateGroupFooterState(Group group, DataScope scope)
		{
			GroupEntry entry = new GroupEntry() { Group = group, ItemScope = scope, IsActive = true };
			Section footer = group.SectionFooter;
			if (!footer.Visible || !footer.Repeat)
			{
				return entry;
			}
			if (CurrentPageState.Columns > 1 && footer.UseColumnLayout && this.Layout.ColumnLayout != ColumnLayoutEnum.Down)
			{
				return entry;
			}
			using (new DataScopeGuard(ReportScriptContextValue, scope))
			{
				scope.DataHandler.MoveLast();
				footer.LayoutSection(false, true);
				entry.FooterHeight = footer.RenderHeight;
			}
			if (CurrentPageState.Columns > 1 && footer.UseColumnLayout)
			{
				entry.Kind = GroupKind.Footer;
				CurrentPageState.FooterTop -= entry.FooterHeight;
			}
			else
			{
				entry.Kind = GroupKind.Detail;
				CurrentPageState.BodyBottom -= entry.FooterHeight;
				CurrentPageState.FooterTop -= entry.FooterHeight;
			}
			return entry;
		}

		private bool RenderGroupBuffered(IExecutionContext cancellationContext, GroupCollection groups, int groupLevel, GroupNode currentRecord, bool lastInParent, PageSectionState state)
		{
			Group group = groups[groupLevel];
			group.ResetLabelValue();
			// Keep-together is set up only when no break is pending. KeepWholeGroup waits for this
			// group's footer type, but only on a non-fresh page and when no outer unit other than
			// a detail one is open. KeepFirstDetail waits for the next detail.
			if (pendingBreakType == BreakType.None)
			{
				KeepTogetherEnum keepTogether = group.KeepTogether;
				if (keepTogether == KeepTogetherEnum.KeepWholeGroup)
				{
					if (!NewPageFlag && (state.Kind == SectionTypeEnum.Detail || state.Kind == SectionTypeEnum.Undefined))
					{
						state.Kind = group.SectionFooter.Type;
					}
				}
				else if (keepTogether == KeepTogetherEnum.KeepFirstDetail && !NewPageFlag)
				{
					state.Kind = SectionTypeEnum.Detail;
				}
			}

			state.Handler.SetBookmark(currentRecord.List.GetFirstRecord());
			GroupDataScope groupScope = new GroupDataScope(group, group.Name, currentRecord, state.Handler);
			ReportScriptContextValue.PushDataScope(groupScope);

			this.PushFrame(new GroupRenderNode() { group = group });
			group.SectionFooter.PrecalculateFieldValues();

			OutlineInfo oi = OutlineInfo.Build(group.OutlineLabel, group.Name, group.OutlineParent);
			if (oi != null)
			{
				OutlineBuilder.BeginOutline(oi, null);
			}

			GroupEntry entry = this.CreateGroupFooterState(group, groupScope);
			GroupStackValue.Add(entry);
			bool wasNewPage = NewPageFlag;
			// A header rendered directly on a fresh page that repeats keeps the page counted as
			// fresh, restoring the flag that CommitSection may have cleared.
			if (this.BufferSection(group.SectionHeader, state, state.Handler) && group.SectionHeader.Repeat && wasNewPage)
			{
				NewPageFlag = true;
			}
			GroupStackValue.Depth++;

			bool padded;
			if (groupLevel < groups.Count - 1)
			{
				padded = false;
				GroupNodeList currentRecordList = (GroupNodeList)currentRecord.List;
				for (int i = 0; i < currentRecordList.Count - 1; i++)
				{
					padded |= this.RenderGroupBuffered(cancellationContext, groups, groupLevel + 1, currentRecordList[i], false, state);
				}
				padded |= this.RenderGroupBuffered(cancellationContext, groups, groupLevel + 1, currentRecordList[currentRecordList.Count - 1], lastInParent, state);
			}
			else
			{
				padded = this.RenderDetailBuffered(cancellationContext, groupScope.DataHandler, state);
			}

			int levelMask = groupLevel * 2 + 6;
			foreach (FieldBase field in FieldsList)
			{
				if ((int)field.Section >= levelMask || field.Section == SectionTypeEnum.Detail)
				{
					field.OnBeforeBuild();
				}
			}

			// The reservation made in CreateGroupFooterState is given back before the footer is
			// buffered, so the footer can use that space.
			if (entry.Kind == GroupKind.Detail)
			{
				CurrentPageState.FooterTop += entry.FooterHeight;
				CurrentPageState.BodyBottom += entry.FooterHeight;
			}
			else if (entry.Kind == GroupKind.Footer)
			{
				CurrentPageState.FooterTop += entry.FooterHeight;
			}
			groupScope.DataHandler.MoveLast();
			this.BufferSection(group.SectionFooter, state, state.Handler);
			GroupStackValue.RemoveAt(GroupStackValue.Count - 1);
			GroupStackValue.Depth--;
			if (oi != null)
			{
				OutlineBuilder.EndOutline();
			}
			this.PopFrame();
			ReportScriptContextValue.PopDataScope();
			// A padded top-level group that is not the last one ends its page.
			if (padded && !lastInParent && groupLevel <= 0)
			{
				this.StartNewPage(true, null);
			}
			return padded;
		}

		/// <summary>
		/// Unlike RenderDetailRecords, it stops at EOF, starts a new page after every
		/// RecordsPerPage records, and then pads. Example: RecordsPerPage 4 and 10 records break
		/// before the 5th and the 9th, then add 2 padding details and return true. With 8 records
		/// it returns false, and with 0 records it pads 4 and returns true.
		/// </summary>
		private bool RenderDetailBuffered(IExecutionContext cancellationContext, DataHandler dataHandler, PageSectionState state)
		{
			int recordCnt = 0;
			int recordPerPage = RecordsPerPage;
			Section detailSection = this.SectionsList.Detail;
			dataHandler.MoveFirst();
			while (!dataHandler.EOF())
			{
				if (recordPerPage > 0 && recordCnt == recordPerPage)
				{
					using (new BookmarkHolder(dataHandler))
					{
						this.StartNewPage(true, null);
						recordCnt = 0;
					}
				}
				this.BufferSection(detailSection, state, dataHandler);
				recordCnt++;
				state.RecordsDone++;
				cancellationContext.LongOperationThrowIfCancelled(0.1 + 0.8 * state.RecordsDone / state.RecordCount);
				dataHandler.MoveNext();
				// Handlers of enclosing group scopes that differ from this one are advanced
				// together with it.
				foreach (GroupEntry entry in GroupStackValue)
				{
					if (entry.ItemScope.DataHandler != dataHandler)
					{
						entry.ItemScope.DataHandler.MoveNext();
					}
				}
			}
			if (recordPerPage > 0 && recordCnt < recordPerPage)
			{
				for (int i = recordCnt; i < recordPerPage; i++)
				{
					this.BufferSection(detailSection, state, dataHandler);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Skips label positions only for Labels layout with more than one column and a positive
		/// offset. Example: offset 7 with 3 columns gives 2 rows down, ColumnIndex 2 and a shift of
		/// one Layout.Width. NewPageFlag stays true only when the offset is less than the column
		/// count.
		/// </summary>
		private void ApplyLabelOffset()
		{
			if (LabelOffset <= 0 || this.Layout.ColumnLayout != ColumnLayoutEnum.Labels || this.Layout.Columns <= 1)
			{
				return;
			}
			int rows = LabelOffset / this.Layout.Columns;
			ColumnIndex = LabelOffset % this.Layout.Columns + 1;
			CurrentBottom += Sections.Detail.Height * rows;
			CurrentLeft += this.Layout.Width * (ColumnIndex - 1);
			NewPageFlag = rows <= 0;
			CurrentColumnMode = ColumnLayoutMode.Col;
		}
	}
}

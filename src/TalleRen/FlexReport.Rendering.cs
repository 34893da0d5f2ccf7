/*
 * Turns the report definition into rendered output, either as paged banded output or, for a nested
 * report, as bricks appended to a parent's brick host. InternalGenerate picks a DocumentHolder
 * under syncLock and calls RenderBanded. RenderBanded lays out the report header, page header,
 * groups or detail records and footer, then runs the queued DeferredActions.
 * InternalRenderSubreport follows the same header, groups-or-detail, footer order through
 * RenderColl, RenderGroup and RenderData, which share one RenderState tracking brick depth, queued
 * column bricks and keep-together entries. Script hooks and events fire through the Do* methods,
 * errors and script-object lookups travel up the ParentReport chain, and parameter validation
 * builds display text and errors before data is opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TalleRen.ScriptEngine;
using System.Linq;
using C1.Document;
using C1.Util.Licensing;
using TalleRen.Rendering;

namespace TalleRen {
	public partial class FlexReport : C1.Document.C1DocumentSource, C1.Document.Serialization.IC1Serializable, GroupOrSection {

		/// <summary>
		/// Runs a full paged render. Each call builds fresh break, group-stack and deferred-action
		/// state, and the finally block clears it again, so the fields set here only hold
		/// meaningful values while this method is on the stack.
		/// </summary>
		private void RenderBanded(IExecutionContext context) {
			try {
				// Actions queued through AddDeferredAction during rendering collect here and run
				// only after all pages are added, or in the FlexReportSourceException handler.
				DeferredActions = new List<DeferredAction>();

				InitializeRendering(context);

				HorizontalBreaks = new Breaks();
				VerticalBreaks = new Breaks();
				GroupStackValue = new GroupEntryList();
				IsRenderingReportHeader = true;

				// The footer section is laid out while positioned on the last record, then the
				// cursor goes back to the first record before the first page is started.
				MoveToLastRecord();

				SectionsList.Footer.LayoutSection(false, true);
				MoveToFirstRecord();
				StartNewPage(false, null);
				CurrentColumnMode = ColumnLayoutMode.None;

				bool headerResult = RenderSectionBand(SectionsList.Header);
				// A break requested while the report header rendered is applied here: a Column
				// break starts a new column, any other kind starts a new page, and the request is
				// cleared so it is not applied twice.
				if (pendingBreakType != BreakType.None) {
					StartNewPage(pendingBreakType == BreakType.Column, null);
					pendingBreakType = BreakType.None;
				}
				IsRenderingReportHeader = false;

				bool pageHeaderFits = true;
				// The page header goes on the first page when the report-header band call returned
				// false, or when the layout asks for it on all pages or on all pages except the
				// report-footer page.
				if (!headerResult || LayoutInfo.PageHeader == HdrFtrEnum.AllPages || LayoutInfo.PageHeader == HdrFtrEnum.NotWithReportFtr) {
					double maxHeight = 0d;
					// The header is laid out once per column layout, but only the first column
					// checks the fit. With FooterTop 700, CurrentBottom 650 and a 60-high header,
					// 50 is less than 60, so nothing is placed and the loop stops.
					for (int i = 0; i < CurrentPageState.ColumnLayouts.Count; i++) {
						CurrentColumn = CurrentPageState.ColumnLayouts[i];
						SectionsList.PageHeader.LayoutSection(false, true);
						if (SectionsList.PageHeader.Visible) {
							double height = SectionsList.PageHeader.RenderHeight;
							if (i == 0 && FloatComparison.LessThan(CurrentPageState.FooterTop - CurrentBottom, height)) {
								pageHeaderFits = false;
								break;
							}
							// With horizontal splitting the header spans to the page's right
							// margin; otherwise it spans ColumnWidth times Columns from the left
							// margin.
							if (this.BehaviorOptions.AllowHorizontalSplitting) {
								RenderSectionAt(SectionsList.PageHeader, CurrentColumn.MarginLeft, CurrentBottom, CurrentColumn.PageWidth - CurrentColumn.MarginRight, CurrentBottom + height);
							} else {
								RenderSectionAt(SectionsList.PageHeader, CurrentColumn.MarginLeft, CurrentBottom, CurrentColumn.MarginLeft + CurrentPageState.ColumnWidth * CurrentPageState.Columns, CurrentBottom + height);
							}
							maxHeight = Math.Max(maxHeight, height);
						}
					}
					// Body positions advance by the tallest visible header across all columns, so
					// every column starts its body at the same offset.
					if (pageHeaderFits) {
						CurrentBottom += maxHeight;
						LastColumnBottom = CurrentBottom;
						MaxBottom = CurrentBottom;
						CurrentPageState.BodyTop += maxHeight;
					}
				}

				// Reports 10% progress and throws if the operation has been cancelled.
				IExecutionContextExt.LongOperationThrowIfCancelled(context, 0.1);
				CurrentColumn = CurrentPageState.ColumnLayouts[0];
				// NewPageFlag is left false when the page header did not fit.
				NewPageFlag = pageHeaderFits;
				// render Details
				if (DataHandlerValue == EmptyDataHandler.Instance) {
					// Without a data source the Detail band renders once, with no record loop.
					RenderSectionBand(SectionsList.Detail);
				} else {
					PageSectionState di = new PageSectionState { RecordCount = DataHandlerValue.Count, Handler = DataHandlerValue };
					if (GroupNodes != null) {
						// Every top-level group node except the last is rendered with lastGroup
						// false, and the final one gets true. The same PageSectionState carries
						// the record count and handler through all of them.
						for (int i = 0; i < GroupNodes.Count - 1; i++) {
							RenderGroupBuffered(context, GroupsList, 0, GroupNodes[i], false, di);
						}
						RenderGroupBuffered(context, GroupsList, 0, GroupNodes[GroupNodes.Count - 1], true, di);
					} else {
						// Without groups, the label offset is applied before the flat detail
						// records are rendered.
						ApplyLabelOffset();
						RenderDetailBuffered(context, DataHandlerValue, di);
					}
				}
				// The footer is rendered while the data cursor sits on the last record.
				MoveToLastRecord();
				// Render Footer
				if (!SectionsList.Footer.Repeat) {
					IsRenderingReportFooter = true;
					RenderSectionBand(SectionsList.Footer);
					IsRenderingReportFooter = false;
				}

				// Page footers are closed at the final CurrentBottom, then the pages are added and
				// EndPage receives the page number of the last column layout.
				RenderPageFooters(CurrentBottom);

				AddPagesToDocument(CurrentPageState);

				OnEndPage(CurrentPageState.ColumnLayouts[CurrentPageState.ColumnLayouts.Count - 1].PageNo);

				// Deferred actions run after the document holds every page added above.
				foreach (DeferredAction intr in DeferredActions) {
					intr.Execute(this);
				}

				RenderDocument.DocumentInfo = ReportInfoValue.ToDocumentInfo();
			} catch (FlexReportSourceException) {
				foreach (DeferredAction intr in DeferredActions) {
					intr.Execute(this);
				}
			} finally {
				// The end-of-report event and OnClose script run even after a failure, then every
				// per-render field is reset to null or its starting value.
				DoEndReport();

				FinalizeRendering();
				pendingBreakType = BreakType.None;
				DataScopeValue = null;
				BookmarkIndex = -1;
				CurrentPageState = null;
				CurrentColumn = null;
				HorizontalBreaks = null;
				VerticalBreaks = null;
				GroupStackValue = null;
				DeferredActions = null;
				CurrentSectionStateValue = null;
				DefaultStyle = null;
				DefaultChildStyle = null;
				DefaultAltStyle = null;
			}
		}

		/// <summary>
		/// Prints one section into the page builder and updates the RenderState. Depth counts the
		/// bricks and flushed column rows added so far, and keep-together entries are matched
		/// against this section's type.
		/// </summary>
		private SectionBrick RenderColl(Section sect, RenderState detail) {
			// A null brick skips printing and the depth updates, but the entry loop below still
			// runs, so an entry whose Kind matches this section type is still closed.
			SectionBrick bandsRender = PrepareSection(sect);
			if (bandsRender != null) {
				DoPrintSection(sect);
				sect.ApplyStyle(bandsRender);
				// With several columns, bricks owned by ColumnLayoutMode.Col are queued until a full row
				// exists. With 3 columns, the third brick flushes the row as one group brick, and
				// Depth grows by 1 for that row.
				if (Layout.Columns > 1 && bandsRender.ColumnMode == ColumnLayoutMode.Col) {
					detail.Bricks.Add(bandsRender);
					if (detail.Bricks.Count >= Layout.Columns) {
						PageBuilderValue.SubreportAddBrickChild(SectionGroupBrick.Create(detail.Bricks, Layout.Width));
						detail.Depth++;
						detail.Bricks = new TalleRen.Rendering.BrickCollection<SectionBrick>();
					}
				} else {
					if (detail.Bricks.Count > 0) {
						PageBuilderValue.SubreportAddBrickChild(SectionGroupBrick.Create(detail.Bricks, Layout.Width));
						detail.Depth++;
						detail.Bricks = new TalleRen.Rendering.BrickCollection<SectionBrick>();
					}
					PageBuilderValue.SubreportAddBrickChild(bandsRender);
					detail.Depth++;
				}
				// Every node from CurrentNode to the end of the chain receives the new depth.
				for (RenderState.RenderStateNode curr = detail.CurrentNode; curr != null; curr = curr.Next) {
					curr.Level = detail.Depth;
				}
			}
			// Walks backwards so RemoveAt(i) never shifts an entry not yet visited. An entry whose
			// Kind matches this section is closed, and its brick's KeepTogetherCount becomes the
			// depth distance from that brick. Any other open entry without a brick takes this brick
			// as its anchor.
			for (int i = detail.Entries.Count - 1; i >= 0; i--) {
				RenderState.SectionEntry cnt = detail.Entries[i];
				if (sect.Type == cnt.Kind) {
					// Example: an entry anchored when Depth became 3 and closed when this section
					// brings Depth to 7 gets KeepTogetherCount 4.
					if (cnt.Brick != null)
						cnt.Brick.KeepTogetherCount = detail.Depth - cnt.Index;
					detail.Entries.RemoveAt(i);
				} else if (cnt.Brick == null && bandsRender != null) {
					cnt.Brick = bandsRender;
					cnt.Index = detail.Depth;
				}
			}
			if (bandsRender != null) {
				// The current group frame records its first and last fragments only when its group
				// belongs to this report, not to a nested one.
				GroupRenderNode layoutScope = CurrentSectionState;
				if (layoutScope != null && layoutScope.group.ParentReport == this) {
					if (layoutScope.firstFragment == null)
						layoutScope.firstFragment = bandsRender.RenderFragment;
					layoutScope.lastFragment = bandsRender.RenderFragment;
				}
			}

			return bandsRender;
		}

		/// <summary>
		/// Renders one group node recursively: header, then either child group nodes at level igrp
		/// + 1 or the node's records, then footer. Push and pop steps come in matching pairs, so
		/// the data scope, frame and RenderState level all unwind together.
		/// </summary>
		private void RenderGroup(IExecutionContext context, GroupCollection gcurr, int igrp, GroupNode grNode, bool lastGroup, RenderState detail) {
			Group go = gcurr[igrp];
			go.ResetLabelValue();
			// KeepWholeGroup opens an entry that this group's footer type closes; KeepFirstDetail
			// opens one that the next Detail section closes. Other settings open none.
			switch (go.KeepTogether) {
				case KeepTogetherEnum.KeepWholeGroup:
					detail.Entries.Add(new RenderState.SectionEntry { Kind = go.SectionFooter.Type });
					break;
				case KeepTogetherEnum.KeepFirstDetail:
					detail.Entries.Add(new RenderState.SectionEntry { Kind = SectionTypeEnum.Detail });
					break;
			}
			// The handler is positioned on the group's first record before the scope is pushed, so
			// the header is evaluated against that record.
			detail.Handler.SetBookmark(grNode.List.GetFirstRecord());
			GroupDataScope dataScope = new GroupDataScope(go, go.Name, grNode, detail.Handler);
			ReportScriptContextValue.PushDataScope(dataScope);
			PushFrame(new GroupRenderNode { group = go });
			detail.Push();
			// Footer field values are precalculated before the header and body render.
			go.SectionFooter.PrecalculateFieldValues();
			TalleRen.Rendering.OutlineInfo oInfo = TalleRen.Rendering.OutlineInfo.Build(
				go.OutlineLabel, go.Name, go.OutlineParent);
			// An outline item is opened only when Build returns non-null, and is closed at the end
			// only in that same case.
			if (oInfo != null) {
				PageBuilder.SubreportAddOutlineItem(oInfo);
			}
			SectionBrick headerRow = RenderColl(go.SectionHeader, detail);
			// Intermediate levels recurse into child nodes, which requires grNode.List to be a
			// GroupNodeList there; the last level renders records.
			if (igrp + 1 < gcurr.Count) {
				GroupNodeList lChilds = (GroupNodeList)grNode.List;
				for (int i = 0; i < lChilds.Count; i++) {
					RenderGroup(context, gcurr, igrp + 1, lChilds[i], false, detail);
				}
			} else {
				RenderData(context, dataScope.DataHandler, detail);
			}
			// sectionLevel is 6 for level 0, 8 for level 1, and so on. Fields whose numeric
			// Section is at least that value, or is 0, run OnBeforeBuild before the footer
			// renders.
			int sectionLevel = igrp * 2 + 6;
			foreach (FieldBase field in FieldsList) {
				if ((int)field.Section >= sectionLevel || field.Section == 0) {
					field.OnBeforeBuild();
				}
			}
			// The footer is rendered while positioned on the group's last record.
			dataScope.DataHandler.MoveLast();
			SectionBrick footer = RenderColl(go.SectionFooter, detail);
			// Pop returns the node pushed for this group. A repeating header and footer get slots
			// of equal size and opposite sign: Level 10 and Bookmark 4 give header Slot 5 and
			// footer Slot -5.
			RenderState.RenderStateNode interval = detail.Pop();
			if (headerRow != null && headerRow.Repeat) {
				headerRow.Slot = interval.Level - interval.Bookmark - 1;
			}
			if (footer != null && footer.Repeat) {
				footer.Slot = interval.Bookmark - interval.Level + 1;
			}
			if (oInfo != null) {
				PageBuilder.SubreportEndOutlineItem();
			}
			// Frame and data scope are popped in the reverse of their push order.
			PopFrame();
			ReportScriptContextValue.PopDataScope();
		}

		/// <summary>
		/// Renders one Detail section per record. With RecordsPerPage 3 and 7 records, the 3rd and
		/// 6th bands get a page break after them. The 7th leaves count at 1, so two padding Details
		/// are rendered and true is returned. With exactly 6 records no padding is added and false
		/// is returned.
		/// </summary>
		private bool RenderData(IExecutionContext context, DataHandler dHndl, RenderState di) {
			int count = 0;
			int RecPerPg = RecordsPerPage;
			Section details = SectionsList.Detail;

			dHndl.MoveFirst();
			SectionBrick band = null;
			while (!dHndl.EOF()) {
				// The break is set on the previous band only when a next record exists, so no
				// break follows the last record.
				if (RecPerPg > 0 && count == RecPerPg) {
					band.ForcePageBreak |= ForcePageBreakEnum.After;
					count = 0;
				}
				band = RenderColl(details, di);
				count++;
				dHndl.MoveNext();
			}
			// Padding also runs when there are no records: count stays 0, so RecordsPerPage empty
			// Details are rendered after EOF.
			if (RecPerPg > 0 && count < RecPerPg) {
				for (int i = count; i < RecPerPg; i++) {
					RenderColl(details, di);
				}
				//triggering 'forced' page break
				return true;
			}
			return false;
		}

		/// <summary>
		/// Applies each supplied value to the parameter of the same name. A null collection changes
		/// nothing, and an unknown name throws.
		/// </summary>
		private void SetDataModelParameters(ReportParameterValues parameterValues) {
			if (parameterValues == null) return;
			foreach (ReportParameterValue parameterValue in parameterValues) {
				ReportParameter param = (ReportParameter)Parameters.FindByName(parameterValue.Name);
				if (param == null) {
					throw new Exception(string.Format(Strings.SubreportParameterNotFound, ReportName, parameterValue.Name));
				}
				param.Value = parameterValue.Value.Value;
				// Every data source that references the changed parameter releases its linked
				// data.
				foreach (DataSource ds in DataSources) {
					if (ds.IsParameterReferenced(param)) ds.ReleaseLinkData();
				}
			}
		}

		/// <summary>
		/// Returns true when data exists, whatever the name suggests. During rendering
		/// (PageBuilderValue set) it reads the live handler; otherwise it opens the named data
		/// source with the filter and parameters and closes it again in the finally block.
		/// </summary>
		internal bool IsSubreportEmpty(string filterExpression, ReportParameterValues parameterValues) {
			if (PageBuilderValue != null) {
				return DataHandlerValue != null && !DataHandlerValue.Empty;
			}
			// A missing data source name, or no source with that name, counts as no data.
			if (string.IsNullOrEmpty(DataSourceNameValue)) {
				return false;
			}

			DataSource dataSource = _dataSources.FindByName(DataSourceNameValue);
			if (dataSource == null) {
				return false;
			}
			try {
				SetDataModelParameters(parameterValues);
				scriptEngine.Reset();
				dataSource.Open(filterExpression);
				return !dataSource.IsEmpty;
			} finally {
				dataSource.Close();
			}
		}

		/// <summary>
		/// Renders this report as a subreport using the specified filter and parameter values.
		/// </summary>
		public virtual void InternalRenderSubreport(IExecutionContext context, string filterExpression, ReportParameterValues parameterValues) {
			// Steps run in this order: clear cancellation, apply parameters, borrow the master's
			// measurement context, reset scripts, fire StartReport, then validate parameters. Any
			// validation error aborts before the data source is opened.
			try {
				CancelValue = false;
				SetDataModelParameters(parameterValues);
				_measureContext = MasterReport.MeasureContext;
				scriptEngine.Reset();
				DoStartReport();
				var errors = new List<C1.Document.ParameterValidationError>();
				InternalValidateParameters(errors, context);
				if (errors != null && errors.Count > 0) {
					throw new Exception(Strings.InvalidReportParameters);
				}

				OpenDataSource(filterExpression);

				// Global scripts are parsed and fields sorted after the data source opens, then
				// each section and group gets its pre-render reset.
				ScriptContext.ParseGlobalScripts();
				SortFields();
				foreach (Section section in SectionsList) {
					section.BeforeRender();
				}
				foreach (Group group in GroupsList) {
					group.DeinitLabel();
				}

				DataHandlerValue.MoveFirst();

				// A single RenderState carries depth, queued column bricks and keep-together
				// entries through the header, body and footer.
				RenderState detail = new RenderState { Handler = DataHandlerValue, Bricks = new TalleRen.Rendering.BrickCollection<SectionBrick>() };
				RenderColl(SectionsList.Header, detail);
				if (DataHandlerValue == EmptyDataHandler.Instance) {
					RenderColl(SectionsList.Detail, detail);
				} else if (GroupNodes != null) {
					// Unlike RenderBanded, this passes lastGroup false for every top-level group
					// node.
					for (int i = 0; i < GroupNodes.Count; i++) {
						RenderGroup(context, GroupsList, 0, GroupNodes[i], false, detail);
					}
				} else {
					RenderData(context, DataHandlerValue, detail);
				}
				DataHandlerValue.MoveLast();
				RenderColl(SectionsList.Footer, detail);

				// Column bricks still queued as a partial row are flushed as one group brick after
				// the footer.
				if (detail.Bricks.Count > 0)
					PageBuilderValue.SubreportAddBrickChild(SectionGroupBrick.Create(detail.Bricks, Layout.Width));
			} finally {
				// Cleanup runs even on failure: end-of-report hooks run, scripts and context
				// reset, the data source closes, per-section and per-group state is released, and
				// the borrowed measurement context is dropped.
				DoEndReport();

				scriptEngine.Reset();
				ReportScriptContextValue.Reset();
				CloseDataSource();

				CurrentSectionStateValue = null;

				foreach (Section section in SectionsList) {
					section.AfterRender();
				}
				foreach (Group group in GroupsList) {
					group.DeinitLabelState();
				}

				_measureContext = null;
				DefaultStyle = null;
				DefaultChildStyle = null;
				DefaultAltStyle = null;
			}
		}

		internal void AddDeferredAction(DeferredAction intrpt) {
			// Only valid during RenderBanded; outside it DeferredActions is null.
			DeferredActions.Add(intrpt);
		}

		public TextBrick BuildErrorMessageBrick(FieldBase field, string caption, Exception ex) {
			// The exception's Message becomes the second line of the paragraph, after the caption.
			return CreateMessageBrick(field, caption, ex.Message);
		}

		internal TextBrick CreateMessageBrick(FieldBase field, string caption, string message) {
			// Default styles are filled lazily: the master initializes its own, and a nested
			// report copies the master's three references.
			if (DefaultStyle == null) {
				FlexReport master = MasterReport;
				master.InitDefaultStyles();
				if (master != this) {
					DefaultStyle = master.DefaultStyle;
					DefaultChildStyle = master.DefaultChildStyle;
					DefaultAltStyle = master.DefaultAltStyle;
				}
			}
			// The brick holds one paragraph with two parts under DefaultStyle: the caption text in
			// DefaultChildStyle, followed by the message in DefaultAltStyle.
			RenderParagraph paragraph = new RenderParagraph();
			paragraph.Style.Parents = DefaultStyle;
			RenderParagraphText para = new RenderParagraphText();
			para.Text = caption;
			para.Style.Parents = DefaultChildStyle;
			paragraph.Content.Add(para);
			para = new RenderParagraphText();
			para.Text = message;
			para.Style.Parents = DefaultAltStyle;
			paragraph.Content.Add(para);
			return new TextBrick(field) { RenderObject = paragraph, RenderFragment = new RenderParagraphFragment(paragraph) };
		}

		/// <summary>
		/// Text measurement context of this report instance.
		/// </summary>
		internal C1.Document.Util.IC1TextMeasurementContext MeasureContext {
			get { return _measureContext; }
		}

		internal GroupRenderNode CurrentSectionState {
			get { return CurrentSectionStateValue; }
		}

		/// <summary>
		/// Records storage
		/// </summary>
		internal DataHandler MainDataHandler {
			get { return DataHandlerValue; }
		}

		internal List<FieldBase> FieldList {
			get { return FieldsList.ItemList; }
		}

		/// <summary>
		/// Report layout script engine
		/// </summary>
		internal ScriptEngine.ScriptEngine ScriptEngine {
			get { return scriptEngine; }
		}

		/// <summary>
		/// Script context: it incapsulate the report script engine and data scopes stack for script expressions evaluations. 
		/// </summary>
		public ReportScriptContext ScriptContext {
			get { return ReportScriptContextValue; }
		}

		internal List<C1.Document.C1Page> FlexReportRenderedPages {
			// Null outside InternalGenerate, because CurrentRenderState is only set while
			// generating.
			get { return MasterReport?.CurrentRenderState?.Pages; }
		}

		protected override List<C1.Document.C1Page> Pages {
			get {
				// Nested reports serve pages from the master's last generated holder.
				return MasterReport.GeneratedState.Pages;
			}
		}

		public C1.Document.C1Document RenderDocument {
			// Null when no generation is in progress.
			get { return MasterReport?.CurrentRenderState?.Document; }
		}

		/// <summary>
		/// Gets a reference to the master report object.
		/// </summary>
		public FlexReport MasterReport {
			// Walks up the parent chain to the report that has no PageBuilderValue.
			get { return PageBuilderValue == null ? this : PageBuilderValue.ParentReport.MasterReport; }
		}

		internal IReportBrickHost PageBuilder {
			get {
				return PageBuilderValue;
			}
			set {
				PageBuilderValue = value;
			}
		}

		static internal bool validateTalleRenLicense() {
			em<dh> license = eq<dh>.DesignTimeLicense;
			bool talleRenOK = false;

			if (!string.IsNullOrEmpty(license.q) && license.n == LicenseStatus.c) {
				string assemblyTargetVersion = license.q;
				int tverYear, tverMnth;
				// The version text must start with v in any case and have digits at positions 1 to
				// 4 and at position 6. The check passes only if the build number is at most
				// (tverYear + 1) * 10 + tverMnth, so digits 1234 and 5 allow builds up to 12355.
				// Any parse failure leaves talleRenOK false.
				if (assemblyTargetVersion.StartsWith("v", StringComparison.OrdinalIgnoreCase) &&
					int.TryParse(assemblyTargetVersion.Substring(1, 4), out tverYear) &&
					int.TryParse(assemblyTargetVersion.Substring(6, 1), out tverMnth)) {
					talleRenOK = license.Product.l.Build <= (tverYear + 1) * 10 + tverMnth;
				}
			}

			if (talleRenOK) {
				return true;
			} else {
				return false;
			}
		}

		static internal bool IsDesignMode() {
			// An unset value is stored as true, so this returns true unless DesignModeValue was
			// already set to false.
			if (DesignModeValue == null) {
				DesignModeValue = true;
			}
			return DesignModeValue.Value;
		}

		/// <summary>
		/// Generates the next bookmark name of the outline
		/// </summary>
		/// <returns>Next bookmark name</returns>
		internal string CreateNewAnchor() {
			const string val_prefix = "@FLXR@";
			// The counter is incremented first, so a counter at 4 yields "@FLXR@5". Names stay
			// unique as long as AnchorCounter is not reset.
			AnchorCounter++;
			return val_prefix + AnchorCounter.ToString();
		}

		internal void DeserializeImpl(C1.Document.Serialization.XmlNodeWrapperBase node, string basePath, C1.Document.Serialization.C1FormatVersion fmtVersion, IList<C1.Document.Serialization.XmlNodeWrapperBase> nodes, TalleRen.Serialization.TalleRenSerializer.SubreportResolver nameCorrector = null) {
			// Serializer settings are assigned before Deserialize reads them, and they remain set
			// after the call.
			_serializer.FormatVersion = fmtVersion;
			_serializer.ReportNodes = nodes;
			_serializer.Resolver = nameCorrector;
			_serializer.BasePath = basePath;
			_serializer.Deserialize(node, this);
		}

		internal void DoStartReport() {
			// The StartReport event fires before the global scripts execute.
			OnStartReport();
			ReportScriptContextValue.Execute(new TalleRen.ScriptEngine.Script(GlobalScriptsValue, c_ScriptNameGlobalScripts, true), true);
		}

		internal void DoEndReport() {
			// The EndReport event fires before the OnClose script executes.
			OnEndReport();
			ReportScriptContextValue.Execute(OnCloseValue, c_ScriptNameOnClose, true);
		}

		internal void DoPrintSection(Section sect) {
			OnPrintSection(sect);
			// The script name is the section name followed by .OnPrint, for example
			// "Detail.OnPrint".
			ReportScriptContextValue.Execute(sect.OnPrint, String.Format("{0}.OnPrint", sect.Name), true);
		}

		internal void FormatSection(Section sect) {
			OnStartSection(sect);
			ReportScriptContextValue.Execute(sect.OnFormat, String.Format("{0}.OnFormat", sect.Name), true);
		}

		internal void StartDataSource() {
			ReportScriptContextValue.Execute(OnOpen, c_ScriptNameReportOnOpen, true);
		}

		internal void DoStartPage() {
			// The page number comes from the master report, so nested reports pass the master's
			// page.
			OnStartPage(MasterReport.Page);
			ReportScriptContextValue.Execute(OnPage, c_ScriptNameReportOnPage, true);
		}

		/// <summary>
		/// Requests script definition retrieval from subreports when script object lookup fails at the current report level. 
		/// </summary>
		internal object FindScriptObject(string name) {
			// The report's own handler is asked first. Ancestors are then asked nearest first,
			// only when their ExposeScriptObjects is set, and the first non-null result wins.
			object obj = OnGetScriptObject(name);
			if (obj != null) return obj;

			// Searching script object definition up the subreport's family tree
			for (FlexReport flexReport = ParentReport; flexReport != null; flexReport = flexReport.ParentReport) {
				if (flexReport.ExposeScriptObjects) {
					obj = flexReport.OnGetScriptObject(name);
					if (obj != null) return obj;
				}
			}
			return null;
		}

		/// <summary>
		/// Raising errors. For subreport in subreport it propagates user messages and events up the family tree.
		/// </summary>
		/// <param name="exception">information about the exceptin</param>
		/// <param name="fatal">This exception cannot be ignored</param>
		public void DoOnError(Exception exception, bool fatal) {
			// Errors are forwarded to the root report, so only the root logs them, raises
			// ReportError and runs the OnError script.
			FlexReport master = ParentReport;
			if (master != null) {
				master.DoOnError(exception, fatal);
				return;
			}
			AddToLog(fatal ? C1.Document.LogEntrySeverity.Error : C1.Document.LogEntrySeverity.Warning, exception.Message);
			// If the event leaves the error unhandled, the exception is rethrown. With no
			// subscriber, warnings count as handled and fatal errors are thrown. The page number
			// is 0 when no column is current.
			if (!OnReportError(CurrentColumn == null ? 0 : CurrentColumn.PageNo, exception, fatal))
				throw exception;
			// The OnError script runs only for handled errors.
			ReportScriptContextValue.Execute(OnErrorValue, c_ScriptNameReportOnError, false);
		}

		internal void NoReportData() {
			OnNoReportData();
			ReportScriptContextValue.Execute(OnNoDataValue, c_ScriptNameReportOnNoData, true);
		}

		public override bool OnLongOperation(double complete, bool canCancel) {
			if (!base.OnLongOperation(complete, canCancel)) return false;
			// Returns false while CancelValue is set. BeginGenerate clears the flag before each
			// generation.
			return !CancelValue;
		}

		protected override C1.Document.ParameterCollection CreateParametersCollection() {
			// New parameter collections are owned by this report.
			return new ReportParameterCollection() { Owner = this };
		}

		protected virtual void OnStartReport() {
			if (StartReport != null) {
				StartReport(this, EventArgs.Empty);
			}
		}

		protected virtual void OnEndReport() {
			if (EndReport != null) {
				EndReport(this, EventArgs.Empty);
			}
		}

		protected virtual object OnGetScriptObject(string name) {
			if (GetScriptObject != null) {
				ReportGetScriptObjectEventArgs e = new ReportGetScriptObjectEventArgs(name);
				GetScriptObject(this, e);
				return e.Object;
			}
			else {
				return null;
			}
		}

		protected virtual bool OnReportError(int pageNo, Exception exception, bool fatal) {
			if (ReportError != null) {
				ReportErrorEventArgs e = new ReportErrorEventArgs(pageNo, exception, fatal);
				ReportError(this, e);
				return e.Handled;
			} else {
				return !fatal;
			}
		}

		protected virtual void OnNoReportData() {
			if (NoData != null) {
				NoData(this, EventArgs.Empty);
			}
		}

		protected virtual void OnPrintSection(Section section) {
			if (PrintSection != null) {
				PrintSection(this, new ReportEventArgs(MasterReport.Page, section.Type));
			}
		}

		protected virtual void OnStartSection(Section section) {
			if (StartSection != null) {
				StartSection(this, new ReportEventArgs(MasterReport.Page, section.Type));
			}
		}

		protected virtual void OnStartPage(int pageNo) {
			if (StartPage != null) {
				StartPage(this, new ReportEventArgs(pageNo));
			}
		}

		protected virtual void OnEndPage(int pageNo) {
			if (EndPage != null) {
				EndPage(this, new ReportEventArgs(pageNo));
			}
		}

		public virtual void OnReportDefinitionChanged() {
			// Changes are ignored while UpdateCounter is non-zero.
			if (UpdateCounter != 0) { return; }
			// Both holders are marked stale only after a generation has happened; Dirty and the
			// event follow in every case.
			lock (syncLock) {
				if (GeneratedState != null) {
					PaginatedState.IsStale = true;
					NonPaginatedState.IsStale = true;
				}
			}
			Dirty = true;
			if (ReportDefinitionChanged != null) {
				ReportDefinitionChanged(this, EventArgs.Empty);
			}
		}

		protected virtual TalleRen.ScriptEngine.ScriptEngine CreateScriptEngine() {
			return new TalleRen.ScriptEngine.ScriptEngine();
		}

		protected override void Init() {
			base.Init();

			// The script engine is created first, through the overridable factory, and the script
			// context wraps this report.
			scriptEngine = CreateScriptEngine();
			ReportScriptContextValue = new TalleRen.ScriptEngine.ReportScriptContext(this);
			syncLock = new object();
			FieldsList = new FieldList(this);
			SectionsList = new SectionCollection(this);
			GroupsList = new GroupCollection(this);
			_dataSources = new DataSourceCollection(this);
			// Adds the default "Main" data source. DataSourceNameValue names it, and IsSubreportEmpty
			// looks it up by that name.
			_dataSources.Items.Add(new DataSource() { ParentReport = this, UncheckedName = "Main" });
			DataSourceNameValue = "Main";
			FontsList = new FontDataCollection(this);
			// Font changes route to HandleGroupsChanged, and ReportInfo changes route to
			// HandleSectionsChanged.
			FontsList.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(HandleGroupsChanged);
			LayoutInfo = new Layout(this);
			BehaviorOptionsValue = new BehaviorOptions(this);
			WatermarkValue = new Watermark(this);
			OverlayValue = new Watermark(this);
			ReportInfoValue = new ReportInfo();
			ReportInfoValue.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(HandleSectionsChanged);

			// Paginated rendering uses PaginatedState and non-paginated rendering uses
			// NonPaginatedState. See InternalGenerate.
			PaginatedState = new DocumentHolder(CreateDocument());
			NonPaginatedState = new DocumentHolder(CreateDocument());

			// Starting values: doEvents true, ExposeScriptObjectsValue false, ignoreScriptErrors
			// true.
			doEvents = true;
			ExposeScriptObjectsValue = false;
			ignoreScriptErrors = true;
			// Group sections are added for GroupsList.Count groups.
			SectionsList.AddGroupSections(GroupsList.Count);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalClearContent() {
		}

		private C1BookmarkPosition FindBookmarkPosition(DocumentHolder paginatedPages, string bookmark) {
			// Searches pages in order and returns the first fragment carrying the bookmark, with
			// its page index and page bounds. An empty name or no match gives null.
			if (string.IsNullOrEmpty(bookmark))
				return null;
			for (int pageIndex = 0; pageIndex < paginatedPages.Pages.Count; pageIndex++) {
				C1Page page = paginatedPages.Pages[pageIndex];
				if (page.HasFragments) {
					RenderFragment frag = page.Fragments.FindBookmark(bookmark);
					if (frag != null) {
						return new C1BookmarkPosition(pageIndex, frag.GetPageBounds());
					}
				}
			}
			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override C1BookmarkPosition InternalExecuteAction(C1DocumentAction action, IExecutionContext context) {
			// A script action runs its script under the name OnNavigate, resets the page count and
			// regenerates.
			if (action is ExecuteScriptAction) {
				ExecuteScriptAction actionScript = (ExecuteScriptAction)action;

				ReportScriptContextValue.Execute(actionScript.Script, "OnNavigate", false);

				ResetPageCount();
				InternalGenerate(context);
				return null;
			}

			if (action is RenderReportAction) {
				RenderReportAction actionSubreport = (RenderReportAction)action;

				// change report template (if set)
				if (actionSubreport.ReportTemplate != null && actionSubreport.ReportTemplate.Length > 0) {
					try {
						TryLoadFromBytes(actionSubreport.ReportTemplate);
					} catch {
						// ignore errors
					}
				}

				if (actionSubreport.ParameterValues != null && actionSubreport.ParameterValues.Count > 0) {
					// Each supplied value is set on the parameter of that name, and names with no
					// matching parameter are skipped.
					foreach (KeyValuePair<string, object> param in actionSubreport.ParameterValues) {
						C1.Document.Parameter p = Parameters.FindByName(param.Key);
						if (p != null) {
							p.Value = param.Value;
						}
					}

				}

				ResetPageCount();
				InternalGenerate(context);
			}
			// Every path returns null, so no navigation position results from an action.
			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override C1BookmarkPosition InternalGetLinkTargetPosition(C1LinkTargetBase linkTarget, IExecutionContext context) {
			lock (syncLock) {
				// Uses the holder being rendered while a generation is in progress, otherwise the
				// last generated one. Link targets other than C1LinkTarget give null.
				DocumentHolder paginatedPages = CurrentRenderState != null ? CurrentRenderState : GeneratedState;

				C1LinkTarget target = linkTarget as C1LinkTarget;
				if (target != null) {
					return FindBookmarkPosition(paginatedPages, target.Bookmark);
				}
			}
			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override C1Page InternalGetPage(int pageIndex, IExecutionContext context) {
			// Pages are read under the same lock that InternalGenerate uses to swap GeneratedState.
			lock (syncLock) {
				// Null before any generation; an out-of-range index throws from the list indexer.
				if (GeneratedState == null)
					return null;
				return GeneratedState.Pages[pageIndex];
			}
		}

		private LabeledValue LookupAllowedValue(LabeledValues avs, object v) {
			// Returns the first allowed value that ScriptEngine.Compare reports as equal, or null.
			foreach (LabeledValue av in avs) {
				if (ScriptEngine.Compare(av.Value, v) == 0) {
					return av;
				}
			}
			return null;
		}

		private string ParameterValueToStr(object val, ParameterType dataType, bool handleNull) {
			// With handleNull set, null values show the library's Null text instead of being
			// formatted.
			if (handleNull && C1.Document.Utils.IsNull(val))
				return C1.Document.Strings.Null;
			switch (dataType) {
				case ParameterType.DateTime:
					return TalleRen.ScriptEngine.ScriptEngineContext.ValueToString(val, ScriptContext.Culture);
				case ParameterType.Time:
					// Time uses format "T" and Date uses "d"; DateTime and other types use the
					// default formatting.
					return TalleRen.ScriptEngine.ScriptEngineContext.ValueToString(val, ScriptContext.Culture, "T");
				case ParameterType.Date:
					return TalleRen.ScriptEngine.ScriptEngineContext.ValueToString(val, ScriptContext.Culture, "d");
				default:
					return TalleRen.ScriptEngine.ScriptEngineContext.ValueToString(val, ScriptContext.Culture);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalValidateParameters(List<ParameterValidationError> errors, IExecutionContext context) {

			// Each parameter is placed after its dependencies and appears only once: if A depends
			// on B, the order is B, A, even when A is declared first.
			var prms = new List<ReportParameter>();

			// reordering parameters
			foreach (ReportParameter prm in (Parameters)) {
				foreach (ReportParameter dependency in prm.GetDependentParameters()) {
					if (prms.IndexOf(dependency) == -1)
						prms.Add(dependency);
				}
				if (prms.IndexOf(prm) == -1)
					prms.Add(prm);
			}

			foreach (ReportParameter p in prms) {
				try {
					// DisplayText is cleared first, so a failed check leaves it empty.
					p.DisplayText = string.Empty;

					// if parameter value is an array
					var valArray = p.Value as Array;

					bool hasNotValidDependency = false;
					List<ReportParameter> dependencies = p.GetDependentParameters();

					// ensure there is no not valid dependencies
					if (dependencies.Count > 0) {
						foreach (var dependency in dependencies) {
							if (errors.FirstOrDefault(pve => pve.Parameter == dependency) != null) {
								hasNotValidDependency = true;
								break;
							}
						}
					}

					if (hasNotValidDependency) {
						// With an invalid dependency, the allowed list becomes empty, or stays
						// null when no allowed-values definition exists. An empty list makes any
						// non-empty value fail the lookup below.
						p.AllowedValues = p.AllowedValuesDefinition.Empty ? null : LabeledValues.Empty;
					} else {
						var tempList = p.AllowedValuesDefinition.GetAllowedValues();
						p.AllowedValues = tempList == null ? null : new LabeledValues(tempList);
					}

					// An empty value on a non-nullable parameter is an error and skips the
					// remaining checks.
					if (C1.Document.Utils.IsEmpty(p.Value) && !p.Nullable) {
						C1.Document.ParameterValidationError error = new C1.Document.ParameterValidationError(p, p.Value, string.Format(C1.Document.Strings.ParameterCanNotBeNull, p.Name));
						errors.Add(error);
						continue;
					}

					if (p.DataType == C1.Document.ParameterType.String) {
						// A scalar string that is non-empty as a value but formats to empty text
						// fails unless AllowBlank is set.
						if (!p.AllowBlank && !(valArray != null) && !C1.Document.Utils.IsEmpty(p.Value) && string.IsNullOrEmpty(ParameterValueToStr(p.Value, p.DataType, false))) {
							C1.Document.ParameterValidationError error = new C1.Document.ParameterValidationError(p, p.Value, string.Format(C1.Document.Strings.ParameterCanNotBeEmpty, p.Name));
							errors.Add(error);
							continue;
						}
					}

					if (p.AllowedValues != null) {
						// A scalar must match an allowed value, and that value's label becomes
						// DisplayText. An unmatched empty value on a nullable parameter shows the
						// Null text instead of producing an error.
						if (!(valArray != null)) {
							LabeledValue v = LookupAllowedValue(p.AllowedValues, p.Value);
							if (v == null) {
								if (C1.Document.Utils.IsEmpty(p.Value) && p.Nullable) {
									p.DisplayText = C1.Document.Strings.Null;
								} else {
									C1.Document.ParameterValidationError error = new C1.Document.ParameterValidationError(p, p.Value, string.Format(Strings.InvalidValueForReportParameter, ScriptContext.ValueToStringCheckNull(p.Value)));
									errors.Add(error);
								}
							} else {
								p.DisplayText = v.Label;
							}
						} else {
							var labelsStringBuilder = new System.Text.StringBuilder();
							bool valid = true;

							// Each array element must match. The first miss records one error and
							// leaves the display text unset.
							for (int i = 0; i < valArray.GetLength(0); ++i) {
								object v = valArray.GetValue(i);

								var v1 = LookupAllowedValue(p.AllowedValues, v);
								if (v1 == null) {
									valid = false;
									C1.Document.ParameterValidationError error = new C1.Document.ParameterValidationError(p, v, string.Format(Strings.InvalidValueForReportParameter, ScriptContext.ValueToStringCheckNull(v)));
									errors.Add(error);
									break;
								}

								labelsStringBuilder.Append(v1.Label);
								labelsStringBuilder.Append(',');
								labelsStringBuilder.Append(' ');
							}

							if (!valid) {
								continue;
							}

							// The trailing ", " is trimmed, so labels North and South give "North,
							// South".
							if (labelsStringBuilder.Length > 0) {
								labelsStringBuilder.Remove(labelsStringBuilder.Length - 2, 2);
							}
							p.DisplayText = labelsStringBuilder.ToString();
						}
					} else {
						if (!(valArray != null)) {
							p.DisplayText = ParameterValueToStr(p.Value, p.DataType, true);
						} else if (valArray.GetLength(0) <= 0) {
							p.DisplayText = string.Empty;
						} else {
							var labelsStringBuilder = new System.Text.StringBuilder();
							for (int i = 0; i < valArray.GetLength(0); ++i) {
								labelsStringBuilder.Append(ParameterValueToStr(valArray.GetValue(i), p.DataType, true));
								labelsStringBuilder.Append(',');
								labelsStringBuilder.Append(' ');
							}
							labelsStringBuilder.Remove(labelsStringBuilder.Length - 2, 2);
							p.DisplayText = labelsStringBuilder.ToString();
						}
					}
				} catch (Exception ex) {
					// Any exception during the checks empties the allowed list and records an
					// error carrying the exception message.
					p.AllowedValues = LabeledValues.Empty;
					C1.Document.ParameterValidationError error = new C1.Document.ParameterValidationError(p, p.Value, string.Format(Strings.ExceptionWhileBuildingListOfAllowedValues, ex.Message));
					errors.Add(error);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void BeginGenerate() {
			base.BeginGenerate();
			// Cleared after the base call, so OnLongOperation stops reporting cancellation for the
			// new run.
			CancelValue = false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalGenerate(C1.Document.IExecutionContext context) {
			// GeneratedState is swapped under the lock and keeps pointing at this holder afterwards.
			// CurrentRenderState is set only while generating.
			DocumentHolder pagesInfo = Paginated ? PaginatedState : NonPaginatedState;
			lock (syncLock) {
				GeneratedState = pagesInfo;
				CurrentRenderState = pagesInfo;
			}
			try {
				IsPagesLoaded = true;
				if (Paginated)
					RenderBanded(context);
				else
					RenderReport(context);
				// IsStale is cleared only when rendering finishes without an exception, while
				// CurrentRenderState is cleared in every case.
				pagesInfo.IsStale = false;
			} finally {
				lock (syncLock) {
					CurrentRenderState = null;
				}
			}
		}
	}
}

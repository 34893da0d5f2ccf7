/*
 * Lays out a banded report into pages and turns the result into document pages. Sections become
 * bricks that are placed at the running vertical position (CurrentBottom, CurrentLeft, MaxBottom)
 * on the current page and column. Bricks wider than a page are split across extra horizontal pages
 * by RenderBrickSplit and AdvanceToNextColumn. StartNewPage is the pivot: it closes the previous
 * page (group footers in row-column mode, page footers, bottom-aligned footers) and hands it to
 * AddPagesToDocument. It then opens the next page with its header and repeated group headers and
 * reserves room for footers. Every section render points the script context at a data scope first
 * and restores the previous scope afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Linq;
using System.Drawing.Imaging;
using C1.Document.Serialization;
using System.Text.RegularExpressions;
using C1.Interop;
using C1.Document.Util;
using TalleRen.Rendering;
using C1.Document;
using ScriptContext = TalleRen.ScriptEngine.ReportScriptContext;

namespace TalleRen
{
	[System.ComponentModel.ToolboxItem(false)]
	[C1Description("C1FlexReport", "Represents a control that creates banded reports and provides previewing, printing and exporting functionalities.")]
	[DefaultProperty("ReportName")]
	public partial class FlexReport : C1.Document.C1DocumentSource, C1.Document.Serialization.IC1Serializable, GroupOrSection
	{
		/// <summary>
		/// Each report instance has its own serializer, unlike the static tables below, which all
		/// instances share.
		/// </summary>
		protected TalleRen.Serialization.TalleRenSerializer _serializer = new TalleRen.Serialization.TalleRenSerializer();

		[EditorBrowsable(EditorBrowsableState.Never)]
		public const C1.Document.UnitTypeEnum MeasurementUnits = UnitTypeEnum.Document;

		const string DefaultFormatVersion = "1.0";
		const string FormatVersionKey = "FormatVersion";

		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string c_ScriptNameReportOnError = "Report.OnError";
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string c_ScriptNameReportOnNoData = "Report.OnNoData";
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string c_ScriptNameReportOnOpen = "Report.OnOpen";
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string c_ScriptNameReportOnPage = "Report.OnPage";
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string c_ScriptNameGlobalScripts = "Report.GlobalScripts";
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string c_ScriptNameOnClose = "Report.OnClose";
		[EditorBrowsable(EditorBrowsableState.Never)]
		public const string c_ScriptNameUserScript = "User script";

		/// <summary>
		/// Static, so one feature set is shared by every report instance.
		/// </summary>
		static ReportFeatures FeaturesValue = new ReportFeatures();

		const bool DefaultUseGdiLayout = false;
		const string ReportFileMarker = "@FLXR@";

		/// <summary>
		/// Returns the static table shared by all instances; being virtual, a derived type can hand
		/// back its own table.
		/// </summary>
		internal virtual C1.Document.Serialization.IC1PropsTable GetPropsTable()
		{
			return PropsTable;
		}

		static string[] SectionNames = new string[] { "Detail", "Header", "Footer", "PageHeader", "PageFooter" };
		bool globalScriptPending = true;
		string CustomFieldsNamespace = "C1.FlexReport.CustomFields";
		string SuperLabelTypeName = "C1.Win.FlexReport.CustomFields.SuperLabel";
		string MapTypeName = "C1.Win.FlexReport.CustomFields.Map";
		static C1.Document.Serialization.C1FormatVersion FormatVersionValue = new C1.Document.Serialization.C1FormatVersion("1.0", "1.0.0.0");
		static C1.Document.Serialization.XmlNodeWrapperBase VersionNodeValue;
		/// <summary>
		/// One property table for the whole type, built once when the type is first used.
		/// </summary>
		static FlexReportPropsTable<FlexReport> PropsTable = new FlexReportPropsTable<FlexReport>();
		static bool DefaultRightToLeftValue = false;
		static string DefaultBasePathValue;
		bool doEvents = true;
		bool ignoreScriptErrors = true;
		bool ExposeScriptObjectsValue = false;
		FieldList FieldsList;
		SectionCollection SectionsList;
		GroupCollection GroupsList;
		FontDataCollection FontsList;
		DataSourceCollection _dataSources;
		Layout LayoutInfo;
		BehaviorOptions BehaviorOptionsValue;
		ReportInfo ReportInfoValue;
		string ReportNameValue;
		internal int MaxPagesValue;
		internal string OnOpenValue;
		internal string OnCloseValue;
		internal string OnNoDataValue;
		internal string OnPageValue;
		internal string OnErrorValue;
		internal string GlobalScriptsValue;
		object TagValue;
		int LabelOffsetValue;
		GrowShrinkModeEnum GrowShrinkModeValue;
		int RecordsPerPageValue;
		System.Net.NetworkCredential NetworkCredentialValue;
		string DataSourceNameValue;
		System.Globalization.CultureInfo CultureValue;
		Watermark WatermarkValue;
		Watermark OverlayValue;
		System.Nullable<bool> RightToLeftValue;
		int UpdateCounter;
		TalleRen.ScriptEngine.ScriptEngine scriptEngine;
		TalleRen.ScriptEngine.ReportScriptContext ReportScriptContextValue;
		string FileNameValue;
		string BasePathValue;
		/// <summary>
		/// Text measurement context kept for derived types; it is protected, so subclasses can
		/// reach it.
		/// </summary>
		protected C1.Document.Util.IC1TextMeasurementContext _measureContext;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public const bool UseGdiCompatibleTextLayout = false;

		bool CancelValue;
		bool IsPagesLoaded;
		private DataHandler DataHandlerValue;
		private DataSource ActiveDataSource;
		private GroupNodeList GroupNodes;
		private DataScope dataScope;
		private GroupRenderNode CurrentSectionStateValue;
		private IReportBrickHost PageBuilderValue;
		/// <summary>
		/// Lock held while pages are appended to the render state in AddPagesToDocument.
		/// </summary>
		private object syncLock;
		private DocumentHolder PaginatedState;
		private DocumentHolder NonPaginatedState;
		private DocumentHolder GeneratedState;
		/// <summary>
		/// The holder whose Document and Pages list receive finished pages; AddPagesToDocument
		/// writes only here.
		/// </summary>
		private DocumentHolder CurrentRenderState;
		/// <summary>
		/// Null until the first StartNewPage call, which uses the null to tell the very first page
		/// from later ones.
		/// </summary>
		private PageLayoutState CurrentPageState;
		/// <summary>
		/// Column layout that bricks are placed into; a page row has one per horizontal page, and
		/// RenderBrickSplit moves through them.
		/// </summary>
		private ColumnLayoutState CurrentColumn;

		/// <summary>
		/// StartNewPage enforces MaxPages only when it is above zero, so this default of 0 means no
		/// page limit.
		/// </summary>
		const int DefaultMaxPages = 0;
		const GrowShrinkModeEnum DefaultGrowShrinkMode = GrowShrinkModeEnum.TalleRen;
		const bool DefaultRightToLeftSetting = true;
		const bool DefaultAllowOverlap = false;
		const bool DefaultPrintEnabled = true;
		/// <summary>
		/// One-based index of the column being filled in ColumnLayoutMode.Row; StartNewPage resets
		/// it to 1 and advances it while free columns remain.
		/// </summary>
		private int ColumnIndex;
		private int PageCounter;
		private ColumnLayoutMode CurrentColumnMode;
		/// <summary>
		/// Vertical position where a new column starts in row mode: below the page header and any
		/// full-width repeated headers.
		/// </summary>
		private double LastColumnBottom;
		/// <summary>
		/// Running top of the next brick on the current page.
		/// </summary>
		private double CurrentBottom;
		/// <summary>
		/// Lowest content bottom reached across the columns of the page; it becomes the content
		/// bottom for page footers in row mode.
		/// </summary>
		private double MaxBottom;
		private double CurrentLeft;
		private bool NewPageFlag;
		private TalleRen.Rendering.BreakType pendingBreakType;
		private bool IsRenderingReportHeader;
		private bool IsRenderingReportFooter;
		private GroupEntryList GroupStackValue;
		private TalleRen.Rendering.Breaks HorizontalBreaks;
		/// <summary>
		/// Candidate horizontal split positions for the brick currently being split in
		/// RenderBrickSplit; rebuilt for each remainder.
		/// </summary>
		private TalleRen.Rendering.Breaks VerticalBreaks;
		private DataScope DataScopeValue;
		private int BookmarkIndex;
		private List<DeferredAction> DeferredActions;
		private global::RenderState OutlineBuilder;
		private Size ReportSizeValue;
		const int DefaultStartPage = 0;
		const int DefaultEndPage = 0;
		const string DefaultEntryScriptName = "Main";
		private int AnchorCounter;

		Style DefaultStyle;
		Style DefaultChildStyle;
		Style DefaultAltStyle;

		static System.Nullable<bool> DesignModeValue = null;

		/// <summary>
		/// Static, so cached definitions are shared by all report instances in the process.
		/// </summary>
		static Dictionary<string, string> CachedReportDefinitions = new Dictionary<string, string>();

		/// <summary>
		/// Stored in lower case, so look-ups against this list are expected to compare lower-cased
		/// names.
		/// </summary>
		static readonly List<string> CustomFieldsClassNames = new List<string>()
		{
			"c1.win.talleren.customfields",
			"c1.win.talleren.customfields.2",
			"c1.talleren.customfields.2",
			"c1.talleren.customfields.4",
			"c1.talleren.customfields.4.5",
			"c1.talleren.customfields.5",
			"c1.talleren.customfields.6",
			"c1.wpf.talleren.customfields.4"
		};

		#region Fonts cleanup

		/// <summary>
		/// Cleans the per-thread font cache folder under the temp path. Only files are removed; the
		/// folder and any subfolders stay. Because the folder name is the current managed thread
		/// id, each call clears only the folder of the thread that runs it. It runs from the static
		/// constructor and from Dispose.
		/// </summary>
		static void DeleteFontTempFiles()
		{
			try
			{
				string tempPath = Path.GetTempPath();
				string fontsCachePath = Path.Combine(tempPath, "C1FlexReportFonts");
				fontsCachePath = Path.Combine(fontsCachePath, Environment.CurrentManagedThreadId.ToString());
				if (Directory.Exists(fontsCachePath))
				{
					foreach (var file in Directory.GetFiles(fontsCachePath))
					{
						File.Delete(file);
					}
				}
			}
			catch
			{
				//User does not have rights, or whatever.
				//We will try again next time, and simply leave these crappy fonts lying around.
			}
		}
		#endregion

		/// <summary>
		/// Follows the designer ShouldSerialize/Reset convention: RightToLeft is written only once
		/// it has been set explicitly. Resetting it to null returns it to the unset state.
		/// </summary>
		private bool ShouldSerializeRightToLeft()
		{
			return RightToLeftValue.HasValue;
		}

		private void ResetRightToLeft()
		{
			RightToLeftValue = null;
		}

		static ReportVersion currentVersion = ReportVersion.Parse("2.6.20091.52011");

		protected internal static TalleRen.Legacy.Utils LegacyUtils = new TalleRen.Legacy.Utils();

		/// <summary>
		/// Runs once, before the type is first used, so leftover font files from the same thread id
		/// are removed at start-up.
		/// </summary>
		static FlexReport()
		{
			DeleteFontTempFiles();
		}

		/// <summary>
		/// Each ShouldSerialize/Reset pair below hands the decision to the owned settings object,
		/// so only the values that object reports as changed get written.
		/// </summary>
		private bool ShouldSerializeReportInfo()
		{
			return ReportInfoValue.ShouldSerialize();
		}

		private void ResetReportInfo()
		{
			ReportInfoValue.Clear();
		}

		private bool ShouldSerializeLayout()
		{
			return LayoutInfo.ShouldSerialize();
		}

		private void ResetLayout()
		{
			LayoutInfo.Reset();
		}

		private bool ShouldSerializeBehaviorOptions()
		{
			return BehaviorOptionsValue.ShouldSerialize();
		}

		private void ResetBehaviorOptions()
		{
			BehaviorOptionsValue.Reset();
		}

		private bool ShouldSerializeWatermark()
		{
			return WatermarkValue.ShouldSerialize();
		}

		private void ResetWatermark()
		{
			WatermarkValue.Reset();
		}

		private bool ShouldSerializeOverlay()
		{
			return OverlayValue.ShouldSerialize();
		}

		private void ResetOverlay()
		{
			OverlayValue.Reset();
		}

		private bool ShouldSerializeFont()
		{
			return FontsList.ShouldSerialize();
		}

		/// <summary>
		/// Reset for fonts releases the loaded fonts instead of clearing a list of values.
		/// </summary>
		private void ResetFonts()
		{
			FontsList.ReleaseFonts();
		}

		/// <summary>
		/// Stands in for a field whose type can't be created. It builds a TextField whose text
		/// names the unknown type, then reads the stored properties into that placeholder, so its
		/// position and look survive loading.
		/// </summary>
		private object ReadUnsupportedField(C1ReaderBase reader, string name)
		{
			TextField field = new TextField();
			field.Text = string.Format(Strings.UnsupportedFieldType, name);

			// Keep all properties.
			new FieldBase.PropsTable<TextField>().Deserialize(reader, field);
			return field;
		}

		static C1.Document.Serialization.XmlDocumentWrapperBase ReadXmlFromStream(Stream stream)
		{
			return C1.Document.Serialization.XmlDocumentWrapper.FromStream(stream);
		}

		static C1.Document.Serialization.XmlDocumentWrapperBase ReadXmlFromString(string content)
		{
			return C1.Document.Serialization.XmlDocumentWrapper.FromString(content);
		}

		static C1.Document.Serialization.XmlDocumentWrapperBase ReadXmlFromFile(string filePath)
		{
			return C1.Document.Serialization.XmlDocumentWrapper.FromFile(filePath);
		}

		/// <summary>
		/// Asks the dictionary for a unique form of the requested name before adding it, so two
		/// images requested with the same name don't collide.
		/// </summary>
		internal DictionaryImage AddDictionaryImage(string name)
		{
			DictionaryImage image = new DictionaryImage(RenderDocument.Dictionary.GetUniqueName(name));
			RenderDocument.Dictionary.Add(image);
			return image;
		}

		public FlexReport()
		{
			global::LicenseValidator.Validate();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public FlexReport(string info)
		{
		}

		/// <summary>
		/// The base is disposed and state reset first; font files are released before the temp font
		/// folder is cleared, so deletion runs after this report has let them go.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			ResetState();
			FontHolder.ReleaseFontFiles();
			DeleteFontTempFiles();
		}

		#region Serialization

		/// <summary>
		/// Does nothing at this level; a derived type overrides it to write its own properties.
		/// </summary>
		protected virtual void Write(C1.Document.Serialization.C1WriterBase writer)
		{
		}

		protected virtual void ReadProp(C1.Document.Serialization.C1ReaderBase reader)
		{
		}

		#endregion

		/// <summary>
		/// Builds the three default styles only once; later calls return at once. Child and
		/// alternate styles are owned by DefaultStyle.Children and take it as their parent, so they
		/// inherit font, culture and direction and override only font size or colour.
		/// </summary>
		private void InitDefaultStyles()
		{
			if (DefaultStyle != null)
			{
				return;
			}

			DefaultStyle = new C1.Document.Style();
			DefaultStyle.Owner = RenderDocument.Style.Children;
			DefaultStyle.FontName = "Arial";
			DefaultStyle.FontSize = 10;
			DefaultStyle.Culture = ActualCulture;
			DefaultStyle.RightToLeft = ActualRightToLeft;
			DefaultStyle.ForeColor = C1Colors.Black;
			DefaultStyle.Borders = new Border(15, C1Colors.Red, C1.Document.DashStyle.Dash);

			DefaultChildStyle = new Style();
			DefaultChildStyle.Owner = DefaultStyle.Children;
			DefaultChildStyle.FontSize = 12;
			DefaultChildStyle.Parents = DefaultStyle;

			DefaultAltStyle = new Style();
			DefaultAltStyle.Owner = DefaultStyle.Children;
			DefaultAltStyle.ForeColor = C1.Interop.C1Colors.Red;
			DefaultAltStyle.Parents = DefaultStyle;
		}

		/// <summary>
		/// Any property change in the section collection counts as a change of the report
		/// definition.
		/// </summary>
		private void HandleSectionsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnReportDefinitionChanged();
		}

		private void HandleGroupsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnReportDefinitionChanged();
		}

		/// <summary>
		/// Gives each fragment of a split brick offsets that place it inside the unsplit whole.
		/// Background and content then draw as one continuous piece across pages. Borders count
		/// half their width, because a border straddles the edge. BackgroundOffset trims borders
		/// only; ContentOffset also trims padding. Outer edges always lose border, and with a
		/// non-default split mode every piece does. Example: border width 2 gives 1 per side, so a
		/// first row 30 high has a background height of 29, and 26 with top padding 3.
		/// </summary>
		private void ApplyBrickBorderOffsets(TalleRen.Rendering.BrickBase brick)
		{
			if (brick.CommonInfo == null)
			{
				return;
			}

			var commonInfo = brick.CommonInfo;
			var ro = brick.RenderObject;
			var border = ro.Style.GetBorder();
			var borderThicknessProp = new C1.Interop.Thickness(border.Left.ActualWidth / 2, border.Top.ActualWidth / 2,
				border.Right.ActualWidth / 2, border.Bottom.ActualWidth / 2);
			var paddingProp = ro.Style.Padding;

			// Per-row heights from the first pass, reused by the second pass to step the offsets
			// downward.
			var minRowHeights = new double[commonInfo.Rows.Count];
			var maxRowHeights = new double[commonInfo.Rows.Count];

			Size minBackgroundSize = C1.Document.Utils.ZeroSize;
			Size maxContentSize = C1.Document.Utils.ZeroSize;

			// First pass: a row is as tall as its tallest fragment and as wide as its fragments
			// together; the totals sum the heights and keep the widest row.
			for (int i = 0; i < commonInfo.Rows.Count; i++)
			{
				var row = commonInfo.Rows[i];
				double maxRowHeight = 0.0;
				double sumRowWidth = 0.0;
				double minRowHeight;
				double maxRowHeight2;
				double minRowWidth;
				double maxRowWidth;

				for (int j = 0; j < row.Count; j++)
				{
					var fragment = row[j].RenderFragment;

					maxRowHeight = Math.Max(maxRowHeight, fragment.Bounds.Height);
					sumRowWidth += fragment.Bounds.Width;
				}

				minRowHeight = maxRowHeight;
				maxRowHeight2 = maxRowHeight;

				// The top border and padding belong only to the first row, unless the vertical
				// split mode gives every piece its own border.
				if (i == 0 || ro.BordersSplitVertMode != BordersSplitMode.Default)
				{
					minRowHeight -= borderThicknessProp.Top;
					maxRowHeight2 -= borderThicknessProp.Top + paddingProp.Top;
				}

				if (i == brick.CommonInfo.Rows.Count - 1 || ro.BordersSplitVertMode != BordersSplitMode.Default)
				{
					minRowHeight -= borderThicknessProp.Bottom;
					maxRowHeight2 -= borderThicknessProp.Bottom + paddingProp.Bottom;
				}

				minRowWidth = sumRowWidth - borderThicknessProp.Left - borderThicknessProp.Right;
				maxRowWidth = sumRowWidth - borderThicknessProp.Left - borderThicknessProp.Right - paddingProp.Left - paddingProp.Right;

				// With a non-default horizontal split mode, each extra cell in the row carries its
				// own left and right border (and padding) inside the shared width.
				if (ro.BordersSplitHorzMode != BordersSplitMode.Default)
				{
					minRowWidth -= (row.Count - 1) * (borderThicknessProp.Left + borderThicknessProp.Right);
					maxRowWidth -= (row.Count - 1) * (borderThicknessProp.Left + borderThicknessProp.Right + paddingProp.Left + paddingProp.Right);
				}

				minBackgroundSize.Width = Math.Max(minBackgroundSize.Width, minRowWidth);
				maxContentSize.Width = Math.Max(maxContentSize.Width, maxRowWidth);
				minRowHeights[i] = minRowHeight;
				maxRowHeights[i] = maxRowHeight2;
				minBackgroundSize.Height += minRowHeight;
				maxContentSize.Height += maxRowHeight2;
			}

			double minOffsetY = 0;
			double maxOffsetY = 0;

			// Second pass: Top is minus the height of rows above, and Bottom is what remains
			// below. Example: rows 30 and 20 (total 50) give row 0 Top 0, Bottom 20, and row 1 Top
			// -30, Bottom 0.
			for (int i = 0; i < commonInfo.Rows.Count; i++)
			{
				var row = commonInfo.Rows[i];
				Thickness minBackgroundOffset = new Thickness();
				Thickness maxContentOffset = new Thickness();

				minBackgroundOffset.Top = minOffsetY;
				minBackgroundOffset.Bottom = minBackgroundSize.Height + minOffsetY - minRowHeights[i];

				// Content offsets are set only when the brick asks for them; otherwise they stay
				// at zero on that axis.
				if (brick.VUseContentOffset)
				{
					maxContentOffset.Top = maxOffsetY;
					maxContentOffset.Bottom = maxContentSize.Height + maxOffsetY - maxRowHeights[i];
				}

				minOffsetY -= minRowHeights[i];
				maxOffsetY -= maxRowHeights[i];

				double minOffsetX = 0;
				double maxOffsetX = 0;

				// Columns are stepped the same way as rows, with widths measured against the
				// widest row.
				for (int j = 0; j < row.Count; j++)
				{
					var fragment = row[j].RenderFragment;
					var minCellWidth = fragment.Bounds.Width;
					var maxCellWidth = fragment.Bounds.Width;

					if (j == 0 || ro.BordersSplitHorzMode != BordersSplitMode.Default)
					{
						minCellWidth -= borderThicknessProp.Left;
						maxCellWidth -= borderThicknessProp.Left + paddingProp.Left;
					}

					if (j == row.Count - 1 || ro.BordersSplitHorzMode != BordersSplitMode.Default)
					{
						minCellWidth -= borderThicknessProp.Right;
						maxCellWidth -= borderThicknessProp.Right + paddingProp.Right;
					}

					minBackgroundOffset.Left = minOffsetX;
					minBackgroundOffset.Right = minBackgroundSize.Width + minOffsetX - minCellWidth;

					if (brick.HUseContentOffset)
					{
						maxContentOffset.Left = maxOffsetX;
						maxContentOffset.Right = maxContentSize.Width + maxOffsetX - maxCellWidth;
					}

					minOffsetX -= minCellWidth;
					maxOffsetX -= maxCellWidth;

					fragment.BackgroundOffset = minBackgroundOffset;
					fragment.ContentOffset = maxContentOffset;
				}
			}

			//Recursive code for children rows/cells
			foreach (var row in commonInfo.Rows)
			{
				foreach (var cell in row)
				{
					// Clearing CommonInfo makes any later call for this cell return at once, so
					// each split grid is arranged a single time.
					cell.CommonInfo = null;
					if (cell.HasChildren)
					{
						foreach (var child in cell.Children)
						{
							ApplyBrickBorderOffsets(child);
						}
					}
				}
			}
		}

		/// <summary>
		/// Called after each PlaceSection, once the brick's split fragments exist, so their offsets
		/// can be worked out.
		/// </summary>
		void ArrangeBrick(SectionBrick ti)
		{
			ApplyBrickBorderOffsets(ti);
		}

		/// <summary>
		/// Turns one page row into document pages, one per horizontal page (column layout). All
		/// fragments go into the first body section, which is created if the body has none.
		/// Example: with 5 pages already present and 3 column layouts, the new pages get indices 5,
		/// 6 and 7, and OnPagesLoaded(5, 3) is raised.
		/// </summary>
		void AddPagesToDocument(PageLayoutState page)
		{
			int num;
			lock (syncLock)
			{
				RenderSection renderSection;
				if (CurrentRenderState.Document.Body.Sections.Count > 0)
				{
					renderSection = CurrentRenderState.Document.Body.Sections[0];
				}
				else
				{
					renderSection = new RenderSection();
					CurrentRenderState.Document.Body.Sections.Add(renderSection);
				}
				num = CurrentRenderState.Pages.Count;
				foreach (ColumnLayoutState current in page.ColumnLayouts)
				{
					C1Page docPage = new C1Page(RenderDocument);
					docPage.Owner = this;
					docPage.PageIndex = CurrentRenderState.Pages.Count;
					docPage.X = current.PageX;
					docPage.Y = page.PageY;
					docPage.PageNo = current.PageNo;
					docPage.PageCount = current.PageCount;
					docPage.FullWidth = current.PageWidth;
					docPage.FullHeight = page.PageHeight;
					docPage.Margins = new C1.Interop.Thickness(current.MarginLeft, page.MarginTop, current.MarginRight, page.MarginBottom);
					C1.Document.RenderSectionFragment renderSectionFragment = new C1.Document.RenderSectionFragment(renderSection);
					renderSectionFragment.Bounds = new Rect(0.0, 0.0, docPage.FullWidth, docPage.FullHeight);
					docPage.Fragments.Add(renderSectionFragment);
					// The watermark fragment is added before the page's bricks and the overlay
					// after them, so it comes first in the fragment list and the overlay last.
					C1.Document.RenderFragment renderFragment = WatermarkValue.RenderWatermark(docPage, "Watermark");
					if (renderFragment != null)
					{
						renderSection.ChildObjects.Add(renderFragment.RenderObject);
						renderSectionFragment.ChildFragments.Add(renderFragment);
					}
					foreach (SectionBrick current2 in current.Bricks)
					{
						// Only render objects not yet attached to an owner are added to the
						// section, so an object already in the tree isn't added twice.
						if (current2.RenderObject.Owner == null)
						{
							renderSection.ChildObjects.Add(current2.RenderObject);
						}
						renderSectionFragment.ChildFragments.Add(current2.RenderFragment);
					}
					renderFragment = OverlayValue.RenderWatermark(docPage, "Overlay");
					if (renderFragment != null)
					{
						renderSection.ChildObjects.Add(renderFragment.RenderObject);
						renderSectionFragment.ChildFragments.Add(renderFragment);
					}
					CurrentRenderState.Pages.Add(docPage);
				}
			}
			// The page count and the events are updated outside the lock, and only when
			// IsPagesLoaded is set.
			if (IsPagesLoaded)
			{
				base.PageCount += page.ColumnLayouts.Count;
				base.FirePageCountChanged();
				OnPagesLoaded(num, page.ColumnLayouts.Count);
			}
		}

		/// <summary>
		/// Renders a page-level section in the given box under the report's own data scope. The
		/// previous scope is put back at the end, after the brick is placed and arranged.
		/// </summary>
		void RenderSectionAt(Section section, double x, double y, double w, double h)
		{
			DataScope previousScope = ReportScriptContextValue.SetDataScope(dataScope);
			this.DoPrintSection(section);
			SectionBrick renderTable = section.CreateBrick();
			section.ApplyStyle(renderTable);
			this.PlaceSection(renderTable, CurrentColumn, x, y, w, h);
			this.ArrangeBrick(renderTable);
			ReportScriptContextValue.SetDataScope(previousScope);
		}

		/// <summary>
		/// Closes the current column in row mode. The first pass walks the group stack from the
		/// innermost entry outward and stacks PrintAtPageBottom footers upward from BodyBottom. It
		/// stops at the first footer that is not bottom-aligned; Detail entries are passed over.
		/// Example: depth 3, with entries 2 and 1 bottom-aligned and entry 0 not: entry 2 goes at
		/// the bottom, entry 1 above it, and the pass stops with i = 0.
		/// </summary>
		private void RenderGroupFooters()
		{
			bool flag = false;
			double num = CurrentPageState.BodyBottom;
			int i;
			for (i = GroupStackValue.Depth - 1; i >= 0; i--)
			{
				GroupEntry entry = GroupStackValue[i];
				if (entry.Kind == GroupKind.Footer)
				{
					Section sectionFooter = entry.Group.SectionFooter;
					if (!sectionFooter.PrintAtPageBottom)
					{
						break;
					}
					flag = true;
					DataScope previousScope = ReportScriptContextValue.SetDataScope(entry.ItemScope);
					// The section is laid out again for each printed instance only when the
					// behavior option asks for it; otherwise the last layout is reused.
					if (BehaviorOptionsValue.FireOnFormatForEachInstanceOfRepeatedGroupSection)
					{
						sectionFooter.LayoutSection(false, true);
					}
					if (sectionFooter.Visible)
					{
						this.DoPrintSection(sectionFooter);
						SectionBrick renderTable = sectionFooter.CreateBrick();
						sectionFooter.ApplyStyle(renderTable);
						double renderHeight = sectionFooter.RenderHeight;
						this.PlaceSection(renderTable, CurrentColumn, CurrentLeft, num - renderHeight, CurrentLeft + CurrentPageState.ColumnWidth, num);
						num -= renderHeight;
						this.ArrangeBrick(renderTable);
					}
					ReportScriptContextValue.SetDataScope(previousScope);
				}
			}
			// The second pass walks the remaining entries top-down from CurrentBottom and stops
			// once content reaches the space used by the bottom-aligned footers.
			for (int j = 0; j <= i; j++)
			{
				if (!FloatComparison.LessThan(CurrentBottom, num))
				{
					break;
				}
				GroupEntry entry2 = GroupStackValue[j];
				if (entry2.Kind == GroupKind.Footer)
				{
					Section sectionFooter2 = entry2.Group.SectionFooter;
					DataScope previousScope2 = ReportScriptContextValue.SetDataScope(entry2.ItemScope);
					if (BehaviorOptionsValue.FireOnFormatForEachInstanceOfRepeatedGroupSection)
					{
						sectionFooter2.LayoutSection(false, true);
					}
					if (sectionFooter2.Visible)
					{
						this.DoPrintSection(sectionFooter2);
						SectionBrick renderTable2 = sectionFooter2.CreateBrick();
						sectionFooter2.ApplyStyle(renderTable2);
						this.PlaceSection(renderTable2, CurrentColumn, CurrentLeft, CurrentBottom, CurrentLeft + CurrentPageState.ColumnWidth, CurrentBottom + sectionFooter2.RenderHeight);
						CurrentBottom = renderTable2.Bottom;
						this.ArrangeBrick(renderTable2);
					}
					ReportScriptContextValue.SetDataScope(previousScope2);
				}
			}
			// Once any bottom-aligned footer was reached, the whole body down to BodyBottom counts
			// as used, so MaxBottom takes BodyBottom rather than CurrentBottom.
			if (flag)
			{
				MaxBottom = Math.Max(MaxBottom, CurrentPageState.BodyBottom);
				return;
			}
			MaxBottom = Math.Max(MaxBottom, CurrentBottom);
		}

		/// <summary>
		/// Places a brick between start and end, splitting it across horizontal pages when it is
		/// wider than the printable width. When splitting is off, the brick spans all columns of
		/// the current page. Otherwise the loop looks for a split at a break that fits, at the page
		/// edge itself, or, after dropping keep-together rules, again. If none is found, the brick
		/// is placed whole. Flow always returns to the first column layout.
		/// </summary>
		private void RenderBrickSplit(SectionBrick element, double start, double end)
		{
			TalleRen.Rendering.SplitPositionBase splitPosition;
			if (!BehaviorOptions.AllowHorizontalSplitting)
			{
				this.PlaceSection(element, CurrentColumn, CurrentColumn.MarginLeft, start, CurrentPageState.ColumnWidth * CurrentPageState.Columns + CurrentColumn.MarginLeft, end);
				return;
			}
			element.HBuildBreaks(this, VerticalBreaks, element.Width, 0.0, 0.0, element.Width);
			SplitContext splitContext = new SplitContext(this);
			bool placed = false;
			while (true)
			{
				double num = CurrentColumn.PageWidth - CurrentColumn.MarginLeft - CurrentColumn.MarginRight;
				// Breaks are tried from the left while they still fit; the first one that yields a
				// split position wins.
				if (VerticalBreaks.Count > 0 && FloatComparison.LessOrEqual(VerticalBreaks[0].Position, num))
				{
					int i;
					splitPosition = null;
					for (i = 0; i < VerticalBreaks.Count; i++)
					{
						if (!FloatComparison.LessOrEqual(VerticalBreaks[i].Position, num))
						{
							break;
						}
						splitPosition = element.HFindSplitPosition(new TalleRen.Rendering.RequestedSplitPosition(VerticalBreaks[i], num - VerticalBreaks[i].Position), splitContext);
						if (splitPosition != null)
						{
							break;
						}
					}
					if (splitPosition != null)
					{
						// The left part is placed and the loop moves to the next horizontal page,
						// rebuilding breaks for the remainder; RemoveMinAndMax drops the two ends,
						// which are not real split points.
						SectionBrick element2 = (SectionBrick)element.HSplit(splitPosition);
						this.PlaceSection(element2, CurrentColumn, CurrentColumn.MarginLeft, start, CurrentColumn.PageWidth - CurrentColumn.MarginRight, end);
						this.AdvanceToNextColumn();
						VerticalBreaks.Clear();
						element.HBuildBreaks(this, VerticalBreaks, element.Width, 0.0, 0.0, element.Width);
						VerticalBreaks.RemoveMinAndMax(element.Width);
						continue;
					}
					// A break that lands exactly on the column edge means the rest fits. It is
					// then placed between start and end.
					if (FloatComparison.AlmostEquals(VerticalBreaks[i - 1].Position, num))
					{
						this.PlaceSection(element, CurrentColumn, CurrentColumn.MarginLeft, start, CurrentColumn.PageWidth - CurrentColumn.MarginRight, end);
						placed = true;
						break;
					}
				}
				if (element.FitsWidth(num))
				{
					this.PlaceSection(element, CurrentColumn, CurrentColumn.MarginLeft, start, CurrentColumn.PageWidth - CurrentColumn.MarginRight, end);
					placed = true;
					break;
				}
				splitPosition = element.HFindSplitPosition(new TalleRen.Rendering.RequestedSplitPosition(num, 0.0), splitContext);
				if (splitPosition != null)
				{
					SectionBrick element3 = (SectionBrick)element.HSplit(splitPosition);
					this.PlaceSection(element3, CurrentColumn, CurrentColumn.MarginLeft, start, CurrentColumn.PageWidth - CurrentColumn.MarginRight, end);
					this.AdvanceToNextColumn();
					VerticalBreaks.Clear();
					element.HBuildBreaks(this, VerticalBreaks, element.Width, 0.0, 0.0, element.Width);
					VerticalBreaks.RemoveMinAndMax(element.Width);
					continue;
				}
				// Without keep-together rules nothing more can be relaxed, so the loop ends and
				// the brick is placed unsplit; otherwise the rules are dropped and the loop tries
				// again.
				if (!splitContext.HasKeepTogether())
				{
					break;
				}
				splitContext.DisableKeepTogether();
			}
			if (!placed)
			{
				this.PlaceSection(element, CurrentColumn, CurrentColumn.MarginLeft, start, CurrentColumn.PageWidth - CurrentColumn.MarginRight, end);
			}
			CurrentColumn = CurrentPageState.ColumnLayouts[0];
		}

		/// <summary>
		/// Same two-pass scheme as RenderGroupFooters, over any list of groups or sections and
		/// between explicit start and end values. Bottom-aligned footers taken from the end of the
		/// list are stacked upward from end, each moving end up. The remaining items run top-down
		/// from start while start is still above end. Bricks go through RenderBrickSplit, so they
		/// may spread over horizontal pages.
		/// </summary>
		private void RenderBottomAlignedSections(List<GroupOrSection> groups, double start, double end)
		{
			int i;
			for (i = groups.Count - 1; i >= 0; i--)
			{
				GroupOrSection item = groups[i];
				if (!item.FooterSection.PrintAtPageBottom)
				{
					break;
				}
				Section footer = item.FooterSection;
				DataScope previousScope = ReportScriptContextValue.SetDataScope(item.ReportScope);
				if (BehaviorOptionsValue.FireOnFormatForEachInstanceOfRepeatedGroupSection)
				{
					footer.LayoutSection(false, true);
				}
				if (footer.Visible)
				{
					this.DoPrintSection(footer);
					footer.ResetValues();
					SectionBrick ti = footer.CreateBrick();
					footer.ApplyStyle(ti);
					double renderHeight = footer.RenderHeight;
					this.RenderBrickSplit(ti, end - renderHeight, end);
					end -= renderHeight;
					this.ArrangeBrick(ti);
				}
				ReportScriptContextValue.SetDataScope(previousScope);
			}
			for (int j = 0; j <= i; j++)
			{
				if (!FloatComparison.LessThan(start, end))
				{
					break;
				}
				GroupOrSection item2 = groups[j];
				Section footer2 = item2.FooterSection;
				DataScope previousScope2 = ReportScriptContextValue.SetDataScope(item2.ReportScope);
				if (BehaviorOptionsValue.FireOnFormatForEachInstanceOfRepeatedGroupSection)
				{
					footer2.LayoutSection(false, true);
				}
				if (footer2.Visible)
				{
					this.DoPrintSection(footer2);
					footer2.ResetValues();
					SectionBrick ti2 = footer2.CreateBrick();
					footer2.ApplyStyle(ti2);
					this.RenderBrickSplit(ti2, start, end);
					start = ti2.Bottom;
					this.ArrangeBrick(ti2);
				}
				ReportScriptContextValue.SetDataScope(previousScope2);
			}
		}

		/// <summary>
		/// Finishes a page's bottom area. The page footer is drawn on the first horizontal page
		/// just above the bottom margin, under the report scope and bookmark. Bottom-aligned group
		/// and report footers follow above it, then the page footer on each further horizontal
		/// page. num tracks the lowest free position and moves up as sections are placed.
		/// </summary>
		private void RenderPageFooters(double contentBottom)
		{
			double num = CurrentPageState.PageHeight - CurrentPageState.MarginBottom;
			if (CurrentPageState.ShowFooter)
			{
				using (DataScopeGuard restorer = new DataScopeGuard(ReportScriptContextValue, DataScopeValue))
				{
					DataHandlerValue.SetBookmark(BookmarkIndex);
					CurrentColumn = CurrentPageState.ColumnLayouts[0];
					Section pageFooter = SectionsList.PageFooter;
					pageFooter.LayoutSection(false, true);
					if (pageFooter.Visible)
					{
						if (BehaviorOptions.AllowHorizontalSplitting)
						{
							this.RenderSectionAt(pageFooter, CurrentColumn.MarginLeft, num - SectionsList.PageFooter.RenderHeight, CurrentColumn.PageWidth - CurrentColumn.MarginRight, num);
						}
						else
						{
							this.RenderSectionAt(pageFooter, CurrentColumn.MarginLeft, num - SectionsList.PageFooter.RenderHeight, CurrentColumn.MarginLeft + CurrentPageState.ColumnWidth * CurrentPageState.Columns, num);
						}
						num -= pageFooter.RenderHeight;
					}
				}
			}
			if (CurrentPageState.ShowHeader || GroupStackValue.Any((GroupEntry rgi) => rgi.Kind == GroupKind.Detail))
			{
				// The list is built from the innermost group outward, and the report itself is
				// added last. RenderBottomAlignedSections walks it from the end, so the report
				// footer sits lowest, just above the page footer.
				var list = new List<GroupOrSection>();
				for (int i = GroupStackValue.Depth - 1; i >= 0; i--)
				{
					GroupEntry entry = GroupStackValue[i];
					if (!entry.IsActive && entry.Kind == GroupKind.Detail)
					{
						list.Add(entry);
					}
				}
				if (CurrentPageState.ShowHeader)
				{
					// ShowHeader is set in StartNewPage when the report Footer repeats, so this
					// adds the report's own footer to the bottom-aligned set.
					list.Add(this);
				}
				this.RenderBottomAlignedSections(list, contentBottom, num);
			}
			if (CurrentPageState.ShowFooter && CurrentPageState.ColumnLayouts.Count > 1)
			{
				using (DataScopeGuard restorer2 = new DataScopeGuard(ReportScriptContextValue, DataScopeValue))
				{
					DataHandlerValue.SetBookmark(BookmarkIndex);
					for (int j = 1; j < CurrentPageState.ColumnLayouts.Count; j++)
					{
						CurrentColumn = CurrentPageState.ColumnLayouts[j];
						SectionsList.PageFooter.LayoutSection(false, true);
						if (SectionsList.PageFooter.Visible)
						{
							this.RenderSectionAt(SectionsList.PageFooter, CurrentColumn.MarginLeft, CurrentPageState.PageHeight - CurrentPageState.MarginBottom - SectionsList.PageFooter.RenderHeight, CurrentColumn.PageWidth - CurrentColumn.MarginRight, num);
							num -= SectionsList.PageFooter.RenderHeight;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reprints the Repeat group headers at the current position. The call from a real new page
		/// passes bol=true. For multi-column column-layout headers on such a page, the header is
		/// then drawn only in ColumnLayoutMode.Row.
		/// </summary>
		private void RenderRepeatingHeaders(bool bol, SectionBrick ti3)
		{
			for (int i = 0; i < GroupStackValue.Depth; i++)
			{
				GroupEntry entry = GroupStackValue[i];
				Section sectionHeader = entry.Group.SectionHeader;
				if (!sectionHeader.Repeat)
				{
					continue;
				}
				// A brick with zero client height has nothing left to carry to the new page, so no
				// headers are repeated for it.
				if (ti3 != null && ti3.ClientHeight == 0.0)
				{
					continue;
				}
				using (DataScopeGuard restorer = new DataScopeGuard(ReportScriptContextValue, entry.ItemScope))
				{
					// Moving to the group's first record makes the repeated header show the same
					// values as when the group began.
					entry.ItemScope.DataHandler.MoveFirst();
					sectionHeader.LayoutSection(false, true);
					if (sectionHeader.Visible && (!sectionHeader.UseColumnLayout || CurrentPageState.Columns <= 1 || !bol || CurrentColumnMode == ColumnLayoutMode.Row))
					{
						this.DoPrintSection(sectionHeader);
						double renderHeight = sectionHeader.RenderHeight;
						SectionBrick ti = sectionHeader.CreateBrick();
						sectionHeader.ApplyStyle(ti);
						// A column-layout header takes only the current column and pushes
						// CurrentBottom down. A full-width header is split across horizontal
						// pages, and it also raises BodyTop and LastColumnBottom, so later columns
						// start below it.
						if (CurrentPageState.Columns > 1 && sectionHeader.UseColumnLayout)
						{
							this.PlaceSection(ti, CurrentColumn, CurrentLeft, CurrentBottom, CurrentLeft + CurrentPageState.ColumnWidth, CurrentBottom + renderHeight);
							CurrentBottom += renderHeight;
						}
						else
						{
							this.RenderBrickSplit(ti, CurrentBottom, CurrentBottom + renderHeight);
							CurrentPageState.BodyTop += renderHeight;
							CurrentBottom += renderHeight;
							LastColumnBottom = CurrentBottom;
						}
						this.ArrangeBrick(ti);
					}
				}
			}
		}

		/// <summary>
		/// Finishes the current page, if any, and opens the next one. For the first page (no
		/// current state) it starts page row 0 with page number 1. Otherwise it renders the page
		/// footers, hands the page to the document, fires the end-page event and enforces MaxPages
		/// by throwing. The new page then gets its page header and repeated headers, and room is
		/// reserved at the bottom for footers.
		/// </summary>
		private void StartNewPage(bool bol, SectionBrick ti)
		{
			int pageRow;
			int pageNo;
			if (CurrentPageState == null)
			{
				pageRow = 0;
				pageNo = 1;
				PageCounter = 1;
			}
			else
			{
				double contentBottom;
				// In ColumnLayoutMode.Row with free columns left, only the group footers are closed.
				// The layout then moves one column right and restarts at LastColumnBottom, below
				// the page header and full-width headers, instead of starting a new page.
				if (CurrentPageState.Columns > 1 && CurrentColumnMode == ColumnLayoutMode.Row)
				{
					this.RenderGroupFooters();
					// Example: with 3 columns and ColumnIndex at 1, the layout moves to column 2;
					// at column 3 this test fails and a real new page begins.
					if (bol && ColumnIndex < CurrentPageState.Columns)
					{
						ColumnIndex++;
						CurrentLeft += CurrentPageState.ColumnWidth;
						CurrentBottom = LastColumnBottom;
						this.RenderRepeatingHeaders(false, ti);
						// Each Footer entry sets FooterTop from BodyBottom, so the last Footer
						// entry in the stack decides the value.
						for (int i = 0; i < GroupStackValue.Count; i++)
						{
							GroupEntry entry = GroupStackValue[i];
							if (entry.Kind == GroupKind.Footer)
							{
								CurrentPageState.FooterTop = CurrentPageState.BodyBottom - entry.FooterHeight;
							}
						}
						NewPageFlag = true;
						return;
					}
					// In row mode the columns end at different heights, so page footers go below
					// the lowest one reached (MaxBottom).
					contentBottom = MaxBottom;
				}
				else
				{
					contentBottom = CurrentBottom;
				}
				this.RenderPageFooters(contentBottom);
				AddPagesToDocument(CurrentPageState);
				OnEndPage(CurrentPageState.ColumnLayouts[CurrentPageState.ColumnLayouts.Count - 1].PageNo);
				if (MaxPages > 0 && CurrentRenderState.Pages.Count >= MaxPages)
				{
					throw new FlexReportSourceException();
				}
				pageRow = CurrentPageState.PageY + 1;
				// Page numbering continues after the last horizontal page of the finished row.
				// Example: a row whose pages were numbered 3 and 4 is followed by page 5.
				pageNo = CurrentPageState.ColumnLayouts[CurrentPageState.ColumnLayouts.Count - 1].PageNo + 1;
				PageCounter++;
			}
			CurrentPageState = new PageLayoutState();
			CurrentPageState.PageY = pageRow;
			CurrentPageState.LoadPageLayout(LayoutInfo);
			CurrentColumn = new ColumnLayoutState();
			CurrentColumn.PageX = 0;
			CurrentColumn.PageNo = pageNo;
			CurrentColumn.PageCount = PageCounter;
			CurrentColumn.LoadColumnLayout(LayoutInfo);
			CurrentPageState.ColumnLayouts.Add(CurrentColumn);
			CurrentBottom = CurrentPageState.BodyTop;
			LastColumnBottom = CurrentBottom;
			MaxBottom = CurrentPageState.BodyTop;
			CurrentLeft = CurrentColumn.MarginLeft;
			ColumnIndex = 1;
			// The page and column layouts are loaded again after DoStartPage(), and the positions reset to
			// them, so anything DoStartPage() changes in LayoutInfo takes effect on this page.
			DoStartPage();
			CurrentPageState.LoadPageLayout(LayoutInfo);
			CurrentColumn.LoadColumnLayout(LayoutInfo);
			CurrentBottom = CurrentPageState.BodyTop;
			MaxBottom = CurrentPageState.BodyTop;
			CurrentLeft = CurrentColumn.MarginLeft;
			// No page header is drawn while the report header renders; while the report footer
			// renders, one is drawn only for AllPages or NotWithReportHdr.
			if (!IsRenderingReportHeader)
			{
				if (!IsRenderingReportFooter || LayoutInfo.PageHeader == HdrFtrEnum.AllPages || LayoutInfo.PageHeader == HdrFtrEnum.NotWithReportHdr)
				{
					SectionsList.PageHeader.LayoutSection(false, true);
					if (SectionsList.PageHeader.Visible)
					{
						double renderHeight = SectionsList.PageHeader.RenderHeight;
						if (BehaviorOptions.AllowHorizontalSplitting)
						{
							this.RenderSectionAt(SectionsList.PageHeader, CurrentColumn.MarginLeft, CurrentPageState.MarginTop, CurrentColumn.PageWidth - CurrentColumn.MarginRight, CurrentPageState.MarginTop + renderHeight);
						}
						else
						{
							this.RenderSectionAt(SectionsList.PageHeader, CurrentColumn.MarginLeft, CurrentPageState.MarginTop, CurrentColumn.MarginLeft + CurrentPageState.ColumnWidth * CurrentPageState.Columns, CurrentPageState.MarginTop + renderHeight);
						}
						CurrentBottom += renderHeight;
						LastColumnBottom = CurrentBottom;
						CurrentPageState.BodyTop += renderHeight;
					}
				}
			}
			RenderRepeatingHeaders(true, ti);
			Section pageFooter = SectionsList.PageFooter;
			Section footer = SectionsList.Footer;
			// The page footer is laid out under the report scope only to learn its visibility and
			// height for the reservation below.
			DataScope previousScope = ReportScriptContextValue.SetDataScope(dataScope);
			pageFooter.LayoutSection(false, true);
			ReportScriptContextValue.SetDataScope(previousScope);
			// When the page footer shows on this page, its height is taken off the body and off
			// the footer area.
			if (pageFooter.Visible && (!IsRenderingReportHeader || LayoutInfo.PageFooter == HdrFtrEnum.AllPages || LayoutInfo.PageFooter == HdrFtrEnum.NotWithReportFtr) && (!IsRenderingReportFooter || LayoutInfo.PageFooter == HdrFtrEnum.AllPages || LayoutInfo.PageFooter == HdrFtrEnum.NotWithReportHdr))
			{
				CurrentPageState.ShowFooter = true;
				CurrentPageState.BodyBottom -= pageFooter.RenderHeight;
				CurrentPageState.FooterTop -= pageFooter.RenderHeight;
			}
			// A repeating report footer reserves its height on every page; RenderPageFooters reads
			// ShowHeader to draw it.
			if (footer != null && footer.Visible && footer.Repeat)
			{
				CurrentPageState.ShowHeader = true;
				CurrentPageState.BodyBottom -= footer.RenderHeight;
				CurrentPageState.FooterTop -= footer.RenderHeight;
			}
			// Detail entries reserve their footer height from both the body and the footer top.
			// Footer entries move only FooterTop, because their footer is already being printed in
			// the body.
			foreach (GroupEntry current in GroupStackValue)
			{
				GroupKind kind = current.Kind;
				switch (kind)
				{
				case GroupKind.Detail:
					CurrentPageState.FooterTop -= current.FooterHeight;
					CurrentPageState.BodyBottom -= current.FooterHeight;
					break;
				case GroupKind.Footer:
					CurrentPageState.FooterTop -= current.FooterHeight;
					break;
				}
			}
			NewPageFlag = true;
		}

		/// <summary>
		/// Moves placement to the next horizontal page of the current page row. An existing column
		/// layout is reused; otherwise a new one is created with the next PageX and the page number
		/// after the last one. That page gets its own start-page call and a page header across its
		/// full printable width, under the same header rules as StartNewPage.
		/// </summary>
		private void AdvanceToNextColumn()
		{
			if (CurrentColumn.PageX < CurrentPageState.ColumnLayouts.Count - 1)
			{
				CurrentColumn = CurrentPageState.ColumnLayouts[CurrentColumn.PageX + 1];
				return;
			}
			PageCounter++;
			int num = CurrentColumn.PageX + 1;
			CurrentColumn = new ColumnLayoutState();
			CurrentColumn.LoadColumnLayout(LayoutInfo);
			CurrentColumn.PageX = num;
			CurrentColumn.PageNo = CurrentPageState.ColumnLayouts[CurrentPageState.ColumnLayouts.Count - 1].PageNo + 1;
			CurrentColumn.PageCount = PageCounter;
			CurrentPageState.ColumnLayouts.Add(CurrentColumn);
			DoStartPage();
			CurrentColumn.LoadColumnLayout(LayoutInfo);
			if (!IsRenderingReportHeader && (!IsRenderingReportFooter || LayoutInfo.PageHeader == HdrFtrEnum.AllPages || LayoutInfo.PageHeader == HdrFtrEnum.NotWithReportHdr))
			{
				SectionsList.PageHeader.LayoutSection(false, true);
				if (SectionsList.PageHeader.Visible)
				{
					double renderHeight = SectionsList.PageHeader.RenderHeight;
					this.RenderSectionAt(SectionsList.PageHeader, CurrentColumn.MarginLeft, CurrentPageState.MarginTop, CurrentColumn.PageWidth - CurrentColumn.MarginRight, CurrentPageState.MarginTop + renderHeight);
				}
			}
		}
	}
}

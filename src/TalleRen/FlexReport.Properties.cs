using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using C1.Document;
using C1.Document.Export;
using C1.Document.Serialization;
using TalleRen.Serialization;
using CultureInfo = System.Globalization.CultureInfo;
using RectangleF = System.Drawing.RectangleF;
using GrapeCity.Documents.Svg;

namespace TalleRen
{
	public partial class FlexReport : C1.Document.C1DocumentSource, C1.Document.Serialization.IC1Serializable, GroupOrSection
	{
		/// <summary>
		/// Setup exporting parameters.
		/// </summary>
		/// <param name="exporter">Exporter object</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalSetupExporter(ExportFilter exporter)
		{
			base.InternalSetupExporter(exporter);

			ExportFilter ep = exporter;

			// While the paginated pages are current, the export is capped at the pages they hold;
			// a null MaxPageNumber means no cap.
			if (PaginatedState != null && !PaginatedState.IsStale)
				ep.MaxPageNumber = PaginatedState.Pages.Count;
			else
				ep.MaxPageNumber = null;
		}

		/// <summary>
		/// Exports the report using the specified export filter. Called by ExportFilter when the document should be exported. Virtual function, can be overridden to support other types of objects being exported.
		/// </summary>
		/// <param name="exporter">Export filter.</param>
		/// <param name="context">Execution context.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalExport(ExportFilter exporter, IExecutionContext context)
		{
            ExportFilter ep = exporter;

			// Generation reports progress in the range 0 to 0.5, and the export itself uses 0.5 to
			// 1 (set further down).
			ProgressExecutionContext rec = new ProgressExecutionContext(context) { Start = 0, End = 0.5 };

			bool isPaginated = ep.IsPaginated();

            // Paginated filters read PaginatedState and all other filters read NonPaginatedState, so the
            // two kinds of export never share a page set.
            DocumentHolder pagesState = isPaginated ? PaginatedState : NonPaginatedState;

			// When the chosen state is stale, the pages are generated again into a new
			// DocumentHolder, and that holder is exported instead of the stored state.
			if (pagesState.IsStale)
            {
                // The new holder is made current only for the time generation takes.
                this.CurrentRenderState = new DocumentHolder(CreateDocument());
				try
				{
                    // Cleared so that the generation below runs again instead of reusing pages
                    // that were already loaded.
                    this.IsPagesLoaded = false;
					if (isPaginated)
                    {
						RenderBanded(rec);
					}
                    else
                    {
                        RenderReport(rec);
                    }
					
					// Export now reads the holder built above, not the state chosen before it.
					pagesState = this.CurrentRenderState;
				}
				finally
				{
					// Reset in finally, so the temporary holder never stays current even if
					// generation throws.
					this.CurrentRenderState = null;
				}
			}
			ep.Pages = pagesState.Pages;
			ep.Document = pagesState.Document;
			ep.PageSettings = this.PageSettings;

			try
			{
				rec.Start = 0.5;
				rec.End = 1;
				ep.Export(rec);
			}
			finally
			{
				// Pages and Document are detached from the filter even if Export throws, so the
				// filter keeps no reference to them afterwards.
				ep.Document = null;
				ep.Pages = null;
			}
		}

		/// <summary>
		/// Loads one named report from docDef. When cacheReports is true, it also caches every
		/// report in the file so Load(name) can switch between them later. Throws if the report is
		/// busy, if the file has no reports, or if the name is not found.
		/// </summary>
		internal void LoadReportDefinition(XmlDocumentWrapperBase docDef, string reportName, out bool isLegacy, bool cacheReports = true)
		{
			if (IsBusy)
				throw new Exception(Strings.Busy);
			string baseUri = docDef.FileName;

			// If the root has no Reports node, the cached definition stored under reportName is
			// used instead.
			XmlNodeWrapperBase nodeReports = docDef.Root.SelectSingleNode("Reports");
			string stringReports;
			if (nodeReports == null && CachedReportDefinitions.TryGetValue(reportName, out stringReports))
				nodeReports = ReadXmlFromString(stringReports).Root;

			if (nodeReports == null)
				throw new ArgumentException(string.Format(Strings.NoReportDefinitions, docDef.BaseURI));

			var names = nodeReports.SelectNodes("Report/Name");
			XmlNodeWrapperBase nodeReport = null;

			// With no name given, the first Report node is taken.
			if (string.IsNullOrEmpty(reportName))
			{
				nodeReport = nodeReports.SelectSingleNode("Report");
				if (nodeReport == null)
					throw new ArgumentException(string.Format(Strings.NoReportDefinitions, docDef.BaseURI));
			}
			else
			{
				if (names == null || names.Count <= 0)
					throw new ArgumentException(string.Format(Strings.NoReportDefinitions, docDef.BaseURI));
				// Names are compared ordinally and ignoring case. When two reports share a name,
				// the first one wins.
				foreach (XmlNodeWrapperBase nn in names)
					if (string.Compare(nn.GetInnerText(), reportName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						// Name is a child of Report, so its parent is the report node.
						nodeReport = nn.GetParent();
						break;
					}
				if (nodeReport == null)
					throw new ArgumentException(string.Format(Strings.ReportNotFound, reportName, docDef.BaseURI));
			}

			// Clear runs only after the report has been found, so a failed lookup leaves the
			// current report untouched.
			Clear();
			FileNameValue = baseUri;
			if (!string.IsNullOrEmpty(baseUri))
				BasePathValue = Path.GetDirectoryName(baseUri);
			// The presence of a FormatVersion node selects the current format; when it is absent,
			// the definition is read as legacy.
			VersionNodeValue = docDef.Root.SelectSingleNode("Reports/FormatVersion");

			if (VersionNodeValue != null)
			{
				C1FormatVersion ver = C1FormatVersion.Parse(VersionNodeValue.GetInnerText(), false);
				// A version string that does not parse throws instead of falling back to legacy
				// reading.
				if (ver == null)
					throw new ArgumentException(Strings.InvalidReportDefinition);
				DeserializeImpl(nodeReport, GetActualBasePath(this), ver, names, null);
				isLegacy = false;

				if (cacheReports)
				{
					// The cache is emptied first, so afterwards it holds only the reports of this
					// file. The legacy branch below adds entries without emptying the cache.
					CachedReportDefinitions.Clear();
					LoadReportXml(docDef);
				}
			}
			else
			{
				ReadLegacyDefinition(nodeReport);
				if (cacheReports)
					LoadReportXml(docDef);
				isLegacy = true;
			}

			OnReportDefinitionChanged();
		}

		/// <summary>
		/// Loads the named report from the cached report definitions.
		/// </summary>
		/// <param name="reportName">Name of the report.</param>
		public void Load(string reportName)
		{
			// Asking for the report that is already loaded does nothing.
			if (ReportNameValue != reportName)
			{
				string def;
				if (CachedReportDefinitions.TryGetValue(reportName, out def))
				{
					if (VersionNode != null)
					{
						// The current report is written back to the cache under its own name
						// before it is replaced, so its edits survive switching away and back.
						CacheReportDefinition();
						ResetState();
						// Subreports are resolved by name from the same cache.
						DeserializeImpl(ReadXmlFromString(def).Root.GetFirstChild(), GetActualBasePath(this), FormatVersion, null, delegate(string subreportName)
						{
							return ReadXmlFromString(CachedReportDefinitions[subreportName]).Root.GetFirstChild();
						});
					}
					else
					{
						// The legacy path does not write the current report back to the cache.
						ResetState();
						ReadLegacyDefinition(ReadXmlFromString(def).Root.GetFirstChild());
					}

					OnReportDefinitionChanged();
					return;
				}

				// An unknown name throws and leaves the loaded report unchanged.
				throw new ArgumentException(string.Format(Strings.ReportNotFound, reportName, FileNameValue));
			}
		}

		internal void CacheReportDefinition()
		{
			// A report without a name is never cached.
			if (ReportNameValue == null)
				return;

			var sb = new StringBuilder();
			var settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "  ";
			settings.OmitXmlDeclaration = true;
			using (var writer = XmlWriter.Create(sb, settings))
			{
				// Fonts are not embedded in the cached copy.
				Save(writer, false, false, FontEmbedType.None);
			}

			// This overwrites any earlier cached text for this name.
			CachedReportDefinitions[ReportNameValue] = sb.ToString();
		}

		/// <summary>
		/// Loads the first named report from raw XML bytes. It returns false instead of throwing
		/// when reports, names or a valid FormatVersion are missing. A false result after the Clear
		/// call below leaves the report cleared.
		/// </summary>
		private bool TryLoadFromBytes(byte[] b)
		{
			using (var ms = new MemoryStream(b))
			{
				XmlNodeWrapperBase nodeReports = ReadXmlFromStream(ms).Root.SelectSingleNode("Reports");
				if (nodeReports == null)
					return false;

				var names = nodeReports.SelectNodes("Report/Name");
				if (names == null || names.Count <= 0)
					return false;
				XmlNodeWrapperBase nodeReport = names[0].GetParent();

				Clear();
				XmlNodeWrapperBase nodeVersion = nodeReports.SelectSingleNode("FormatVersion");
				if (nodeVersion == null)
					return false;
				C1FormatVersion ver = C1FormatVersion.Parse(nodeVersion.GetInnerText(), false);
				if (ver == null)
					return false;
				DeserializeImpl(nodeReport, GetActualBasePath(this), ver, names, null);
				return true;
			}
		}

		/// <summary>
		/// Gets the list of report definitions available in the given C1Document.
		/// </summary>
		/// <param name="doc">C1Document with report definition XML.</param>
		/// <returns>List of reports defined in the given C1Document.</returns>
		public static string[] GetReportList(XmlDocumentWrapperBase doc)
		{
			var r = doc.Root.SelectNodes("Reports/Report/Name");
			if (r.Count < 1)
				return null;

			string[] a = new string[r.Count];
			for (int i = 0; i < r.Count; i++)
				a[i] = r[i].GetInnerText();

			return a;
		}

		#region Public

		/// <summary>
		/// Indicates whether the fields of the report should use right-to-left rules
		/// for rendering text. May be overridden by individual fields.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1FlexReport.RightToLeft", "Indicates whether the fields of the report should use right-to-left rules for rendering text. May be overridden by individual fields.")]
		[Browsable(false)]
		public bool? RightToLeft
		{
			get
			{
				return RightToLeftValue;
			}
			set
			{
				bool? rtl = RightToLeftValue;
				// HasValue is compared too, so switching between null and false counts as a
				// change.
				if (rtl.GetValueOrDefault() == value.GetValueOrDefault() && rtl.HasValue == value.HasValue)
					return;
				RightToLeftValue = value;
				OnReportDefinitionChanged();
			}
		}

		/// <summary>
		/// Actual value of the RightToLeft property. If the property is null, the value is taken
		/// from the parent report.
		/// </summary>
		[Browsable(false)]
		public bool ActualRightToLeft
		{
			get
			{
				// The order of precedence is: own value, then the page builder's value, then
				// DefaultRightToLeft.
				if (RightToLeftValue.HasValue)
					return RightToLeftValue.Value;
				if (PageBuilderValue != null)
					return PageBuilderValue.IsRightToLeft;
				return DefaultRightToLeft;
			}
		}

		/// <summary>
		/// Free space remaining on the current page before rendering overflows (only valid when
		/// rendering a paginated report).
		/// </summary>
		[Browsable(false)]
		public double AvailableHeight
		{
			get
			{
				var report = MasterReport;
				// Returns -1 outside generation and double.MaxValue for a report that is not
				// paginated. Otherwise it returns FooterTop minus CurrentBottom; for example, 10 -
				// 7.5 = 2.5.
				if (report.BusyState != C1DocumentSourceBusyState.Generating)
					return -1;
				if (!report.Paginated)
					return double.MaxValue;

				return report.CurrentPageState.FooterTop - report.CurrentBottom;
			}
		}

		[Browsable(false)]
		public DataScope CurrentDataScope
		{
			get
			{
				return ReportScriptContextValue.DataScope;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void PushDataScope(DataScope scope)
		{
			ReportScriptContextValue.PushDataScope(scope);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void PopDataScope()
		{
			ReportScriptContextValue.PopDataScope();
		}

		/// <summary>
		/// Gets or sets the <see cref="C1PageSettings"/> object that controls the page settings that this report uses.
		/// </summary>
		public override C1PageSettings PageSettings
		{
			get
			{
				// Built from Layout on every call, so changing the returned object does not change
				// the report until it is assigned back.
				return this.Layout.GetPageSettings(null);
			}
			set
			{
				// Null is rejected, because the settings are copied into Layout.
				if (value == null)
					throw new ArgumentException("PageSettings");

				this.Layout.LoadFromPageSettings(value);
				OnReportDefinitionChanged();
			}
		}

		/// <summary>
		/// The culture actually in use: the <see cref="Culture"/> value if set,
		/// otherwise <see cref="CultureInfo.CurrentCulture"/>.
		/// </summary>
		[Browsable(false)]
		public CultureInfo ActualCulture
		{
			get
			{
				if (CultureValue != null)
					return CultureValue;
				return CultureInfo.CurrentCulture;
			}
		}

		/// <summary>
		/// Culture used to convert to/from strings. By default <see cref="CultureInfo.CurrentCulture"/> is used.
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Behavior")]
		[C1Description("C1FlexReport.Culture", "Culture used to convert to/from strings. By default CultureInfo.CurrentCulture is used.")]
		[Browsable(false)]
		public CultureInfo Culture
		{
			get
			{
				return this.CultureValue;
			}
			set
			{
				if (C1.Document.Utils.IsCulturesSame(CultureValue, value))
					return;
				this.CultureValue = value;
				OnReportDefinitionChanged();
			}
		}

		/// <summary>
		/// Supported export providers
		/// </summary>
		public override ExportProvider[] SupportedExportProviders
		{
			get
			{
				// A new array is returned on each call.
				return new ExportProvider[]
			{
					ExportProvider.PdfExportProviderC1Pdf,
					ExportProvider.PdfExportProvider,
					ExportProvider.HtmlExportProvider,
					ExportProvider.DocxExportProvider,
					ExportProvider.RtfExportProvider,
					ExportProvider.XlsxExportProvider,
					ExportProvider.XlsExportProvider,
					ExportProvider.BmpExportProvider,
					ExportProvider.PngExportProvider,
					ExportProvider.JpegExportProvider,
					ExportProvider.GifExportProvider,
					ExportProvider.CsvExportProvider,
			};
			}
		}

		/// <summary> 
		/// Features supported by this IC1DocumentSource 
		/// </summary> 
		public override C1DocumentSourceFeatures Features
		{
			get
			{
				return FeaturesValue;
			}
		}
		#endregion

		public override NetworkCredential Credential
		{
			get
			{
				return NetworkCredentialValue;
			}
			set
			{
				NetworkCredentialValue = value;
			}
		}

		/// <summary>
		/// Gets the underlying C1Document object that may be used to export the documentation in a given format. 
		/// </summary>
		public override C1Document Document
		{
			get
			{
				// Read under syncLock; the result is null while GeneratedState is null.
				lock (syncLock)
				{
					return GeneratedState == null ? null : GeneratedState.Document;
				}
			}
		}

		/// <summary>
		/// Gets the name of the temporary document containing the report.
		/// </summary>
		public override string DocumentName
		{
			get
			{
				return ReportNameValue;
			}
		}

		/// <summary> 
		/// Gets or sets the report name.
		/// </summary> 
		[DefaultValue(null)]
		[ParenthesizePropertyName(true)]
		[MergableProperty(false)]
		[RefreshProperties(RefreshProperties.All)]
		[C1Category("Design")]
		[C1Description("C1FlexReport.ReportName", "Gets or sets the report name.")]
		public string ReportName
		{
			get
			{
				return ReportNameValue;
			}
			set
			{
				if (ReportNameValue != value)
				{
					// The cache entry under the old name is removed and the current definition is
					// cached under the new name. A null new name leaves nothing cached.
					if (ReportNameValue != null)
						CachedReportDefinitions.Remove(ReportNameValue);
					ReportNameValue = value;
					CacheReportDefinition();
				}
			}
		}

		/// <summary>
		/// Gets the collection of fields defined in the report.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FieldCollection Fields
		{
			get
			{
				return FieldsList;
			}
		}

		/// <summary> 
		/// Gets the collection of data sources defined in the report. 
		/// </summary> 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataSourceCollection DataSources
		{
			get
			{
				return _dataSources;
			}
		}

		/// <summary>
		/// Gets the collection of sections defined in the report.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SectionCollection Sections
		{
			get
			{
				return SectionsList;
			}
		}

		/// <summary> 
		/// Gets the collection of parameters given to the report. 
		/// </summary> 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ReportParameterCollection Parameters
		{
			get { return (ReportParameterCollection)base.Parameters; }
		}

		/// <summary> 
		/// Gets the collection of groups in the report. 
		/// </summary> 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GroupCollection Groups
		{
			get
			{
				return GroupsList;
			}
		}

		/// <summary>
		/// Gets the file name from which the report was loaded.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string FileName
		{
			get
			{
				return FileNameValue;
			}
			internal set
			{
				FileNameValue = value;
			}
		}

		/// <summary>
		/// Gets or sets base file path for the relative image paths.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string BasePath
		{
			get
			{
				return BasePathValue;
			}
			set
			{
				BasePathValue = value;
			}
		}

		/// <summary> 
		/// Default font used by report fields. 
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1FlexReport.Font", "The default font used by report fields.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FontHolder Font
		{
			get
			{
				return FontsList.Default;
			}
			set
			{
				if (Font == value)
					return;

				// The chosen font is moved or inserted at index 0 of FontsList. A null value, or a
				// value whose Font is null, leaves the list unchanged but still raises the change
				// notification.
				if (value != null && value.Font != null)
				{
					FontData fd = FontsList.FindFont(value.Font, true);
					if (fd != null)
					{
						// If the matching entry is already the default, it is left where it is.
						if (fd != FontsList.Default)
						{
							FontsList.Remove(fd);
							FontsList.Insert(0, fd);
						}
					}
					else
					{
						FontsList.Insert(0, new FontData(value, FontEmbedType.None));
					}
				}

				OnReportDefinitionChanged();
			}
		}

		/// <summary>
		/// The data used by report fonts.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1FlexReport.Fonts", "The data used by report fonts.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FontDataCollection Fonts
		{
			get
			{
				return FontsList;
			}
		}

		internal void AssignFontData(FontHolder fc, string text)
		{
			// A FontData is attached only once per holder: an existing match is reused, otherwise
			// a new one without embedding is added. The text is recorded on every call.
			if (fc._fontData == null)
			{
				FontData fd = FontsList.FindFont(fc.Font, false);
				if (fd == null)
				{
					fd = new FontData(fc, FontEmbedType.None);
					FontsList.Add(fd);
				}
				fc._fontData = fd;
			}
			fc._fontData.Add(text);

		}

		/// <summary>
		/// Arbitrary user-defined data.
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Design")]
		[C1Description("C1FlexReport.Tag", "Specifies arbitrary user-defined data.")]
		[TypeConverter(typeof(StringConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Tag
		{
			get
			{
				return TagValue;
			}
			set
			{
				if (TagValue == value)
					return;
				TagValue = value;
				OnReportDefinitionChanged();
			}
		}

		/// <summary> 
		/// Options controlling the behavior of the report.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1FlexReport.BehaviorOptions", "Options controlling the behavior of the report.")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BehaviorOptions BehaviorOptions
		{
			get
			{
				return BehaviorOptionsValue;
			}
		}

		/// <summary>
		/// The report metadata (title, author, keywords, etc).
		/// </summary>
		[C1Category("Design")]
		[C1Description("C1FlexReport.ReportInfo", "The report metadata (title, author, keywords, etc).")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ReportInfo ReportInfo
		{
			get
			{
				return ReportInfoValue;
			}
			set
			{
				if (ReportInfoValue == value)
					return;
				// The PropertyChanged handler moves from the old info object to the new one, so
				// only the current object raises changes.
				if (ReportInfoValue != null)
				{
					ReportInfoValue.PropertyChanged -= HandleSectionsChanged;
				}
				ReportInfoValue = value;
				if (ReportInfoValue != null)
				{
					ReportInfoValue.PropertyChanged += HandleSectionsChanged;
				}
				OnReportDefinitionChanged();
			}
		}

		/// <summary>
		/// The report's main data source (null if the report is unbound). 
		/// </summary>
		[C1Category("Data")]
		[C1Description("C1FlexReport.DataSource", "The report's main data source (none if the report is unbound).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataSource DataSource
		{
			get
			{
				// The data source is stored only by name; the getter returns whatever FindByName
				// yields for that name.
				return _dataSources.FindByName(DataSourceNameValue);
			}
			set
			{
				if (value == null)
				{
					if (string.IsNullOrEmpty(DataSourceNameValue))
						return;
					DataSourceNameValue = null;
				}
				else
				{
					// Only a data source already in DataSources can be assigned.
					if (_dataSources.IndexOf(value) < 0)
						throw new ArgumentException();
					if (DataSourceNameValue == value.Name)
						return;
					DataSourceNameValue = value.Name;
				}

				OnReportDefinitionChanged();
			}
		}

		/// <summary>
		/// Name of the DataSource.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DataSourceName
		{
			get
			{
				return DataSourceNameValue;
			}
			// Unlike DataSource, this setter accepts any name without checking it against
			// DataSources.
			set
			{
				if (DataSourceNameValue == value)
					return;
				DataSourceNameValue = value;
				OnReportDefinitionChanged();
			}
		}

		/// <summary> 
		/// Page layout of the report (size, margins, orientation). 
		/// </summary> 
		[C1Category("Layout")]
		[C1Description("C1FlexReport.Layout", "The report's page layout.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Layout Layout
		{
			get
			{
				return LayoutInfo;
			}
		}

		/// <summary>
		/// If non-0, specifies the maximum number of pages to render.
		/// </summary>
		[DefaultValue(0)]
		[C1Category("Behavior")]
		[C1Description("C1FlexReport.MaxPages", "The maximum number of pages to render.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MaxPages
		{
			get
			{
				return MaxPagesValue;
			}
			set
			{
				if (MaxPagesValue == value)
					return;
				MaxPagesValue = value;
				OnReportDefinitionChanged();
			}
		}

		/// <summary> 
		/// Indicates whether Windows messages should be processed while rendering the report. 
		/// </summary> 
		[DefaultValue(true)]
		[C1Category("Behavior")]
		[C1Description("C1FlexReport.DoEvents", "Indicates whether Windows messages should be processed while rendering the report.")]
		public bool DoEvents
		{
			get
			{
				return doEvents;
			}
			set
			{
				doEvents = value;
			}
		}

		/// <summary>
		/// Set to true to cancel rendering the report.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Cancel
		{
			get
			{
				return CancelValue;
			}
			set
			{
				CancelValue = value;
			}
		}

		/// <summary>
		/// Script executed when the report starts rendering. 
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Script")]
		[C1Description("C1FlexReport.OnOpen", "Script executed when the report starts rendering.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OnOpen
		{
			get
			{
				return OnOpenValue;
			}
			set
			{
				OnOpenValue = value;
			}
		}

		/// <summary>
		/// Script executed when the report finishes rendering. 
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Script")]
		[C1Description("C1FlexReport.OnClose", "Script executed when the report finishes rendering.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OnClose
		{
			get
			{
				return OnCloseValue;
			}
			set
			{
				OnCloseValue = value;
			}
		}

		/// <summary>
		/// Script executed if the report has no data.
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Script")]
		[C1Description("C1FlexReport.OnNoData", "Script executed if the report has no data.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OnNoData
		{
			get
			{
				return OnNoDataValue;
			}
			set
			{
				OnNoDataValue = value;
			}
		}

		/// <summary>
		/// Script executed when a new page is created.
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Script")]
		[C1Description("C1FlexReport.OnPage", "Script executed when a new page is created.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OnPage
		{
			get
			{
				return OnPageValue;
			}
			set
			{
				OnPageValue = value;
			}
		}

		/// <summary>
		/// Script executed when an error occurs.
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Script")]
		[C1Description("C1FlexReport.OnError", "Script executed when an error occurs.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OnError
		{
			get
			{
				return OnErrorValue;
			}
			set
			{
				OnErrorValue = value;
			}
		}

		/// <summary>
		/// Script module where global (within the current report) VBScript functions
		/// and subroutines can be defined.
		/// </summary>
		[DefaultValue(null)]
		[C1Category("Script")]
		[C1Description("C1FlexReport.GlobalScripts", "Script module where global (within the current report) VBScript functions and subroutines can be defined.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string GlobalScripts
		{
			get
			{
				return GlobalScriptsValue;
			}
			set
			{
				GlobalScriptsValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the label offset; the value cannot be negative.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int LabelOffset
		{
			get
			{
				return LabelOffsetValue;
			}
			set
			{
				// A negative value throws even when it equals the stored value.
				if (value < 0)
					throw new ArgumentException(Strings.LabelOffsetCannotBeNegative);
				if (LabelOffsetValue == value)
					return;
				LabelOffsetValue = value;
				OnReportDefinitionChanged();
			}
		}

		/// <summary>
		/// Method used to process CanGrow/CanShrink fields.
		/// </summary>
		[DefaultValue(GrowShrinkModeEnum.TalleRen)]
		[C1Category("Behavior")]
		[C1Description("C1FlexReport.GrowShrinkMode", "Method used to process CanGrow/CanShrink fields.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GrowShrinkModeEnum GrowShrinkMode
		{
			get
			{
				return GrowShrinkModeValue;
			}
			set
			{
				if (GrowShrinkModeValue == value)
					return;
				GrowShrinkModeValue = value;
				OnReportDefinitionChanged();
			}
		}

		/// <summary>
		/// Indicates whether by default script errors should be ignored.
		/// </summary>
		[DefaultValue(true)]
		[C1Category("Behavior")]
		[C1Description("C1FlexReport.IgnoreScriptErrors", "Indicates whether by default script errors should be ignored.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IgnoreScriptErrors
		{
			get
			{
				return ignoreScriptErrors;
			}
			set
			{
				if (ignoreScriptErrors == value)
					return;
				ignoreScriptErrors = value;
				OnReportDefinitionChanged();
			}
		}

		/// <summary> 
		/// Indicates whether master report's script objects should be visible to subreports.
		/// </summary>
		[DefaultValue(false)]
		[C1Category("Behavior")]
		[C1Description("C1FlexReport.ExposeScriptObjects", "Indicates whether master report's script objects should be visible to subreports.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ExposeScriptObjects
		{
			get
			{
				return ExposeScriptObjectsValue;
			}
			set
			{
				if (ExposeScriptObjectsValue == value)
					return;
				ExposeScriptObjectsValue = value;
				OnReportDefinitionChanged();
			}
		}

		/// <summary>
		/// If non-0, specifies the number of detail records to render per page or group.
		/// </summary>
		[DefaultValue(0)]
		[C1Category("Behavior")]
		[C1Description("C1FlexReport.RecordsPerPage", "If non-0, specifies the number of detail records to render per page or group.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RecordsPerPage
		{
			get
			{
				return RecordsPerPageValue;
			}
			set
			{
				if (RecordsPerPageValue == value)
					return;
				RecordsPerPageValue = value;
				OnReportDefinitionChanged();
			}
		}

		/// <summary>
		/// Gets or sets the current page.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Page
		{
			get
			{
				// Returns 0 when there is no CurrentColumn; the setter throws in that case.
				return CurrentColumn != null ? CurrentColumn.PageNo : 0;
			}
			set
			{
				if (CurrentColumn == null)
					throw new InvalidOperationException();
				CurrentColumn.PageNo = value;
			}
		}

		/// <summary>
		/// Gets the parent report.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FlexReport ParentReport
		{
			get
			{
				return PageBuilderValue != null ? PageBuilderValue.ParentReport : null;
			}
		}

		/// <summary> 
		/// Gets or sets the report definition as an XML string.
		/// </summary> 
		[Browsable(false)]
		public string ReportDefinition
		{
			get
			{
				// Invariant culture and no XML declaration keep the text the same whatever the
				// current culture.
				using (var sw = new StringWriter(CultureInfo.InvariantCulture))
				{
					var settings = new XmlWriterSettings();
					settings.OmitXmlDeclaration = true;

					using (var writer = XmlWriter.Create(sw, settings))
					{
						Save(writer, true, FontEmbedType.None);
					}
					sw.Flush();

					return sw.ToString();
				}
			}
			set
			{
				// Assigning through this property always marks the report dirty.
				SetReportDefinition(value, true);
			}
		}

		/// <summary> 
		/// The watermark drawn under the report's main content. 
		/// </summary> 
		[C1Category("Layout")]
		[C1Description("C1FlexReport.Watermark", "The watermark drawn under the report's main content.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Watermark Watermark
		{
			get
			{
				return WatermarkValue;
			}
		}

		/// <summary> 
		/// The overlay drawn over the report's main content.
		/// </summary> 
		[C1Category("Layout")]
		[C1Description("C1FlexReport.Overlay", "The overlay drawn over the report's main content.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Watermark Overlay
		{
			get
			{
				return OverlayValue;
			}
		}

		/// <summary>
		/// Makes sure that the Fields collection is sorted according to sort order
		/// specified for the fields, for performance reasons.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SortFields()
		{
			FieldsList.ItemList.Sort(SectionFieldComparer.Instance);
			// After sorting, each field's SortIndex equals its position in the sorted list.
			for (int i = 0; i < FieldsList.Count; i++)
				FieldsList[i].SortIndex = i;
		}

		/// <summary>
		/// Begins a batch of bulk changes to the report definition.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void BeginUpdate()
		{
			// Must be paired with EndUpdate; the counter only counts nesting.
			UpdateCounter++;
		}

		/// <summary>
		/// Ends a batch of bulk changes to the report definition.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void EndUpdate()
		{
			UpdateCounter--;
			// Raises the change notification on every call, including calls from nested levels.
			OnReportDefinitionChanged();
		}

		/// <summary>
		/// Gets the SVG class for a report page or null if the page is not available.
		/// </summary>
		public GcSvgDocument GetPageImageSvg(int pageIndex)
		{
			// Page sizes are converted at 96 DPI. For example, if MeasurementUnits is inches, a
			// width of 8.5 becomes 816 SVG units.
			const float dpiX = 96;
			const float dpiY = 96;
			C1Page page = GetLoadedPage(pageIndex);

			// Pages that have not been generated yet give null; this method does not start
			// generation.
			if (page == null)
				return null;

			RectangleF pageRect = new RectangleF(0, 0, (float) Unit.Convert(page.FullWidth, page.Document.MeasurementUnits, dpiX),
				(float) Unit.Convert(page.FullHeight, page.Document.MeasurementUnits, dpiY));
			GcSvgGraphics svgGraphics = new GcSvgGraphics(pageRect.Width, pageRect.Height);
			using (C1.Document.Util.C1ExportGraphics g = new C1.Document.Util.C1ExportGraphics(svgGraphics))
			{
				page.Draw(g, C1.Document.Utils.ZeroPoint, null, null, C1.Document.DrawAttrs.Whiten);
			}
			return svgGraphics.ToSvgDocument();
		}

		/// <summary>
		/// Marks the report definition as changed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetDirty()
		{
			OnReportDefinitionChanged();
		}

		/// <summary>
		/// Loads the report definition from the given string.
		/// </summary>
		/// <param name="reportDefinition">The report definition as a string.</param>
		/// <param name="isDirty">Indicates whether the report definition is dirty.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetReportDefinition(string reportDefinition, bool isDirty)
		{
			if (string.IsNullOrEmpty(reportDefinition))
			{
				Clear();
			}
			else
			{

				// The base path is kept across Clear, so relative image paths still resolve after
				// loading from a string.
				string bp = BasePathValue;
				Clear();
				BasePathValue = bp;

				var doc = ReadXmlFromString(reportDefinition);
				// The string is read with the report's current FormatVersion, and no subreport
				// resolver is passed.
				DeserializeImpl(doc.Root.GetFirstChild(), GetActualBasePath(this), FormatVersion, null, null);
			}

			// Dirty is set before the change notification, so handlers see the new flag.
			base.Dirty = isDirty;
			OnReportDefinitionChanged();
		}

		/// <summary>
		/// Gets the already generated <see cref="C1Page"/> from its index.
		/// </summary>
		/// <param name="pageIndex">Page index.</param>
		/// <returns>Returns <see cref="C1Page"/> object.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override C1Page GetLoadedPage(int pageIndex)
		{
			lock (syncLock)
			{
				// Read under syncLock. Indexes past the generated pages give null.
				return (GeneratedState == null || pageIndex >= GeneratedState.Pages.Count) ? null : GeneratedState.Pages[pageIndex];
			}
		}
    }

}

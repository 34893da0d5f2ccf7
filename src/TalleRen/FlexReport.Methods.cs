/*
 * Loads, saves, copies and resets a report definition, and exposes the report's scripting,
 * rendering and legacy-import entry points. Every load path clears the definition cache, turns its
 * input into an XML node wrapper and passes it to LoadReportDefinition. Saving writes a "Reports"
 * root holding a FormatVersion element and then either this report, through the shared serializer,
 * or every cached definition. ResetState puts the report back to one data source named "Main" with
 * empty fields, sections, groups and parameters, and ReadLegacyDefinition relies on that state
 * when it fills the report from an older XML layout. Script calls all go through
 * ReportScriptContextValue, and global scripts are parsed lazily through the globalScriptPending
 * flag.
 */
using TalleRen.ScriptEngine;

namespace TalleRen
{
	public partial class FlexReport : C1.Document.C1DocumentSource, C1.Document.Serialization.IC1Serializable, GroupOrSection
	{
		public void Clear()
		{
			// Clearing the file name and base path first means a cleared report falls back to
			// DefaultBasePath or the current directory in GetActualBasePath.
			FileNameValue = null;
			BasePathValue = null;
			ResetState();
		}
		void ResetState()
		{
			// Only the two render states are reset under syncLock; the definition collections
			// below are cleared outside the lock.
			lock (syncLock)
			{
				PaginatedState.Reset();
				NonPaginatedState.Reset();
			}
			FieldsList.ClearItems();
			SectionsList.ClearItems();
			Parameters.ClearWithoutNotify();
			GroupsList.ClearItems();
			_dataSources.ClearItems();
			// A report always keeps one default data source named "Main" at index 0, and
			// DataSourceNameValue points at it; ReadLegacyDefinition imports the legacy DataSource
			// node into _dataSources[0] and depends on this entry.
			_dataSources.Items.Add(new DataSource()
			{
				ParentReport = this,
				UncheckedName = "Main",
			}
			);
			DataSourceNameValue = "Main";
			FontsList.ReleaseFonts();
			LayoutInfo.Reset();
			BehaviorOptionsValue.Reset();
			WatermarkValue.Reset();
			OverlayValue.Reset();
			RightToLeftValue = null;

			ReportInfoValue.Clear();
			ExposeScriptObjectsValue = false;
			ignoreScriptErrors = true;
			ReportNameValue = null;
			MaxPagesValue = 0;
			OnOpenValue = null;
			OnCloseValue = null;
			OnNoDataValue = null;
			OnPageValue = null;
			OnErrorValue = null;
			GlobalScriptsValue = null;
			LabelOffsetValue = 0;
			GrowShrinkModeValue = GrowShrinkModeEnum.TalleRen;
			RecordsPerPageValue = 0;

			// GroupsList was cleared above, so the group sections are rebuilt for a group count of
			// zero.
			SectionsList.AddGroupSections(GroupsList.Count);

			// PageCountChanged is raised only when the count actually drops from a nonzero value
			// to 0, so clearing an empty report raises no event.
			if (base.PageCount != 0)
			{
				base.PageCount = 0;
				OnPageCountChanged();
			}
		}

		public void Load(System.IO.Stream stream, string reportName, out bool converted)
		{
			// The stream and file loads refuse to run while the report is busy and throw with the
			// Busy message.
			if (base.IsBusy)
			{
				throw new System.Exception(TalleRen.Strings.Busy);
			}
			// Definitions cached from a previous file are dropped so that they cannot mix with the
			// report being loaded.
			if (System.Linq.Enumerable.Any(CachedReportDefinitions))
			{
				CachedReportDefinitions.Clear();
			}
			var doc = ReadXmlFromStream(stream);
			// The final true asks LoadReportDefinition to load every report in the file, as in the
			// XmlDocument overload that takes no loadAllReports argument.
			LoadReportDefinition(doc, reportName, out converted, true);
		}

		public void Load(System.IO.Stream stream, string reportName)
		{
			bool converted;
			Load(stream, reportName, out converted);
		}

		public void Load(string fileName, string reportName, out bool converted)
		{
			if (base.IsBusy)
			{
				throw new System.Exception(TalleRen.Strings.Busy);
			}
			if (System.Linq.Enumerable.Any(CachedReportDefinitions))
			{
				CachedReportDefinitions.Clear();
			}
			var doc = ReadXmlFromFile(fileName);
			LoadReportDefinition(doc, reportName, out converted, true);
		}

		public void Load(string fileName, string reportName)
		{
			bool converted;
			Load(fileName, reportName, out converted);
		}

		public void Save(string fileName)
		{
			Save(fileName, false);
		}

		/// <summary>
		/// embedAll sets both embedImages and embedSubReports, and saveAll stays false, so only the
		/// current report is written.
		/// </summary>
		public void Save(string fileName, bool embedAll, FontEmbedType embedFonts = FontEmbedType.None)
		{
			Save(fileName, embedAll, embedAll, false, embedFonts);
		}

		public void Save(string fileName, bool embedImages, bool embedSubReports, bool saveAll = false, FontEmbedType embedFonts = FontEmbedType.None)
		{
			// FileMode.Create replaces an existing file. FileShare.Read lets other readers open it
			// while it is written, and the stream is closed when the nested Save returns.
			using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
			{
				Save(fs, embedImages, embedSubReports, saveAll, embedFonts);
			}
		}

		public void Load(System.Xml.XmlDocument doc, string reportName, out bool converted)
		{
			Load(doc, reportName, out converted, true);
		}

		public void Load(System.Xml.XmlDocument doc, string reportName, out bool converted, bool loadAllReports)
		{
			if (System.Linq.Enumerable.Any(CachedReportDefinitions))
			{
				CachedReportDefinitions.Clear();
			}
			// The XmlDocument is wrapped as a serializer node so that both XML APIs share one
			// LoadReportDefinition path.
			var node = C1.Document.Serialization.XmlDocumentWrapper.FromXmlDocument(doc);
			LoadReportDefinition(node, reportName, out converted, loadAllReports);
		}

		public void Load(System.Xml.XmlDocument doc, string reportName)
		{
			bool converted;
			Load(doc, reportName, out converted);
		}

		public void Load(System.Xml.Linq.XDocument doc, string reportName, out bool converted)
		{
			if (System.Linq.Enumerable.Any(CachedReportDefinitions))
			{
				CachedReportDefinitions.Clear();
			}
			var node = C1.Document.Serialization.XDocumentWrapper.FromXDocument(doc);
			LoadReportDefinition(node, reportName, out converted, true);
		}

		public void Load(System.Xml.Linq.XDocument doc, string reportName)
		{
			bool converted;
			Load(doc, reportName, out converted);
		}

		public void Save(System.IO.Stream stream, bool embedImages, bool embedSubReports, bool saveAll = false, FontEmbedType embedFonts = FontEmbedType.None)
		{
			// A null encoding makes XmlTextWriter write UTF-8. The raw bytes written in the
			// saveAll branch are UTF-8 as well, so the whole file has one encoding.
			using (var writer = new System.Xml.XmlTextWriter(stream, null))
			{
				writer.Formatting = System.Xml.Formatting.Indented;
				writer.IndentChar = ' ';
				writer.Indentation = 2;
				writer.WriteStartDocument();
				// Every saved file has a "Reports" root whose first child is FormatVersion, and
				// the report definitions follow as siblings.
				writer.WriteStartElement("Reports");
				writer.WriteStartElement("FormatVersion");
				writer.WriteString(FormatVersion.ToString());
				writer.WriteEndElement();
				// Flush pushes the buffered root and FormatVersion elements to the stream before
				// raw bytes go to BaseStream; without it the raw definitions could land ahead of
				// them.
				writer.Flush();
				if (saveAll)
				{
					// The current report is cached first so that it is written together with the
					// other cached definitions.
					CacheReportDefinition();
					foreach (var kvp in CachedReportDefinitions)
					{
						var r = System.Text.Encoding.UTF8.GetBytes(kvp.Value);
						// Each cached definition is stored as XML text and written verbatim after
						// a CR LF pair, bypassing the writer. The writer still sees "Reports" as
						// open, so the WriteEndElement below closes the root after them.
						writer.BaseStream.Write(new byte[] { 13, 10 }, 0, 2);
						writer.BaseStream.Write(r, 0, r.Length);
					}
				}
				else
				{
					Save(writer, embedImages, embedSubReports, embedFonts);
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}

		public void Save(System.Xml.XmlWriter writer)
		{
			Save(writer, false, false);
		}

		public void Save(System.Xml.XmlWriter writer, bool embed, FontEmbedType embedFonts = FontEmbedType.None)
		{
			Save(writer, embed, embed, embedFonts);
		}

		public void Save(System.Xml.XmlWriter writer, bool embedImages, bool embedSubReports, FontEmbedType embedFonts = FontEmbedType.None)
		{
			// These options live on the shared _serializer, so each call overwrites what an
			// earlier save set.
			this._serializer.EmbedFonts = embedFonts;
			this._serializer.EmbedImages = embedImages;
			this._serializer.EmbedSubReports = embedSubReports;
			// BasePath is reset to null on every save through a writer.
			this._serializer.BasePath = null;

			this._serializer.Serialize(writer, this, "Report");
		}
		public void CopyDefinitionFrom(FlexReport source)
		{
			// Clear empties the collections and resets every setting first, so the Assign calls
			// below replace content rather than append to it.
			Clear();
			FontsList.CopyFrom(source.FontsList);
			LayoutInfo.AssignFrom(source.LayoutInfo);
			BehaviorOptionsValue.AssignFrom(source.BehaviorOptionsValue);
			WatermarkValue.AssignFrom(source.WatermarkValue);
			OverlayValue.AssignFrom(source.OverlayValue);
			ReportInfoValue.AssignFrom(source.ReportInfoValue);
			MaxPagesValue = source.MaxPagesValue;
			ReportNameValue = source.ReportNameValue;
			OnOpenValue = source.OnOpenValue;
			OnCloseValue = source.OnCloseValue;
			OnNoDataValue = source.OnNoDataValue;
			OnPageValue = source.OnPageValue;
			OnErrorValue = source.OnErrorValue;
			GlobalScriptsValue = source.GlobalScriptsValue;
			DataSourceNameValue = source.DataSourceNameValue;
			TagValue = source.TagValue;
			LabelOffsetValue = source.LabelOffsetValue;
			GrowShrinkModeValue = source.GrowShrinkModeValue;
			RecordsPerPageValue = source.RecordsPerPageValue;
			NetworkCredentialValue = source.NetworkCredentialValue;
			CultureValue = source.CultureValue;
			FileNameValue = source.FileNameValue;
			BasePathValue = source.BasePathValue;
			RightToLeftValue = source.RightToLeftValue;
			Parameters.AssignFrom(source.Parameters);
			_dataSources.AssignItems(source._dataSources);
			GroupsList.AssignItems(source.GroupsList);
			SectionsList.AssignItems(source.SectionsList);
			FieldsList.AssignItems(source.FieldsList);
			// The copied definition is cached, and OnReportDefinitionChanged is called only after
			// every part has been assigned.
			CacheReportDefinition();
			OnReportDefinitionChanged();
		}

		public object Evaluate(string expression)
		{
			object evaluated;
			// The expression text is passed twice, as the code and as its name, and the outcome
			// goes back through the out parameter.
			ReportScriptContextValue.Evaluate(expression, expression, out evaluated);
			return evaluated;
		}


		public object Evaluate(string expression, IReportScriptContext context)
		{
			// The caller's context is combined with the report's own script context, so the
			// expression sees both; ReportScriptContextValue is not changed.
			var ctx = new ScriptEvaluator(ReportScriptContextValue, context);

			object evaluated;
			ctx.Evaluate(expression, expression, out evaluated);
			return evaluated;
		}

		public void Execute(string statement)
		{
			// Statements run under the user-script name; the final true is passed through to the
			// context unchanged.
			ReportScriptContextValue.Execute(statement, c_ScriptNameUserScript, true);
		}

		public void Execute(string statement, IReportScriptContext context)
		{
			var ctx = new ScriptEvaluator(ReportScriptContextValue, context);
			ctx.Execute(statement, c_ScriptNameUserScript, true);
		}

		/// <summary>
		/// Parse errors are returned instead of thrown. A null result means the expression parsed,
		/// and any exception from the parser is returned as it is.
		/// </summary>
		public System.Exception ParseExpression(string expression)
		{
			try
			{
				ReportScriptContextValue.ParseExpression(expression);
				return null;
			}
			catch (System.Exception exc)
			{
				return exc;
			}
		}

		public System.Exception ParseStatement(string statement)
		{
			try
			{
				ReportScriptContextValue.ParseStatement(new TalleRen.ScriptEngine.Script(statement, c_ScriptNameUserScript, false));
				return null;
			}
			catch (System.Exception exc)
			{
				return exc;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public System.Exception ParseStatement(string statement, string name, bool isGlobal)
		{
			try
			{
				ReportScriptContextValue.ParseStatement(new TalleRen.ScriptEngine.Script(statement, name, isGlobal));
				// A successful global parse marks the stored global scripts for re-parsing, which
				// happens on the next ParseGlobalScript call.
				if (isGlobal)
					globalScriptPending = true;
				return null;
			}
			catch (System.Exception exc)
			{
				return exc;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void ParseGlobalScript()
		{
			// Nothing runs unless a re-parse is pending and GlobalScriptsValue has text.
			if (globalScriptPending && !string.IsNullOrEmpty(GlobalScriptsValue))
			{
				try
				{
					ReportScriptContextValue.ParseStatement(new TalleRen.ScriptEngine.Script(GlobalScriptsValue, c_ScriptNameGlobalScripts, true));
					// The pending flag is cleared only on success. A failing global script is
					// ignored here and tried again on the next call, so GetGlobalSubs and
					// GetGlobalFunctions still answer from what the engine already holds.
					globalScriptPending = false;
				}
				catch
				{
				}
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetGlobalSubs()
		{
			// The global scripts are parsed first so that the list reflects the current
			// GlobalScriptsValue.
			ParseGlobalScript();
			return scriptEngine.GetSubs(true);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetGlobalFunctions()
		{
			ParseGlobalScript();
			return scriptEngine.GetFunctions(true);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string ValueToString(object value)
		{
			return ReportScriptContextValue.ValueToString(value);
		}

		public void Render()
		{
			// Render and the methods below it are aliases that forward directly to the Generate
			// and Export members.
			Generate();
		}

		public C1.Document.IAsyncActionWithProgress<double> RenderAsyncEx()
		{
			return GenerateAsyncEx();
		}

		public System.Threading.Tasks.Task RenderAsync()
		{
			return GenerateAsync();
		}

		public void RenderToFilter(C1.Document.Export.ExportFilter filter)
		{
			Export(filter);
		}

		public C1.Document.IAsyncActionWithProgress<double> RenderToFilterAsyncEx(C1.Document.Export.ExportFilter filter)
		{
			return ExportAsyncEx(filter);
		}

		public System.Threading.Tasks.Task RenderToFilterAsync(C1.Document.Export.ExportFilter filter)
		{
			return ExportAsync(filter);
		}

		public static C1.Document.Serialization.C1FormatVersion FormatVersion
		{
			get
			{
				// The format version is static, shared by every report, and written into each
				// saved file's FormatVersion element.
				return FormatVersionValue;
			}
		}

		public static C1.Document.Serialization.XmlNodeWrapperBase VersionNode
		{
			get
			{
				return VersionNodeValue;
			}
		}

		/// <summary>
		/// This process-wide default is shared by all reports, and ResetState leaves
		/// RightToLeftValue null, which is distinct from this default.
		/// </summary>
		public static bool DefaultRightToLeft
		{
			get
			{
				return DefaultRightToLeftValue;
			}
			set
			{
				DefaultRightToLeftValue = value;
			}
		}

		public static string DefaultBasePath
		{
			get
			{
				return DefaultBasePathValue;
			}
			set
			{
				DefaultBasePathValue = value;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static string GetActualBasePath(FlexReport report)
		{
			// The base path is resolved in order: the report's own BasePath, then DefaultBasePath,
			// then the current directory. For example, with no report and DefaultBasePath set to
			// "C:\\Reports", the result is "C:\\Reports".
			if (report != null && !string.IsNullOrEmpty(report.BasePath))
			{
				return report.BasePath;
			}
			if (!string.IsNullOrEmpty(DefaultBasePath))
			{
				return DefaultBasePath;
			}
			return System.Environment.CurrentDirectory;
		}

		public static string[] GetReportList(string fileName)
		{
			// Every overload turns its input into an XML node wrapper and hands it to the same
			// node-based GetReportList.
			return GetReportList(ReadXmlFromFile(fileName));
		}

		public static string[] GetReportList(System.IO.Stream stream)
		{
			return GetReportList(ReadXmlFromStream(stream));
		}

		public static string[] GetReportList(System.Xml.XmlDocument doc)
		{
			return GetReportList(C1.Document.Serialization.XmlDocumentWrapper.FromXmlDocument(doc));
		}

		public static string[] GetReportList(System.Xml.Linq.XDocument doc)
		{
			return GetReportList(C1.Document.Serialization.XDocumentWrapper.FromXDocument(doc));
		}

		/// <summary>
		/// This obsolete event stores no handlers of its own; adding and removing go straight to
		/// GenerateCompleted.
		/// </summary>
		[System.Obsolete("Use GenerateCompleted instead")]
		[C1Description("C1FlexReport.RenderCompleted", "Occurs when the RenderAsync method has completed.")]
		public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> RenderCompleted
		{
			add
			{
				GenerateCompleted += value;
			}
			remove
			{
				GenerateCompleted -= value;
			}
		}

		[C1Description("C1FlexReport.ReportDefinitionChanged", "Occurs when the current report definition changes.")]
		public event System.EventHandler ReportDefinitionChanged;

		[C1Description("C1FlexReport.StartReport", "Occurs when the report starts rendering, before it opens the datasources and checks parameters.")]
		public event System.EventHandler StartReport;

		[C1Description("C1FlexReport.EndReport", "Occurs when the report finishes rendering.")]
		public event System.EventHandler EndReport;

		[C1Description("C1FlexReport.ReportError", "Occurs when an error occurs while rendering a report.")]
		public event ReportErrorEventHandler ReportError;

		[C1Description("C1FlexReport.GetScriptObject", "Occurs when an unknown object is found in the report's script or expression.")]
		public event ReportGetScriptObjectEventHandler GetScriptObject;

		[C1Description("C1FlexReport.NoData", "Occurs when the report starts rendering and the main report data source is empty.")]
		public event System.EventHandler NoData;

		[C1Description("C1FlexReport.StartSection", "Occurs before each section is formatted.")]
		public event ReportEventHandler StartSection;

		[C1Description("C1FlexReport.PrintSection", "Occurs before each Section is printed (after it has been formatted.)")]
		public event ReportEventHandler PrintSection;

		[C1Description("C1FlexReport.StartPage", "Occurs when a new page starts rendering.")]
		public event ReportEventHandler StartPage;

		[C1Description("C1FlexReport.EndPage", "Occurs when a page finishes rendering.")]
		public event ReportEventHandler EndPage;

		void C1.Document.Serialization.IC1Serializable.Serialize( C1.Document.Serialization.C1WriterBase writer )
		{
			// Properties in the property table are written first, and Write then adds whatever the
			// table does not handle.
			GetPropsTable().Serialize( writer, this );
			Write(writer);
		}

		void C1.Document.Serialization.IC1Serializable.Deserialize( C1.Document.Serialization.C1ReaderBase reader )
		{
			// Sections and data sources are cleared before the table reads, so deserialized items
			// replace the defaults from ResetState instead of being added after them.
			SectionsList.ClearItems();
			_dataSources.ClearItems();
			GetPropsTable().Deserialize( reader, this );
		}

		void C1.Document.Serialization.IC1Serializable.ReadProp(C1.Document.Serialization.C1ReaderBase reader)
		{
			ReadProp(reader);
		}

		Section GroupOrSection.FooterSection
		{
			get
			{ 
				return SectionsList.Footer; 
			}
		}

		DataScope GroupOrSection.ReportScope
		{
			get
			{
				return dataScope;
			}
		}

		public virtual FieldBase CreateField(C1.Document.Serialization.XmlNodeWrapperBase fieldNode, string typeName)
		{
			// A name with no dot is qualified with the namespace of the runtime type, so "Field"
			// becomes "<namespace>.Field". Type.GetType given a name without an assembly searches
			// the calling assembly and the core library. The method is virtual so a subclass can
			// map type names to its own field classes.
			if (typeName.IndexOf('.') < 0)
			{
				typeName = this.GetType().Namespace + "." + typeName;
			}
			// The "as" cast returns null when the created object is not a FieldBase.
			return System.Activator.CreateInstance(System.Type.GetType(typeName)) as FieldBase;
		}

		Field CreateLegacyField(C1.Document.Serialization.XmlNodeWrapperBase fieldNode, string version)
		{
			Field field = CreateField(fieldNode, "Field") as Field;
			field.ParentReport = this;
			field.Import(fieldNode);
			//backward compatible
			var ver = ReportVersion.Parse(version);
			// A version that cannot be parsed counts as older. Older files get LineSpacing 100.0
			// after import, while files at currentVersion or newer keep the imported value.
			if (ver == null || ReportVersion.Compare(ver, currentVersion) < 0)
			{
				field.LineSpacing = 100.0;
			}
			return field;
		}

		FieldBase CreateChartField(C1.Document.Serialization.XmlNodeWrapperBase fieldNode, string className)
		{
			// className is not used; every ".Chart" custom field is created from the "ChartField"
			// type name.
			FieldBase field = CreateField(fieldNode, "ChartField");
			field.ParentReport = this;
			field.Import(fieldNode);
			return field;
		}

		BarCodeField CreateQRCodeField(C1.Document.Serialization.XmlNodeWrapperBase fieldNode)
		{
			// QRCode and Gradient legacy fields are created directly as BarCodeField and TextField
			// and then read their settings from the field node.
			BarCodeField field = new BarCodeField
			{
				ParentReport = this
			};
			field.Import(fieldNode);
			return field;
		}

		TextField CreateGradientField(C1.Document.Serialization.XmlNodeWrapperBase fieldNode)
		{
			TextField field = new TextField
			{
				ParentReport = this
			};
			field.Import(fieldNode);
			return field;
		}

		static bool TrySetPropertyValue(object target, System.Reflection.PropertyInfo property, string text)
		{
			object value = null;
			// Booleans are read as integers, so "0" gives false, "-1" or "1" gives true, and "yes"
			// fails. This matches the "-1" and "0" that WriteCustomProperties writes.
			if (property.PropertyType == typeof(bool))
			{
				int intValue;
				if (!int.TryParse(text, out intValue))
				{
					return false;
				}
				value = (intValue != 0);
			}
			else if (property.PropertyType == typeof(System.Drawing.Color))
			{
				System.Drawing.Color color;
				if (!LegacyUtils.TryReadColor(text, out color))
				{
					return false;
				}
				value = color;
			}
			else
			{
				// Other types use their TypeConverter with the invariant culture, so "1.5" parses
				// the same on any machine; a type whose converter cannot read strings is rejected.
				System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType);
				if (converter == null)
				{
					return false;
				}
				try
				{
					if (converter.CanConvertFrom(typeof(string)))
					{
						value = converter.ConvertFromInvariantString(text);
					}
					else
					{
						return false;
					}
				}
				catch
				{
					return false;
				}
			}
			// A setter that throws makes the method return false instead of passing the exception
			// on.
			try
			{
				property.SetValue(target, value, null);
				return true;
			}
			catch
			{
			}
			return false;
		}
		internal static void WriteCustomProperties(object target, System.Xml.XmlWriter writer)
		{
			var typeOfDesignerSerializationVisibilityAttribute = typeof(System.ComponentModel.DesignerSerializationVisibilityAttribute);
			// Only public instance properties declared on the target's own type are considered,
			// not inherited ones, and ReadCustomProperties uses the same filter so that what is
			// written can be read back.
			foreach (System.Reflection.PropertyInfo propertyInfo in target.GetType().GetProperties(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
			{
				if (propertyInfo.CanRead && propertyInfo.CanWrite && propertyInfo.PropertyType.IsSerializable)
				{
					object[] customAttributes = propertyInfo.GetCustomAttributes(typeOfDesignerSerializationVisibilityAttribute, false);
					// Properties marked Hidden for designer serialization are skipped; any other
					// visibility, or no attribute, keeps them.
					if (customAttributes.Length == 0 || (customAttributes[0] as System.ComponentModel.DesignerSerializationVisibilityAttribute).Visibility != System.ComponentModel.DesignerSerializationVisibility.Hidden)
					{
						object value = propertyInfo.GetValue(target, null);
						if (value != null)
						{
							object value2 = null;
							customAttributes = propertyInfo.GetCustomAttributes(typeof(System.ComponentModel.DefaultValueAttribute), false);
							// A DefaultValue attribute gives the value to compare against. Without
							// one, a ShouldSerializeX method returning false skips the property,
							// and value2 stays null.
							if (customAttributes.Length != 0)
							{
								value2 = ((System.ComponentModel.DefaultValueAttribute)customAttributes[0]).Value;
							}
							else
							{
								// The ShouldSerialize lookup also matches non-public methods, but
								// only ones with no parameters.
								System.Reflection.MethodInfo method = target.GetType().GetMethod("ShouldSerialize" + propertyInfo.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new System.Type[0], null);
								if (method != null && !(bool)method.Invoke(target, null))
								{
									continue;
								}
							}
							// A value equal to its default is not written. An empty string is
							// written only when a default exists, so "" with no DefaultValue is
							// omitted.
							if (!value.Equals(value2))
							{
								if (!value.Equals(string.Empty) || value2 != null)
								{
									if (value is bool)
									{
										writer.WriteElementString(propertyInfo.Name, (bool)value ? "-1" : "0");
									}
									else if (propertyInfo.PropertyType.IsEnum)
									{
										// Enums are written as their numeric value, and only int
										// or short underlying types are handled; an enum of any
										// other underlying type writes nothing.
										if (propertyInfo.PropertyType.GetEnumUnderlyingType().Equals(typeof(int)))
										{
											writer.WriteElementString(propertyInfo.Name, (((int)value).ToString(System.Globalization.CultureInfo.InvariantCulture)));
										}
										else if (propertyInfo.PropertyType.GetEnumUnderlyingType().Equals(typeof(short)))
										{
											writer.WriteElementString(propertyInfo.Name, (((short)value).ToString(System.Globalization.CultureInfo.InvariantCulture)));
										}
									}
									else if (value is System.Drawing.Color)
									{
										System.Drawing.Color color = (System.Drawing.Color)value;
										// When the default is a color name such as "Red", the
										// actual color is compared by its ARGB parts, and a match
										// skips the property even though the Color structs differ
										// in name.
										if (value2 is string)
										{
											System.Drawing.Color color2 = System.Drawing.Color.FromName((string)value2);
											if (color.R == color2.R && color.G == color2.G && color.B == color2.B && color.A == color2.A)
											{
												continue;
											}
										}
										writer.WriteElementString(propertyInfo.Name, color.ToString());
									}
									else
									{
										System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(value.GetType());
										writer.WriteElementString(propertyInfo.Name, converter.ConvertToInvariantString(value));
									}
								}
							}
						}
					}
				}
			}
		}

		internal static void ReadCustomProperties(object target, C1.Document.Serialization.XmlNodeWrapperBase node)
		{
			var typeOfDesignerSerializationVisibilityAttribute = typeof(System.ComponentModel.DesignerSerializationVisibilityAttribute);
			foreach (var propertyInfo in target.GetType().GetProperties(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
			{
				if (propertyInfo.CanRead && propertyInfo.CanWrite && propertyInfo.PropertyType.IsSerializable)
				{
					object[] customAttributes = propertyInfo.GetCustomAttributes(typeOfDesignerSerializationVisibilityAttribute, false);
					if (customAttributes.Length == 0 || (customAttributes[0] as System.ComponentModel.DesignerSerializationVisibilityAttribute).Visibility != System.ComponentModel.DesignerSerializationVisibility.Hidden)
					{
						// Only the first child node named after the property is read, and a value
						// that fails to convert leaves the property unchanged.
						var nodes = node.SelectNodes(propertyInfo.Name);
						if (nodes != null && nodes.Count != 0)
						{
							TrySetPropertyValue(target, propertyInfo, nodes[0].GetInnerText());
						}
					}
				}
			}
		}

		System.Reflection.Assembly LoadAssemblyOrThrow(string assemblyName)
		{
			// A null assembly is turned into an exception that names the requested assembly.
			System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadWithPartialName(assemblyName);
			if (assembly == null)
			{
				throw new System.Exception(System.String.Format(TalleRen.Strings.FailedToLoadCustomFieldAssembly, assemblyName));
			}
			return assembly;
		}


		static Field CreateFieldInstance(System.Reflection.Assembly assembly, string assemblyName, string className)
		{
			// The class lookup ignores case, and the type must be a concrete subtype of Field.
			System.Type type = assembly.GetType(className, false, true);
			if (type == null || type.IsAbstract || !typeof(Field).IsAssignableFrom(type))
			{
				throw new System.Exception(assemblyName + ", " + className);
			}
			return (Field)System.Activator.CreateInstance(type);
		}

		Field CreateCustomField(C1.Document.Serialization.XmlNodeWrapperBase fieldNode, C1.Document.Serialization.XmlNodeWrapperBase customNode, string assemblyName, string className)
		{
			Field field;
			try
			{
				// assemblyName arrives in lower case from ReadLegacyDefinition. Names found in
				// CustomFieldsClassNames are redirected to the CustomFieldsNamespace assembly, and
				// only class names ending in ".SuperLabel" or ".Map" are accepted there.
				if (CustomFieldsClassNames.IndexOf(assemblyName) >= 0)
				{
					var assembly = this.LoadAssemblyOrThrow(CustomFieldsNamespace);
					if (className.EndsWith(".SuperLabel"))
					{
						className = SuperLabelTypeName;
					}
					else if (className.EndsWith(".Map"))
					{
						className = MapTypeName;
					}
					else
					{
						throw new System.Exception(assemblyName + ", " + className);
					}
					field = CreateFieldInstance(assembly, assemblyName, className);
				}
				else
				{
					var assembly = this.LoadAssemblyOrThrow(assemblyName);
					field = CreateFieldInstance(assembly, assemblyName, className);
				}
				// Base field settings are imported first, then the custom properties from the
				// CustomField node. When that node wraps an XmlNode, its child nodes are also
				// passed to the field's own Load.
				field.ParentReport = this;
				field.Import(fieldNode);
				ReadCustomProperties(field, customNode);
				var xn = customNode as C1.Document.Serialization.XmlNodeWrapper;
				if (xn != null)
					field.Load(xn.Node.ChildNodes);
			}
			catch (System.Exception ex)
			{
				// Any failure is rethrown as a new exception whose text holds the class, the
				// assembly and the original message; the original exception object is not
				// attached.
				throw new System.Exception(System.String.Format(TalleRen.Strings.FailedToCreateCustomField, className, assemblyName, ex.Message));
			}
			return field;
		}

		internal void ReadLegacyDefinition(C1.Document.Serialization.XmlNodeWrapperBase reportNode)
		{
			ReportNameValue = Legacy.Utils.ReadString(reportNode, "Name", null);
			var xn = reportNode.SelectSingleNode("ReportInfo");
			if (xn != null)
			{
				ReportInfoValue.ReadFromNode(xn);
			}
			xn = reportNode.SelectSingleNode("DataSource");
			if (xn != null)
			{
				// The legacy single data source is imported into the default "Main" entry that
				// ResetState created.
				_dataSources[0].Import(xn);
			}
			xn = reportNode.SelectSingleNode("Layout");
			if (xn != null)
			{
				LayoutInfo.ReadLegacyXml(xn);
			}
			Legacy.Utils.ReadFont(Font, reportNode, "Font");
			int i;
			System.Collections.Generic.IList<C1.Document.Serialization.XmlNodeWrapperBase> nodes = reportNode.SelectNodes("Fonts/Font");
			if (nodes != null)
			{
				for (i = 0; i < nodes.Count; i++)
				{
					// Each legacy font entry becomes a FontData with no embedding and is added to
					// FontsList.
					var xn2 = new FontData(new FontHolder(null), FontEmbedType.None);
					xn2.Import(nodes[i]);
					FontsList.Add(xn2);
				}
			}
			OnOpenValue = Legacy.Utils.ReadString(reportNode, "OnOpen", null);
			OnCloseValue = Legacy.Utils.ReadString(reportNode, "OnClose", null);
			OnNoDataValue = Legacy.Utils.ReadString(reportNode, "OnNoData", null);
			OnPageValue = Legacy.Utils.ReadString(reportNode, "OnPage", null);
			OnErrorValue = Legacy.Utils.ReadString(reportNode, "OnError", null);
			GlobalScriptsValue = Legacy.Utils.ReadString(reportNode, "GlobalScripts", null);
			MaxPagesValue = Legacy.Utils.ReadInt(reportNode, "MaxPages", 0);
			doEvents = Legacy.Utils.ReadBool(reportNode, "DoEvents", true);
			TagValue = Legacy.Utils.ReadTag(reportNode, "Tag", null);
			GrowShrinkModeValue = Legacy.Utils.ReadEnum<GrowShrinkModeEnum>(reportNode, "GrowShrinkMode", GrowShrinkModeEnum.TalleRen);
			ignoreScriptErrors = Legacy.Utils.ReadBool( reportNode, "IgnoreScriptErrors", true );
			ExposeScriptObjectsValue = Legacy.Utils.ReadBool( reportNode, "ExposeScriptObjects", false );
			RecordsPerPageValue = Legacy.Utils.ReadInt( reportNode, "RecordsPerPage", 0 );
			RightToLeftValue = Legacy.Utils.ReadNullableBool( reportNode, "RightToLeft", null );
			// Legacy reports always get aggregates on report fields enabled before any
			// CompatibilityOptions are applied.
			BehaviorOptions.EnableAggregatesOnReportFields = true;
			xn = reportNode.SelectSingleNode("CompatibilityOptions");
			if (xn != null)
			{
				BehaviorOptionsValue.LoadFromLegacyXml( xn );
			}
			var ver = reportNode.GetAttr("version");
			if (ver == null)
				ver = string.Empty;
			// This is checked once for the whole file; when any field carries BackStyle, fields
			// without it are made transparent further down.
			bool hasAttrBS = reportNode.SelectSingleNode("Fields/Field/BackStyle") != null;

			nodes = reportNode.SelectNodes("Groups/Group");
			if (nodes != null)
			{
				for (i = 0; i < nodes.Count; i++)
				{
					var xn3 = new Group
					{
						ParentReport = this
					};
					xn3.Import(nodes[i]);
					GroupsList.Items.Add(xn3);
				}
			}
			nodes = reportNode.SelectNodes("Sections/Section");
			if (nodes != null)
			{
				for (i = 0; i < nodes.Count; i++)
				{
					int type;
					var xn4 = nodes[i].SelectSingleNode("Type");
					if (xn4 != null)
					{
						// A Type that cannot be parsed, or a missing Type, falls back to the
						// node's position, so the third section node with no Type gets type 2.
						if (!int.TryParse(xn4.GetInnerText(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out type))
							type = i;
					}
					else
						type = i;

					Section section;
					// A type that indexes an existing entry in SectionsList fills that section. A
					// negative or out-of-range type appends a new section carrying that type.
					if (type < 0 || type >= SectionsList.Count)
					{
						section = new Section(this, (SectionTypeEnum)(type), null, true);
						SectionsList.Items.Add(section);
					}
					else
						section = SectionsList[type];

					section.Import(nodes[i]);
				}
			}
			nodes = reportNode.SelectNodes("Fields/Field");
			if (nodes != null)
			{
				for (i = 0; i < nodes.Count; i++)
				{
					var fieldNode = nodes[i];
					FieldBase field;
					var xn5 = fieldNode.SelectSingleNode("CustomField");
					
					// check standard field (without assembly and class)
					if (xn5 == null || (string.IsNullOrEmpty(xn5.GetAttr("asm")) || string.IsNullOrEmpty(xn5.GetAttr("class"))))
					{
						field = CreateLegacyField(fieldNode, ver);
					}
					else
					{
						string assemblyName = xn5.GetAttr("asm").ToLower(System.Globalization.CultureInfo.InvariantCulture);
						string className = xn5.GetAttr("class");
						// Chart, QRCode and Gradient are matched by the end of the class name and
						// built in-process; any other class is loaded from its assembly.
						if (className.EndsWith(".Chart"))
						{
							field = CreateChartField(fieldNode, className);
						} 
						else if (className.EndsWith(".QRCode"))
						{
							field = CreateQRCodeField(fieldNode);
						} 
						else if (className.EndsWith(".Gradient"))
						{
							field = CreateGradientField(fieldNode);
						} 
						else
						{
							field = CreateCustomField(fieldNode, xn5, assemblyName, className);
						}
					}
					if (hasAttrBS)
					{
						var sb = field.Background as C1.Document.C1SolidBrush;
						// A solid, non-transparent background is cleared to transparent only when
						// this field has no BackStyle element of its own.
						if (sb != null && !C1.Interop.C1Colors.IsTransparent(sb.Color))
						{
							if (fieldNode.SelectSingleNode("BackStyle") == null)
								sb.SetColor(C1.Interop.C1Colors.Transparent);
						}
					}
					FieldsList.ItemList.Add(field);
				}
			}
			// Group sections are added after the imported groups are in GroupsList, so the count
			// matches the groups read.
			SectionsList.AddGroupSections(GroupsList.Count);
			if (LayoutInfo.Columns > 1)
			{
				bool layoutIsDown = LayoutInfo.ColumnLayout == ColumnLayoutEnum.Down;
				foreach(var section in this.SectionsList)
				{
					// With more than one column, flag 8 on every section from GroupHeader1 onward
					// is set to whether the column layout is Down.
					if (section.Type >= SectionTypeEnum.GroupHeader1)
					{
						section.SetFlag(8, layoutIsDown);
					}
				}
			}
			foreach(var group in this.GroupsList)
			{
				var header = group.SectionHeader;
				// A group whose header is hidden, or whose height is zero or less, has its outline
				// label cleared.
				if (!header.Visible || TalleRen.Rendering.FloatComparison.LessOrEqual(header.Height, 0))
					group.OutlineLabel.Value = null;
			}
		}

		internal partial class FlexReportPropsTable<T0> : C1.Document.Serialization.C1PropsTable<T0> where T0 : FlexReport
		{
			/// <summary>
			/// Each constant is the name of one report setting in the property table.
			/// </summary>
			const string NameProp = "Name";
			const string MaxPagesKey = "MaxPages";
			const string IgnoreScriptErrorsProp = "IgnoreScriptErrors";
			const string ExposeScriptObjectsProp = "ExposeScriptObjects";
			const string OnOpenProp = "OnOpen";
			const string OnCloseProp = "OnClose";
			const string OnNoDataProp = "OnNoData";
			const string OnPageProp = "OnPage";
			const string OnErrorProp = "OnError";
			const string GlobalScriptsProp = "GlobalScripts";
			const string TagProp = "Tag";
			const string LabelOffsetProp = "LabelOffset";
			const string GrowShrinkModeProp = "GrowShrinkMode";
			const string RecordsPerPageProp = "RecordsPerPage";
			const string ReportInfoProp = "ReportInfo";
			const string BehaviorOptionsProp = "BehaviorOptions";
			const string LayoutProp = "Layout";
			const string FontKey = "Font";
			const string FontsProp = "Fonts";
			const string GroupsProp = "Groups";
			const string SectionsProp = "Sections";
			const string DataSourcesProp = "DataSources";
			const string ReportParametersKey = "ReportParameters";
			const string FieldsProp = "Fields";
			const string CultureProp = "Culture";
			const string WatermarkProp = "Watermark";
			const string OverlayProp = "Overlay";
			const string DataSourceNameProp = "DataSourceName";
			const string RightToLeftProp = "RightToLeft";
		}
	}
}

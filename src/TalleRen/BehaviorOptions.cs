namespace TalleRen
{
	/// <summary>
	/// Container class for report behavior options.
	/// </summary>
	public class BehaviorOptions : C1.Document.Serialization.IC1Serializable
	{
		/// <summary>
		/// All eight reserved flags are false, so each option defaults to false; the fields, Reset
		/// and ShouldSerialize all read their defaults from these constants, and changing one moves
		/// the default in all three places at once.
		/// </summary>
		internal const bool ReservedFlagSz = false;

		internal const bool ReservedFlagB = false;

		internal const bool ReservedFlagC = false;

		internal const bool ReservedFlagD = false;

		internal const bool ReservedFlagE = false;

		internal const bool ReservedFlagF = false;

		internal const bool ReservedFlagG = false;

		internal const bool ReservedFlagH = false;

		private FlexReport _owner;
		/// <summary>
		/// Each field starts at its matching reserved flag, and Reset restores the same pairing;
		/// keep the two lists in step when adding an option.
		/// </summary>
		private bool _ignoreInvisibleFieldsInGrowShrinkSections = ReservedFlagG;
		private bool _allowHorizontalSplitting = ReservedFlagSz;
		private bool _useDefaultPrinterPaperSize = ReservedFlagE;
		private bool _enableAggregatesOnReportFields = ReservedFlagC;
		private bool _ignoreMarginsForEmptyFields = ReservedFlagF;
		private bool _fireOnFormatForEachInstanceOfRepeatedGroupSection = ReservedFlagD;
		private bool _addOperatorAsInTalleRen = ReservedFlagH;
		/// <summary>
		/// This option has no reserved flag; its default is the literal false here, in Reset and in
		/// ShouldSerialize.
		/// </summary>
		private bool _increaseSubSectionHeightToFitFields = false;

		/// <summary>
		/// Initializes new instance of <see cref="BehaviorOptions"/> class.
		/// </summary>
		/// <param name="owner">Report definition that owns the options</param>
		internal BehaviorOptions(FlexReport owner)
		{
			// The owner is dereferenced by every setter, so a null owner makes any change to an
			// option throw.
			_owner = owner;
		}

		/// <summary>
		/// True when at least one option differs from its default, so an options object left at all
		/// defaults can be omitted when saving.
		/// </summary>
		internal virtual bool ShouldSerialize()
		{
			// Comparing with the negated flag means "not at default"; with every flag false, this
			// reduces to "any option is true".
			return 
				_ignoreInvisibleFieldsInGrowShrinkSections == !ReservedFlagG ||
				_useDefaultPrinterPaperSize == !ReservedFlagE ||
				_allowHorizontalSplitting == !ReservedFlagSz ||
				_enableAggregatesOnReportFields == !ReservedFlagC ||
				_ignoreMarginsForEmptyFields == !ReservedFlagF ||
				_fireOnFormatForEachInstanceOfRepeatedGroupSection == !ReservedFlagD ||
				_addOperatorAsInTalleRen == !ReservedFlagH ||
				_increaseSubSectionHeightToFitFields;
		}

		/// <summary>
		/// Gets or sets a value indicating whether invisible fields should be ignored when calculating the heights of CanGrow/CanShrink sections.
		/// </summary>
		/// <remarks>
		/// The default value for <see cref="IgnoreInvisibleFieldsInGrowShrinkSections"/> is <c>false</c>. By default, the CanGrow/CanShrink sections 
		/// grow and shrink to fit whatever is inside the sections including invisible fields. 
		/// When <see cref="IgnoreInvisibleFieldsInGrowShrinkSections"/> is <c>true</c>, layout does not take into account the heights of the invisible fields inside the CanGrow/CanShrink sections. 
		/// </remarks>
		[System.ComponentModel.DefaultValue(false)]
		[C1Description("BehaviorOptions.IgnoreInvisibleFieldsInGrowShrinkSections",
			"Indicates whether invisible fields should be ignored when calculating the heights of CanGrow/CanShrink sections.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
		public bool IgnoreInvisibleFieldsInGrowShrinkSections
		{
			get
			{
				return _ignoreInvisibleFieldsInGrowShrinkSections;
			}

			set
			{
				// Only a real change notifies the owner, so assigning the current value raises no
				// definition-changed notification.
				if (_ignoreInvisibleFieldsInGrowShrinkSections != value)
				{
					_ignoreInvisibleFieldsInGrowShrinkSections = value;
					_owner.OnReportDefinitionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether horizontal splitting is allowed for the contents that are too wide to fit in the horizontal space available on the page.
		/// </summary>
		/// <remarks>
		/// The default value of <see cref="AllowHorizontalSplitting"/> is <c>false</c>.
		/// </remarks>
		[System.ComponentModel.DefaultValue(false)]
		[C1Description("BehaviorOptions.AllowHorizontalSplitting",
			"Specifies whether the report content can be split when it is too wide to fit in the horizontal space available on the page.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
		public bool AllowHorizontalSplitting
		{
			get
			{
				return _allowHorizontalSplitting;
			}

			set
			{
				if (_allowHorizontalSplitting != value)
				{
					_allowHorizontalSplitting = value;
					_owner.OnReportDefinitionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the paper size of default printer is used when <see cref="TalleRen.PaperDefinition.PaperKind"/> is <see cref="System.Drawing.Printing.PaperKind.Custom"/> and both 
		/// <see cref="TalleRen.PaperDefinition.CustomWidth"/> and <see cref="TalleRen.PaperDefinition.CustomHeight"/> are 0 (unspecified).
		/// </summary>
		/// <remarks>
		/// The default value for <see cref="UseDefaultPrinterPaperSize"/> is <c>false</c>. By default, the paper size 
		/// specified in the report definition is used when report is being rendered.
		/// </remarks>
		[System.ComponentModel.DefaultValue(false)]
		[C1Description("BehaviorOptions.UseDefaultPrinterPaperSize",
			"Specifies whether the paper size of default printer is used when PaperKind is Custom and both CustomWidth and CustomHeight are 0 (unspecified).")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
		public bool UseDefaultPrinterPaperSize
		{
			get
			{
				return _useDefaultPrinterPaperSize;
			}

			set
			{
				if (_useDefaultPrinterPaperSize != value)
				{
					_useDefaultPrinterPaperSize = value;
					// The cached page size is dropped before the change notification, so listeners
					// see the page size that matches the new value.
					_owner.Layout.InvalidatePageSize();
					_owner.OnReportDefinitionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether report fields can be used in aggregate functions.
		/// </summary>    
		/// <remarks>
		/// The default value of <see cref="EnableAggregatesOnReportFields"/> is false. If set to <c>true</c>, you can use <see cref="FieldBase"/> values in aggregate calculations. If set to <c>false</c>, aggregate calculations 
		/// only be performed on data fields.
		/// </remarks>
		[System.ComponentModel.DefaultValue(false)]
		[C1Description("BehaviorOptions.EnableAggregatesOnReportFields",
			"Specifies whether report fields can be used in aggregate functions. False by default. True improves compatibility with TalleRen.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
		public bool EnableAggregatesOnReportFields
		{
			get
			{
				return _enableAggregatesOnReportFields;
			}

			set
			{
				if (_enableAggregatesOnReportFields != value)
				{
					_enableAggregatesOnReportFields = value;
					_owner.OnReportDefinitionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether for empty fields with <see cref="FieldBase.AutoHeight"/> or <see cref="FieldBase.AutoWidth"/> set to <see cref="AutoSizeBehavior.CanShrink"/>, margins and borders will have zero heights or widths in the generated report layout.
		/// </summary>
		/// <remarks>
		/// The default value for <see cref="IgnoreMarginsForEmptyFields"/> is <c>false</c>. By default, for empty fields with <see cref="FieldBase.AutoWidth"/> or <see cref="FieldBase.AutoHeight"/> set to <see cref="AutoSizeBehavior.CanShrink"/>, layout considers the values of <see cref="FieldBase.Margins"/> and <see cref="BorderStyle"/> when calculating 
		/// the heights of the empty fields.Setting <see cref=" IgnoreMarginsForEmptyFields"/> to <c>true</c> by passes this behavior and the margins and borders aren't taken into account when calculating the estimated height (or width, as the case may be) occupied by the empty fields.
		/// </remarks>
		[System.ComponentModel.DefaultValue(false)]
		[C1Description("BehaviorOptions.IgnoreMarginsForEmptyFields",
			"Specifies whether for empty fields with FieldBase.AutoHeight or FieldBase.AutoWidth set to AutoSizeBehavior.CanShrink, margins and borders will have zero heights or widths in the generated report layout." +
			"The default is false." +
			"Setting this to true improves compatibility with TalleRen.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
		public bool IgnoreMarginsForEmptyFields
		{
			get
			{
				return _ignoreMarginsForEmptyFields;
			}

			set
			{
				if (_ignoreMarginsForEmptyFields != value)
				{
					_ignoreMarginsForEmptyFields = value;
					_owner.OnReportDefinitionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the OnFormat script is fired for each instance of a repeated group footer section, or just once for the first instance. 
		/// </summary>
		/// <remarks>
		/// Applies only to groups with the Repeat property set to <c>true</c> and by extension group footer sections belonging to such groups.
		/// </remarks>
		[System.ComponentModel.DefaultValue(false)]
		[C1Description("BehaviorOptions.FireOnFormatForEachInstanceOfRepeatedGroupSection",
			"Indicates whether the OnFormat script is fired for each instance of a repeated group footer section, or just once for the first instance." +
			"Applies only to groups with Repeat property set to true.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
		public bool FireOnFormatForEachInstanceOfRepeatedGroupSection
		{
			get
			{
				return _fireOnFormatForEachInstanceOfRepeatedGroupSection;
			}

			set
			{
				if (_fireOnFormatForEachInstanceOfRepeatedGroupSection != value)
				{
					_fireOnFormatForEachInstanceOfRepeatedGroupSection = value;
					_owner.OnReportDefinitionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ADD script operator shoult work as in TalleRen. 
		/// The default is <c>false</c>.
		/// </summary>
		/// <remarks>
		/// The default value is <c>false</c>.
		/// </remarks>
		[System.ComponentModel.DefaultValue(false)]
		[C1Description("BehaviorOptions.AddOperatorAsInTalleRen",
			"Specifies whether ADD script operator should work as in TalleRen. " +
			"The default is false. " +
			"Setting this to true improves compatibility with TalleRen.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
		public bool AddOperatorAsInTalleRen
		{
			get
			{
				return _addOperatorAsInTalleRen;
			}

			set
			{
				if (_addOperatorAsInTalleRen != value)
				{
					_addOperatorAsInTalleRen = value;
					_owner.OnReportDefinitionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value whether subsection height shoult be increased to fit fields.
		/// </summary>
		/// <remarks>
		/// The default value is <c>false</c>. By default, subsection height is determined by the values of the HeightInTwips.
		/// If set to <c>true</c> subsection height will be determined not only by the values of the HeightInTwips, but also by the height of the fields inside subsection.
		/// </remarks>
		[System.ComponentModel.DefaultValue(false)]
		[C1Description("BehaviorOptions.IncreaseSubSectionHeightToFitFields",
			"Increase SubSection height to fit all fields. " +
			"The default is false. " +
			"Setting this to true improves compatibility with TalleRen.")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)]
		public bool IncreaseSubSectionHeightToFitFields
		{
			get
			{
				return _increaseSubSectionHeightToFitFields;
			}

			set
			{
				if (_increaseSubSectionHeightToFitFields != value)
				{
					_increaseSubSectionHeightToFitFields = value;
					_owner.OnReportDefinitionChanged();
				}
			}
		}
		
		#region ** serialization

		/// <summary>
		/// One static table serves all instances, and its registrations are built once, when the
		/// type is first initialized.
		/// </summary>
		internal static readonly C1.Document.Serialization.C1PropsTable<BehaviorOptions> _serializableProps =
			new BehaviorOptionsPropsTable();

		private class BehaviorOptionsPropsTable : C1.Document.Serialization.C1PropsTable<BehaviorOptions>
		{
			private const string _ignoreInvisibleFieldsProp = "IgnoreInvisibleFieldsInGrowShrinkSections";
			private const string _allowHorizontalSplittingProp = "AllowHorizontalSplitting";
			private const string _useDefaultPrinterPaperSizeProp = "UseDefaultPrinterPaperSize";
			private const string _enableAggregatesProp = "EnableAggregatesOnReportFields";
			private const string _ignoreMarginsProp = "IgnoreMarginsForEmptyFields";
			private const string _fireOnFormatProp = "FireOnFormatForEachInstanceOfRepeatedGroupSection";
			private const string _addOperatorProp = "AddOperatorAsInTalleRen";
			private const string _increaseSubSectionHeightProp = "IncreaseSubSectionHeightToFitFields";

			public BehaviorOptionsPropsTable()
			{
				// Each writer passes false as the default, matching the reserved flags, so
				// presumably only true values reach the output; a changed default must also change
				// these arguments.
				RegisterProp(_ignoreInvisibleFieldsProp,
					(w, o) => w.WriteBool(_ignoreInvisibleFieldsProp, o.IgnoreInvisibleFieldsInGrowShrinkSections, false),
					(r, o) => o._ignoreInvisibleFieldsInGrowShrinkSections = r.ReadBool());
				RegisterProp(_allowHorizontalSplittingProp,
					(w, o) => w.WriteBool(_allowHorizontalSplittingProp, o.AllowHorizontalSplitting, false),
					(r, o) => o._allowHorizontalSplitting = r.ReadBool());
				RegisterProp(_useDefaultPrinterPaperSizeProp,
					(w, o) => w.WriteBool(_useDefaultPrinterPaperSizeProp, o.UseDefaultPrinterPaperSize, false),
					(r, o) => o._useDefaultPrinterPaperSize = r.ReadBool());
				RegisterProp(_enableAggregatesProp,
					(w, o) => w.WriteBool(_enableAggregatesProp, o.EnableAggregatesOnReportFields, false),
					(r, o) => o._enableAggregatesOnReportFields = r.ReadBool());
				RegisterProp(_ignoreMarginsProp,
					(w, o) => w.WriteBool(_ignoreMarginsProp, o.IgnoreMarginsForEmptyFields, false),
					(r, o) => o._ignoreMarginsForEmptyFields = r.ReadBool());
				RegisterProp(_fireOnFormatProp,
					(w, o) => w.WriteBool(_fireOnFormatProp, o.FireOnFormatForEachInstanceOfRepeatedGroupSection, false),
					(r, o) => o._fireOnFormatForEachInstanceOfRepeatedGroupSection = r.ReadBool());
				RegisterProp(_addOperatorProp,
					(w, o) => w.WriteBool(_addOperatorProp, o.AddOperatorAsInTalleRen, false),
					(r, o) => o._addOperatorAsInTalleRen = r.ReadBool());
				RegisterProp(_increaseSubSectionHeightProp,
					(w, o) => w.WriteBool(_increaseSubSectionHeightProp, o.IncreaseSubSectionHeightToFitFields, false),
					(r, o) => o._increaseSubSectionHeightToFitFields = r.ReadBool());
			}
		}

		/// <summary>
		/// Resets the properties of <see cref="BehaviorOptions"/> object to their default values.
		/// </summary>
		public void Reset()
		{
			_ignoreInvisibleFieldsInGrowShrinkSections = ReservedFlagG;
			_allowHorizontalSplitting = ReservedFlagSz;
			_useDefaultPrinterPaperSize = ReservedFlagE;
			_enableAggregatesOnReportFields = ReservedFlagC;
			_ignoreMarginsForEmptyFields = ReservedFlagF;
			_fireOnFormatForEachInstanceOfRepeatedGroupSection = ReservedFlagD;
			_addOperatorAsInTalleRen = ReservedFlagH;
			_increaseSubSectionHeightToFitFields = false;
		}

		/// <summary>
		/// Copies particular properties from another <see cref="BehaviorOptions"/> object.
		/// </summary>
		/// <param name="source">The source of the values (<see cref="BehaviorOptions"/>)</param>
		public void AssignFrom(BehaviorOptions source)
		{
			_ignoreInvisibleFieldsInGrowShrinkSections = source._ignoreInvisibleFieldsInGrowShrinkSections;
			_allowHorizontalSplitting = source._allowHorizontalSplitting;
			_useDefaultPrinterPaperSize = source._useDefaultPrinterPaperSize;
			_enableAggregatesOnReportFields = source._enableAggregatesOnReportFields;
			_ignoreMarginsForEmptyFields = source._ignoreMarginsForEmptyFields;
			_fireOnFormatForEachInstanceOfRepeatedGroupSection = source._fireOnFormatForEachInstanceOfRepeatedGroupSection;
			_addOperatorAsInTalleRen = source._addOperatorAsInTalleRen;
			_increaseSubSectionHeightToFitFields = source._increaseSubSectionHeightToFitFields;
		}

		/// <summary>
		/// Returns string representation of this instance. Used mainly for debugging purposes.
		/// </summary>
		/// <returns>String representation of this instance</returns>
		public override string ToString()
		{
			// Only the type name is shown, never the option values.
			return "(" + GetType().Name + ")";
		}

		/// <summary>
		/// Implementation of the <see cref="C1.Document.Serialization.IC1Serializable"/> interface.
		/// </summary>
		/// <param name="writer"><see cref="C1.Document.Serialization.C1WriterBase"/> instance</param>
		void C1.Document.Serialization.IC1Serializable.Serialize(C1.Document.Serialization.C1WriterBase writer)
		{
			_serializableProps.Serialize(writer, this);
		}

		/// <summary>
		/// Implementation of the <see cref="C1.Document.Serialization.IC1Serializable"/> interface.
		/// </summary>
		/// <param name="reader"><see cref="C1.Document.Serialization.C1ReaderBase"/> instance</param>
		void C1.Document.Serialization.IC1Serializable.Deserialize(C1.Document.Serialization.C1ReaderBase reader)
		{
			_serializableProps.Deserialize(reader, this);
		}

		/// <summary>
		/// Left empty, so individually read properties are ignored; loading goes through
		/// Deserialize and the props table.
		/// </summary>
		void C1.Document.Serialization.IC1Serializable.ReadProp(C1.Document.Serialization.C1ReaderBase reader)
		{
		}

		/// <summary>
		/// Only this one option is read from legacy XML, and its fallback is ReservedFlagSz, which
		/// has the same value (false) as its own flag. It goes through the setter, so a change
		/// notifies the owner.
		/// </summary>
		internal void LoadFromLegacyXml(C1.Document.Serialization.XmlNodeWrapperBase node)
		{
			IgnoreInvisibleFieldsInGrowShrinkSections = Legacy.Utils.ReadBool(node, nameof(IgnoreInvisibleFieldsInGrowShrinkSections), ReservedFlagSz);
		}
		
		#endregion
	}
}

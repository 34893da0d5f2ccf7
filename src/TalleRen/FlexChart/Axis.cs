using System;
using System.Collections.Generic;
using C1.Chart;
using C1.Document;
using C1.Document.FlexChart;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using C1.Document.Serialization;
using TalleRen.FlexChart;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;


namespace TalleRen.FlexChart
{
	#region FlexChart (Axis)
	/// <summary>
	/// Represents the axis of the <see cref="FlexChartField"/> class.
	/// </summary>
	/// <remarks>
	/// For more details about the properties, please refer to the <see cref="C1.Chart.Axis"/> class.
	/// </remarks>
	/// <seealso cref="FlexChartField.Axis" />
	public class Axis : ChartObject, ISeriesDefinition
	{
		#region fields & properties
		/// <summary>
		/// One table is shared by all axes. Its read and write delegates receive the axis as an
		/// argument, so the table holds no per-axis state.
		/// </summary>
		private static readonly AxisPropsTable storageProps = new AxisPropsTable();

		const double DefaultOrigin = Double.NaN;
		const double DefaultMin = Double.NaN;
		const double DefaultMax = Double.NaN;
		const double DefaultMajorUnit = Double.NaN;
		const double DefaultMinorUnit = Double.NaN;
		const double DefaultLogBase = Double.NaN;
		const double DefaultLabelAngle = 0;
		const bool DefaultReversed = false;
		const bool DefaultLabels = true;
		const bool DefaultMinorGrid = false;
		const AxisLabelAlignment DefaultLabelAlignment = AxisLabelAlignment.Center; 
		const TickMark DefaultMinorTickMarks = TickMark.None;
		const OverlappingLabels DefaultOverlappingLabels = OverlappingLabels.Auto; 
			
		double _origin = DefaultOrigin;
		double _min = DefaultMin;
		double _max = DefaultMax;
		double _majorUnit = DefaultMajorUnit;
		double _minorUnit = DefaultMinorUnit;
		double _logBase = DefaultLogBase;
		double _labelAngle = DefaultLabelAngle;
		bool _reversed = DefaultReversed;
		bool _axisLine;
		bool _labels = DefaultLabels;
		bool _majorGrid;
		bool _minorGrid = DefaultMinorGrid;
		string _format;
		string _title;
		AxisLabelAlignment _labelAlignment = DefaultLabelAlignment;
		TickMark _majorTickMarks;
		TickMark _minorTickMarks = DefaultMinorTickMarks;
		Position _position;
		OverlappingLabels _overlappingLabels = DefaultOverlappingLabels;
		ChartStyle _style;
		ChartStyle _majorGridStyle;
		ChartStyle _minorGridStyle;
		ChartStyle _titleStyle;
		#endregion

		#region ctor
		internal Axis(FlexChartField owner)
		{
			Owner = owner;
			// These four defaults come from virtual methods, so a derived override runs here
			// before the derived constructor body. An override must not read fields that the
			// derived constructor sets.
			_axisLine = DefaultAxisLine();
			_majorTickMarks = DefaultMajorTickMarks();
			_position = DefaultPosition();
			_majorGrid = DefaultMajorGrid();
			// Each style is created once here and never replaced. AssignFrom, ResetAll and the
			// props table reader all work on these same instances, so a reference returned by a
			// style getter stays valid for the life of the axis.
			_style = new ChartStyle(this, owner?.Font);
			_majorGridStyle = new ChartStyle(this, owner?.Font);
			_minorGridStyle = new ChartStyle(this, owner?.Font);
			_titleStyle = new ChartStyle(this, owner?.Font);
		}
		#endregion

		#region public

		#region Style
		/// <summary>
		/// Gets a style used to display the axis labels.
		/// </summary>
		public ChartStyle Style
		{
			get { return _style; }
		}

		/// <summary>
		/// Gets a style to use with the axis title.
		/// </summary>
		public ChartStyle TitleStyle
		{
			get { return _titleStyle; }
		}

		/// <summary>
		/// Gets a style to use with the major grid lines.
		/// </summary>
		public ChartStyle MajorGridStyle
		{
			get { return _majorGridStyle; }
		}

		/// <summary>
		/// Gets a style to use with the minor grid lines.
		/// </summary>
		public ChartStyle MinorGridStyle
		{
			get { return _minorGridStyle; }
		}
		#endregion

		/// <summary>
		/// Indicates the origin of the axis (the point at which it crosses the other axis).
		/// </summary>
		[DefaultValue(Double.NaN)]
		public double Origin
		{
			get { return _origin; }
			set
			{
				// When the value is NaN, this test is false even if NaN is assigned over NaN, so
				// the change notification is raised again though nothing changed. The other double
				// setters behave the same.
				if (_origin == value)
					return;

				_origin = value;
				OnPropertyChanged();
			}
		}

		/// <summary>		
		/// Indicates whether the axes display in the reverse order.
		/// </summary>
		/// <remarks>
		/// The new order has acending values from left to right on the X-axis, and from bottom to top on the Y-axis.	
		/// </remarks>
		[DefaultValue(DefaultReversed)]
		public bool Reversed
		{
			get { return _reversed; }
			set
			{
				if (_reversed == value)
					return;

				_reversed = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Indicates whether to show the axis labels at all or not.
		/// </summary>		
		/// <remarks>
		/// The value is true by default, which leaves it up to <see cref="FlexChart"/> to choose whether to show the labels towards the main axis.
		/// </remarks>
		[DefaultValue(DefaultLabels)]
		public bool Labels
		{
			get { return _labels; }
			set
			{
				if (_labels == value)
					return;

				_labels = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the angle in degrees to show the axis labels at.
		/// </summary>
		[DefaultValue(DefaultLabelAngle)]
		public double LabelAngle
		{
			get { return _labelAngle; }
			set
			{
				if (_labelAngle == value)
					return;

				_labelAngle = value;
				OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Gets or sets a composite format string used to format axis labels.
		/// </summary>
		public string Format
		{
			get { return _format; }
			set
			{
				if (_format == value)
					return;

				_format = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the axis title.
		/// </summary>
		public string Title
		{
			get { return _title; }
			set
			{
				if (_title == value)
					return;

				_title = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the position of the axis.
		/// </summary>
		public Position Position
		{
			get
			{
				return _position;
			}
			set
			{
				if (_position == value)
					return;

				_position = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Indicates whether to show the axis line.
		/// </summary>
		public bool AxisLine
		{
			get { return _axisLine; }
			set
			{
				if (_axisLine == value)
					return;

				_axisLine = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Indicates whether to show the grid lines corresponding to major tickmarks.
		/// </summary>
		public bool MajorGrid
		{
			get { return _majorGrid; }
			set
			{
				if (_majorGrid == value)
					return;

				_majorGrid = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Indicates whether to show the grid lines corresponding to minor tickmarks.
		/// </summary>
		[DefaultValue(DefaultMinorGrid)]
		public bool MinorGrid
		{
			get { return _minorGrid; }
			set
			{
				if (_minorGrid == value)
					return;

				_minorGrid = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the orientation of the axis tickmarks.
		/// </summary>
		public TickMark MajorTickMarks
		{
			get { return _majorTickMarks; }
			set
			{
				if (_majorTickMarks == value)
					return;

				_majorTickMarks = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Indicates the interval between ticks and major grid lines on the axis.
		/// </summary>
		[DefaultValue(DefaultMajorUnit)]
		public double MajorUnit
		{
			get { return _majorUnit; }
			set
			{
				if (_majorUnit == value)
					return;

				_majorUnit = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the orientation of the axis tickmarks.
		/// </summary>
		[DefaultValue(DefaultMinorTickMarks)]
		public TickMark MinorTickMarks
		{
			get { return _minorTickMarks; }
			set
			{
				if (_minorTickMarks == value)
					return;

				_minorTickMarks = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Indicates the interval between minor grid lines on the axis.
		/// </summary>
		[DefaultValue(DefaultMinorUnit)]
		public double MinorUnit
		{
			get { return _minorUnit; }
			set
			{
				if (_minorUnit == value)
					return;

				_minorUnit = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Indicates the logarithmic base where supported.
		/// </summary>
		[DefaultValue(DefaultLogBase)]
		public double LogBase
		{
			get { return _logBase; }
			set
			{
				if (_logBase == value)
					return;

				_logBase = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the alignment of axis labels.
		/// </summary>
		[DefaultValue(DefaultLabelAlignment)]
		public AxisLabelAlignment LabelAlignment
		{
			get { return _labelAlignment; }
			set
			{
				if (_labelAlignment == value)
					return;

				_labelAlignment = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the minimum value to display on the axis.
		/// </summary>
		[DefaultValue(Double.NaN)]
		public double Min
		{
			get { return _min; }
			set
			{
				if (_min == value)
					return;

				_min = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the maximum value to display on the axis.
		/// </summary>
		[DefaultValue(Double.NaN)]
		public double Max
		{
			get { return _max; }
			set
			{
				if (_max == value)
					return;

				_max = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Indicates how to handle overlapping axis labels.
		/// </summary>
		[DefaultValue(DefaultOverlappingLabels)]
		public OverlappingLabels OverlappingLabels
		{
			get { return _overlappingLabels; }
			set
			{
				if (_overlappingLabels == value)
					return;

				_overlappingLabels = value;
				OnPropertyChanged();
			}
		}
		#endregion

		// --------------------- internals props serialization helpers ---------------------
		#region serialization helpers
		internal bool HasFormat()
		{
			// Null and empty both count as unset.
			return !string.IsNullOrEmpty(_format);
		}
		/// <summary>
		/// Reset methods assign the field directly and raise no change notification.
		/// </summary>
		internal void ResetFormat()
		{
			_format = null;
		}

		internal bool HasTitle()
		{
			return !string.IsNullOrEmpty(_title);
		}
		internal void ResetTitle()
		{
			_title = null;
		}

		internal bool ShouldSerializeStyle()
		{
			return _style.ShouldSerialize();
		}
		internal void ResetStyle()
		{
			_style.Reset();
		}

		internal bool ShouldSerializeTitleStyle()
		{
			return _titleStyle.ShouldSerialize();
		}
		internal void ResetTitleStyle()
		{
			_titleStyle.Reset();
		}

		internal bool ShouldSerializeMajorGridStyle()
		{
			return _majorGridStyle.ShouldSerialize();
		}
		internal void ResetMajorGridStyle()
		{
			_majorGridStyle.Reset();
		}

		internal bool ShouldSerializeMinorGridStyle()
		{
			return _minorGridStyle.ShouldSerialize();
		}
		internal void ResetMinorGridStyle()
		{
			_minorGridStyle.Reset();
		}

		internal bool ShouldSerializePosition()
		{
			// The comparison is against the virtual default, so a derived axis writes Position
			// only when it differs from that class's own default.
			return !(_position == DefaultPosition());
		}
		internal void ResetPosition()
		{
			_position = DefaultPosition();
		}

		internal bool ShouldSerializeMajorGrid()
		{
			return !(_majorGrid == DefaultMajorGrid());
		}
		internal void ResetMajorGrid()
		{
			_majorGrid = DefaultMajorGrid();
		}

		internal bool ShouldSerializeAxisLine()
		{
			return !(_axisLine == DefaultAxisLine());
		}
		internal void ResetAxisLine()
		{
			_axisLine = DefaultAxisLine();
		}

		internal bool ShouldSerializeMajorTickMarks()
		{
			return !(_majorTickMarks == DefaultMajorTickMarks());
		}
		internal void ResetMajorTickMarks()
		{
			_majorTickMarks = DefaultMajorTickMarks();
		}
		#endregion

		internal override IC1PropsTable GetPropsTable() => storageProps;

		#region defaults
		// default values are to be overridden in derived classes

		internal virtual bool DefaultAxisLine()
		{
			return true;
		}

		internal virtual TickMark DefaultMajorTickMarks()
		{
			return TickMark.None;
		}

		internal virtual Position DefaultPosition()
		{
			return Position.Auto;
		}

		internal virtual bool DefaultMajorGrid()
		{
			return false;
		}

		#endregion

		/// <summary>
		/// This method is not for direct use, please refer to the <see cref="FlexChartField.Axis"/> class.
		/// </summary>
		/// <param name="dst"></param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void CopyTo(C1.Document.FlexChart.Axis dst)
		{
			// Scalar values go through the destination's setters, and the four styles are copied
			// into the destination's existing style objects. A new property has to be added here
			// and also in ShouldSerialize, ResetAll, AssignFrom and the props table.
			dst.Origin = Origin;
			dst.Min = Min;
			dst.Max = Max;
			dst.MajorUnit = MajorUnit;
			dst.MinorUnit = MinorUnit;
			dst.LogBase = LogBase;
			dst.LabelAngle = LabelAngle;
			dst.Reversed = Reversed;
			dst.AxisLine = AxisLine;
			dst.Labels = Labels;
			dst.MajorGrid = MajorGrid;
			dst.MinorGrid = MinorGrid;
			dst.Format = Format;
			dst.Title = Title;
			dst.LabelAlignment = LabelAlignment;
			dst.MajorTickMarks = MajorTickMarks;
			dst.MinorTickMarks = MinorTickMarks;
			dst.Position = Position;
			dst.OverlappingLabels = OverlappingLabels;
			_style.CopyTo(dst.Style);
			_majorGridStyle.CopyTo(dst.MajorGridStyle);
			_minorGridStyle.CopyTo(dst.MinorGridStyle);
			_titleStyle.CopyTo(dst.TitleStyle);
		}

		/// <summary>
		/// Returns true as soon as any value or style differs from its default, and false for an
		/// axis where every setting is at its default.
		/// </summary>
		internal bool ShouldSerialize()
		{
			// Doubles are compared with AreDoublesSame because six of the defaults are NaN, and
			// NaN never equals itself, so a plain != would report every untouched axis as changed.
			// This list must name every property and style the props table writes, or an axis
			// changed only in a missing one counts as default.
			if (!C1.Document.Utils.AreDoublesSame(_origin, DefaultOrigin) ||
				!C1.Document.Utils.AreDoublesSame(_min, DefaultMin) ||
				!C1.Document.Utils.AreDoublesSame(_max, DefaultMax) ||
				!C1.Document.Utils.AreDoublesSame(_majorUnit, DefaultMajorUnit) ||
				!C1.Document.Utils.AreDoublesSame(_minorUnit, DefaultMinorUnit) ||
				!C1.Document.Utils.AreDoublesSame(_logBase, DefaultLogBase) ||
				!C1.Document.Utils.AreDoublesSame(_labelAngle, DefaultLabelAngle) ||
				_reversed != DefaultReversed ||
				ShouldSerializeAxisLine() ||
				_labels != DefaultLabels ||
				ShouldSerializeMajorGrid() ||
				_minorGrid != DefaultMinorGrid ||
				!string.IsNullOrEmpty(_format) ||
				!string.IsNullOrEmpty(_title) ||
				_labelAlignment != DefaultLabelAlignment ||
				ShouldSerializeMajorTickMarks() ||
				_minorTickMarks != DefaultMinorTickMarks ||
				ShouldSerializePosition() ||
				_overlappingLabels != DefaultOverlappingLabels ||
				_style.ShouldSerialize() ||
				_majorGridStyle.ShouldSerialize() ||
				_minorGridStyle.ShouldSerialize() ||
				_titleStyle.ShouldSerialize())
				return true;
			return false;
		}

		internal void ResetAll()
		{
			// Fields are set directly, so a full reset raises no change notification. The four
			// properties with virtual defaults go through their Reset methods, so a derived class
			// gets its own defaults back.
			_origin = DefaultOrigin;
			_min = DefaultMin;
			_max = DefaultMax;
			_majorUnit = DefaultMajorUnit;
			_minorUnit = DefaultMinorUnit;
			_logBase = DefaultLogBase;
			_labelAngle = DefaultLabelAngle;
			_reversed = DefaultReversed;
			ResetAxisLine();
			_labels = DefaultLabels;
			ResetMajorGrid();
			_minorGrid = DefaultMinorGrid;
			_format = null;
			_title = null;
			_labelAlignment = DefaultLabelAlignment;
			ResetMajorTickMarks();
			_minorTickMarks = DefaultMinorTickMarks;
			ResetPosition();
			_overlappingLabels = DefaultOverlappingLabels;
			_style.Reset();
			_majorGridStyle.Reset();
			_minorGridStyle.Reset();
			_titleStyle.Reset();
		}

		/// <override />
		public override object CreateSame()
		{
			return new Axis(null);
		}

		/// <override />
		public override void AssignFrom(object source)
		{
			// A source that is not an Axis is ignored without error. Fields are assigned directly,
			// so no change notification is raised, and Owner is left as it is. Styles are copied
			// into this axis's own instances rather than shared with the source.
			Axis ax = source as Axis;
			if (ax == null)
				return;

			_origin = ax._origin;
			_min = ax._min;
			_max = ax._max;
			_majorUnit = ax._majorUnit;
			_minorUnit = ax._minorUnit;
			_logBase = ax._logBase;
			_labelAngle = ax._labelAngle;
			_reversed = ax._reversed;
			_axisLine = ax._axisLine;
			_labels = ax._labels;
			_majorGrid = ax._majorGrid;
			_minorGrid = ax._minorGrid;
			_format = ax._format;
			_title = ax._title;
			_labelAlignment = ax._labelAlignment;
			_majorTickMarks = ax._majorTickMarks;
			_minorTickMarks = ax._minorTickMarks;
			_position = ax._position;
			_overlappingLabels = ax._overlappingLabels;
			_style.AssignFrom(ax._style);
			_majorGridStyle.AssignFrom(ax._majorGridStyle);
			_minorGridStyle.AssignFrom(ax._minorGridStyle);
			_titleStyle.AssignFrom(ax._titleStyle);
		}

		/// <override />
		public override FlexChartFieldBase Field { get { return (FlexChartFieldBase)Owner; } }

		#region props table
		private class AxisPropsTable : C1PropsTable<Axis>
		{
			/// <summary>
			/// Each key is the name a property is stored under in a report definition. Renaming a
			/// key stops definitions saved with the old name from loading that property.
			/// </summary>
			private const string OriginKey = "Origin";
			private const string MinKey = "Min";
			private const string MaxKey = "Max";
			private const string MajorUnitKey = "MajorUnit";
			private const string MinorUnitKey = "MinorUnit";
			private const string LogBaseKey = "LogBase";
			private const string LabelAngleKey = "LabelAngle";
			private const string ReversedKey = "Reversed";
			private const string AxisLineKey = "AxisLine";
			private const string LabelsKey = "Labels";
			private const string MajorGridKey = "MajorGrid";
			private const string MinorGridKey = "MinorGrid";
			private const string FormatKey = "Format";
			private const string TitleKey = "Title";
			private const string LabelAlignmentKey = "LabelAlignment";
			private const string MajorTickMarksKey = "MajorTickMarks";
			private const string MinorTickMarksKey = "MinorTickMarks";
			private const string PositionKey = "Position";
			private const string OverlappingLabelsKey = "OverlappingLabels";
			private const string StyleKey = "Style";
			private const string MajorGridStyleKey = "MajorGridStyle";
			private const string MinorGridStyleKey = "MinorGridStyle";
			private const string TitleStyleKey = "TitleStyle";

			public AxisPropsTable()
			{
				RegisterProp(OriginKey,
					(w, o) => w.WriteDouble(OriginKey, o._origin, DefaultOrigin),
					(r, o) => o._origin = r.ReadDouble());
				RegisterProp(MinKey,
					(w, o) => w.WriteDouble(MinKey, o._min, DefaultMin),
					(r, o) => o._min = r.ReadDouble());
				RegisterProp(MaxKey,
					(w, o) => w.WriteDouble(MaxKey, o._max, DefaultMax),
					(r, o) => o._max = r.ReadDouble());
				RegisterProp(MajorUnitKey,
					(w, o) => w.WriteDouble(MajorUnitKey, o._majorUnit, DefaultMajorUnit),
					(r, o) => o._majorUnit = r.ReadDouble());
				RegisterProp(MinorUnitKey,
					(w, o) => w.WriteDouble(MinorUnitKey, o._minorUnit, DefaultMinorUnit),
					(r, o) => o._minorUnit = r.ReadDouble());
				RegisterProp(LogBaseKey,
					(w, o) => w.WriteDouble(LogBaseKey, o._logBase, DefaultLogBase),
					(r, o) => o._logBase = r.ReadDouble());
				RegisterProp(LabelAngleKey,
					(w, o) => w.WriteDouble(LabelAngleKey, o._labelAngle, DefaultLabelAngle),
					(r, o) => o._labelAngle = r.ReadDouble());
				RegisterProp(ReversedKey,
					(w, o) => w.WriteBool(ReversedKey, o._reversed, DefaultReversed),
					(r, o) => o._reversed = r.ReadBool());
				// AxisLine, MajorGrid, MajorTickMarks and Position have virtual defaults, so their
				// writers ask the axis whether the value differs instead of passing a fixed
				// default. For the same reason these four properties carry no DefaultValue
				// attribute.
				RegisterProp(AxisLineKey,
					(w, o) =>
					{
						if (o.ShouldSerializeAxisLine())
							w.WriteBool(AxisLineKey, o._axisLine);
					},
					(r, o) => o._axisLine = r.ReadBool());
				RegisterProp(LabelsKey,
					(w, o) => w.WriteBool(LabelsKey, o._labels, DefaultLabels),
					(r, o) => o._labels = r.ReadBool());
				RegisterProp(MajorGridKey,
					(w, o) =>
					{
						if (o.ShouldSerializeMajorGrid())
							w.WriteBool(MajorGridKey, o._majorGrid);
					},
					(r, o) => o._majorGrid = r.ReadBool());
				RegisterProp(MinorGridKey,
					(w, o) => w.WriteBool(MinorGridKey, o._minorGrid, DefaultMinorGrid),
					(r, o) => o._minorGrid = r.ReadBool());
				// Format and Title are written only when non-empty, which matches HasFormat and
				// HasTitle. An empty string is therefore not kept across a save and load.
				RegisterProp(FormatKey,
					(w, o) => w.WriteIfNotNullOrEmpty(FormatKey, o._format),
					(r, o) => o._format = r.ReadString());
				RegisterProp(TitleKey,
					(w, o) => w.WriteIfNotNullOrEmpty(TitleKey, o._title),
					(r, o) => o._title = r.ReadString());
				RegisterProp(LabelAlignmentKey,
					(w, o) => w.WriteEnum<AxisLabelAlignment>(LabelAlignmentKey, o._labelAlignment, DefaultLabelAlignment),
					(r, o) => o._labelAlignment = r.ReadEnum<AxisLabelAlignment>());
				RegisterProp(MajorTickMarksKey,
					(w, o) =>
					{
						if (o.ShouldSerializeMajorTickMarks())
							w.WriteEnum<TickMark>(MajorTickMarksKey, o._majorTickMarks);
					},
					(r, o) => o._majorTickMarks = r.ReadEnum<TickMark>());
				RegisterProp(MinorTickMarksKey,
					(w, o) => w.WriteEnum<TickMark>(MinorTickMarksKey, o._minorTickMarks, DefaultMinorTickMarks),
					(r, o) => o._minorTickMarks = r.ReadEnum<TickMark>());
				RegisterProp(PositionKey,
					(w, o) =>
					{
						if (o.ShouldSerializePosition())
							w.WriteEnum<Position>(PositionKey, o._position);
					},
					(r, o) => o._position = r.ReadEnum<Position>());
				RegisterProp(OverlappingLabelsKey,
					(w, o) => w.WriteEnum<OverlappingLabels>(OverlappingLabelsKey, o._overlappingLabels, DefaultOverlappingLabels),
					(r, o) => o._overlappingLabels = r.ReadEnum<OverlappingLabels>());
				RegisterProp(StyleKey,
					(w, o) =>
					{
						if (o._style.ShouldSerialize())
							w.WriteObject(StyleKey, o._style, false, false);
					},
					(r, o) => r.ReadObject(o._style, null));
				RegisterProp(MajorGridStyleKey,
					(w, o) =>
					{
						if (o._majorGridStyle.ShouldSerialize())
							w.WriteObject(MajorGridStyleKey, o._majorGridStyle, false, false);
					},
					(r, o) => r.ReadObject(o._majorGridStyle, null));
				RegisterProp(MinorGridStyleKey,
					(w, o) =>
					{
						if (o._minorGridStyle.ShouldSerialize())
							w.WriteObject(MinorGridStyleKey, o._minorGridStyle, false, false);
					},
					(r, o) => r.ReadObject(o._minorGridStyle, null));
				RegisterProp(TitleStyleKey,
					(w, o) =>
					{
						if (o._titleStyle.ShouldSerialize())
							w.WriteObject(TitleStyleKey, o._titleStyle, false, false);
					},
					(r, o) => r.ReadObject(o._titleStyle, null));
			}
		}
		#endregion
	}
	#endregion
}

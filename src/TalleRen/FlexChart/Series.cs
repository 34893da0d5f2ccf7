/*
 * Holds one FlexChart series definition: the data source name, the X expression, up to four Y
 * expressions, the label, chart type, visibility, symbol settings, three styles and a hyperlink.
 * All Y expressions live in one array; YExpression through Y3Expression read and write fixed slots
 * of it through GetYLocal and SetYLocal, which grow the array when needed. Each property setter
 * returns early on an equal value and otherwise raises OnPropertyChanged. Reading and writing go
 * through one static props table whose delegates work on the fields directly, bypassing the
 * setters. The owner chain Series → SeriesCollection → FlexChartFieldBase drives Field and the
 * font parenting in SetOwner, and CopyTo pushes the appearance settings onto a
 * C1.Document.FlexChart.Series.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using C1.Chart;
using C1.Document;
using C1.Document.Serialization;
using TalleRen.ScriptEngine;

namespace TalleRen.FlexChart
{
	/// <summary>
	/// Represents a FlexChart series.
	/// </summary>
	public class Series : ChartNamedObject, IScriptContextProvider, ISeriesDefinition
	{
		#region Fields

		/// <summary>
		/// A ChartType? created with new ChartType?() is null, so by default no chart type is set:
		/// HasChartType returns false and the chart type is not written.
		/// </summary>
		private static readonly ChartType? DefaultChartType = new ChartType?();
		const SeriesVisibility DefaultSeriesVisibility = SeriesVisibility.Visible;
		/// <summary>
		/// This value is used in three places: as the field initializer, in the DefaultValue
		/// attribute on SymbolSize and as the default passed to WriteDouble. Keep all three in
		/// step.
		/// </summary>
		const double DefaultSymbolSize = 150;
		const SymbolMarker DefaultSymbolMarker = SymbolMarker.Dot;

		// data
		string[] _yExp;
		/// <summary>
		/// Null and empty both count as "no data source name", both for HasDataSourceName and for
		/// the writer.
		/// </summary>
		string _dsName;
		string _dtExp;
		/// <summary>
		/// Created once in the constructor and kept for the series' lifetime; the Label setter and
		/// AssignFrom copy into it rather than replacing it.
		/// </summary>
		ScriptStringValue _label;

        // chart
        ChartType? _chartType = DefaultChartType;
		SeriesVisibility _visibility = DefaultSeriesVisibility;
		double _symbolSize = DefaultSymbolSize;
		SymbolMarker _symbolMarker = DefaultSymbolMarker;
		/// <summary>
		/// The three styles are created with this series as owner. No public property replaces
		/// them, and AssignFrom copies into the existing instances, so owner links and font parents
		/// set later stay valid.
		/// </summary>
		ChartStyle _stFill;
		ChartStyle _stAlt;
		ChartStyle _stSymbol;

		//nav
        ReportHyperlink _hyperlink;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Series"/> class.
        /// </summary>
        public Series()
        {
            // The owner is this series, which implements IScriptContextProvider. Through that
            // interface the label and hyperlink can reach the report's script context and report
            // changes back.
            _label = new ScriptStringValue { Owner = this };
            _stFill = new ChartStyle(this, null);
            _stAlt = new ChartStyle(this, null);
            _stSymbol = new ChartStyle(this, null);
            _hyperlink = new ReportHyperlink { Owner = this };
        }

        #region Methods

        internal bool HasDataSourceName()
		{
			return !string.IsNullOrEmpty(_dsName);
		}

		internal bool HasXExpression()
		{
			return !string.IsNullOrEmpty(_dtExp);
		}

		internal void ResetXExpression()
		{
			_dtExp = null;
		}


		/// <summary>
		/// Uses the same test as HasYExpressions and the YExpressions write delegate: a null array
		/// and a zero-length array both count as absent.
		/// </summary>
		internal bool ShouldSerializeYExpressions()
		{
			return _yExp != null && _yExp.Length > 0;
		}
		internal void ResetYExpressions()
		{
			_yExp = null;
		}

		internal bool HasChartType()
		{
			return _chartType.HasValue;
		}
		internal void ResetChartType()
		{
			_chartType = null;
		}

		internal bool ShouldSerializeStyle()
		{
			return _stFill.ShouldSerialize();
		}
		internal void ResetStyle()
		{
			_stFill.Reset();
		}

		internal bool ShouldSerializeAltStyle()
		{
			return _stAlt.ShouldSerialize();
		}
		internal void ResetAltStyle()
		{
			_stAlt.Reset();
		}

		internal bool ShouldSerializeSymbolStyle()
		{
			return _stSymbol.ShouldSerialize();
		}
		internal void ResetSymbolStyle()
		{
			_stSymbol.Reset();
		}

		internal bool ShouldSerializeHyperlink()
		{
			return _hyperlink.ShouldSerialize();
		}
		internal void ResetHyperlink()
		{
			_hyperlink.Reset();
		}

		/// <summary>
		/// Returns the single static table, shared by every Series instance.
		/// </summary>
		internal override IC1PropsTable GetPropsTable()
		{
			return _sPropsTable;
		}
		/// <summary>
		/// Slots past the end of the array read as null. For example, with two Y expressions
		/// stored, Y2Expression (index 2) returns null and nothing throws.
		/// </summary>
		string GetYLocal(int index)
		{
			if (_yExp != null && _yExp.Length > index)
				return _yExp[index];
			return null;
		}
		/// <summary>
		/// Grows the array to index + 1 and keeps the existing entries. For example, ["a"] with
		/// Y3Expression set to "d" becomes ["a", null, null, "d"]. The array never shrinks, so
		/// after all slots are set to null HasYExpressions still returns true.
		/// </summary>
		void SetYLocal(int index, string value)
		{
			if (_yExp == null)
			{
				_yExp = new string[index + 1];
			}
			else if (_yExp.Length <= index)
			{
				var tmp = new string[index + 1];
				for (int i = 0; i < _yExp.Length; i++)
					tmp[i] = _yExp[i];
				_yExp = tmp;
			}

			// String inequality compares by value. Growing the array to store a null leaves the
			// slot unchanged, so no change event is raised in that case.
			if (_yExp[index] != value)
			{
				_yExp[index] = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Clears state that the label and hyperlink keep from rendering. The stored definition
		/// fields of the series are left as they are.
		/// </summary>
		internal virtual void AfterRender()
		{
			_label.Deinit();
            _hyperlink.AfterRender();
		}

		internal virtual void ResetState()
		{
			_label.ResetValue();
            _hyperlink.ResetValue();
		}

        /// <summary>
        /// base.SetOwner must run first, because Field reads Owner. When the series is outside a
        /// SeriesCollection owned by a FlexChartFieldBase, fh is null and the style fonts lose
        /// their parent.
        /// </summary>
        protected override void SetOwner(object value)
        {
            base.SetOwner(value);
            FontHolder fh = Field == null ? null : Field.Font;
            _stFill.Font.Parent = fh;
            _stAlt.Font.Parent = fh;
            _stSymbol.Font.Parent = fh;
        }
        #endregion

        #region Public

        /// <summary>
        /// This method is used to create a "blank" object which has the same
        /// type as the current instance.
        /// </summary>
        /// <returns>
        /// Object of the same type as the current one.
        /// </returns>
        public override object CreateSame()
        {
            // Returns a plain Series even when called on a derived type.
            return new Series();
        }

		/// <summary>
		/// This method is used to assign all properties from
		/// the specified object to the current one. Child objects
		/// are recursively assigned as well.
		/// </summary>
		public override void AssignFrom(object source)
		{
			// A null source or one that is not a Series is silently ignored.
			Series s = source as Series;
			if (s == null) return;
			// data
			_yExp = s._yExp == null ? null : (string[])s._yExp.Clone();
		    _dsName = s._dsName;
		    _dtExp = s._dtExp;
		    _label.AssignFrom(s._label);
            // chart
		    _chartType = s._chartType;
		    _visibility = s._visibility;
		    _symbolSize = s._symbolSize;
		    _symbolMarker = s._symbolMarker;
		    _stFill.AssignFrom(s._stFill);
		    _stAlt.AssignFrom(s._stAlt);
		    _stSymbol.AssignFrom(s._stSymbol);
            //nav
		    _hyperlink.AssignFrom(s._hyperlink);
		}


        /// <summary>
        /// Copies the contents of this <see cref="TalleRen.FlexChart.Series"/> to
        /// a <see cref="C1.Document.FlexChart.Series"/> object.
        /// </summary>
        /// <param name="dst"></param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void CopyTo(C1.Document.FlexChart.Series dst)
        {
            // Copies only the appearance settings. The data source, X/Y expressions, label and
            // hyperlink are not transferred to the destination.
            dst.ChartType = _chartType;
            _stFill.CopyTo(dst.Style);
            _stAlt.CopyTo(dst.AltStyle);
            _stSymbol.CopyTo(dst.SymbolStyle);
            dst.SymbolMarker = _symbolMarker;
            dst.SymbolSize = _symbolSize;
            dst.Visibility = _visibility;
        }

        /// <summary>
        /// Gets parent <see cref="FlexChartFieldBase"/> object.
        /// </summary>
        public override FlexChartFieldBase Field
        {
            get
            {
                // Goes up two levels: the series' owner must be a SeriesCollection, and that
                // collection's owner must be a FlexChartFieldBase. Otherwise the result is null.
                var owner = Owner as SeriesCollection;
                return owner == null ? null : owner.Owner as FlexChartFieldBase;
            }
        }
        #endregion

        #region Props

        /// <summary>
        /// The series's data source. The default is to use the chart's data source.
        /// </summary>
        [C1Category("Data")]
        [C1Description("FlexChartSeries.DataSource", "The series's data source. The default is to use the chart's data source.")]
        public string DataSourceName
		{
			get
			{
				return _dsName;
			}
			set
			{
				// Same pattern in every simple setter: an equal value returns without an event, so
				// repeated assignments do not mark the object as changed.
				if (_dsName == value) return;
				_dsName = value;
				OnPropertyChanged();
			}
		}

        /// <summary>
        /// Specifies an expression used to obtain X data.
        /// </summary>
        [C1Category("Data")]
        [C1Description("FlexChartSeries.XExpression", "Specifies an expression used to obtain X data.")]
        public string XExpression
		{
			get
			{
				return _dtExp;
			}
			set
			{
				if (_dtExp == value) return;
				_dtExp = value;
				OnPropertyChanged();
			}
		}

        /// <summary>
        /// Gets a value that indicates whether there're Y expressions.
        /// </summary>
        [Browsable(false)]
        public bool HasYExpressions
        {
            // True even if every stored slot is null, because only the array length is checked.
            get { return _yExp != null && _yExp.Length > 0; }
        }

        /// <summary>
        /// Gets or sets the Y expression array.
        /// </summary>
        public string[] YExpressions
        {
            get { return _yExp; }
            set
            {
                // Arrays are compared by reference. A different array with the same contents still
                // raises the event, and the caller's array is stored without copying, so later
                // edits to it bypass the change event.
                if (_yExp == value)
                    return;
                _yExp = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Specifies an expression used to obtain Y data.
        /// </summary>
        [C1Category("Data")]
        [C1Description("FlexChartSeries.YExpression", "Specifies an expression used to obtain Y data.")]
        public string YExpression
		{
			get
			{
				// Slot 0; Y1Expression through Y3Expression use slots 1 to 3 of the same array.
				return GetYLocal(0);
			}
			set
			{
				SetYLocal(0, value);
			}
		}

        /// <summary>
        /// Specifies an expression used to obtain Y1 data for Hi-Lo, Hi-Lo-Open-Close, Candle and Bubble charts.
        /// </summary>
		[C1Category("Additional")]
		[C1Description("FlexChartSeries.Y1Expression", "Specifies an expression used to obtain Y1 data for Hi-Lo, Hi-Lo-Open-Close, Candle and Bubble charts.")]
        public string Y1Expression
		{
			get
			{
				return GetYLocal(1);
			}
			set
			{
				SetYLocal(1, value);
			}
		}

        /// <summary>
        /// Specifies an expression used to obtain Y2 data for Hi-Lo, Hi-Lo-Open-Close and Candle charts.
        /// </summary>
        [C1Category("Additional")]
        [C1Description("FlexChartSeries.Y2Expression", "Specifies an expression used to obtain Y2 data for Hi-Lo, Hi-Lo-Open-Close and Candle charts.")]
        public string Y2Expression
		{
			get
			{
				return GetYLocal(2);
			}
			set
			{
				SetYLocal(2, value);
			}
		}

        /// <summary>
        /// Specifies an expression used to obtain Y3 data for Hi-Lo, Hi-Lo-Open-Close and Candle charts.
        /// </summary>
        [C1Category("Additional")]
        [C1Description("FlexChartSeries.Y3Expression", "Specifies an expression used to obtain Y3 data for Hi-Lo, Hi-Lo-Open-Close and Candle charts.")]
        public string Y3Expression
		{
			get
			{
				return GetYLocal(3);
			}
			set
			{
				SetYLocal(3, value);
			}
		}

        /// <summary>
        /// Text or expression yielding the label of the series.
        /// </summary>
        [C1Category("Data")]
        [C1Description("FlexChartSeries.Label", "Text or expression yielding the label of the series.")]
        public ScriptStringValue Label
		{
			get
			{
				return _label;
			}
			set
			{
				// After the reference check, SetProp copies the value into the existing _label.
				// The event is raised only when SetProp reports a change.
				if (_label == value) return;
				if (_label.SetProp(value)) OnPropertyChanged();
			}
		}

        /// <summary>
        /// Specifies the series style.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("FlexChartSeries.Style", "Specifies the series style.")]
        public ChartStyle Style
        {
            get
            {
                // Read-only property; changes are made on the returned ChartStyle, which was
                // created with this series as owner.
                return _stFill;
            }
        }

        /// <summary>
        /// Specifies the series alternative style.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("FlexChartSeries.AltStyle", "Specifies the series alternative style.")]
        public ChartStyle AltStyle
        {
            get
            {
                return _stAlt;
            }
        }

        /// <summary>
        /// Specifies the series chart type.
        /// </summary>
        [C1Category("Chart")]
        [C1Description("FlexChartSeries.ChartType", "Specifies the series chart type.")]
        public ChartType? ChartType
		{
			get
			{
				return _chartType;
			}
			set
			{
				// For the nullable comparison, null equals null, and null differs from any set
				// chart type.
				if (_chartType == value) return;
				_chartType = value;
				OnPropertyChanged();
			}
		}

        /// <summary>
        /// Specifies the series visibility.
        /// </summary>
        [DefaultValue(DefaultSeriesVisibility)]
        [C1Category("Appearance")]
        [C1Description("FlexChartSeries.Visibility", "Specifies the series visibility.")]
        public SeriesVisibility Visibility
		{
			get
			{
				return _visibility;
			}
			set
			{
				if (_visibility == value) return;
				_visibility = value;
				OnPropertyChanged();
			}
		}

        /// <summary>
        /// Specifies the series symbol style.
        /// </summary>
        [C1Category("Symbol")]
        [C1Description("FlexChartSeries.SymbolStyle", "Specifies the series symbol style.")]
        public ChartStyle SymbolStyle
        {
            get
            {
                return _stSymbol;
            }
        }

        /// <summary>
        /// Specifies the size (in twips) of the symbols used to render this Series.
        /// </summary>
        [DefaultValue(DefaultSymbolSize)]
        [C1Category("Symbol")]
        [C1Description("FlexChartSeries.SymbolSize", "Specifies the size (in twips) of the symbols used to render this Series.")]
        public double SymbolSize
		{
			get
			{
				return _symbolSize;
			}
			set
			{
				// Exact double comparison, so any difference, even a tiny one, raises the event.
				if (_symbolSize == value) return;
				_symbolSize = value;
				OnPropertyChanged();
			}
		}

        /// <summary>
        /// Specifies the shape of marker to use for each data point in the series.
        /// </summary>
        [DefaultValue(DefaultSymbolMarker)]
        [C1Category("Symbol")]
        [C1Description("FlexChartSeries.SymbolMarker", "Specifies the shape of marker to use for each data point in the series.")]
        public SymbolMarker SymbolMarker
		{
			get
			{
				return _symbolMarker;
			}
			set
			{
				if (_symbolMarker == value) return;
				_symbolMarker = value;
				OnPropertyChanged();
			}
		}

        /// <summary>
        /// The hyperlink associated with the series.
        /// </summary>
        [C1Category("Navigation")]
        [C1Description("FlexChartSeries.Hyperlink", "The hyperlink associated with the series.")]
        public ReportHyperlink Hyperlink
        {
            get
            {
                return _hyperlink;
            }
            set
            {
            }
        }
        #endregion

        /// <summary>
        /// Changes reported through the script context interface are turned into the series' own
        /// property-changed notification.
        /// </summary>
        void IScriptContextProvider.OnChanged(object owner)
		{
			OnPropertyChanged();
		}
		ReportScriptContextBase IScriptContextProvider.ScriptContext
		{
			get
			{
				// Returns null while the series is not attached to a report.
				var rpt = ParentReport;
				return rpt == null ? null : rpt.ScriptContext;
			}
		}

		#region Serializable
		/// <summary>
		/// Built once per AppDomain; the constructor below registers every property reader and
		/// writer.
		/// </summary>
		private static readonly SeriesPropsTable<Series> _sPropsTable = new SeriesPropsTable<Series>();

		/// <summary>
		/// Generic over T0 so that tables for derived series types can reuse these registrations;
		/// the name property comes from NamePropsTable.
		/// </summary>
		internal class SeriesPropsTable<T0> : ChartNamedObject.NamePropsTable<T0>
			where T0 : Series
		{
			/// <summary>
			/// These strings are the property names in the stored format, so changing one changes
			/// how existing documents are read.
			/// </summary>
			const string secYExps = "YExpressions";
			const string secDsName = "DataSourceName";
			const string secDtExp = "XExpression";
			const string secLbl = "Label";
            const string secChT = "ChartType";
			const string secVis = "Visibility";
			const string secSymSize = "SymbolSize";
			const string secSymMkr = "SymbolMarker";
			const string secStyle = "Style";
			const string secStAlt = "AltStyle";
			const string secStSym = "SymbolStyle";
            const string secHlk = "Hyperlink";


			public SeriesPropsTable()
            {

				// Written only when at least one Y slot exists, null entries included. Reading
				// replaces the array with the list's contents, so an empty stored collection
				// yields a zero-length array, not null.
				RegisterProp(secYExps, delegate(C1WriterBase w, T0 o)
				{
					if (o._yExp != null && o._yExp.Length > 0)
						w.WriteCollection(secYExps, o._yExp, false, false, false, true);
				}, delegate(C1ReaderBase r, T0 o)
				{
					var list = new List<string>();
					r.ReadCollection(list, null);
					o._yExp = list.ToArray();
				});

				// Null and empty names are both left out on write; on read, whatever string is
				// stored is assigned directly.
				RegisterProp(secDsName, delegate(C1WriterBase w, T0 o)
				{
					w.WriteIfNotNullOrEmpty(secDsName, o._dsName);
				}, delegate(C1ReaderBase r, T0 o)
				{
					o._dsName = r.ReadString();
				});

				RegisterProp(secDtExp, delegate(C1WriterBase w, T0 o)
				{
					w.WriteIfNotNullOrEmpty(secDtExp, o._dtExp);
				}, delegate(C1ReaderBase r, T0 o)
				{
					o._dtExp = r.ReadString();
				});

				// The label is written only when it reports that it needs saving, and on read it
				// is filled in place.
				RegisterProp(secLbl, delegate(C1WriterBase w, T0 o)
				{
					if (o._label.ShouldSerialize(null))
						w.WriteObject(secLbl, o._label, false, false);
				}, delegate(C1ReaderBase r, T0 o)
				{
					r.ReadObject(o._label, null);
				});

				// Written only when a chart type is set. Reading uses the nullable enum reader,
				// matching the nullable field.
				RegisterProp(secChT, delegate(C1WriterBase w, T0 o)
				{
					if (o.HasChartType())
						w.WriteNullableEnum(secChT, o._chartType);
				}, delegate(C1ReaderBase r, T0 o)
				{
					o._chartType = r.ReadNullableEnum<ChartType>();
				});

				RegisterProp(secVis, delegate(C1WriterBase w, T0 o)
				{
					// The default visibility is passed to the writer alongside the value.
					w.WriteEnum(secVis, o._visibility, DefaultSeriesVisibility);
				}, delegate(C1ReaderBase r, T0 o)
				{
					o._visibility = r.ReadEnum<SeriesVisibility>();
				});

				RegisterProp(secSymSize, delegate(C1WriterBase w, T0 o)
				{
					w.WriteDouble(secSymSize, o._symbolSize, DefaultSymbolSize);
				}, delegate(C1ReaderBase r, T0 o)
				{
					o._symbolSize = r.ReadDouble();
				});

				RegisterProp(secSymMkr, delegate(C1WriterBase w, T0 o)
				{
					w.WriteEnum(secSymMkr, o._symbolMarker, DefaultSymbolMarker);
				}, delegate(C1ReaderBase r, T0 o)
				{
					o._symbolMarker = r.ReadEnum<SymbolMarker>();
				});

				// Each style is read into its existing instance, keeping the owner set in the
				// constructor.
				RegisterProp(secStyle, delegate(C1WriterBase w, T0 o)
				{
					if (o.ShouldSerializeStyle())
						w.WriteObject(secStyle, o._stFill, false, false);
				}, delegate(C1ReaderBase r, T0 o)
				{
					r.ReadObject(o._stFill, null);
				});

				RegisterProp(secStAlt, delegate(C1WriterBase w, T0 o)
				{
					if (o.ShouldSerializeAltStyle())
						w.WriteObject(secStAlt, o._stAlt, false, false);
				}, delegate(C1ReaderBase r, T0 o)
				{
					r.ReadObject(o._stAlt, null);
				});

				RegisterProp(secStSym, delegate(C1WriterBase w, T0 o)
				{
					if (o.ShouldSerializeSymbolStyle())
						w.WriteObject(secStSym, o._stSymbol, false, false);
				}, delegate(C1ReaderBase r, T0 o)
				{
					r.ReadObject(o._stSymbol, null);
				});

                // The hyperlink follows the same pattern as the styles: written only when
                // ShouldSerializeHyperlink is true, and read in place.
                RegisterProp(secHlk, delegate(C1WriterBase w, T0 o)
                {
                    if (o.ShouldSerializeHyperlink())
                        w.WriteObject(secHlk, o._hyperlink, false, false);
                }, delegate(C1ReaderBase r, T0 o)
                {
                    r.ReadObject(o._hyperlink, null);
                });

			}
		}
		#endregion
	}

    /// <summary>
    /// Represents a collection of <see cref="Series"/> objects.
    /// </summary>
    public class SeriesCollection : C1.Document.NamedCollection<Series>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesCollection"/> class.
        /// </summary>
        public SeriesCollection() : base()
        {
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.Chart;

namespace TalleRen.FlexChart
{
	/// <summary>
	/// Represents the data of trend line.
	/// </summary>
	public class TrendLine : Series
	{
		/// <summary>
		/// Holds every trend setting and the fitted coefficients; the public properties only
		/// forward to it.
		/// </summary>
		private TrendLineCalculator calculator;
		/// <summary>
		/// Initializes a new instance of the <see cref="TrendLine"/> class.
		/// </summary>
		public TrendLine()
		{
			calculator = new TrendLineCalculator();
		}

		/// <summary>
		/// Gets or sets the fit type of trend line.
		/// </summary>
		[C1Description("TrendLine.FitType", "Gets or sets the fit type of trend line."), C1Category("TrendLine")]
		public FitType FitType
		{
			get { return calculator.FitType; }
			set { calculator.FitType = value; }
		}

		/// <summary>
		/// Gets or sets the order of trend line.
		/// The order defines number of terms in polynom equation.
		/// </summary>
		[C1Description("TrendLine.Order", "Gets or sets the order of trend line. The order defines number of terms in polynom equation."), C1Category("TrendLine")]
		public int Order
		{
			get { return calculator.Order; }
			set { calculator.Order = value; }
		}

		/// <summary>
		/// Gets or sets the sample count for function calculation.
		/// </summary>
		[C1Description("TrendLine.SampleCount", "Gets or sets the sample count for function calculation."), C1Category("TrendLine")]
		public int SampleCount
		{
			get { return calculator.SampleCount; }
			set { calculator.SampleCount = value; }
		}

		/// <summary>
		/// Gets or sets the minimal x-value.
		/// </summary>
		[C1Description("TrendLine.MinX", "Gets or sets the minimal x-value."), C1Category("TrendLine")]
		[TypeConverter(typeof(AutoDoubleConverter))]
		[DefaultValue(Double.NaN)]
		public double MinX
		{
			get { return calculator.MinX; }
			set { calculator.MinX = value; }
		}

		/// <summary>
		/// Gets or sets the maximal x-value.
		/// </summary>
		[C1Description("TrendLine.MaxX", "Gets or sets the maximal x-value."), C1Category("TrendLine")]
		[TypeConverter(typeof(AutoDoubleConverter))]
		public double MaxX
		{
			get { return calculator.MaxX; }
			set { calculator.MaxX = value; }
		}

		/// <summary>
		/// Gets the coefficients of equation.
		/// </summary>
		[C1Description("TrendLine.Coefficients", "Gets the coefficients of equation.")]
		[Browsable(false)]
		public Double[] Coefficients
		{
			// Read-only; the values come from the calculator, not from saved report data.
			get { return calculator.Coeffs; }
		}

		static readonly PropsTable2 propsTable = new PropsTable2();
		internal class PropsTable2 : SeriesPropsTable<TrendLine>
		{
			const string FitTypeKey = "FitType";
			const string OrderKey = "Order";
			const string SampleCountKey = "SampleCount";
			const string MinXKey = "MinX";
			const string MaxXKey = "MaxX";
			public PropsTable2()
			{
				// The third argument of each write call is the default value; keep these in step
				// with the ShouldSerialize methods below (Linear, 2, 200, NaN).
				base.RegisterProp(FitTypeKey, (w, o) => w.WriteEnum<FitType>(FitTypeKey, o.FitType, FitType.Linear), (r, o) => o.FitType = r.ReadEnum<FitType>());
				base.RegisterProp(OrderKey, (w, o) => w.WriteInt(OrderKey, o.Order, 2), (r, o) => o.Order = r.ReadInt());
				base.RegisterProp(SampleCountKey, (w, o) => w.WriteInt(SampleCountKey, o.SampleCount, 200), (r, o) => o.SampleCount = r.ReadInt());
				base.RegisterProp(MinXKey, (w, o) => w.WriteDouble(MinXKey, o.MinX, Double.NaN), (r, o) => o.MinX = r.ReadDouble());
				base.RegisterProp(MaxXKey, (w, o) => w.WriteDouble(MaxXKey, o.MaxX, Double.NaN), (r, o) => o.MaxX = r.ReadDouble());
			}
		}

		/// <summary>
		/// Copy properties from this series to another series.
		/// </summary>
		/// <param name="dst">The object to receive the copied properties.</param>
		public override void CopyTo(C1.Document.FlexChart.Series dst)
		{
			base.CopyTo(dst);
			// The fit settings reach the destination through the calculator object itself rather
			// than property by property, so FitType, Order, SampleCount and the x-range go with
			// it.
			dst.TrendLineCalculator = calculator;
		}

		/// <summary>
		/// Creates empty object of the same type.
		/// </summary>
		/// <returns></returns>
		public override object CreateSame()
		{
			return new TrendLine();
		}

		/// <summary>
		/// Assign values to this instance from other object.
		/// </summary>
		/// <param name="source">Source object to copy properties from.</param>
		public override void AssignFrom(object source)
		{
			base.AssignFrom(source);
			TrendLine l = source as TrendLine;
			// A source of another series type copies only the base properties and leaves the trend
			// settings unchanged.
			if (l == null) 
				return;
			FitType = l.FitType;
			Order = l.Order;
			SampleCount = l.SampleCount;
			MaxX = l.MaxX;
			MinX = l.MinX;
		}

		/// <summary>
		/// Gets the calculator.
		/// </summary>
		/// <value>The calculator.</value>
		internal TrendLineCalculator TrendCalculator
		{
			get { return calculator; }
		}

		/// <summary>
		/// The table returned here drives saving and loading; a new setting needs a key registered
		/// in PropsTable2.
		/// </summary>
		internal override C1.Document.Serialization.IC1PropsTable GetPropsTable()
		{
			return propsTable;
		}

		private bool ShouldSerializeFitType()
		{
			return FitType != C1.Chart.FitType.Linear;
		}

		private bool ShouldSerializeOrder()
		{
			return Order != 2;
		}

		private bool ShouldSerializeSampleCount()
		{
			return SampleCount != 200;
		}

		/// <summary>
		/// NaN stands for an automatic limit; IsNaN is needed because NaN never equals itself, so a
		/// comparison with the default would always report a change.
		/// </summary>
		private bool ShouldSerializeMinX()
		{
			return !Double.IsNaN(MinX);
		}

		private bool ShouldSerializeMaxX()
		{
			return !Double.IsNaN(MaxX);
		}
	}
}

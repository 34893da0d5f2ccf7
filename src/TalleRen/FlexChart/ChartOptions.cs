using C1.Document.Serialization;

namespace TalleRen.FlexChart
{
	/// <summary>
	/// Further settings of a <see cref="FlexChartField"/>, copied to the chart that is drawn.
	/// </summary>
	public class ChartOptions : ChartObject
	{
		private static readonly C1PropsTable<ChartOptions> s_propsTable = new C1PropsTable<ChartOptions>();

		internal ChartOptions(FlexChartField owner)
		{
			Owner = owner;
		}

		/// <summary>
		/// Gets the chart field the options belong to.
		/// </summary>
		public override FlexChartFieldBase Field
		{
			get { return (FlexChartFieldBase)Owner; }
		}

		internal bool ShouldSerialize()
		{
			return false;
		}

		internal void Reset()
		{
		}

		/// <summary>
		/// Copies the options to the chart that is drawn.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void CopyTo(C1.Document.FlexChart.ChartOptions dst)
		{
		}

		public override object CreateSame()
		{
			return new ChartOptions(null);
		}

		public override void AssignFrom(object source)
		{
		}

		internal override IC1PropsTable GetPropsTable()
		{
			return s_propsTable;
		}
	}
}

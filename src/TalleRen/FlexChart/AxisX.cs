using C1.Chart;

namespace TalleRen.FlexChart
{
	/// <summary>
	/// The horizontal axis: drawn with its line and outside tick marks at the bottom, without grid lines.
	/// </summary>
	public class AxisX : Axis
	{
		internal AxisX(FlexChartField owner)
			: base(owner)
		{
		}

		internal override bool DefaultAxisLine()
		{
			return true;
		}

		internal override TickMark DefaultMajorTickMarks()
		{
			return TickMark.Outside;
		}

		internal override Position DefaultPosition()
		{
			return Position.Bottom;
		}

		internal override bool DefaultMajorGrid()
		{
			return false;
		}

		public override object CreateSame()
		{
			return new AxisX(null);
		}
	}
}

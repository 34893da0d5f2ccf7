using C1.Chart;

namespace TalleRen.FlexChart
{
	/// <summary>
	/// The vertical axis: at the left, without its line and tick marks, with major grid lines.
	/// </summary>
	public class AxisY : Axis
	{
		internal AxisY(FlexChartField owner)
			: base(owner)
		{
		}

		internal override bool DefaultAxisLine()
		{
			return false;
		}

		internal override TickMark DefaultMajorTickMarks()
		{
			return TickMark.None;
		}

		internal override Position DefaultPosition()
		{
			return Position.Left;
		}

		internal override bool DefaultMajorGrid()
		{
			return true;
		}

		public override object CreateSame()
		{
			return new AxisY(null);
		}
	}
}

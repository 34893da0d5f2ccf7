using TalleRen;
using TalleRen.Rendering;

/// <summary>
/// A brick stacked in a flow container (a section or a row of column sections): what the
/// container needs to split, widen and scan it for breaks.
/// </summary>
internal interface FlowChildBrick
{
	/// <summary>
	/// Number of children, counted from this one, that are kept together with it.
	/// </summary>
	int KeepTogetherCount { get; }

	/// <summary>
	/// Signed distance, in children, to the brick this one is printed with (a repeated group
	/// header or footer); a child reaching back over a split is carried into both pieces.
	/// </summary>
	int Slot { get; set; }

	/// <summary>
	/// Sets the width of the brick and of its content.
	/// </summary>
	void ApplyWidth(double width);

	/// <summary>
	/// Collects the brick's vertical breaks.
	/// </summary>
	void VBuildBreaks(FlexReport report, Breaks breaks, double topParentHeight, double offset, double parentTopBound, double parentBottomBound);
}

/// <summary>
/// How a section takes part in the multi-column layout of a page.
/// </summary>
internal enum ColumnLayoutMode
{
	/// <summary>Not in columns: the section spans the page width.</summary>
	None = 0,
	/// <summary>In columns filled downwards (ColumnLayoutEnum.Down): a full column goes on in the
	/// next column.</summary>
	Row = 1,
	/// <summary>In columns filled across (ColumnLayoutEnum.AcrossDown and Labels): sections are
	/// placed side by side, one row after the other.</summary>
	Col = 2,
}

namespace TalleRen
{
	/// <summary>
	/// Receives the output of a report rendered as a subreport: the host field collects the
	/// subreport's section bricks and outline entries into its own brick.
	/// </summary>
	internal interface IReportBrickHost
	{
		/// <summary>
		/// Gets the report that contains the host.
		/// </summary>
		FlexReport ParentReport { get; }

		/// <summary>
		/// Gets whether the host lays out right to left.
		/// </summary>
		bool IsRightToLeft { get; }

		/// <summary>
		/// Adds a brick rendered by the subreport below the bricks added so far.
		/// </summary>
		void SubreportAddBrickChild(Rendering.BrickBase child);

		/// <summary>
		/// Opens an outline entry; the entries that follow nest under it until
		/// <see cref="SubreportEndOutlineItem"/>.
		/// </summary>
		void SubreportAddOutlineItem(Rendering.OutlineInfo oi);

		/// <summary>
		/// Closes the outline entry opened last.
		/// </summary>
		void SubreportEndOutlineItem();
	}
}

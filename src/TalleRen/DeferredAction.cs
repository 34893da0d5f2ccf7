namespace TalleRen
{
	/// <summary>
	/// An action queued on the master report while it renders (see FlexReport.AddDeferredAction) and
	/// run once every page exists, for values such as the page count that are known only then.
	/// </summary>
	internal abstract class DeferredAction
	{
		/// <summary>
		/// Runs the action against the rendered report.
		/// </summary>
		public abstract void Execute(FlexReport report);
	}
}

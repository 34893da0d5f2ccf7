namespace TalleRen
{
	/// <summary>
	/// Handles the report events that concern a page or a section (StartPage, EndPage,
	/// StartSection, PrintSection).
	/// </summary>
	public delegate void ReportEventHandler(object sender, ReportEventArgs e);

	/// <summary>
	/// Handles the ReportError event.
	/// </summary>
	public delegate void ReportErrorEventHandler(object sender, ReportErrorEventArgs e);

	/// <summary>
	/// Handles the GetScriptObject event.
	/// </summary>
	public delegate void ReportGetScriptObjectEventHandler(object sender, ReportGetScriptObjectEventArgs e);
}

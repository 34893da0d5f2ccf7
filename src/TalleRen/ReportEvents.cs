using System;

namespace TalleRen
{
	#region ** Document Events

	/// <summary>
	/// Provides data for the report (layout) events which occur before and after publishing report and before and after rendering a page in viewer.
	/// </summary>
	public class ReportEventArgs : EventArgs
	{
		/// <summary>
		/// Affected page
		/// </summary>
		public readonly int Page;

		/// <summary>
		/// Affected section
		/// </summary>
		public readonly SectionTypeEnum Section;

		/// <summary>
		/// The page number is stored as given, with no range check.
		/// </summary>
		internal ReportEventArgs(int page, SectionTypeEnum section)
		{
			Page = page;
			Section = section;
		}

		/// <summary>
		/// Used for events that concern a page as a whole, with the section marked Undefined.
		/// </summary>
		internal ReportEventArgs(int page)
		{
			Page = page;
			Section = SectionTypeEnum.Undefined;
		}
	}

	/// <summary>
	/// Provides data for report error events.
	/// </summary>
	public class ReportErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Affected page
		/// </summary>
		public readonly int Page;

		/// <summary>
		/// The exception that occurred
		/// </summary>
		public readonly Exception Exception;

		/// <summary>
		/// Indicates whether the error was handled
		/// </summary>
		public bool Handled;

		internal ReportErrorEventArgs(int page, Exception exception, bool propagate)
		{
			Page = page;
			Exception = exception;
			// Propagate true leaves the error unhandled so it can be rethrown; a handler may still
			// set Handled afterwards.
			Handled = !propagate;
		}
	}
	
	#endregion
}

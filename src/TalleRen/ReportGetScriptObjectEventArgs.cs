using System;

namespace TalleRen
{
	/// <summary>
	/// Provides data for script object event, which is fired when script interpretator failes to resolve identifier.
	/// </summary>
	public class ReportGetScriptObjectEventArgs : EventArgs
	{
		private string _name;
		/// <summary>
		/// Stays null unless a handler supplies an object for the name.
		/// </summary>
		private object _object;

		/// <summary>
		/// Instanatiates <see cref="ReportGetScriptObjectEventArgs" /> object with given parameter.
		/// </summary>
		/// <param name="name">Object name</param>
		public ReportGetScriptObjectEventArgs(string name)
		{
			_name = name;
		}

		/// <summary>
		/// Gets object name.
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Gets or sets script object.
		/// </summary>
		public object Object
		{
			get { return _object; }
			set { _object = value; }
		}
	}
}

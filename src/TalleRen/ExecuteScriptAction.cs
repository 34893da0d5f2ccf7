using C1.Document;
using C1.Document.Serialization;

namespace TalleRen
{
	/// <summary>
	/// Executes a script given in the attribute value of a C1DocumentLink
	/// instead of referencing a file (http, etc).
	/// </summary>
	public class ExecuteScriptAction : C1DocumentAction
	{
		#region constructors + C1DocumentAction overrides

		static ExecuteScriptAction()
		{
			// Registration happens in the static constructor, so it takes effect only once the
			// type is initialized; the tag and number must stay unique among action types for
			// saved documents to load.
			RegisterType(typeof(ExecuteScriptAction), "FRESA", 100);
		}

		/// <summary>
		/// Parameterless constructor used when deserializing; the script is filled in afterwards by
		/// the props table.
		/// </summary>
		internal ExecuteScriptAction()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExecuteScriptAction"/> class.
		/// </summary>
		public ExecuteScriptAction(string script)
		{
			this._script = script;
		}

		/// <summary>
		/// Gets the serialization properties table. This should be the very first statement
		/// in serialization methods. <see cref="PropsTable"/> and <see cref="C1EncodedValueStorage"/> for details.
		/// </summary>
		public override IC1PropsTable GetPropsTable()
		{
			return _serializableProps;
		}

		/// <summary>
		/// Indicates whether two <see cref="ExecuteScriptAction"/> objects are equal.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>True if both argument have the same value; otherwise, false</returns>
		public override bool Equals(object obj)
		{
			var viewer = obj as ExecuteScriptAction;
			if (viewer == null) return false;

			// Uses ordinal string equality; two null scripts compare equal.
			return _script == viewer._script;
		}

		/// <summary>
		/// Returns the hash code for this object.
		/// </summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		public override int GetHashCode()
		{
			// A null script hashes to 0, consistent with Equals treating two null scripts as
			// equal.
			if (_script != null) return _script.GetHashCode();
			return 0;
		}

		#endregion constructors + C1DocumentAction overrides

		#region properties

		/// <summary>
		/// Gets the script to be executed.
		/// </summary>
		public string Script { get { return _script; } }

		#endregion properties

		#region local fields

		private string _script;

		#endregion local fields

		#region serialization

		private static readonly ExecuteScriptPropsTable _serializableProps = new ExecuteScriptPropsTable();

		private class ExecuteScriptPropsTable : C1DocumentAction.PropsTable<ExecuteScriptAction>
		{
			/// <summary>
			/// The short key is what is written to saved documents; renaming it breaks reading
			/// existing files.
			/// </summary>
			private const string _scriptProp = "S";
			public ExecuteScriptPropsTable()
			{
				RegisterProp(_scriptProp,
					(w, o) => w.WriteIfNotNullOrEmpty(_scriptProp, o._script),
					(r, o) => o._script = r.ReadString());
			}
		}

		#endregion serialization
	}
}

using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// The text of a script with the name used in error messages; a global script defines subs
    /// and functions every expression can call.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Script
    {
        /// <summary>
        /// Creates a script.
        /// </summary>
        public Script(string text, string name, bool isGlobal)
        {
            Text = text;
            Name = name;
            IsGlobal = isGlobal;
        }

        /// <summary>
        /// The script text.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// The script name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Whether the subs and functions of the script are global.
        /// </summary>
        public bool IsGlobal { get; private set; }
    }
}

/*
 * Exception for script errors, built from a message, from a format string and arguments, or from
 * source text followed by a position message that also names the token when the token is not
 * empty.
 */
using System;

/// <summary>
/// Exception raised for errors in a report script.
/// </summary>
internal class ScriptException : Exception
{
    public ScriptException(string message) :
        base(message)
    {
    }

    public ScriptException(string format, params object[] args) :
        this(string.Format(format, args))
    {
    }

    public ScriptException(string source, string token, int line, int column) :
        this(source + (token.Length > 0
            ? string.Format(TalleRen.Strings.ScriptEngineNearErrorPos, token, line, column)
            : string.Format(TalleRen.Strings.ScriptEngineErrorPos, line, column)))
    {
    }
}

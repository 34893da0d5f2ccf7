/*
 * Switches a script context to another data scope for a using block and records the bookmarks of
 * both scopes; Dispose puts the previous scope back at its recorded bookmark, then returns the
 * guarded scope to its starting bookmark.
 */
using System;
using TalleRen.ScriptEngine;

internal struct DataScopeGuard : IDisposable
{
	public DataScopeGuard(TalleRen.ScriptEngine.ReportScriptContext sctx, TalleRen.DataScope dataScope)
	{
		_scope = dataScope;
		_scopeBookmark = _scope.DataHandler.GetBookmark();

		_sctx = sctx;
		_previousScope = _sctx.SetDataScope(dataScope);
		_previousBookmark = _previousScope.DataHandler.GetBookmark();
	}

	public void Dispose()
	{
		// Cleared on first Dispose, so repeated calls do nothing.
		if (_sctx != null)
		{
			_previousScope.DataHandler.SetBookmark(_previousBookmark);
			_sctx.SetDataScope(_previousScope);
			_sctx = null;
			_previousScope = null;
			if (_scope.DataHandler.GetBookmark() != _scopeBookmark)
				_scope.DataHandler.SetBookmark(_scopeBookmark);
			_scope = null;
		}
	}

	private TalleRen.ScriptEngine.ReportScriptContext _sctx;
	private TalleRen.DataScope _previousScope;
	private TalleRen.DataScope _scope;
	private int _scopeBookmark;
	private int _previousBookmark;
}

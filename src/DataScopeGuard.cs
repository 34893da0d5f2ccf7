using System;
using TalleRen.ScriptEngine;

internal struct DataScopeGuard : IDisposable
{
	public DataScopeGuard(TalleRen.ScriptEngine.ReportScriptContext sctx, TalleRen.DataScope dataScope)
	{
		_dataScopeNext = dataScope;
		_bm_0 = _dataScopeNext.DataHandler.GetBookmark();

		_sctx = sctx;
		// The previous scope returned by SetDataScope is kept so Dispose can restore both it and
		// its bookmark.
		_dataScope = _sctx.SetDataScope(dataScope);
		_bm_1 = _dataScope.DataHandler.GetBookmark();
	}

	public void Dispose()
	{
		if (_sctx != null)
		{
			// The previous scope's bookmark is restored before that scope is made current again,
			// and the new scope's bookmark is restored last.
			_dataScope.DataHandler.SetBookmark(_bm_1);
			_sctx.SetDataScope(_dataScope);
			_sctx = null;
			_dataScope = null;
			// The bookmark is set only when it has moved, which avoids an unneeded SetBookmark
			// call.
			if (_dataScopeNext.DataHandler.GetBookmark() != _bm_0)
				_dataScopeNext.DataHandler.SetBookmark(_bm_0);
			_dataScopeNext = null;
		}
	}

	private TalleRen.ScriptEngine.ReportScriptContext _sctx;
	private TalleRen.DataScope _dataScope;
	private TalleRen.DataScope _dataScopeNext;
	private int _bm_0;
	private int _bm_1;
}

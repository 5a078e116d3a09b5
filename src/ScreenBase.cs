using System;
using System.Collections.Generic;

/// <summary>
/// A screen: an Element built with (id, key/value params) that builds itself at once, then opens
/// (OPENING, then OPEN) and closes (CLOSING, then CLOSE) under WMScreenManager, which parents it,
/// updates it, tells it whether it is on top and disposes it once it reaches CLOSE.
/// </summary>
public class ScreenBase : Element
{
	public enum SCREEN_STATE
	{
		OPENING,
		OPEN,
		CLOSING,
		CLOSE
	}

	protected string			_id;
	protected SCREEN_STATE		_state				= SCREEN_STATE.OPENING;
	protected bool				_isOnTop			= false;
	protected bool				_inputEnabled		= true;
	protected bool				_stopTweens			= false;
	protected float				_timeSpentOnScreen	= 0f;
	// Made by the field initializer so it exists while Element's constructor runs _init.
	protected WMTweener			_tween				= new WMTweener();

	/// <summary>
	/// The id goes into the params as "id" so _init (run by Element's constructor) knows it and
	/// names the root after it; the screen is then built at once.
	/// </summary>
	public ScreenBase(string pId, params object[] pParams) : base(_withId(pId, pParams))
	{
		_buildScreen();
	}

	/// <summary>
	/// Flattens nested param arrays found where a key is expected (ScreenPauseButton and
	/// ScreenInterstitial pass the caller's params as one entry) and drops any other "id".
	/// </summary>
	private static object[] _withId(string pId, object[] pParams)
	{
		List<object> list = new List<object> { "id", pId };
		_flatten(pParams, list);
		return list.ToArray();
	}

	private static void _flatten(object[] pParams, List<object> pList)
	{
		if (pParams == null) return;
		for (int i = 0; i < pParams.Length; i++)
		{
			if (pParams[i] is object[])
			{
				_flatten((object[])pParams[i], pList);
			}
			else if (i + 1 < pParams.Length)
			{
				if (Convert.ToString(pParams[i]) != "id") { pList.Add(pParams[i]); pList.Add(pParams[i + 1]); }
				i++;
			}
		}
	}

	protected override void _init(WMDictionary<string, object> pDict)
	{
		base._init(pDict);
		_id = pDict.getString("id");
	}

	public override void dispose()
	{
		base.dispose();

		if (_tween != null) _tween.dispose();
		_tween = null;
	}

	public string id
	{
		get { return _id; }
	}

	public SCREEN_STATE state
	{
		get { return _state; }
	}

	public bool isOnTop
	{
		get { return _isOnTop; }
		set { _isOnTop = value; }
	}

	// Called by WMScreenManager. Without animation the open method is skipped, and a close runs
	// _closeScreen (which screens use for their work on leaving) but completes at once.
	public void open(bool pAnimate)
	{
		if (pAnimate) _setState(SCREEN_STATE.OPENING);
		else _onOpenComplete();
	}

	public void close(bool pAnimate)
	{
		if (_state == SCREEN_STATE.CLOSING || _state == SCREEN_STATE.CLOSE) return;

		_isOnTop = false;
		_doDelete = true;
		if (_stopTweens) _tween.stopAllTweens();

		_setState(SCREEN_STATE.CLOSE);
		if (!pAnimate) _onCloseComplete();
	}

	/// <summary>
	/// OPENING runs _openScreen. CLOSE (or CLOSING) asks for the close: the state becomes CLOSING,
	/// doDelete is set (screens check it as "being deleted") and _closeScreen runs, once;
	/// _onCloseComplete then sets CLOSE. Once closing has begun no other state is taken.
	/// </summary>
	protected void _setState(SCREEN_STATE pState)
	{
		if (_state == SCREEN_STATE.CLOSING || _state == SCREEN_STATE.CLOSE) return;

		if (pState == SCREEN_STATE.CLOSE || pState == SCREEN_STATE.CLOSING)
		{
			_state = SCREEN_STATE.CLOSING;
			_doDelete = true;
			_closeScreen();
		}
		else
		{
			_state = pState;
			if (pState == SCREEN_STATE.OPENING) _openScreen();
		}
	}

	protected virtual void _buildScreen()
	{
	}

	protected virtual void _openScreen()
	{
		_onOpenComplete();
	}

	protected virtual void _onOpenComplete(params object[] pParams)
	{
		_setState(SCREEN_STATE.OPEN);
	}

	protected virtual void _closeScreen()
	{
		_onCloseComplete();
	}

	/// <summary>
	/// Marks the screen closed; WMScreenManager removes and disposes it on its next update.
	/// </summary>
	protected virtual void _onCloseComplete(params object[] pParams)
	{
		_state = SCREEN_STATE.CLOSE;
		_isOnTop = false;
		_doDelete = true;
	}

	/// <summary>
	/// Called by WMScreenManager when this screen is on top again after the ones above it went.
	/// </summary>
	public virtual void onRefresh()
	{
	}

	public override void update(float dt)
	{
		if (_tween != null) _tween.update(dt);

		if (_state == SCREEN_STATE.OPEN)
		{
			_timeSpentOnScreen += dt;
			_updateOpen(dt);
		}

		if (_children != null) base.update(dt);
	}

	protected virtual void _updateOpen(float dt)
	{
	}

	protected override void _addEventListeners()
	{
		base._addEventListeners();
		RalnoTec.instance.input.inputEvent += _onInput;
	}

	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
		RalnoTec.instance.input.inputEvent -= _onInput;
	}

	private void _onInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (_state == SCREEN_STATE.OPEN && _isOnTop && _inputEnabled) _onEventInput(pInput, pPhase, pPointer);
	}

	protected virtual void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
	}

	protected void _dispatchFlowEvent(string pId, params object[] pParams)
	{
		Main.dispatchFlowEvent(pId, pParams);
	}
}

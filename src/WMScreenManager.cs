using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// Registers screen types by id, builds them by reflection on openScreen and keeps them in open
/// order under the "UIContent" object. The last opened screen that is not closing is on top; a
/// screen that comes back on top gets onRefresh. Closed screens are disposed on update.
/// </summary>
public class WMScreenManager
{
	private Dictionary<string, Type>	_types;
	private List<ScreenBase>			_screens;
	private ScreenBase					_top;
	private Transform					_container;

	public WMScreenManager()
	{
		_types = new Dictionary<string, Type>();
		_screens = new List<ScreenBase>();

		GameObject uiContent = GameObject.FindGameObjectWithTag("UIContent");
		if (uiContent != null) _container = uiContent.transform;
	}

	public void addScreen(string pId, Type pType)
	{
		_types[pId] = pType;
	}

	/// <summary>
	/// Key/value params reach the screen's _init. An id already open is not rebuilt; it is only
	/// brought back on top. A transition still open is closed and built anew, so it leads to the
	/// destination in the new params.
	/// </summary>
	public void openScreen(string pId, bool pAnimate = true, params object[] pParams)
	{
		ScreenBase screen = _getOpenScreen(pId);
		if (screen is ScreenTransition) screen.close(false);
		else if (screen != null)
		{
			_screens.Remove(screen);
			_screens.Add(screen);
			_updateTop();
			return;
		}

		Type type;
		if (!_types.TryGetValue(pId, out type))
		{
			Debug.LogError("WMScreenManager: no screen registered as " + pId);
			return;
		}

		try
		{
			screen = (ScreenBase)Activator.CreateInstance(type, new object[] { pId, pParams ?? new object[0] });
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}

		if (_container != null) screen.root.transform.parent = _container;
		_screens.Add(screen);

		// The new screen is on top before it opens, without an onRefresh.
		if (screen.pos.z >= 0) _top = screen;
		_updateTop();
		screen.open(pAnimate);
	}

	public void openScreen(string pId, WMDictionary<string, object> pDict)
	{
		openScreen(pId, true, _toParams(pDict, null));
	}

	public void closeScreen(string pId, bool pAnimate = true)
	{
		_close(pId, pAnimate);
		_updateTop();
	}

	/// <summary>
	/// Closes every open screen, then opens pId with the entries of pDict and the key/value params.
	/// </summary>
	public void changeScreenTo(string pId, bool pAnimate = true, WMDictionary<string, object> pDict = null, params object[] pParams)
	{
		foreach (ScreenBase screen in getOpenScreens())
		{
			screen.close(pAnimate);
		}

		openScreen(pId, pAnimate, _toParams(pDict, pParams));
	}

	public bool isScreenOpen(string pId)
	{
		return _getOpenScreen(pId) != null;
	}

	/// <summary>
	/// A copy, in open order, of the screens opening or open (not closing).
	/// </summary>
	public List<ScreenBase> getOpenScreens()
	{
		return _screens.FindAll(_isOpen);
	}

	public void update(float dt)
	{
		List<ScreenBase> screens = new List<ScreenBase>(_screens);
		for (int i = 0; i < screens.Count; i++)
		{
			if (screens[i].state == ScreenBase.SCREEN_STATE.CLOSE) continue;

			screens[i].update(dt);
			screens[i].render();
		}

		List<ScreenBase> closed = _screens.FindAll(s => s.state == ScreenBase.SCREEN_STATE.CLOSE);
		_screens.RemoveAll(s => s.state == ScreenBase.SCREEN_STATE.CLOSE);
		for (int i = 0; i < closed.Count; i++)
		{
			if (closed[i] == _top) _top = null;
			closed[i].dispose();
		}

		_updateTop();
	}

	private void _close(string pId, bool pAnimate)
	{
		foreach (ScreenBase screen in getOpenScreens())
		{
			if (screen.id == pId) screen.close(pAnimate);
		}
	}

	private static bool _isOpen(ScreenBase pScreen)
	{
		return pScreen.state == ScreenBase.SCREEN_STATE.OPENING || pScreen.state == ScreenBase.SCREEN_STATE.OPEN;
	}

	private ScreenBase _getOpenScreen(string pId)
	{
		return _screens.Find(s => s.id == pId && _isOpen(s));
	}

	/// <summary>
	/// The last screen still opening or open is on top, and so is every screen under it down to the
	/// first one not placed in front (z below 0: the pause button, the interstitial), since those
	/// cover nothing. When that first screen is a different one from before, it gets onRefresh.
	/// </summary>
	private void _updateTop()
	{
		List<ScreenBase> open = getOpenScreens();
		ScreenBase top = null;

		for (int i = 0; i < _screens.Count; i++)
		{
			_screens[i].isOnTop = false;
		}
		for (int i = open.Count - 1; i >= 0 && top == null; i--)
		{
			open[i].isOnTop = true;
			if (open[i].pos.z >= 0) top = open[i];
		}

		bool refresh = (top != null && top != _top);
		_top = top;
		if (refresh) top.onRefresh();
	}

	private static object[] _toParams(WMDictionary<string, object> pDict, object[] pParams)
	{
		List<object> list = new List<object>();
		if (pDict != null)
		{
			foreach (KeyValuePair<string, object> pair in pDict)
			{
				list.Add(pair.Key);
				list.Add(pair.Value);
			}
		}
		if (pParams != null) list.AddRange(pParams);
		return list.ToArray();
	}
}

/*
 * Base element for sub-screens, holding header, content and footer child containers. show and hide
 * record the state, then tween the header and content in from far off-screen or back out, scaling
 * them between 0.75 and full size. Mouse input reaches the subclass hook only while the state is
 * Showing. The owner passes in the overlay on/off callbacks, which subclasses fire through
 * _turnOverlayOn and _turnOverlayOff.
 */
using UnityEngine;

public class SubScreenElement : Element {
	protected WMTweener _tweener;
	protected Element _header;
	protected Element _content;
	protected Element _footer;
	
	protected enum StateSubScreen{
		None,
		Hidden,
		Showing}
	
	/// <summary>
	/// Defaults to None, so isHidden and isShowing both return false until show or hide is first
	/// called.
	/// </summary>
	StateSubScreen _state;
	private WMUtils.EmptyDelegate _overlayOn;
	private WMUtils.EmptyDelegate _overlayOff;
	
	public SubScreenElement(WMUtils.EmptyDelegate pOverlayOn,WMUtils.EmptyDelegate pOverlayOff,WMTweener pTweener,params object[] pParams):base(pParams)
	{
		_overlayOn = pOverlayOn;
		_overlayOff = pOverlayOff;
		
		_tweener = pTweener;
		_header = addElement<Element>(new Element("id","header"));
		_content = addElement<Element>(new Element("id","content"));
		_footer = addElement<Element>(new Element("id","footer"));
		
		// The header starts three view heights on the negative-y side and the content three view
		// heights on the positive side, both at 0.75 scale. The footer stays in place.
		_header.pos.y = -ConstantsApp.VIEW_H * 3;
		_content.pos.y = ConstantsApp.VIEW_H * 3;
		
		_header.renderable.scaleX = _header.renderable.scaleY = 0.75f;
		_content.renderable.scaleX = _content.renderable.scaleY = 0.75f;
	}
	
	public override void dispose()
	{
		_tweener = null;
		_header = null;
		_content = null;
		_footer = null;
		_overlayOn = null;
		_overlayOff = null;
		
		base.dispose();
	}
	
	/// <summary>
	/// The state is recorded before the tween starts, so isShowing or isHidden is already true
	/// while the animation is still running. None has no case and would only be recorded.
	/// </summary>
	private void _setStateSubScreen(StateSubScreen pState,WMTweenDef.TweenCompleteDelegate pDelegate,bool pTriggerRebuild = true)
	{
		_state = pState;
		switch (_state)
		{
		case StateSubScreen.Hidden:
			_doHide(pDelegate);
			break;
		case StateSubScreen.Showing:
			_doShow(pDelegate,pTriggerRebuild);
			break;
		}
	}
	
	/// <summary>
	/// All four tweens last 0.3s with no delay. Header and content move only to 2.5 view heights
	/// out, not the 3 that _doShow starts from. The callback is attached to the content scale tween
	/// and is skipped when null.
	/// </summary>
	protected virtual void _doHide(WMTweenDef.TweenCompleteDelegate pDelegate)
	{
		_tweener.tween(_header.renderable,0.3f,
			WMTweener.tweenDict("scaleX",0.75f,"scaleY",0.75f),true,"quad",0f,"def");
		_tweener.tween(_header.pos,0.3f,
			WMTweener.tweenDict("y",-ConstantsApp.VIEW_H * 2.5f),true,"quad",0f,"def");
		
		WMTweenDef headerTween = _tweener.tween(_content.renderable,0.3f,
			WMTweener.tweenDict("scaleX",0.75f,"scaleY",0.75f),true,"quad",0f,"def");
		_tweener.tween(_content.pos,0.3f,
			WMTweener.tweenDict("y",ConstantsApp.VIEW_H * 2.5f),true,"quad",0f,"def");
		
		if (pDelegate != null)
			headerTween.onComplete(pDelegate);
	}
	
	/// <summary>
	/// Positions and scales are reset first, so every show starts from the same place, whatever the
	/// last hide left. Moves start after 0.15s and scales after 0.2s, so the content scale tween,
	/// which carries the callback, finishes last at 0.5s. pTriggerRebuild is not used here and is
	/// passed on for subclasses.
	/// </summary>
	protected virtual void _doShow(WMTweenDef.TweenCompleteDelegate pDelegate,bool pTriggerRebuild = true)
	{
		_header.pos.y = -ConstantsApp.VIEW_H * 3;
		_content.pos.y = ConstantsApp.VIEW_H * 3;
		
		_header.renderable.scaleX = _header.renderable.scaleY = 0.75f;
		_content.renderable.scaleX = _content.renderable.scaleY = 0.75f;
		
		_tweener.tween(_header.pos,0.3f,
			WMTweener.tweenDict("y",0),true,"quad",0.15f,"def");
		_tweener.tween(_header.renderable,0.3f,
			WMTweener.tweenDict("scaleX",1f,"scaleY",1f),true,"quad",0.2f,"def");
		
		_tweener.tween(_content.pos,0.3f,
			WMTweener.tweenDict("y",0),true,"quad",0.15f,"def");
		WMTweenDef headerTween = _tweener.tween(_content.renderable,0.3f,
			WMTweener.tweenDict("scaleX",1f,"scaleY",1f),true,"quad",0.2f,"def");
		
		if (pDelegate != null)
			headerTween.onComplete(pDelegate);
	}
	
	public void show(WMTweenDef.TweenCompleteDelegate pDelegate = null,bool pTriggerRebuild = true) { _setStateSubScreen(StateSubScreen.Showing,pDelegate,pTriggerRebuild); }
	public void hide(WMTweenDef.TweenCompleteDelegate pDelegate = null) { _setStateSubScreen(StateSubScreen.Hidden,pDelegate); }
	public bool isHidden() { return _state.Equals(StateSubScreen.Hidden); }
	public bool isShowing() { return _state.Equals(StateSubScreen.Showing); }
	
	protected void _turnOverlayOn() { _overlayOn(); }
	protected void _turnOverlayOff() { _overlayOff(); }
	
	/// <summary>
	/// Non-mouse input is dropped before the state check, so subclasses only ever receive mouse
	/// input, and only while Showing.
	/// </summary>
	public void handleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE))
			return;
		
		switch (_state)
		{
		case StateSubScreen.Showing:
			_doHandleInput(pInput,pPhase,pPointer);
			break;
		}
	}
	
	protected virtual void _doHandleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {}
}

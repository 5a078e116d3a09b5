/*
 * Button that passes each click straight to a delegate supplied by the caller and keeps no state
 * of its own. Hover, press and release tween the render's scale: 1.01 on hover, 0.99 on press, and
 * back to 1. The up and disabled renders draw nothing extra.
 */
using UnityEngine;

public class CollectionBookButton : ButtonBase
{	
	private WMUtils.EmptyDelegate _clickDelegate;

	public CollectionBookButton(WMTweener pTweener, WMUtils.EmptyDelegate pClickDelegate, params object[] pParams) : base(pTweener, pParams)
	{
		_clickDelegate = pClickDelegate;
		setCustomHitSize(2.5f, 4, 0, 0);
	}

	public override void dispose()
	{
		_clickDelegate = null;

		base.dispose();
	}

	public override void update(float dt)
	{
		base.update(dt);
	}
	
	protected override void _init(WMDictionary<string, object> pDict)
	{
		base._init(pDict);
	}
	
	/// <summary>
	/// There is no state check here, unlike the animated buttons, so every click reaches the
	/// callback.
	/// </summary>
	public void handleClick(WMEvent pEvent)
	{
		DoEvent();
	}

	protected override void _renderUp()
	{

	}
	
	protected override void _renderOver()
	{
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",1.01f,"scaleY",1.01f,"alpha",1f));
	}
	
	protected override void _renderOut()
	{
		_tween.tween(_render, 0.5f, WMTweener.tweenDict("scaleX",1f,"scaleY",1f,"alpha",1f), true, "elasticOut");
	}
	
	protected override void _renderDown()
	{
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",0.99f,"scaleY",0.99f,"alpha",1f), true, "quadOut");
	}
	
	protected override void _renderReturnUp()
	{
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",1f,"scaleY",1f,"alpha",1f), true, "quadOut");
		_renderUp();
	}

	protected override void _renderDisabled()
	{
	}

	private void DoEvent()
	{
		_clickDelegate();
	}
}

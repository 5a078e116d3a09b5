/*
 * Localized "playlist.save" button with a glow, whose enabled flag is kept locally. enable and
 * disable switch the tint, text colour and glow visibility, and while disabled the hover and press
 * tweens are skipped.
 */
using System;
using UnityEngine;

public class PlaylistSaveButton : ButtonBase
{
	private AnimatedElement _glow;
	private TextElement _text;
	private Boolean _saveEnabled = true;

	public PlaylistSaveButton(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams)
	{
		setButtonScaleBase(0.3f, 0.3f, 1);
		_text = addElement<TextElement>(LanguageManager.instance.getLocalizedElement("playlist.save", 0.3f, 0.2f, -0.02f));
		_text.textColor = ConstantsApp.buttonTextColor;
		_glow = addElement<AnimatedElement>(new AnimatedElement("asset", "ButtonEffects", "scale", 1f, "z", 50f));
		_glow.animate("Builder PlaylistButton Glw");
		// Calls the base enable rather than the override, so _saveEnabled keeps its initial value
		// of true and the colours set above stay as they are.
		base.enable();
	}

	public Boolean isEnabled
	{
		get{return _saveEnabled;}
	}

	public override void dispose()
	{
		_glow = null;
		_text = null;
		base.dispose();
	}

	/// <summary>
	/// Does not call the base disable: only the flag, the tint and the child visuals change, and
	/// isEnabled reports the flag.
	/// </summary>
	public override void disable()
	{
		_saveEnabled = false;
		color = Color.grey;

		// Guards the child elements, which dispose sets to null.
		if(_text!=null && _glow!=null)
		{
			_text.textColor = ConstantsApp.buttonDisabledTextColor;
			_glow.renderable.visible = false;
		}
	}

	public override void enable()
	{
		_saveEnabled = true;
		color = Color.white;

		if(_text!=null && _glow!=null)
		{
			_text.textColor = ConstantsApp.buttonTextColor;
			_glow.color = new Color(0.45882353f, 0.8784314f, 1);
			_glow.renderable.visible = true;
		}
	}
	
	protected override void _renderOver()
	{
		// No scale tween while disabled, so a greyed button does not react to hover.
		if(_saveEnabled==false){return;}
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",1.1f,"scaleY",1.1f,"alpha",1f));
	}
	
	protected override void _renderOut()
	{
		if(_saveEnabled==false){return;}
		_tween.tween(_render, 0.5f, WMTweener.tweenDict("scaleX",1f,"scaleY",1f,"alpha",1f), true, "elasticOut");
	}
	
	protected override void _renderDown()
	{
		if(_saveEnabled==false){return;}
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",0.9f,"scaleY",0.9f,"alpha",1f), true, "quadOut");
	}
	
	protected override void _renderReturnUp()
	{
		if(_saveEnabled==false){return;}
		_tween.tween(_render, 0.15f, WMTweener.tweenDict("scaleX",1f,"scaleY",1f,"alpha",1f), true, "quadOut");
		_renderUp();
	}
}

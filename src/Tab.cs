/*
 * Makes a tab button of one of three kinds: Playlist, AllStar or Fortunes. The asset name picks
 * the glow clip and the localized label key. The glow is tinted blue and kept on the Hidden
 * sorting layer. turnOff greys the tab and blocks enable() for good; the AllStar tab turns itself
 * off while the all-stars are locked and debug is off.
 */
using UnityEngine;

internal class Tab : ButtonBase {

	protected AnimatedElement 	_glow;
	protected TextElement		_text;
	protected bool				_turnedOff;
	
	public Tab(string pScreen, string pAsset, float pGlowX, float pGlowY, float pTextX, float pTextY, WMTweener pTweener, params object[] pParams) : base(pTweener, pParams) {
		// pAsset must be one of the three cases; otherwise _glow is still null when it is
		// dereferenced after the switch, which throws a NullReferenceException.
		switch(pAsset) {
			case "Playlist":
				_glow = addElement<AnimatedElement>(new AnimatedElement(new object[]{"asset", "ButtonEffects", "x", pGlowX, "y", pGlowY, "z", 0.1f, "scale", 1})).animate("PlaylistButton Glow");
				// The label key is the screen name plus a fixed suffix, e.g. pScreen "Menu" gives
				// "Menu.playlists".
				_text = addElement<TextElement>(LanguageManager.instance.getLocalizedElement(pScreen + ".playlists", pTextX, pTextY, -0.02f));
				_text.textColor = ConstantsApp.buttonTextColor;
				break;
			case "AllStar":
				_glow = addElement<AnimatedElement>(new AnimatedElement(new object[]{"asset", "ButtonEffects", "x", pGlowX, "y", pGlowY, "z", 0.1f, "scale", 0.98f})).animate("Tab AllStar Glow");
				_text = addElement<TextElement>(LanguageManager.instance.getLocalizedElement(pScreen + ".allstars", pTextX, pTextY, -0.02f));
				_text.textColor = ConstantsApp.buttonTextColor;
				// if all stars are locked, disable tab
				if(!ConstantsDebug.debugEnabled && !SaveManager.instance.saveData.gameData.areAllStarsUnlocked) {
					turnOff();
				}
				break;
			case "Fortunes":
				_glow = addElement<AnimatedElement>(new AnimatedElement(new object[]{"asset", "ButtonEffects", "x", pGlowX, "y", pGlowY, "z", 0.1f, "scale", 0.98f})).animate("Tab Fortunes Glow");
				_text = addElement<TextElement>(LanguageManager.instance.getLocalizedElement(pScreen + ".fortunes", pTextX, pTextY, -0.02f));
				_text.textColor = ConstantsApp.buttonTextColor;
				break;
		}
		
		_glow.color = ConstantsApp.magicColorBlue;
		_glow.sortingLayerName = "Hidden";
    }
	
	public AnimatedElement glow {
		get { return _glow; }
	}
	
	public TextElement text {
		get { return _text; }
	}

	public override void dispose () {
		_glow = null;
		_text = null;
		
		base.dispose ();
	}
	
	public void turnOff() {
		// Fade tab
		_glow.sortingLayerName = "Hidden";
		_glow.lockSortingLayer();
		color = Color.grey;
		_text.color = ConstantsApp.buttonDisabledTextColor;
		// Nothing sets this back to false, so a turned-off tab stays disabled for its whole life.
		_turnedOff = true;
		disable();
	}

	public override void disable () {
		base.disable ();
	}
	
	public override void enable () {
		// Keeps a turned-off tab from being enabled again by outside enable() calls.
		if(!_turnedOff) base.enable ();
	}
	
	protected override void _playSoundClick () {
		RalnoTec.instance.sound.playClip("SingleCardFlick");
	}

}

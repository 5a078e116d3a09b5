/*
 * Drops a banner from its parked height VIEW_H × 2.5 into view, holds it, then tweens it back,
 * optionally framed by side and middle pieces sized to a width. The tweener is passed in, and
 * show, hide and forceHide all tween pos under the tags "show", "hide" and "forceHide". An array
 * of NotificationData plays by chaining: each item's hide completion calls _showNextData, which
 * shows the next item until the array ends. forceHide stops pending show and hide tweens and drops
 * the queue.
 */
using UnityEngine;
using System;

public class Notification:Element{
	#region PRIVATE_VARS
	
	private WMTweener _tweener;

	/// <summary>
	/// All three frame pieces are flipped vertically, and the right piece is also mirrored
	/// horizontally.
	/// </summary>
	private Element _left, _right, _mid;

	private TextElement _notificationText;

	/// <summary>
	/// Queue set by show(array); text fields are nulled before it is replaced or cleared.
	/// </summary>
	private NotificationData [] _notificationDatas;

	/// <summary>
	/// Seconds a banner waits before its hide tween starts.
	/// </summary>
	private float _defaultDuration = 3f;

	/// <summary>
	/// Starts at −1 so the first increment in _showNextData lands on index 0.
	/// </summary>
	private int _current = -1;
	
	#endregion
	public Notification(WMTweener pTweener, params object[] pParameters):base(pParameters){
		_tweener = pTweener;
		_left = addElement<Element> (new Element ("asset", "NotificationSide", "scaleY", -1, "y", -0.05f));
		_right = addElement<Element> (new Element ("asset", "NotificationSide", "scaleX", -1, "scaleY", -1, "y", -0.05f));
		_mid = addElement<Element> (new Element ("asset", "NotificationMid", "scaleY", -1));

		pos.y = ConstantsApp.VIEW_H * 2.5f;
		pos.z = -9f;

		sortingLayerName = "Mechanic";

		render ();
	}

	public override void dispose() {
		if(_notificationDatas != null){
			for (int i = 0; i < _notificationDatas.Length; i++) {
				_notificationDatas[i].text = null;
			}
		}
		_notificationDatas = null;
		_left = null;
		_right = null;
		_mid = null;
		_tweener = null;
		_notificationText = null;
		base.dispose ();
	}
	
	/// <summary>
	/// The text element is created on the first call, with its font chosen by that call's pUseBox;
	/// later calls keep that font.
	/// </summary>
	public void show(string pNotification, float pWidth, float pDelay = 0f, bool pUseBox = true){
		if (_notificationText == null) {
			_notificationText = addElement<TextElement> (new TextElement (
				"asset", pUseBox ? "TradeGothicFontNoStroke" : "TikiIslandFont", 
				"text", string.Empty, 
				"z", -0.1f
			));
			_notificationText.sortingLayerName = "TimerBar";
		}
		_notificationText.setText (pNotification);
		_notificationText.render ();

		if (pUseBox) {
			_notificationText.setAnchor(TextAnchor.MiddleCenter);
			_notificationText.setWordWrapWidth (1500);
			_notificationText.pos.y = -0.4f;
			_notificationText.textColor = Color.black;

			_left.setActive (true);
			_mid.setActive (true);
			_right.setActive (true);

			// A pWidth of 10 puts the sides at ±5 and stretches the middle piece by 10.
			_left.pos.x = pWidth * -0.5f;
			_right.pos.x = pWidth * 0.5f;
			_mid.renderable.scaleX = pWidth;

		} else {
			_notificationText.setAnchor(TextAnchor.LowerCenter);
			_notificationText.setWordWrapWidth (800);
			_notificationText.pos.y = 0f;
			_notificationText.textColor = Color.white;

			_left.setActive (false);
			_mid.setActive (false);
			_right.setActive (false);
		}
		
		// The target height depends on camera size and y; hide is scheduled _defaultDuration after
		// this call.
		_tweener.tween (pos, 0.3f, WMTweener.tweenDict(
			"y", ConstantsApp.VIEW_H * ViewManager.instance.uiCamera.size / 3.8f + ViewManager.instance.uiCamera.renderable.y), true, string.Empty, pDelay, "show" );
		
		hide (_defaultDuration);
	}
	
	/// <summary>
	/// The target is a fixed VIEW_H, and hide starts pDelay + 3 s after the call.
	/// </summary>
	public void show(NotificationData pData, float pDelay = 0f, WMTweenDef.TweenCompleteDelegate pDelegate = null, bool pUseBox = true){
		if (_notificationText == null) {
			_notificationText = addElement<TextElement> (new TextElement (
				"asset", pUseBox ? "TradeGothicFontNoStroke" : "TikiIslandFont", 
				"text", string.Empty, 
				"z", -0.1f
			));
			_notificationText.sortingLayerName = "TimerBar";
		}
		_notificationText.setText (pData.text);
		_notificationText.render ();

		if (pUseBox) {
			_notificationText.setAnchor(TextAnchor.MiddleCenter);
			_notificationText.setWordWrapWidth (1500);
			_notificationText.pos.y = -0.4f;
			_notificationText.textColor = Color.black;

			_left.setActive (true);
			_mid.setActive (true);
			_right.setActive (true);
			
			_left.pos.x = pData.width * -0.5f;
			_right.pos.x = pData.width * 0.5f;
			_mid.renderable.scaleX = pData.width;

		} else {
			_notificationText.setAnchor(TextAnchor.LowerCenter);
			_notificationText.setWordWrapWidth (800);
			_notificationText.pos.y = 0f;
			_notificationText.textColor = Color.white;

			_left.setActive (false);
			_mid.setActive (false);
			_right.setActive (false);
		}
		
		_tweener.tween (pos, 0.3f, WMTweener.tweenDict(
			"y", ConstantsApp.VIEW_H), true, string.Empty, pDelay, "show" );
		
		WMTweenDef hideDef = hide (pDelay + _defaultDuration);
		if (pDelegate != null) {
			// pUseBox is handed to the callback, which is how _showNextData gets its flag in
			// pParams[0].
			hideDef.onComplete(pDelegate, pUseBox);
		}
	}

	public void show(NotificationData[] pDatas, bool pUseBox = true){
		if (_notificationDatas != null) {
			for (int i = 0; i < _notificationDatas.Length; i++) {
				_notificationDatas [i].text = null;
			}
		}
		// Resetting to −1 makes the queue restart at its first item.
		_current = -1;
		_notificationDatas = pDatas;

		_showNextData (pUseBox);
	}

	/// <summary>
	/// With a delay of 2.7 × index, item 1 appears 2.7 s after item 0 finishes hiding, and item 2
	/// appears 5.4 s after item 1 finishes.
	/// </summary>
	private void _showNextData(params System.Object[] pParams){
		bool useBox = Convert.ToBoolean(pParams [0]);

		_current++;
		if (_current < _notificationDatas.Length) {
			show (_notificationDatas[_current], 2.7f * _current, _showNextData, useBox);
		}
	}
	
	public WMTweenDef hide(float pDelay = 0){
		return _tweener.tween (pos, 0.3f, WMTweener.tweenDict(
			"y", ConstantsApp.VIEW_H * 2.5f), false, string.Empty, pDelay, "hide" );
	}

	/// <summary>
	/// Stopping the "show" and "hide" tweens and nulling the queue ends any chained sequence before
	/// the banner is sent back to its parked height.
	/// </summary>
	public WMTweenDef forceHide(float pDelay = 0){
		_tweener.stop (pos, "show");
		_tweener.stop (pos, "hide");
		_current = -1;
		if (_notificationDatas != null) {
			for (int i = 0; i < _notificationDatas.Length; i++) {
				_notificationDatas[i].text = null;
			}
		}
		_notificationDatas = null;
		return _tweener.tween (pos, 0.3f, WMTweener.tweenDict(
			"y", ConstantsApp.VIEW_H * 2.5f), true, string.Empty, pDelay, "forceHide" );
	}
	
}

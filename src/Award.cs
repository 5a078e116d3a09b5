/*
 * Shows an award card that flips in, floats while idle, and flies off toward the right edge when
 * tapped. It builds a SleeveCard of the chosen type, hidden at scale 0 and turned 180° on Y, with
 * an inactive magic trail under it, and starts a repeating shake. A caller places it with
 * enterStageTo; the flip's completion makes it Idle, and only then does a DOWN input in
 * handleInput start the exit. The magic delegate is called twice per exit, on entering Leaving and
 * on reaching Left, so callers tell the two apart with isLeaving and hasLeft.
 */
using UnityEngine;

public class Award : Element
{
	public enum AwardType { Card, AllStar }

	private enum AwardState
	{
		None, Entering, Idle, PrimedToLeave, Leaving, Left
	}
	
	private AwardType 		_awardType;
	private AwardState	_awardState;
	private WMTweener			_tweener;
	private Card					_awardCard;
	private SleeveCard		_awardSleeve;
	private WMRect				_hitRect;
	private CardInfo			_info;
	private AnimatedElement _magicTrail;
	
	private AwardMagicDelegate _magicDelegate;
	public delegate void AwardMagicDelegate(Award pAward);
	
	public Award(WMTweener pTweener, AwardType pType, AwardMagicDelegate pDelegate, params object[] pParams) : base(pParams)
	{
		_root.name = "Award";
		_tweener = pTweener;
		_magicDelegate = pDelegate;
		//
		_hitRect = new WMRect(0, 0, 4f, 6f);
		//
		_setAwardType(pType);
		//
		_magicTrail = _awardSleeve.addElement(new AnimatedElement( new object[]{"asset", "moving magic", "y", 2.1f, "scale", 0.8f}));
		// Sorting order -1 keeps the trail under renderers with a higher order; it stays inactive
		// until the Entering state switches it on.
		_magicTrail.sortingOrder = -1;
		_magicTrail.setActive(false);
		// The first shake gets a random 0.6–1.5 value, so awards created together do not shake in
		// step.
		_doShake(WMUtils.getRandom(0.6f, 1.5f));
	}

	protected override void _init(WMDictionary<string, object> pDict) {
		base._init(pDict);
		
		if (pDict.ContainsKey("cardInfo"))
		{
			_info = pDict["cardInfo"] as CardInfo;
		}
	}
	
	public override void dispose()
	{
		_tweener = null;
		_awardCard = null;
		_awardSleeve = null;
		_hitRect = null;
		_info = null;
		_magicTrail = null;
		_magicDelegate = null;
		base.dispose();
	}
	
	public override void update(float dt)
	{
		base.update(dt);
	}
	
	public void enterStageTo(float pX, float pY, float pZ) {		
		pos.z = pZ;
		_setAwardState(AwardState.Entering);
		// The sleeve starts at scale 0 from _setAwardType, so this grows it to 0.99, then the
		// following calls settle it at 0.9 while rotationY unwinds from 180 to 0; the rotation's
		// completion calls _finishEntering, which makes the award Idle.
		_tweener.tween(_awardSleeve.renderable, 0.15f, WMTweener.tweenDict(new object[]{"scaleX", 0.99f, "scaleY", 0.99f}), true, "easeOut",0, "def");
		//
		_tweener.tween(_awardSleeve.renderable, 0.15f, WMTweener.tweenDict(new object[]{"scaleX", 0.9f, "scaleY", 0.9f}), false, "easeIn",0, "def");
		_tweener.tween(_awardSleeve.renderable, 0.15f, WMTweener.tweenDict(new object[]{"rotationY", 0f}), false, string.Empty,0, "def").onComplete(_finishEntering);
		//
		_tweener.tween(pos, 0.15f, WMTweener.tweenDict(new object[]{"x", pX, "y", pY}), true, string.Empty, 0, "def");
	}
	
	public bool handleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Only a DOWN phase while Idle is handled; taps during the flip-in or after leaving return
		// false and leave the input unconsumed.
		switch (pPhase) {
		case INPUT_PHASE.DOWN:
			if (isIdling())
			{
				_leaveStage();
				return true;
			}
			break;
		}
		return false;
	}
	
	private void _leaveStage(params object[] pParams)
	{
		// Keeps a second tap from restarting the exit, replaying the sounds or firing the delegate
		// again.
		if (!isLeaving() && !hasLeft())
		{
			_setAwardState(AwardState.Leaving);
			
			RalnoTec.instance.sound.playClip("sbmg_menuwoosh_globalv2", 1f, true, false, false, 1f);
			RalnoTec.instance.sound.playClip("whip_whoosh_01_medium_09", 1f, true, false, false, 1);
			_tweener.tween(pos, 0.25f, WMTweener.tweenDict(new object[]{"x", ConstantsApp.VIEW_W - 0.5f, "y", -1.5f}), true, string.Empty,0, "def");
			_tweener.tween(renderable, 0.25f, WMTweener.tweenDict(new object[]{"scaleX", 0.3f, "scaleY", 0.3f}), true, string.Empty,0, "def");
			// The 0.3 s timer outlasts the 0.25 s move and shrink, so Left is set only after the
			// award reaches its exit point.
			_tweener.timer(0.3f).onComplete(_onLeftStage);
		}
	}
	
	private void _onLeftStage(params object[] pParams)
	{
		_setAwardState(AwardState.Left);
	}
	
	private void _setAwardType(AwardType pType)
	{
		_awardType = pType;
		switch (_awardType)
		{
		case AwardType.Card:
			// The two branches differ only in the card type passed to the sleeve.
			_awardSleeve = new SleeveCard(_tweener, _info, null, "solterexBtnClick", this, 0f, 0.0f, 0f, 0.0f, 0.0f, false, Card.TypeCard.Award);
			break;
				
		case AwardType.AllStar:
			_awardSleeve = new SleeveCard(_tweener, _info, null, "solterexBtnClick", this, 0f, 0.0f, 0f, 0.0f, 0.0f, false, Card.TypeCard.AwardAllstar);
			break;
		}
		// Hidden at scale 0 and turned away at rotationY 180 until enterStageTo flips it in.
		_awardSleeve.renderable.scaleX = _awardSleeve.renderable.scaleY = 0;
		_awardSleeve.renderable.rotationY = 180f;
		addElement(_awardSleeve);
		//
		var _awardSleeveCard = _awardSleeve.card;
		// The sleeve's card is disabled and kept as _awardCard, which the awardCard property
		// exposes.
		_awardSleeveCard.disable();
		_awardSleeveCard.toggleEffects(true, true);
		_awardSleeveCard.sortingLayerName = "Midground 1";
		//
		_awardCard = _awardSleeveCard;
	}
	
	private void _setAwardState(AwardState pState)
	{
		_awardState = pState;
		// Only Entering, Idle, Leaving and Left have side effects; other states just record the
		// value.
		switch (_awardState)
		{
		case AwardState.Entering:
			_startMagicTrail();
			break;
			
		case AwardState.Idle:
			_endMagicTrail();
			_startFloat();
			break;

			case AwardState.Leaving:
				
			_awardSleeve.stopFloat();
			// The delegate is invoked without a null check here and in Left, so the constructor
			// must be given one.
			_magicDelegate(this);
			break;

			case AwardState.Left:

			RalnoTec.instance.sound.playClip("sbmg_scoresweepv3", 0.7f, true, false, false, 1f);
			_magicDelegate(this);
			break;
		}
	}
	
	private void _startFloat()
	{
		// Uses the same float values as CollectionBook's _startFloat, handed to the sleeve's own
		// float.
		_awardSleeve.startFloat(0.001f, 0.015f, 1.0995574f, 0.47123894f);
	}
	
	private void _finishEntering(params object[] pParams)
	{
		_setAwardState(AwardState.Idle);
	}
	
	public bool isACard()
	{
		return _awardType.Equals(AwardType.Card);
	}
	
	public bool isIdling()
	{
		return _awardState.Equals(AwardState.Idle);
	}
	
	public bool isLeaving()
	{
		return _awardState.Equals(AwardState.Leaving);
	}
	
	public bool hasLeft()
	{
		return _awardState.Equals(AwardState.Left);
	}
	
	public bool isPrimedToLeave()
	{
		return _awardState.Equals(AwardState.PrimedToLeave);
	}
	
	public Card awardCard{get{return _awardCard;}}
	
	private bool _containsPointer(WMPointer pPointer)
	{
		// Projects the pointer into world space at the award's own depth, then re-centres the 4×6
		// rect on the card's current global position, which shifts while the sleeve floats.
		Vector3 _p = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
		_hitRect.centerX = _awardCard.globalPosition.x;
		_hitRect.centerY = _awardCard.globalPosition.y;
		return _hitRect.containsVector3(_p);
	}
	
	private void _startMagicTrail()
	{
		_magicTrail.setActive(true);
		_magicTrail.animate("trail_loop", 0, 0f);
		_magicTrail.speed = 2f;
	}
	
	private void _endMagicTrail()
	{
		// The trail stays active so its end animation can play rather than being switched off.
		_magicTrail.setActive(true);
		_magicTrail.animate("trail_end", 0, 0f);
		_magicTrail.speed = 2f;
	}
	
	private void _doShake(params object[] pParams)
	{
		// Ends the loop once the element is marked for deletion; otherwise the last tween would
		// keep rescheduling it.
		if (_doDelete) return;
		
		// pParams[0] must be a float or the cast throws. Five alternating ±4° swings of 0.1 s plus
		// a 0.05 s return to 0 take 0.55 s; the last one's completion calls _doShake again with a
		// random 1–3 value, so the shake repeats.
		_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", 4f }), true, string.Empty,(float)pParams[0], "shake");
		_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", -4f }), false, string.Empty,0, "shake");
		_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", 4f }), false, string.Empty,0, "shake");
		_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", -4f }), false, string.Empty, 0, "shake");
		_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", 4f }), false, string.Empty,0, "shake");
		_tweener.tween(_render, 0.05f, WMTweener.tweenDict(new object[]{"rotationZ", 0f }), false, string.Empty,0, "shake").onComplete(_doShake, WMUtils.getRandom(1f, 3f));
	}
}

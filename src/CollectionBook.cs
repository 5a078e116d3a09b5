/*
 * Plays a card-book award piece: it swings in mirrored, drifts on sine waves, shakes on a
 * repeating cycle and runs looping yellow effects. The constructor builds an effects group with a
 * glow, a nested sub-glow, an orb and a swirl, and pops the first three up from scale 0. The orb
 * and swirl loop through completion callbacks and timers: the orb pauses 2–4 s and then mirrors
 * its position, and the swirl waits 1–2 s and then jumps to one of three preset spots.
 * EnterStageTo and LeaveStage start and stop the float that update applies.
 */
using UnityEngine;

public class CollectionBook : Element
{
	private enum BookState
	{
		None, OnScreen, OffScreen
	}
	
	private WMTweener		_tweener;
	
	protected SineMod		_sineModX;
	protected SineMod		_sineModY;
	
	private Element			_effects;
	private AnimatedElement _glow;
	private AnimatedElement _subGlow;
	private AnimatedElement _orb;
	private AnimatedElement _swirl;
	
	private BookState		bState;
	
	public CollectionBook(WMTweener pTweener, params object[] pParams) : base(pParams)
	{
		_root.name = "CollectionBook Award Sequence";
		_tweener = pTweener;
		//
		_sineModX = new SineMod();
		_sineModY = new SineMod();
		//
		_doShake(WMUtils.getRandom(0.6f, 1.5f));
		//START EFFECTS
		_effects = addElement(new Element( new object[]{"id", "Effects", "z", 0.1f, "scale", 0.375f, "rotZ", 3f}));
		_glow = _effects.addElement(new AnimatedElement( new object[]{"asset", "ItemEffects", "scale", 1.19f}));
		_subGlow = _glow.addElement(new AnimatedElement( new object[]{"asset", "ItemEffects", "scaleX", 0.92f, "scaleY", 0.94f, "z", -0.01f}));
		_orb = _effects.addElement(new AnimatedElement( new object[]{"asset", "ItemEffects", "scale", 1.25f, "x", 1.5f, "y", -3f}));
		_swirl = _effects.addElement(new AnimatedElement( new object[]{"asset", "ItemEffects", "scale", 1f}));
		//
		_orb.addCompleteDelegate(_onAnimationOrb);
		//
		_swirl.addCompleteDelegate(_startSwirlTimer);
		//
		var _col = ConstantsApp.magicColorYellow;
		// All four effects share the magic yellow tint.
		_glow.color = _swirl.color = _subGlow.color = _orb.color = _col;
		//
		var _time = WMUtils.getRandom(0f, 1f);
		_glow.animate("Yellow Card Border Glow", 0, _time);
		_subGlow.animate("Yellow Card Border Glow", 0, _time);
		_orb.animate("Yellow Orb Glow", 0, WMUtils.getRandom(0f, 1f));
		_doSwirl();
		//
		_glow.renderable.scaleX =_glow.renderable.scaleY =  _subGlow.renderable.scaleX = _subGlow.renderable.scaleY =  _orb.renderable.scaleX = _orb.renderable.scaleY = 0;
		_tweener.tween(_glow.renderable, 0.1f, WMTweener.tweenDict(new object[]{"scaleX", 1.19f, "scaleY", 1.19f}), true, string.Empty, 0, "def");
		_tweener.tween(_subGlow.renderable, 0.1f, WMTweener.tweenDict(new object[]{"scaleX", 0.92f, "scaleY", 0.94f}), true, string.Empty, 0, "def");
		_tweener.tween(_orb.renderable, 0.1f, WMTweener.tweenDict(new object[]{"scaleX", 1.25f, "scaleY", 1.25f}), true, string.Empty, 0, "def");
		//END EFFECTS
	}
	
	public override void dispose()
	{
		_tweener = null;
		_sineModX = null;
		_sineModY = null;
		_effects = null;
		_glow = null;
		_subGlow = null;
		_orb = null;
		_swirl = null;
		base.dispose();
	}
	
	public override void update(float dt)
	{
		// _sineModX drifts the x position while _sineModY, despite its name, rocks the Z rotation;
		// both use the waves set in startFloat.
		pos.x = _sineModX.applyWave(pos.x, dt);
		renderable.rotationZ = _sineModY.applyWave(renderable.rotationZ, dt);
		base.update(dt);
	}
	
	public void EnterStageTo(float pX, float pY, float pZ) {
		pos.z = pZ;
		// Negative scaleX mirrors the book horizontally; the tween grows it from 0.4 to 1.2 while
		// keeping the mirror.
		renderable.scaleX = -0.4f;
		renderable.scaleY = 0.4f;
		_tweener.tween(renderable, 0.15f, WMTweener.tweenDict(new object[]{"scaleX", -1.2f, "scaleY", 1.2f}), true, "quadIn",0, "def");
		//
		_tweener.tween(pos, 0.15f, WMTweener.tweenDict(new object[]{"x", pX, "y", pY}), true, string.Empty,0, "def");
		_startFloat();
	}
	
	public void LeaveStage() {
		// VIEW_W + 10 puts the book well past the right edge; the float stops at once, not after
		// the 0.6 s move.
		_tweener.tween(pos, 0.6f, WMTweener.tweenDict(new object[]{"x", ConstantsApp.VIEW_W + 10}), true, string.Empty,0, "def");
		stopFloat();
	}
	
	private void _startFloat()
	{
		startFloat(0.001f,0.015f,1.0995574f,0.47123894f);
	}

	private void stopFloat()
	{
		_sineModX.stop();
		_sineModY.stop();
	}
	
	private void startFloat(float pAmplitudeX = 0.003f,float pAmplitudeY = 5f,float pFrequencyX = 1.0995574f, float pFrequencyY = 0.47123894f)
	{
		// Random phases in 0–2π keep several books from swaying in step; _startFloat replaces the
		// Y default of 5 with 0.015.
		_sineModX.doWave(pAmplitudeX, pFrequencyX, WMUtils.getRandom(0f, MathUtils.TWO_PI));
		_sineModY.doWave(pAmplitudeY, pFrequencyY, WMUtils.getRandom(0f, MathUtils.TWO_PI));
	}
	
	private void _doShake(params object[] pParams)
	{
		if (_doDelete) return;
		
		_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", 4f }), true, string.Empty,(float)pParams[0], "shake");
		_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", -4f }), false, string.Empty,0, "shake");
		_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", 4f }), false, string.Empty,0, "shake");
		_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", -4f }), false, string.Empty,0, "shake");
		_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", 4f }), false, string.Empty,0, "shake");
		_tweener.tween(_render, 0.05f, WMTweener.tweenDict(new object[]{"rotationZ", 0f }), false, string.Empty,0, "shake").onComplete(_doShake, WMUtils.getRandom(1f, 3f));
	}
	
	private void _onAnimationOrb(){
		// Freezes the orb until the timer resumes it; NextDouble()*2+2 gives a 2–4 s wait, e.g.
		// 0.5 gives 3 s.
		_orb.animator.speed = 0;
		_tweener.timer((float)World.random.NextDouble() * 2 + 2).onComplete(_onOrbComplete);
	}
	
	protected void _onOrbComplete(params object[] pParams)
	{
		// The timer can fire after deletion, so this returns without touching the orb.
		if (_doDelete)
			return;
		//
		_orb.pos.x *= -1;
		_orb.pos.y *= -1;
		_orb.animator.speed = 1;
	}
	
	protected void _startSwirlTimer()
	{
		_tweener.timer(WMUtils.getRandom(1f, 2f)).onComplete(_doSwirl);
	}
	
	protected void _doSwirl(params object[] pParams)
	{
		if (_doDelete)
			return;
		//
		if (_swirl != null)
		{
			// Each preset pairs a position with its own rotation of 0, 90 or 180 degrees before
			// the swirl animation restarts.
			int _r = WMUtils.getRandom(0, 2);
			switch(_r)
			{
				case 0:
				_swirl.pos.to(3.58f, 3.46f, 0);
				_swirl.renderable.rotationZ = 0;
				break;
				case 1:
				_swirl.pos.to(-2.23f, 5.22f, 0);
				_swirl.renderable.rotationZ = 90;
				break;
				case 2:
				_swirl.pos.to(-3.7f, -3.95f, 0);
				_swirl.renderable.rotationZ = 180;
				break;
			}
			_swirl.animate("Yellow Swirl", 0, 0);
		}
	}
}

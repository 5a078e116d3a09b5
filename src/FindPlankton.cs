/*
 * Runs a tap game in which an animated target hops between five preset spots and must be tapped a
 * set number of times. The constructor fixes the tap count and hop interval from _difficulty, and
 * onInit builds the spots, background, target and smoke. During play, onUpdate hops the target on
 * a timer. Each tap, hit or miss, starts a squash tween whose completion callback _onEyeSquished
 * moves the target, while a hit also lowers _tapsToWin and wins at zero. _onTransition then stages
 * the win or loss scene, and onAnimationEvent chains the end clips until endAnimComplete is set.
 */
using System;
using UnityEngine;

public class FindPlankton : Game
{
	/// <summary>
	/// Hits still needed: set from _difficulty in the constructor, lowered by each hit, and read by
	/// _onEyeSquished to pick the eye clip stage.
	/// </summary>
	private int _tapsToWin;
	private AnimatedElement _sb;
	private AnimatedElement _smoke;
	private Element _bg;
	private WMTweener _tweener;

	/// <summary>
	/// Spot table: x and y give the target position, and z is used as the target's scale, not as
	/// depth.
	/// </summary>
	private Vector3[] _locs;

	private WMRect _hitRect;
	private int loc;
	/// <summary>
	/// Starts at -1 so the first "jump_new" event in onAnimationEvent advances it to 0.
	/// </summary>
	private int animCount = -1;
	/// <summary>
	/// True from a hit until _onEyeSquished runs, so taps during a hit's squash tween are ignored;
	/// a miss does not set it.
	/// </summary>
	private bool _didHit;
	private Vector3 _pointer;
	/// <summary>
	/// Clip played on each tap; _onEyeSquished swaps in later stages as _tapsToWin falls, and the
	/// new name stays for the rest of the game.
	/// </summary>
	private string _eye = "Eye";
	private float _timeToEnd;
	/// <summary>
	/// Seconds since the last hop; reset to 0 by every hop and by every tap.
	/// </summary>
	private float _timeToMove;
	/// <summary>
	/// Seconds between timed hops, 2 - _difficulty * 1.2: that is 2 at difficulty 0, 1.4 at 0.5 and
	/// 0.8 at 1.
	/// </summary>
	private float _moveScale;
	private float _bgScale;
	/// <summary>
	/// Name of the scream clip last started, kept so dispose can stop it.
	/// </summary>
	private string _sbScream;

	public FindPlankton() : base()
	{
		// Hit box 1.5 wide and 3 tall; onEvent centres it on the target before each test.
		_hitRect = new WMRect(0, 0, 1.5f, 3);
		_tweener = new WMTweener();
		
		// Exact checks on _difficulty: 0 gives 5 taps, 0.5 gives 6 and any other value gives 8.
		if(_difficulty == 0)
			_tapsToWin = 5;
		else if(_difficulty == 0.5f)
			_tapsToWin = 6;
		else
			_tapsToWin = 8;

		_moveScale =  2 - (_difficulty * 1.2f);
		_sbScream = "SB_133_wahaaah_1_EN";
	}

	public override void dispose()
	{
		_tweener.dispose();
		_sb = null;
		_locs = null;
		_smoke = null;
		_hitRect = null;
		_tweener = null;
		_bg = null;
		_eye = null;
		base.dispose();

		// Runs after base.dispose. It stops whichever scream case 2 of onAnimationEvent chose
		// last, then resets the world camera.
		RalnoTec.instance.sound.stopClip(_sbScream);
		ViewManager.instance.worldCamera.reset();
	}

	public override void onInit()
	{
		// Each x and z is scaled by ConstantsApp.ratio / 1.33333333, so at a ratio of 1.3333 the
		// values stand as written, while at 1.7777 the first spot's x of -4.55 becomes about
		// -6.07.
		_locs = new Vector3[]
		{
			new Vector3(-4.55f * (ConstantsApp.ratio / 1.33333333f), -1.4f, 0.35f * (ConstantsApp.ratio / 1.33333333f)),
			new Vector3( -2.65f * (ConstantsApp.ratio / 1.33333333f), 0.24f, 0.35f * (ConstantsApp.ratio / 1.33333333f)),
			new Vector3( -3.9f * (ConstantsApp.ratio / 1.33333333f), 2.4f, 0.4f * (ConstantsApp.ratio / 1.33333333f)),
			new Vector3( -0.72f * (ConstantsApp.ratio / 1.33333333f), 2.5f, 0.5f * (ConstantsApp.ratio / 1.33333333f)),
			new Vector3( 2.55f * (ConstantsApp.ratio / 1.33333333f), 2.6f, 0.4f * (ConstantsApp.ratio / 1.33333333f))
		};

		_bg = addElement(new Element("asset", "MG_017_play_win", "scaleX", ConstantsApp.ratio / 1.77777777f * 0.667f, "scaleY", 0.375f, "z", 1)) as Element;
		_bg.sortingLayerName = "Background";
		
		loc = World.random.Next(_locs.Length);
	
		animation = new AnimatedElement("asset", "017_FindPlankton", "scale", _locs[loc].z, "x", _locs[loc].x, "y", _locs[loc].y);
		animation.sortingLayerName = "Midground 2";
		// Speed 0 holds the target still until a tap sets it to 1.
		animation.animator.speed = 0;
		_smoke = addElement(new AnimatedElement("asset", "Mini_Effects", "x", 20f, "scale", 0.5f)) as AnimatedElement;
		_smoke.sortingLayerName = "Midground 1";
		
		base.onInit();
	}

	public override void onUpdate(float dt)
	{
		// Publishes the game number and remaining taps every frame.
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #017", "taps to win: " + _tapsToWin});
		switch(_stateGame)
		{
			case StateGame.Play:
				_tweener.update(dt);

				// The timer is reset to 0 as soon as it reaches _moveScale, so this guard stays
				// true through play.
				if(_timeToMove <= _moveScale)
				{
					_timeToMove += dt;
					if(_timeToMove >= _moveScale)
					{
						_timeToMove = 0;
						
						// Pick a new random point while making sure it doesn't pick the same one twice in a row.
						int lastLoc = loc;
						loc = World.random.Next(_locs.Length);
						if(loc == lastLoc)
						{
							// A repeat is pushed to the next index, wrapping past the last spot:
							// with five spots, a repeated 4 becomes 0.
							loc +=1;
							if(loc == _locs.Length)
							{
								loc = 0;
							}
						}

						animation.pos.x = _locs[loc].x;
						animation.pos.y = _locs[loc].y;
						float l = _locs[loc].z;
						animation.renderable.scaleX = animation.renderable.scaleY = l;
						_smoke.pos.x = animation.pos.x;
						_smoke.pos.y = animation.pos.y;
						_smoke.animate("Smoke_01", 0, 0);

						RalnoTec.instance.sound.playClip("sbmg_findplankton_moveslocv1", 1.0f, true, false, false, 1f);
					}
				}
			break;
			case StateGame.Finished:
				_tweener.update(dt);

				// _timeToEnd only rises above 0 on a win in _onTransition. A loss instead ends
				// through the "jump_new" cycle in onAnimationEvent.
				if(_timeToEnd > 0)
				{
					_timeToEnd -= dt;
					if(_timeToEnd <= 0)
					{
						_timeToEnd = 0;
						endAnimComplete = true;
					}
				}
			break;
		}
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
		// Only a loss sets _doTransition before base.onFinish is called; a win leaves it
		// unchanged.
		if(won != true)
			_doTransition = true;
		return base.onFinish(won);
	}

	protected override void _onTransition(params object[] pParams)
	{
		// pParams must hold at least one item, and its first value is read as the win flag.
		bool didWin = Convert.ToBoolean(pParams[0]);
		_tweener.stopAllTweens();
		animation.animator.speed = 1;

		if(didWin)
		{
			_play("ahhh",0,0.62f);
			animation.renderable.scaleX = animation.renderable.scaleY = (ConstantsApp.aspectRatio.Equals(AspectRatio.Aspect16x9) == true ? 0.25f : 0.2f);
			// Three seconds, counted down in the Finished branch of onUpdate before
			// endAnimComplete is set.
			_timeToEnd = 3;
			RalnoTec.instance.sound.playClip("game_food_splat_3", 1.0f, true, false, false, 1f);
			RalnoTec.instance.sound.playClip("SB_142_haiya_EN", 1.0f, true, false, false, 1f);
		}
		else
		{
			_bg.doDelete = true;
			_bg = addElement(new Element("asset", "MG_017_lose_BG", "scaleX", ConstantsApp.ratio / 1.77777777f * 0.667f, "scaleY", 0.375f)) as Element;
			_bg.sortingLayerName = "Background";
			// Puts the target at the corner (VIEW_W, -VIEW_H) for "walks_in", which
			// onAnimationEvent follows with "jump_new".
			animation.pos.x = ConstantsApp.VIEW_W;
			animation.pos.y = -ConstantsApp.VIEW_H;
			animation.renderable.scaleX = ConstantsApp.ratio / 1.77777777f * 0.345f;
			animation.renderable.scaleY = 0.333f;
			_play("walks_in");
			animation.speed = 0.7f;
		}
		RalnoTec.instance.sound.playClip((didWin ? "crowd_cheerv1" : "chrowdboosv1"),1.0f, true, false, false, 1f);
		base._onTransition(pParams);
	}

	private void zoomOut(params object[] pParams)
	{
		_tweener.tween(ViewManager.instance.worldCamera.renderable, 0.5f, 
			WMTweener.tweenDict("x", (ConstantsApp.aspectRatio.Equals(AspectRatio.Aspect16x9) == true ? 7f : 5.2f),
								"y", -2.535f, "size", 3.8f), true, "quad", 0f, "def").onComplete(startLose);
		_tweener.tween(_sb.renderable, 0.5f, WMTweener.tweenDict("scaleX", (ConstantsApp.aspectRatio.Equals(AspectRatio.Aspect16x9) == true ? 0.33f : 0.25f), "scaleY", 0.25f), true, "quad", 0f, "def");
	}

	private void startLose(params object[] pParams)
	{
		_bg.doDelete = true;
		animation.pos.x = 0;
		animation.pos.y = _sb.pos.y;
		animation.renderable.scaleX = 0.333f;
		animation.renderable.scaleY = 0.333f;
		_sb.doDelete = true;
		_play("walks_in");
		animation.speed = 0.7f;
	}

	private void _onEyeSquished(params object[] pParams)
	{
		_didHit = false;
		animation.animator.speed = 0;

		// Eye stage by remaining taps. At difficulty 0 (5 taps), one hit leaves 4 and switches to
		// "Eye_01". At 0.5 (6 taps) that takes two hits, and at 1 (8 taps) two hits leave 6. Each
		// reaches "Eye_02" with 2 left, and other difficulty values keep "Eye".
		if(_difficulty <= 0.5f)
		{
			if(_tapsToWin == 4)
				_eye = "Eye_01";
			else if(_tapsToWin == 2)
				_eye = "Eye_02";
		}
		else if(_difficulty == 1)		// Hard
		{
			if(_tapsToWin == 6)
				_eye = "Eye_01";
			else if(_tapsToWin == 2)
				_eye = "Eye_02";
		}

		_play(_eye, 0, 0);

		// Ensure that the plankton doesn't spawn at the one he spawned at last time.
		int lastLoc = loc;
		loc = World.random.Next(_locs.Length);
		if(loc == lastLoc)
		{
			loc +=1;
			if(loc == _locs.Length)
			{
				loc = 0;
			}
		}
		
		animation.pos.x = _locs[loc].x;
		animation.pos.y = _locs[loc].y;
		float l = _locs[loc].z;
		animation.renderable.scaleX = animation.renderable.scaleY = l;
	}

	public override void onEvent(INPUT_TYPE pInput,  INPUT_PHASE pPhase,  WMPointer pPointer) 
	{
		// Only mouse presses count, and none once the game is finished.
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN) || isFinished())
			return;

		_pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
		_hitRect.x = animation.pos.x - _hitRect.width * 0.5f;
		_hitRect.y = animation.pos.y - _hitRect.height * 0.5f;
		if(!_didHit)
		{
			if (_hitRect.containsVector3(_pointer))
			{
				_didHit = true;
				// Predecrement: the hit that brings _tapsToWin to 0 wins at once and skips the
				// squash tween.
				if(--_tapsToWin == 0)
				{
					RalnoTec.instance.setBool("bool_game_win", true);
					Finish();
					return;
				}
				animation.animator.speed = 1;
				_play(_eye);
				_smoke.pos.x = _pointer.x;
				_smoke.pos.y = _pointer.y;
				_smoke.animate("slam_effect", 0, 0);
				// The squash lasts 0.4 - _difficulty * 0.3 seconds: 0.4 at difficulty 0 and 0.1 at
				// 1. Its completion moves the target through _onEyeSquished.
				_tweener.tween(animation.renderable, 0.4f - (_difficulty * 0.3f), WMTweener.tweenDict("scaleX", 0.15f, "scaleY", 0.15f), true, "bounceIn", 0f, "def").onComplete(_onEyeSquished);

				RalnoTec.instance.sound.playClip("game_food_splat_3", 1.0f, true, false, false, 1f);
				RalnoTec.instance.sound.playClip("sbmg_findplankton_moveslocv1", 1.0f, true, false, false, 1f);
				
				// Restarts the hop timer so a timed hop does not follow right after the tap.
				_timeToMove = 0;
			}
			else
			{
				animation.animator.speed = 1;	// Make the eye blink.
				_play(_eye);					// Start the eye blink.
				_smoke.pos.x = _pointer.x;
				_smoke.pos.y = _pointer.y;
				_smoke.animate("Smoke_01", 0, 0);
				// A miss plays the same squash and move, but leaves _tapsToWin alone and does not
				// set _didHit.
				_tweener.tween(animation.renderable, 
								0.4f - (_difficulty * 0.3f), 
								WMTweener.tweenDict("scaleX", 0.15f, "scaleY", 0.15f), 
								true, 
								"bounceIn", 
								0f, 
								"def").onComplete(_onEyeSquished);

				RalnoTec.instance.sound.playClip("sbmg_findplankton_moveslocv1", 1.0f, true, false, false, 1f);
				
				_timeToMove = 0;
			}
		}
	}

	public override void onAnimationEvent()
	{
		switch(_clip)
		{
			case "ahhh":
				_play("ahhh_blink");
			break;
			case "walks_in":
				_play("jump_new");
			break;
			case "jump_new":
				// Cycles 0 to 3 across "jump_new" events: a jump sound, a bubble, a random scream,
				// then endAnimComplete.
				animCount++;
				if(animCount > 3)
					animCount = 0;
				switch(animCount)
				{
					case 0:
						float r = WMUtils.getRandom(-1f, 1f);
						string stick = r <= 0 ? "sbmg_findplankton_inearjumpv1" : "sbmg_findplankton_inearjumpv2";
						RalnoTec.instance.sound.playClip(stick, 1.0f, true, false, false, 1f);
					break;
					case 1:
						RalnoTec.instance.sound.playClip("pop_bubble", 1.0f, true, false, false, 1f);
					break;
					case 2:
						int rand = WMUtils.getRandom(1, 9);
						_sbScream = "SB_133_wahaaah_" + rand + "_EN";
						RalnoTec.instance.sound.playClip(_sbScream, 1.0f, true, false, false, 1f);
					break;
					case 3:
						endAnimComplete = true;
					break;
				}
			break;
		}
	}
}

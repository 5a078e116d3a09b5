/*
 * Runs a hold-and-drag scanning game: dragging the pointer inside a hit box counts down a move
 * total, and scanning stops whenever the pointer leaves the box or is released. The main animation
 * is scrubbed by progress rather than played, and SetScanState swaps the arm clip and the strength
 * of a looping rock tween on Karen's renderable. Letting go lets progress recover over time.
 * Reaching zero finishes with a win; on a loss, onFinish requests a transition. _onTransition then
 * builds the win or lose scene, and the animation events and _endTimer decide when the ending is
 * complete.
 */
using UnityEngine;

public class ScanPatty : Game
{
	private bool _down;
	/// <summary>
	/// Rock direction of the current half-swing. _rotateKaren flips it on each call and passes it
	/// on to the next callback.
	/// </summary>
	private bool _rockLeft;
	private float _endTimer;
	/// <summary>
	/// Moves still needed. Each valid drag event takes one off, and time spent not scanning adds 30
	/// per second back, up to the total.
	/// </summary>
	private float _movesToWin;
	private float _rotationTime;
	private float _rotationDist;
	/// <summary>
	/// Counts full splat cycles of the lose clip; the idle ending starts after the third.
	/// </summary>
	private int _splatCounter;
    private Vector3 _prevPos;
	private Vector3 cWorldPos;

    private WMTweener _tweener;
    private WMRect _hitRect;
	private ScanState sState;
	private AnimatedElement _arm;
	private AnimatedElement _squidward;
	private AnimatedElement _mess;
	private Element _bg;


    private float _scanSpeed = 1.0f;
    /// <summary>
    /// With _difficulty 1, onInit lowers this to 80 moves; with 0.5, to 115.
    /// </summary>
    private float _totalMovesToWin = 150.0f;

    public ScanPatty()
    {
        cWorldPos = new Vector3();
        _prevPos = new Vector3();

		_tweener = new WMTweener ();

		_rotationDist = 0.25f;
		_rotationTime = 0.5f;
    }

    public override void dispose()
    {
		
	
        if (_tweener != null)
        {
            _tweener.dispose();
        }

		base.dispose ();

		_bg = null;
		_arm = null;
		_squidward = null;
		_mess = null;

    }
	
    public override void onInit()
    {
        
        base.onInit();

		_totalMovesToWin -= _difficulty * 70.0f;
		_movesToWin = _totalMovesToWin;

        // After centring, the box spans x from about -0.15 to 2.35 and y from -2 to 3.
        _hitRect = new WMRect(-0.5f, 0f, 2.5f, 5f);
        _hitRect.centerX = 1.1f;
        _hitRect.centerY = 0.5f;

		_bg = addElement(new Element (new object[]{
			"asset", "050_BG_All",
			"scaleX", 0.7f,
			"scaleY", 0.4f,
			"z", 1
		}));
		_bg.sortingLayerName = "Background";

		animation = new AnimatedElement(new object[]{
			"asset", "050_ScanPatty_karen",
			"scale", 1.1f,
			"x", -1.6f,
			"y", 7.5f,

		});
		animation.sortingLayerName = "Midground 4";
		            
		_play ("karen_body_1");
        // Speed 0 freezes the clip, and onUpdate sets its position from progress every frame.
        animation.speed = 0;


		_arm = addElement(new AnimatedElement(new object[]{
			"asset", "050_ScanPatty_karen",
			"scale", 1.25f,
			"x", 1.05f,
			"y", 7.5f,
		}));
		_arm.sortingLayerName = "Midground 2";

		_mess = addElement(new AnimatedElement(new object[]{
			"asset", "050_ScanPatty_karen",
			"x", 100.0f,
			"y", 4.5f,

		}));
		_mess.sortingLayerName = "Midground 3";
		_mess.animate ("Normal_KrabbyPattyParticles");

    }
	

    public override void onUpdate(float dt)
    {
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #051", "moves to win: " + _movesToWin});
        
        switch (_stateGame)
        {

            case StateGame.Init:
			_arm.animate ("NEW_hold_patty_arm_inital_1",0,0);

                break;

            case StateGame.Play:
			// Progress crossing two thirds, then one third, escalates the state one step per
			// frame. Each step only follows the previous one, so a resumed scan in TwoThirds still
			// reaches OneThird here.
			if (_movesToWin < _totalMovesToWin * 0.667f && sState.Equals(ScanState.Scanning))
			{
				SetScanState(ScanState.TwoThirds);
			}
			else if (_movesToWin < _totalMovesToWin * 0.333f && sState.Equals(ScanState.TwoThirds))
			{
				SetScanState(ScanState.OneThird);
			}
			if (sState.Equals(ScanState.NotScanning))
			{

				// Progress recovers only while idle. For example, 1 s off the box restores 30
				// moves, capped at the total.
				_movesToWin += dt * 30; 


				if (_movesToWin > _totalMovesToWin)
				{
					_movesToWin = _totalMovesToWin;
				}
			}


			// Scrubs the frozen clip to the fraction done. For example, 75 of 150 moves left puts
			// it at 0.5.
			_play ("karen_body_1",0,(_totalMovesToWin-_movesToWin)/_totalMovesToWin);
			_tweener.update (dt);
                break;




            case StateGame.Finished:
			if(_endTimer > 0) {
				_endTimer -= dt;
				if(_endTimer <= 0) {
					endAnimComplete = true;
				}
			}
			_tweener.update (dt);
                break;

        }
        base.onUpdate(dt);
    }

	//--------------------------------------
	// PUBLIC/PROTECTED FUNCTIONS
	//--------------------------------------
	public override bool onFinish(bool won)
	{
		// Only a loss needs the transition. A win reaches _onTransition by some other route.
		if(!won) {
			_doTransition = true;
		}
		return base.onFinish (won);
	}

	protected override void _onTransition(params object[] pParams) {
		// pParams[0] carries the result. Any running rock tween is stopped and the rotation
		// snapped to 0 before either ending is staged.
		bool w = System.Convert.ToBoolean(pParams[0]);
		
		_tweener.stopAllTweens();
		_tweener.tween(animation.renderable, 0.05f, WMTweener.tweenDict(new object[]{"rotationZ", 0.0f}), true, string.Empty, 0f, "def");

		if(w) {

			_mess.pos.x = 3.5f;
			_mess.animate("Lose_KrabbyPattyParticles",0, 1.0f);
			// The arm is nulled here, so later code must not touch _arm after a win.
			_arm.doDelete = true;
			_arm = null;

			RalnoTec.instance.sound.playClip("crowd_cheerv1", 0.2f);
			
			animation.renderable.scaleX = animation.renderable.scaleY = 1f;
			animation.pos.to(0f, 4.5f, 0f);
			_play("WIN");
            RalnoTec.instance.sound.playClip("dinner_bell_01");

			_endTimer = 4.0f;
			
		} else {


            //add Squidward
			_squidward = addElement(new AnimatedElement (new object[]{
				"asset", "050_ScanPatty_squidward",
				"x", -3f,
				"y", 1.8f,
			}));
            // Squidward's clip completions are routed to _onAnimationSquidwardEvent, which
            // sequences his lose clips.
            _squidward.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(this._onAnimationSquidwardEvent));
            
            _squidward.sortingLayerName = "Midground 1";
            _squidward.animate("lose_initial");

			_arm.pos.x += 100.0f;
			_arm.doDelete = true;


            _mess.pos.x = 0;
			// The scrubbed animation was frozen at speed 0, so it must be restarted for the lose
			// clip to play.
			animation.speed = 1.0f;

			animation.pos.to(3f, 1.5f, 0f);
			animation.renderable.scaleX = 1.2f;
			animation.renderable.scaleY = 1.2f;
			_play("karen_lose_hit");

			RalnoTec.instance.sound.playClip("splat_09");
			
			RalnoTec.instance.sound.playClip("chrowdboosv1", 0.4f);
			_endTimer = 3.0f;
		}
		
		base._onTransition(pParams);
		
		_onGameCompleted (w);
	}

	private void _rotateKaren (params object[] pParams)
	{
		// Each callback flips the direction it was given and tweens to the opposite extreme, so
		// the chain rocks ±_rotationDist every _rotationTime until a tween stop interrupts it.
		_rockLeft = !((bool)pParams[0]);
		_tweener.tween(animation.renderable, _rotationTime, WMTweener.tweenDict(new object[]{"rotationZ", _rockLeft? -_rotationDist : _rotationDist}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_rotateKaren), new object[]{_rockLeft});
	}

	/// <summary>
	/// Applies a scan state and its feedback. Entering any scanning state sets _down, which keeps
	/// onEvent from re-entering a state on every drag event; NotScanning clears it.
	/// </summary>
	private void SetScanState (ScanState sS)
	{
		sState  = sS;
		switch (sState)
		{
			//karen idle
			case ScanState.NotScanning:
				_down = false;
                _scanSpeed = 1;
				_tweener.stop(animation.renderable, "def");
				_tweener.tween(animation.renderable, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", 0f}), true, string.Empty, 0f, "def");
				_arm.animate("idle_hold_patty_arm_1");
				_mess.pos.x = 100;
				_rotationDist = 0.25f;
				_rotationTime = 0.5f;
				break;

			//karen scan
			case ScanState.Scanning:
			Debug.Log ("BUtts");
			RalnoTec.instance.sound.playClip("splat_07");
			RalnoTec.instance.sound.playClip("beep3");
				_arm.animate("idle_hold_patty_arm_1");
				_mess.pos.x = 1.0f;
				_mess.speed = 1.5f;
				_down = true;
				_rotationDist = 0.3f;
				_rotationTime = 0.25f;
				// The first swing takes half the usual time because it starts from 0 and covers
				// only half the arc.
				_tweener.tween(animation.renderable, _rotationTime/2, WMTweener.tweenDict(new object[]{"rotationZ", _rotationDist}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_rotateKaren), new object[]{_rockLeft});
				break;

			case ScanState.TwoThirds:
				_arm.animate("idle_hold_patty_arm_2");
				RalnoTec.instance.sound.playClip("beep2");
				// Mathf.Sign keeps the current swing direction while raising the amplitude. The
				// rock gets wider and faster at each stage: 0.3 over 0.25 s, then 4 over 0.2 s,
				// then 6 over 0.13 s.
				_rotationDist = Mathf.Sign(_rotationDist) * 4f;
				_rotationTime = 0.2f;
				_down = true;
				_tweener.stop(animation.renderable, "def");
				// A near-instant tween to 0 restarts the rock chain with the new amplitude
				// straight away.
				_tweener.tween(animation.renderable, 0.001f, WMTweener.tweenDict(new object[]{"rotationZ", 0}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_rotateKaren), new object[]{_rockLeft});
				break;

			case ScanState.OneThird:
				_arm.animate("idle_hold_patty_arm_3");
				RalnoTec.instance.sound.playClip("beep1");
				_rotationDist = Mathf.Sign(_rotationDist) * 6f;
				_rotationTime = 0.13f;
				_down = true;
				_tweener.stop(animation.renderable, "def");
				_tweener.tween(animation.renderable, 0.001f, WMTweener.tweenDict(new object[]{"rotationZ", 0}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_rotateKaren), new object[]{_rockLeft});
				break;

			case ScanState.Done:
				_scanSpeed = 1.0f;
				animation.speed = _scanSpeed;
                
                // Marks the win before Finish, so the end-of-game handling sees a win.
                RalnoTec.instance.setBool("bool_game_win", true);
				Finish ();
				break;

		}
	}
	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		
			if (!pInput.Equals (INPUT_TYPE.INPUT_MOUSE)|| isFinished())

				return;

		_prevPos = cWorldPos;
		cWorldPos = ViewManager.instance.worldCamera.screenToWorldPoint (pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
		
		// Stops scanning on a hover without press, on release, on a press that isn't a move (such
		// as the initial down), or on any point outside the box. Only a drag inside the box
		// counts.
		if (pPhase.Equals(INPUT_PHASE.MOVE) && !pPointer.down || pPhase.Equals(INPUT_PHASE.UP) || (pPointer.down && !pPhase.Equals(INPUT_PHASE.MOVE)) || !_hitRect.containsVector3(cWorldPos))
		{
			SetScanState(ScanState.NotScanning);
			return;
		}
		// Runs only on the first counted drag after idling. A scan that resumes past two thirds
		// enters TwoThirds directly, and onUpdate escalates it from there.
		if(!_down) {
		if (_movesToWin < _totalMovesToWin * 0.667f)
		{
			SetScanState(ScanState.TwoThirds);
		}
		else if (_movesToWin < _totalMovesToWin * 0.333f) 
		{
			SetScanState(ScanState.OneThird);
		}
		else
		{
			SetScanState(ScanState.Scanning);
		}
		}

		if (_hitRect.containsVector3(cWorldPos))
		{
			_movesToWin--;
		}
		// Finishing on the same event as the last decrement means the arm does not follow the
		// final move.
		if (_movesToWin <= 0)
		{
			SetScanState(ScanState.Done);
			return;
		}

			// The arm trails the pointer with a 6-unit upward offset, over a short 0.05 s tween.
			if(pPointer.down) {
				_tweener.tween(_arm.pos, 0.05f, WMTweener.tweenDict(new object[]{"x", cWorldPos.x, "y", cWorldPos.y +6.0f}), true, string.Empty, 0f, "def");
			}		
	}
	
	private void _onAnimationSquidwardEvent()
    {
        switch (_squidward.currentClip)
        {
            case "lose_initial":
				_squidward.animate ("lose_hit");
				break;

			case "lose_idle":
				// Each time lose_idle completes, it replays at a new random speed between 0.01 and
				// 0.6.
				_squidward.speed = WMUtils.getRandom(0.01f, 0.6f);
		
				break;
        }
    }

	public override void onAnimationEvent() {
		switch(_clip) {
			case "karen_lose_hit":
			_animationEventCounter++;
			// The counter runs 0, 1, 2 and is reset to -1 at 2, so every three events form one
			// splat cycle.
			switch(_animationEventCounter) {
				case 0:
					_mess.animate("Lose_KrabbyPattyParticles", 0, 0f);
					RalnoTec.instance.sound.playClip(WMUtils.getRandom(-3f, 3f) >= 0? "splat_09" : "splat_07");
					break;
				
				case 1:
					RalnoTec.instance.sound.playClip(WMUtils.getRandom(-3f, 3f) <= 0? "splat_09" : "splat_07");
					break;
				
				case 2:
					
					// The third completed cycle switches Karen and Squidward to their idle clips
					// and sets a 2.5 s end timer.
					if((_splatCounter += 1) > 2) {
						_play("karen_lose_initial_idle");
						_squidward.animate("lose_idle");
						_endTimer = 2.5f;
					} 
					_animationEventCounter = -1;
					break;
			
			}
			break;
			
			case "WIN":
				RalnoTec.instance.sound.playClip(WMUtils.getRandom(-3f,3f)>=0?"splat_09" : "splat_07");
				_mess.animate("Lose_KrabbyPattyParticles", 0, 0f);
				_mess.speed = 2f;		
			break;
			
			
		}	
	}

	enum ScanState
	{
		NotScanning,
		Scanning,
		TwoThirds,
		OneThird,
		Done
	}
}

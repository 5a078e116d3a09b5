/*
 * Runs a minigame in which a dancing character paces from side to side and the player wins by
 * landing three swipes on him. onUpdate walks the character and re-centres its hitbox while
 * movement is allowed. onEvent arms a swipe on a touch-down inside the hitbox and counts it on
 * release. The first two counted swipes play a strap-pop clip and freeze him; animation events
 * then chain a rising jump tween, _comeDown and _makeHittable, which land him elsewhere, shake the
 * camera and restore walking. The third swipe flags the win and calls Finish, after which
 * onFinish, animation events and sound callbacks run the ending until endAnimComplete is set.
 */
using System;
using UnityEngine;

public class PatsPantsDown : Game
  {
    private Element _bg;
    /// <summary>
    /// Swipe target, 1.75 wide and 2.5 high in world units, centred half its height below the
    /// character's y on every frame he moves.
    /// </summary>
    private WMRect _hitRect;

    /// <summary>
    /// Drops by one per counted swipe: 2 and 1 pick the two strap-pop stages, and 0 or less is the
    /// win.
    /// </summary>
    private int _tapsToWin = 3;
    /// <summary>
    /// Starts at -1 so the first dance step event raises it to 0 and plays the louder knock; the
    /// second step plays the softer knock and resets it, so the two volumes alternate.
    /// </summary>
    private int _stepCounter = -1;
    /// <summary>
    /// Horizontal direction, +1 or -1, multiplied into the walking step and flipped at the screen
    /// bounds.
    /// </summary>
    private int patMove = 1;
    
    /// <summary>
    /// Counts "pull_pants_dance" loops; the second loop triggers the closing voice line.
    /// </summary>
    private int loseLoop;
    
    private int _shakes;
    /// <summary>
    /// Set to a random distance when a jump clip fires, reused by _comeDown so the landing keeps
    /// the same direction, then cleared.
    /// </summary>
    private float _jumpDist;
    /// <summary>
    /// True from a counted swipe until _makeHittable, and again after finishing; it stops the
    /// walking step and keeps releases from counting.
    /// </summary>
    private bool stopMoving;
    /// <summary>
    /// Set by a touch-down inside the hitbox; only a primed release can count as a swipe.
    /// </summary>
    private bool wasPrimed;
    /// <summary>
    /// Chosen by the jump clip's event and read by _comeDown to keep the landing moving the same
    /// way.
    /// </summary>
    private bool goingLeft;
    
    public PatsPantsDown():base()
    {
        _tweener = new WMTweener();
        _hitRect = new WMRect(0,0,0,0);
        _hitRect.width = 1.75f;
        _hitRect.height = 2.5f;
        _jumpDist = 0.0f;
    }

    private WMTweener _tweener;
    
    private AnimatedElement _effect; 
    private AnimatedElement _shadow;
    
    public override void dispose()
    {
        _tweener.dispose();
        base.dispose();
        
        // The camera is moved by the shake tweens and the win zoom, so it is reset when the game
        // is torn down.
        ViewManager.instance.worldCamera.reset();
        
        _bg = null;
        _hitRect = null;
        _effect = null;
        _shadow = null;
    }

    public override void onInit()
    {
        base.onInit();
        // Random starting direction: a non-negative sample gives -1, otherwise +1.
        patMove = WMUtils.getRandom(-1.0f, 1.0f) >= 0.0f? -1: 1;
        _bg = this.addElement(new Element(new object[] { "asset", "Mainbg33", "scaleX", 0.8f, "scaleY", 0.375f, "z", 1}) as Element) as Element;
        _bg.sortingLayerName = "Background";
        
        animation         = new AnimatedElement(new object[] {  "asset", "033_PatsPantsDown", "y", ConstantsApp.VIEW_H/1.8f }) as AnimatedElement;
        _play("dance");
        animation.sortingLayerName = "Midground 2";
        // Dance playback rate grows with difficulty: 1.5 at difficulty 0, 2.0 at difficulty 1.
        animation.speed   = 1.5f + _difficulty * 0.5f;
        
        // Slam effect that _makeHittable moves under the character and replays on each landing.
        _effect = this.addElement(new AnimatedElement(new object[] { "asset", "Mini_Effects",  "x",  40f, "y", ConstantsApp.VIEW_H/1.8f }) as AnimatedElement) as AnimatedElement;
        _effect.sortingLayerName = "Midground 3";
        _effect.animate("slam_effect");
        
        // Shadow built from the same asset at the same height; its x tracks the character every
        // update and it shrinks to 0.8 during jumps.
        _shadow = this.addElement(new AnimatedElement(new object[] { "asset", "033_PatsPantsDown", "y", ConstantsApp.VIEW_H/1.8f }) as AnimatedElement) as AnimatedElement;
        _shadow.sortingLayerName = "Midground 3";
        _shadow.animate("Shadow");
        
    }

    public override void onUpdate(float dt)
    {
        // Publishes the remaining swipe count as debug info each frame.
        RalnoTec.instance.setObject("object_game_info", new string[]{ "game #033", "Flicks to win: " + _tapsToWin});
        switch (_stateGame)
        {
          case StateGame.Play:
            // Jump and zoom tweens advance only in the Play and Finished states.
            _tweener.update(dt);
            // Walking range is ±VIEW_W/1.3; past either edge he is clamped back and his direction
            // reversed.
            if (animation.pos.x < -ConstantsApp.VIEW_W/1.3f)
            {
                patMove *= -1;
                animation.pos.x = -ConstantsApp.VIEW_W/1.3f;
            }
            else if(animation.pos.x > ConstantsApp.VIEW_W/1.3f)
            {
                patMove *= -1;
                animation.pos.x = ConstantsApp.VIEW_W/1.3f;
            }
            
            if (!stopMoving)
            {
            	// Step is patMove*dt*timeScale*(3+6*difficulty): at difficulty 1, dt 0.02 and time
            	// scale 1 that is 0.18 units per frame.
            	animation.pos.x += (patMove * dt * Time.timeScale * (3 + _difficulty * 6));
            	_hitRect.centerX = animation.pos.x;
            	_hitRect.centerY = animation.pos.y - _hitRect.height/2;
            }
            
            // The shadow follows even while walking is stopped, so it tracks the jump tweens too.
            _shadow.pos.x = animation.pos.x;
            break;
          case StateGame.Finished:
            _tweener.update(dt);
            _shadow.pos.x = animation.pos.x;
            break;
        }

        base.onUpdate(dt);
    }
 
    public override bool onFinish(bool won)
    {
        // When won is true this plays "lose_pants_animated", whose animation event starts the
        // camera zoom; otherwise it plays "pull_pants".
        animation.speed = 1.0f;
        _play(won? "lose_pants_animated": "pull_pants");
        
        stopMoving = true;
        RalnoTec.instance.sound.playClip(won? "slidewhistledown_faster" : string.Empty, 1f, true, false, false, 1f);
        
        _onGameCompleted (won);
        return won;
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        switch (_stateGame)
        {
          case StateGame.Play:
            if (pPhase.Equals(INPUT_PHASE.DOWN))
            {
            	// Converts the touch to world space at the root transform's depth so it can be
            	// compared with the world-space hitbox.
            	Vector3 pos = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
            	if (_hitRect.containsVector3(pos))
            	{
            		wasPrimed = true;
            	}
            }
            else if (pPhase.Equals(INPUT_PHASE.UP))
            {
            	// A release counts only if it was primed, the pointer registered a swipe, and the
            	// character is not frozen.
            	if (wasPrimed && !pPointer.swipe.Equals(POINTER_SWIPE.NONE) && !stopMoving)
            	{
            		_tapsToWin--;
            		wasPrimed = false;
            		if (_tapsToWin <= 0)
            		{
            			// The win flag is set before Finish so it is already in place when the
            			// finish runs.
            			RalnoTec.instance.setBool("bool_game_win", true);
            			Finish();
            		}
            		else if (_tapsToWin == 2)
            		{
            			RalnoTec.instance.sound.playClip("Rubber_Stretchv3_justpop", 1f, true, false, false, 1f);
						// The random integer is appended to build the voice clip name.
						int randomNumber = WMUtils.getRandom(5, 6);
						RalnoTec.instance.sound.playClip("PA_04" + randomNumber +"_EN", 1f, true, false, false, 1f);
            			_play("dance_strap_pop_left_VO");
            			animation.speed = 1f;
            			// Walking stays frozen until the jump chain lands in _makeHittable; the
            			// strap-pop clip's animation event starts that jump.
            			stopMoving = true;
            		}
            		else if (_tapsToWin == 1)
            		{
            			RalnoTec.instance.sound.playClip("Rubber_Stretchv3_justpop", 1f, true, false, false, 1f);
            			RalnoTec.instance.sound.playClip("PA_047_EN", 1f, true, false, false, 1f);
            			_play("dance_strap_pop_right_VO");
            			animation.speed = 1f + _difficulty * 0.5f;
            			stopMoving = true;
            		}
            	}
            }
            break;
        }
    }

    /// <summary>
    /// Chained shake: each call starts a tween that calls it again on completion.
    /// </summary>
    private void _shakeCamera(params object[] pParams)
    {
    	if (ViewManager.instance.worldCamera == null)
    	{
    		ViewManager.instance.worldCamera.size *= 0.95f;
    	}
      // Post-increment means calls that see 0 through 5 each start a 0.05 s shake, six in all; the
      // seventh call resets the camera and clears the count for the next landing.
      if (_shakes++ > 5)
      {
        ViewManager.instance.worldCamera.reset();
        _shakes = 0;
        return;
      }
    	// Nudges the camera by up to ±0.1 on each axis through World.tween rather than _tweener.
    	World.tween.tween(ViewManager.instance.worldCamera.renderable, 0.05f, WMTweener.tweenDict(new object[] { "x", WMUtils.getRandom(-0.1f, 0.1f), "y", WMUtils.getRandom(-0.1f, 0.1f)}), false, "bump", 0, "def").onComplete(_shakeCamera);
    }
    
    /// <summary>
    /// Landing callback from _comeDown: restarts walking in a random direction, plays the slam
    /// effect, camera shake and landing sound, then picks the next clip.
    /// </summary>
    private void _makeHittable (params object[] pParams)
    {
    	stopMoving = false;
    	patMove = WMUtils.getRandom(-2f, 2f) >= 0f? -1:1;
    	
    	_effect.pos.x = animation.pos.x;
        _effect.animate("slam_effect", 0, 0);
        _shakeCamera();
        
        
        	RalnoTec.instance.sound.playClip("pat_land", 1f, true, false, false, 0.8f);
        	
        	if (!isFinished())
        	{
        		// The remaining count picks the dance variant: 2 shows the half strap, 1 shows no
        		// strap.
        		if (_tapsToWin == 2)
        		{
        			_play("dance_half_strap");
        			animation.speed = 1.5f + _difficulty * 0.5f;
        		}
        		else if (_tapsToWin == 1)
        		{
        			_play("dance_no_strap");
        			animation.speed = 1.5f + _difficulty * 0.5f;
        		}
        	}
        	else
        	{
        		animation.speed = 1;
        		// If the game has already finished by the time he lands, he stays frozen and plays
        		// the pull_pants clip.
        		_play("pull_pants");
        		stopMoving = true;
        	}
    }
    
    /// <summary>
    /// Completion of the rising jump tween: drops him back to ground height VIEW_H/1.8, moving
    /// another _jumpDist the same way, and returns the shadow to full scale.
    /// </summary>
    private void _comeDown (params object[] pParams)
    {
    	Debug.Log ("_comeDown() " + goingLeft);
    	if (goingLeft)
    	{
    		animation.speed = 1 + _difficulty;
    		// Duration is 0.2-0.1*difficulty seconds, e.g. 0.1 s at difficulty 1; finishing calls
    		// _makeHittable.
    		_tweener.tween(animation.pos, 0.2f - _difficulty * 0.1f, WMTweener.tweenDict(new object[] {"x", animation.pos.x - _jumpDist, "y", (ConstantsApp.VIEW_H/1.8f)}), true, "easeOut", 0, "def").onComplete(_makeHittable);
    		_tweener.tween(_shadow.renderable, 0.2f - _difficulty * 0.1f, WMTweener.tweenDict(new object[] {"scaleX", 1.0f, "scaleY", 1.0f}), true, "easeIn", 0, "def");
    		
    	}
    	else
    	{
    		animation.speed = 1 + _difficulty;
    		_tweener.tween(animation.pos, 0.2f - _difficulty * 0.1f, WMTweener.tweenDict(new object[] {"x", animation.pos.x + _jumpDist, "y", (ConstantsApp.VIEW_H/1.8f)}), true, "easeOut", 0, "def").onComplete(_makeHittable);
    		_tweener.tween(_shadow.renderable, 0.2f - _difficulty * 0.1f, WMTweener.tweenDict(new object[] {"scaleX", 1.0f, "scaleY", 1.0f}), true, "easeIn", 0, "def");
    		
    	}
    	
    	// Both tweens have already read _jumpDist for their targets, so clearing it here does not
    	// alter them.
    	_jumpDist = 0.0f;
    }

    /// <summary>
    /// Sound-completion callback that swaps a voice-over clip for its looping form and marks the
    /// ending done.
    /// </summary>
    private void EndGame (params object[] pParams)
    {
    	if (_clip == "lose_pants_static_VO")
    	{
    		_play("lose_pants_static");
    	}
    	if (_clip == "pull_pants")
    	{
    		_play("pull_pants_dance");
    	}
    	Debug.Log("EndAnimComplete=true");
    	endAnimComplete = true;
    }
    
    private void _PlayLoseDance(params object[] pParams)
    {
    	_play("pull_pants_dance");
    }
    
    /// <summary>
    /// Runs when the camera zoom finishes: keeps the enlarged pose, plays one of two voice lines at
    /// random, and calls EndGame when it ends.
    /// </summary>
    private void _makeBig(params object[] pParams)
    {
		animation.renderable.scaleX = animation.renderable.scaleY = 0.5f;
		animation.pos.y = 0.15f;
		_play("lose_pants_static_VO");
		
		RalnoTec.instance.sound.playClip( WMUtils.getRandom(-1f, 1f) <= 0f? "PA_050_EN" : "PA_051_EN", 1f, true, false, false, 1f).onComplete(EndGame);

    }

    public override void onAnimationEvent()
    {
        Debug.Log("OnAnimationEvent " + _clip);
        switch (_clip)
        {
          // All three dance variants share the step counter, so the knock rhythm carries across
          // stage changes.
          case "dance":
          case "dance_half_strap":
          case "dance_no_strap":
	          _stepCounter++;
	          switch (_stepCounter)
	          {
	            case 0:
	              RalnoTec.instance.sound.playClip("knock", 1f, true, false, false, 0.8f);
	              break;
	            case 1:
	              RalnoTec.instance.sound.playClip("knock", 1f, false, false, false, 0.6f);
	              _stepCounter = -1;
	              break;
	          }
	          break;
          case "lose_pants_animated":
          		// Enlarges him to scale 0.5 at y 0.15 and zooms the camera onto him over 0.3 s, to
          		// size 19/12 (about 1.58) centred 1.05 above his feet.
          		_play("lose_pants_static_BIG");
          		animation.renderable.scaleX = animation.renderable.scaleY = 0.5f;
          		animation.pos.y = 0.15f;
          		_tweener.tween(ViewManager.instance.worldCamera.renderable, 0.3f, WMTweener.tweenDict(new object[]{"x", animation.pos.x, "y", animation.pos.y + 1.05f, "size", 19f/12f}), true, "quad", 0f, "def").onComplete(_makeBig);
          	break;
          case "pull_pants":
          	// Switches to the voice-over clip; when the giggle sound ends, _PlayLoseDance starts
          	// the dance loop.
          	RalnoTec.instance.sound.playClip("PA_094_hihihi_2_EN", 1f, true, false, false, 1f).onComplete(_PlayLoseDance);
          	_play("pull_pants_VO");
          	break;
          case "pull_pants_dance":
          		loseLoop++;
          		// Only exactly the second loop triggers the line; later loops just count.
          		if (loseLoop == 2)
          		{
          			RalnoTec.instance.sound.playClip("PA_048_EN", 1f, true, false, false, 1f).onComplete(EndGame);
          			_play("pull_pants_VO");
          		}
          		
          		
          	break;
          case "jump left":
          			goingLeft = true;
          			// Jump distance is random between 0.8 and VIEW_H/1.3; he rises to -VIEW_H/2.2
          			// while the shadow shrinks, then _comeDown handles the landing.
          			_jumpDist = WMUtils.getRandom(0.8f, ConstantsApp.VIEW_H/1.3f);
          			_tweener.tween(animation.pos, 0.2f - _difficulty * 0.1f, WMTweener.tweenDict(new object[] {"x", animation.pos.x - _jumpDist, "y", -ConstantsApp.VIEW_H/2.2f}), true, "easeIn", 0, "def").onComplete(_comeDown);
          			_tweener.tween(_shadow.renderable, 0.2f - _difficulty * 0.1f, WMTweener.tweenDict(new object[] {"scaleX", 0.8f, "scaleY", 0.8f}), true, "easeIn", 0, "def");
          			
          	break;
          case "jump left_half_strap":
          		goingLeft = true;
          		_jumpDist = WMUtils.getRandom(0.8f, ConstantsApp.VIEW_H/1.3f);
          		_tweener.tween(animation.pos, 0.2f - _difficulty * 0.1f, WMTweener.tweenDict(new object[] {"x", animation.pos.x - _jumpDist, "y", -ConstantsApp.VIEW_H/2.2f}), true, "easeIn", 0, "def").onComplete(_comeDown);
          		_tweener.tween(_shadow.renderable, 0.2f - _difficulty * 0.1f, WMTweener.tweenDict(new object[] {"scaleX", 0.8f, "scaleY", 0.8f}), true, "easeIn", 0, "def");
          	break;
          case "jump right":
          		goingLeft = false;
          		_jumpDist = WMUtils.getRandom(0.8f, ConstantsApp.VIEW_H/1.3f);
          		_tweener.tween(animation.pos, 0.2f - _difficulty * 0.1f, WMTweener.tweenDict(new object[] {"x", animation.pos.x + _jumpDist, "y", -ConstantsApp.VIEW_H/2.2f, "easeIn"}), true, string.Empty, 0, "def").onComplete(_comeDown);
          		_tweener.tween(_shadow.renderable, 0.2f - _difficulty * 0.1f, WMTweener.tweenDict(new object[] {"scaleX", 0.8f, "scaleY", 0.8f}), true, "easeIn", 0, "def");
          	break;
          case "jump right_half_strap":
          		goingLeft = false;
          		_jumpDist = WMUtils.getRandom(0.8f, ConstantsApp.VIEW_H/1.3f);
          		_tweener.tween(animation.pos, 0.2f - _difficulty * 0.1f, WMTweener.tweenDict(new object[] {"x", animation.pos.x + _jumpDist, "y", -ConstantsApp.VIEW_H/2.2f, "easeIn"}), true, string.Empty, 0, "def").onComplete(_comeDown);
          		_tweener.tween(_shadow.renderable, 0.2f - _difficulty * 0.1f, WMTweener.tweenDict(new object[] {"scaleX", 0.8f, "scaleY", 0.8f}), true, "easeIn", 0, "def");
          	break;
          	
          case "dance_strap_pop_left_VO":
          		// At x 0 or right of it he jumps left, otherwise right, so each jump starts toward
          		// the centre.
          		if (animation.pos.x >= 0f)
          		{
          			_play("jump left_half_strap", 0, 0);
          		}
          		else
          		{
          			_play("jump right_half_strap", 0, 0);
          		}
          	break;
          	
          case "dance_strap_pop_right_VO":
						if (animation.pos.x >= 0f)
          		{
          			_play("jump left", 0, 0);
          		}
          		else
          		{
          			_play("jump right", 0, 0);
          		}
          	break;
          	
        }
    }
}

/*
 * Tilt-steered minigame: device acceleration pushes a bubble that bounces off five rectangular
 * obstacles and the screen edges, and it is won once the bubble's circle collider contains the tip
 * of a pencil bobbing on a sine wave. onInit builds the background, bubble, pencil and rocks,
 * moving rocks and collision boxes not enabled at the current difficulty out to y ±20. onUpdate
 * integrates velocity, pushes the bubble out of each box it overlaps, clamps it to the view and
 * tests the pencil tip. onFinish swaps in the result background and clips; completion then comes
 * from a 3 s timer on a win, or from the lose-loop count in onAnimationEvent. onEvent takes no
 * action on any input.
 */
using System;
using UnityEngine;

    public class PopBubble : Game
  {
    private Element _bg;
    private int _tapsToWin = 5;

    private AnimatedElement _sb;
    /// <summary>
    /// rocks are the drawn obstacles and otherBox the rectangles used for collision; each index is
    /// enabled by the same difficulty threshold in both.
    /// </summary>
    private Element[] rocks;
    private WMRect[] otherBox;
    
    private WMPoint _pencilTip;
    private WMPoint closestPt;
    
    /// <summary>
    /// Circle of radius 0.8 that follows the bubble; the push-out amount below also uses 0.8.
    /// </summary>
    private WMCircle _bubbleCollider;
    private SineMod _sineModPencilY;
    
    private int loseLoop;
    private float penDist;
    /// <summary>
    /// Stays at zero unless the game is won, so a loss ends through the lose-loop count instead.
    /// </summary>
    private float _endTimer;
    
    public PopBubble():base()
    {
    	// The screen orientation is saved and locked at construction, before play starts.
    	_saveAndLockOrientation();
    	rocks = new Element[5];
    	otherBox = new WMRect[5];
    	
    	closestPt = new WMPoint(0f, 0f, 0f);
    	_pencilTip = new WMPoint(0f, 0f, 0f);
    }
    

    public override void dispose()
    {
        _pencilTip.dispose();
        closestPt.dispose();
        base.dispose();
        _bg = null;
        _sb = null;
        rocks = null;
        otherBox = null;

        _pencilTip = null;
        closestPt = null;
        _bubbleCollider = null;
        _sineModPencilY = null;
    }

    public override void onInit()
    {
        _bg = this.addElement((RalnoTec.instance.getObject("object_bg_loader") as BackgroundLoader).GetBackground("Minigame072_game") as Element) as Element;
        _bg.renderable.scaleX *= 0.5f;
        _bg.renderable.scaleY *= 0.5f;
        _bg.sortingLayerName = "Background";

        animation          = new AnimatedElement(new object[] { "asset", "072_PopDirtyBubble", "x", ConstantsApp.VIEW_W - 1f, "y", 0f, "scale", 0.4f }) as AnimatedElement;
        animation.renderable.scaleX *= -1f;
        animation.sortingLayerName = "Midground 3";
        
        // The collider starts at the bubble's position and is moved onto it every frame.
        _bubbleCollider = new WMCircle(animation.pos.x, animation.pos.y, 0.8f);

        _sb = this.addElement(new AnimatedElement(new object[] { "asset", "072_PopDirtyBubble", "x", -ConstantsApp.VIEW_W / 1.4f, "rotZ", 90, "scale", 0.5f}) as AnimatedElement) as AnimatedElement;
        _sb.animate("pencil_game");
        _sb.sortingLayerName = "Midground 4";
        
        // Difficulty thresholds: at 0 only rock 2 is active, 0.5 adds rock 4, 1 adds rock 0, and
        // 1.5 adds rocks 1 and 3.
        rocks[0] = this.addElement(new Element(new object[] { "asset", "rock",   "x", -4.299541f, "y", (_difficulty >= 1)? 4.242699f: 20f, "scale", 0.5f}) as Element);
        rocks[0].sortingLayerName = "Midground 5";
        rocks[1] = this.addElement(new Element(new object[] { "asset", "rock",  "x", 2.831039f, "y",  (_difficulty >= 1.5f)? -5.346159f: -20f, "scaleX", 0.5f, "scaleY", -0.5f}) as Element);
        rocks[1].sortingLayerName = "Midground 5";
        rocks[2] = this.addElement(new Element(new object[] { "asset", "rock",   "x", 0.9232409f, "y",  2.50544f, "scale", 0.5f}) as Element);
        rocks[2].sortingLayerName = "Midground 5";
        rocks[3] = this.addElement(new Element(new object[] { "asset", "rock",  "x", 1.216623f, "y",  (_difficulty >= 1.5f)? -6.271398f: -20f,   "rotationZ", 353.25f, "scale", 0.5f}) as Element);
        rocks[3].sortingLayerName = "Midground 5";
        rocks[4] = this.addElement(new Element(new object[] { "asset", "rock",  "x", -1.764618f, "y", (_difficulty >= 0.5f)? -3.33016f: -20f,   "scaleX", 0.3f, "scaleY", -0.3f }) as Element);
        rocks[4].sortingLayerName = "Midground 5";
        
        otherBox[0] = new WMRect(-3.4f, (_difficulty >= 1f)? 1.7f: 20f, 1f, 2.3f);
        otherBox[1] = new WMRect(3.55f, (_difficulty >= 1.5f)? -4.4f: -20f, 1f, 1.4f);
        otherBox[2] = new WMRect(1.8f, 0.1f, 1f, 3.9f);
        otherBox[3] = new WMRect(-0.4f, (_difficulty >= 1.5f)? -4.5f: -20f, 3.4f, 0.8f);
        otherBox[4] = new WMRect(-1.6f, (_difficulty >= 0.5f)? -4.1f: -20f, 1f, 2.1f);
        
        _sineModPencilY = new SineMod();
        // One wave object is applied to both the pencil sprite's y and _pencilTip.y each frame, so
        // the tip point moves with the drawn pencil.
        _sineModPencilY.doWave(0.01f, 31.415928f, 1.5707964f);
        
        // The tip sits 0.62778 right of the pencil's x, at y 0.
        _pencilTip.to(_sb.pos.x + 0.62778f, 0, 0);
        RalnoTec.instance.sound.playClip("SB_100_EN", 1f, true, false, false, 1f);
        
        base.onInit();
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[]{ "game #072", "taps to win: " + _tapsToWin});
        switch (_stateGame)
        {
          case StateGame.Play:
            
            // Tilt adds 4*dt times acceleration to velocity; the y axis is subtracted.
            animation.velocity.x += Input.acceleration.x * 4 * dt;
            animation.velocity.y -= Input.acceleration.y * 4 * dt;
            
            // Above speed 1, tilting the other way snaps velocity to 0.1 in the opposite direction
            // instead of decelerating gradually.
            if (animation.velocity.x > 1)
            {
            	if ( Input.acceleration.x < 0)
            	{
            		animation.velocity.x = -0.1f;
            	}
            }
            else if (animation.velocity.x < -1)
            {
            	if ( Input.acceleration.x > 0)
            	{
            		animation.velocity.x = 0.1f;
            	}
            }
            
            if (animation.velocity.y > 1)
            {
            	if ( Input.acceleration.y > 0)
            	{
            		animation.velocity.y = -0.1f;
            	}
            }
            else if (animation.velocity.y < -1)
            {
            	if ( Input.acceleration.y < 0)
            	{
            		animation.velocity.y = 0.1f;
            	}
            }
            
            animation.updatePosFromVelocity(dt);
            
            //	update collider
            _bubbleCollider.x = animation.pos.x;
            _bubbleCollider.y = animation.pos.y;
            _bubbleCollider.updatedCenter( animation.pos );
            
            // Each box is tested against the distance from its closest point to the bubble's
            // centre.
            for (int i = 0; i < otherBox.Length; i++)
            {
	            closestPt = otherBox[i].closestPtOnRect( animation.pos );
	            
	            penDist = WMMath.distBetweenPoints(closestPt, animation.pos);
	            if (penDist < _bubbleCollider.radius)
	            {
	            	RalnoTec.instance.sound.playClip("hit", 0.5f, true, false, false, 1f);
	            	Debug.Log("CLOSE: " + closestPt + " " + i);
	            	
	            	//	close to x
	            	if (animation.pos.x < closestPt.x)
	            	{
	            		// On overlap, velocity on that axis is reversed and damped to 80%, and the
	            		// bubble is pushed out by 0.8-penDist; at penDist 0.5 that is 0.3 units.
	            		animation.velocity.x *= -0.8f;
	            		animation.pos.subtract( (0.8f - penDist), 0, 0);
	            	}
	            	else if (animation.pos.x > closestPt.x)
	            	{
	            		animation.velocity.x *= -0.8f;
	            		animation.pos.addTo( (0.8f - penDist), 0, 0);
	            	}
	            	
	            	//	close to y
	            	if (animation.pos.y < closestPt.y)
	            	{
	            		animation.velocity.y *= -0.8f;
	            		animation.pos.subtract(0,  (0.8f - penDist), 0);
	            	}
	            	else if (animation.pos.y > closestPt.y)
	            	{
	            		animation.velocity.y *= -0.8f;
	            		animation.pos.addTo(0,  (0.8f - penDist), 0);
	            	}
	            }
            }
            
            //	check for hitting screen bounds
            if (animation.pos.x < -ConstantsApp.VIEW_W - 0.7f)
            {
            	animation.pos.x = -ConstantsApp.VIEW_W - 0.7f;
            	animation.velocity.x = 1;
            }
            else if (animation.pos.x > ConstantsApp.VIEW_W + 0.7f)
            {
            	animation.pos.x = ConstantsApp.VIEW_W + 0.7f;
            	animation.velocity.x = -1;
            }
            
            if (animation.pos.y < -ConstantsApp.VIEW_H- 0.7f)
            {
            	animation.pos.y = -ConstantsApp.VIEW_H - 0.7f;
            	animation.velocity.y = -1;
            }
            else if (animation.pos.y > ConstantsApp.VIEW_H + 0.7f)
            {
            	animation.pos.y = ConstantsApp.VIEW_H + 0.7f;
            	animation.velocity.y = 1;
            }
           
            _sb.pos.y = _sineModPencilY.applyWave(_sb.pos.y, dt);
            _pencilTip.y = _sineModPencilY.applyWave(_pencilTip.y, dt);
            // The win is checked after moving the pencil, using the collider centre updated this
            // frame.
            if (_bubbleCollider.containsWMPoint(_pencilTip))
            {
            	RalnoTec.instance.setBool("bool_game_win", true);
            	Finish();
            }
            
            break;
          case StateGame.Finished:
          	// Counts down only while positive, so endAnimComplete is set once, 3 s after a win.
          	if (_endTimer > 0)
          	{
          		_endTimer -= dt;
          		if (_endTimer <= 0)
          		{
          			endAnimComplete = true;
          		}
          	}
            break;
        }

        base.onUpdate(dt);
    }
 
    public override bool onFinish(bool won)
    {
     	// The pencil's bobbing and the opening voice clip are stopped before the result sounds
     	// start.
     	_play(won? "win_initial": "lose_loop_01_LipFlap");
      _sineModPencilY.stop();
      RalnoTec.instance.sound.stopClip("SB_100_EN");
      
      if (won)
      {
      	animation.pos.x = 0;
      	RalnoTec.instance.sound.playClip("SB_101b_EN", 1f, true, false, false, 1f);
      	RalnoTec.instance.sound.playClip("Rubber_Stretchv3_justpop", 1f, true, false, false, 1f);
        _endTimer = 3f;
      }
      else
      {
      	animation.pos.x = -1;
      	RalnoTec.instance.sound.playClip("SB_101_EN", 1f, true, false, false, 1f);
      }
      // Rocks and pencil are removed and the play background is replaced by the result one.
      for (int i = 0; i < rocks.Length; i++)
      {
      	rocks[i].doDelete = true;
      }
      _sb.doDelete = true;
      _sb = null;
      animation.pos.y = 0;
      animation.renderable.scaleX *= -1;
      
      _bg.doDelete = true;
      _bg = this.addElement((RalnoTec.instance.getObject("object_bg_loader") as BackgroundLoader).GetBackground("Minigame072_win_lose") as Element) as Element;
      _bg.renderable.scaleX *= 0.5f;
      _bg.renderable.scaleY *= 0.5f;
      _bg.sortingLayerName = "Background";
      
      RalnoTec.instance.sound.playClip(won? "crowd_cheerv1" : "chrowdboosv1", 0.3f, true, false, false, 1f);

      _onGameCompleted (won);
      return won;
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
      if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN)) return;
      if (isFinished())
      {
        return;
      }
    }

    public override void onAnimationEvent()
    {
        switch (_clip)
        {
          case "lose_loop_01_LipFlap":
          	// Post-increment: the first two events pass, and the third, seeing 2, sets
          	// endAnimComplete.
          	if (loseLoop++ > 1)
          	{
          		endAnimComplete = true;
          	}
            break;
        }
    }
  }

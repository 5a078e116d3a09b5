/*
 * Scrolls two background tiles while tweening a vat and an arrow in from far right; when those
 * tweens end, scrolling stops and the character walks toward the arrow. A mouse swipe released
 * during the walk plays the Jump clip and flags a win only if the character is still at least
 * _safeDist left of the arrow. If he gets within _safeDist-1 of the arrow without a swipe, the
 * jump starts by itself with no win flag. The Jump clip's animation event calls Finish, onFinish
 * requests a transition, and _onTransition removes the props and plays the result; in Finished a
 * 1.5 s timer sets endAnimComplete.
 */
using System;
using UnityEngine;

public class PoleVault : Game
  {
  	/// <summary>
  	/// Walk speed multiplier, zeroed by _onTransition.
  	/// </summary>
  	private float speed = 1;
  	/// <summary>
  	/// Background scroll speed; the vat and arrow tween durations are derived from it as well.
  	/// </summary>
  	private float _scrollSpeed = 50;
    private Element _bg1;
    private Element _bg2;
    private WMTweener _tweener;
    
    private Element _arrow;
    private Element _vat;
    
    private bool _swiped;
    /// <summary>
    /// Minimum gap left of the arrow at which a swipe still counts as a win.
    /// </summary>
    private float _safeDist = 6.0f;
    private float _bgWidth;
    private float _vatDistance;
    private float _arrowOffset;
    
    private float _endTimer = 1.5f;
    private bool _doScrollBG = true;
    
    public PoleVault() : base()
    {
    	
        _tweener = new WMTweener();
    }

    public override void dispose()
    {
        _tweener.dispose();
        base.dispose();

        _bg1 = null;
        _bg2 = null;
        _tweener = null;
        _arrow = null;
        _vat = null;
    }

    public override void onInit()
    {
        base.onInit();
        // Arrow offset grows with difficulty: -3 at difficulty 0, -4.5 at difficulty 1, putting
        // the arrow further left of the vat.
        _arrowOffset = -(3 + 1.5f * _difficulty);
        _tweener = new WMTweener();
        
        _bg1 = this.addElement((RalnoTec.instance.getObject("object_bg_loader") as BackgroundLoader).GetBackground("PoleVault") as Element) as Element;
        _bg1.renderable.scaleX *= 0.5f;
        _bg1.renderable.scaleY *= 0.5f;
        _bg1.sortingLayerName = "Background";

        _bg2 = this.addElement((RalnoTec.instance.getObject("object_bg_loader") as BackgroundLoader).GetBackground("PoleVault") as Element) as Element;
        _bg2.renderable.scaleX *= 0.5f;
        _bg2.renderable.scaleY *= 0.5f;
        _bg2.sortingLayerName = "Background";
        
        // Tile width is 15.8 times the tile's scale; the second tile is placed one width to the
        // right so the two meet.
        _bgWidth = Mathf.Abs( 15.8f * _bg1.renderable.scaleX );
        _bg2.pos.x = _bgWidth;
        
        _bg1.velocity = new WMPoint(-_scrollSpeed,0,0);
        _bg2.velocity = new WMPoint(-_scrollSpeed,0,0);
        
        animation   = new AnimatedElement(new object[] { "asset", "PoleVault",   "scale", 0.5f, "x", -ConstantsApp.VIEW_W - 1f, "y", 1.25f }) as AnimatedElement;
        animation.sortingLayerName = "Midground 1";
        
        // The vat starts ten view widths to the right, off screen.
        _vatDistance = ConstantsApp.VIEW_W * 10f;
        _vat   = this.addElement(new Element(new object[] { "id", "Vat", "asset", "FryCooker",  "scale", 0.5f, "x", _vatDistance, "y", 1.12f}) as Element) as Element;
        _arrow = this.addElement(new Element(new object[] { "id", "Arrow", "asset", "Vault_Arrow",  "scale", 0.5f, "x", _vatDistance + _arrowOffset, "y", 2.79f}) as Element) as Element;
        
        //	move vat and arrow
        float pointXOffset = ConstantsApp.VIEW_W;
        // Duration is distance/scroll speed, (VIEW_W-10*VIEW_W)/-50 = 9*VIEW_W/50, so the vat
        // moves at the background's pace; with VIEW_W 5 that is 0.9 s.
        _tweener.tween(_vat.pos, (pointXOffset - _vat.pos.x)/-_scrollSpeed, WMTweener.tweenDict(new object[] {"x", pointXOffset}), true, string.Empty, 0, "def");
        // The arrow offset cancels out, giving the same duration; its completion stops the scroll
        // and starts the walk.
        _tweener.tween(_arrow.pos, (pointXOffset + _arrowOffset - _arrow.pos.x)/-_scrollSpeed, WMTweener.tweenDict(new object[] {"x", pointXOffset + _arrowOffset}), true, string.Empty, 0, "def").onComplete(_doStopScroll);
        

    }
    
    private void _doStopScroll(params object[] pParams)
    {
    	_doScrollBG = false;
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[]{ "game #031", "swiped: " + _swiped});
        switch (_stateGame)
        {
          case StateGame.Play:
          	_tweener.update(dt);
          	
          	if (_doScrollBG)
          	{
	          	_bg1.updatePosFromVelocity( dt );
	          	_bg2.updatePosFromVelocity( dt );
	          	
	          	// A tile that passes -(bgWidth/2+VIEW_W) jumps forward two tile widths,
	          	// leapfrogging the other one.
	          	if (_bg1.pos.x < -_bgWidth * 0.5f + -ConstantsApp.VIEW_W)
	          	{
	          		_bg1.pos.x += _bgWidth * 2;
	          	}
	          	
	          	if (_bg2.pos.x < -_bgWidth * 0.5f + -ConstantsApp.VIEW_W)
	          	{
	          		_bg2.pos.x += _bgWidth * 2;
	          	}
          	}
          	else // show the guy coming in
          	{
          		// Once scrolling stops the character walks right at speed*1.5 units per second,
          		// scaled by time scale.
          		animation.pos.x += (speed * dt * Time.timeScale * 1.5f);
          		
          		// With _safeDist 6 he auto-jumps once within 5 units of the arrow, one unit past
          		// the last position a swipe still wins.
          		if (animation.pos.x > _arrow.pos.x - _safeDist + 1)
          		{
          			_doJump();
          		}
          	}
            break;
          case StateGame.Finished:
            _tweener.update(dt);
            // Counts down only while positive, so endAnimComplete is set once.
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
    
    protected override void _onTransition(params object[] pParams)
    {
    	// The first parameter carries the won flag.
    	bool won = Convert.ToBoolean(pParams[0]);
    	_tweener.stopAllTweens();
    	speed = 0;
    	// Stops all tweens, centres the character, and removes the vat and arrow before playing
    	// the result clip.
    	animation.pos.x = 0;
    	
    	_arrow.doDelete = true;
    	_arrow = null;
    	
    	_vat.doDelete = true;
    	_vat = null;
    	
    	if (won)
    	{
	    	_play("Win");
        RalnoTec.instance.sound.playClip("crowd_cheerv1", 1f, true, false, false, 1f);
	    }
	    else
	    {
	    	animation.pos.y = 0;
	    	_play("Lose");
        RalnoTec.instance.sound.playClip("chrowdboosv1", 1f, true, false, false, 1f);
	    }
    	
    	base._onTransition(pParams);
    }

    public override bool onFinish(bool won)
    {
      _doTransition = true;
      return base.onFinish(won);
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
      // Only a mouse release that registered a swipe is handled.
      if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || pPointer.swipe.Equals(POINTER_SWIPE.NONE) || !pPhase.Equals(INPUT_PHASE.UP)) return;
      RalnoTec.instance.sound.playClip("boingv1", 1f, true, false, false, 1f);
      // During the scroll the swipe only plays the sound; it never starts a jump.
      if(!_doScrollBG)
      {
        if(animation.pos.x <= _arrow.pos.x - _safeDist)
        {
          RalnoTec.instance.setBool("bool_game_win", true);
          _swiped = true;
        }
        _doJump();
      }
    }

    public override void onAnimationEvent()
    {
        switch (_clip)
        {
          case "Jump":
            Finish();
            break;
        }
    }
    
    private void _doJump()
    {
    	_play("Jump");
    }
  }

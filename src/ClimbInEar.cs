/*
 * Runs a drag-along-a-path minigame. A press inside a box around the plankton selects it, and
 * moving while pressed tweens the plankton toward the pointer and turns it to face the direction
 * of travel. Each move checks the plankton against a fixed list of path points, chosen by screen
 * ratio. Leaving every point's radius loses, and passing 85% of the view width sets the win flag.
 * Both outcomes call Finish. The transition builds the win or lose scene, and timers in the
 * Finished state play follow-up clips and set endAnimComplete.
 */
using UnityEngine;
using System;

public class ClimbInEar : Game
{
	private Element _bg;
	
	private bool _selected;
	
	private int _points;
	/// <summary>
	/// The greatest distance the plankton may be from its nearest path point. For example, (-3.0,
	/// 0.4) is 0.64 from (-3.5, 0) and so stays on the path.
	/// </summary>
	private float _radius = 1.0f;
	
	private float _endTimer;
	
	private float _winTimer;
	private float _winLimit = 0.7f;
	
	private int _winCounter;

	private WMTweener _tweener;
	
	private WMRect _hitRect;
	
	private float _lastX = Mathf.NegativeInfinity;
	
	private float startX;
	/// <summary>
	/// Horizontal distance from startX that triggers the next splat sound. It grows by 2 each time,
	/// so sounds fire at 1, 3, 5 and so on.
	/// </summary>
	private float soundDist;
	
	/// <summary>
	/// _xs and _ys are parallel arrays, where index i is one path point, so both must stay the same
	/// length.
	/// </summary>
	private float[] _xs;
	private float[] _ys;

	public ClimbInEar () : base () 
    {
	}
	
	public override void dispose () 
    {
		if ( _tweener != null ) {
			_tweener.dispose();
		}
		
		base.dispose ();

		_bg = null;
		_tweener = null;
		_hitRect = null;
		
		_xs = null;
		_ys = null;

		RalnoTec.instance.sound.stopClip("snore_loop");
		
		// The camera size is tweened on a win, so it is reset here along with the snore loop.
		ViewManager.instance.worldCamera.reset();
	}
	
	public override void onInit ( ) 
    {
		base.onInit (  );
		
		_tweener = new WMTweener();
		
		_hitRect = new WMRect( 0, 0, 0, 0 );
		_hitRect.width = 2.0f;
		_hitRect.height = 2.0f;
		
		_bg = addElement<Element>(new Element(new object[] {
			"asset", "063_background_play",
			}));
		_bg.renderable.scaleX *= 0.667f;
		_bg.renderable.scaleY *= 0.375f;
		_bg.sortingLayerName = "Background";
		
		animation = new AnimatedElement(new object[] {
			"asset", "063_ClimbEar_plankton",
			"scale", 0.25f,
			"x", -3.5f,
			"y", 0.4f
			});
		animation.sortingLayerName = "Midground 3";
		
		startX = animation.pos.x;
		soundDist = 1.0f;
		
		//wide ratios
		if ( ConstantsApp.ratio >= 1.55f )
		{
			// Wider screens (ratio 1.55 or more) get 18 path points that reach further right; the
			// other list has 16.
			_xs = new float[] {-3.5f, -2.57f, -1.55f, -1.08f, -0.94f, -0.49f, 0.57f, 0.92f, 1.05f, 1.22f, 2.1f, 2.71f, 3.1f, 3.64f, 4.43f, 5.3f, 6.09f, 6.7f};
			_ys = new float[] {0, 0.73f, 0.8f, -0.17f, -1.24f, -2.1f, -1.73f, -0.93f, 0, 1.23f, 1.49f, 0.69f, -0.43f, -1.22f, -1.34f, -0.81f, 0.8f, 1.2f};
		} else {
			_xs = new float[] {-3.5f, -2.57f, -1.55f, -1.08f, -0.94f, -0.49f, 0.57f, 0.92f, 1.05f, 1.22f, 2.1f, 2.71f, 3.1f, 3.64f, 4.6f, 5.2f};
			_ys = new float[] {0, 0.73f, 0.8f, -0.17f, -1.24f, -2.1f, -1.73f, -0.93f, 0, 1.23f, 1.49f, 0.69f, -0.43f, -1.22f, -1.54f, -1.54f};
		}
		
		// _points is only used in the status strings that onUpdate publishes.
		_points = _xs.Length;
	}
	
	public override void onUpdate ( float dt ) 
    {
		// Publishes the game number, the drag state and the point count on every update under
		// object_game_info.
		RalnoTec.instance.setObject(
			"object_game_info", new string[] {
			"game #036",
			"drawing: " + this._selected,
			"to draw: " +this._points } );
		
		switch ( _stateGame ) 
        {
			case StateGame.Play:
			{
				_tweener.update(dt);
				
				if ( Mathf.Abs(startX - animation.pos.x) >= soundDist )
				{
					// A random value of zero or above picks one of the two splat clips.
					if ( WMUtils.getRandom(-1.0f, 1.0f) >= 0 ) {
						RalnoTec.instance.sound.playClip("blood_splat_09", 1.0f, true, false, false, 1.0f);
					} else {
						RalnoTec.instance.sound.playClip("blood_splat_05", 1.0f, true, false, false, 1.0f);
					}
					soundDist += 2;
				}
			} break;
			case StateGame.Finished:
			{
				_tweener.update(dt);
				
				if ( _endTimer > 0.0f )
				{
					_endTimer -= dt;
					if ( _endTimer <= 0.0f )
					{
						this.endAnimComplete = true;
					}
				}
				
				if ( _winTimer > 0.0f )
				{
					_winTimer -= dt;
					// The loop re-adds 0.7 s per step, so a long frame can run several steps. Step
					// 0 replays win_1 at 0.7 s, and step 1 at 1.4 s plays win_2, zooms the camera
					// in and starts the ZZZZ effect and snore loop. Later steps only count, and
					// the 3.0 s _endTimer ends the scene.
					while ( _winTimer <= 0.0f ) 
                    {
						_winTimer += _winLimit;
						if ( _winCounter == 0 )
						{
							_play("win_1");
						} else if ( _winCounter == 1 ) {
							_play("win_2");
							
							_tweener.tween( ViewManager.instance.worldCamera.renderable, 0.4f, WMTweener.tweenDict(new object[] {
									"size", 3.8f
											}), true);
							
							AnimatedElement zzzs = addElement<AnimatedElement>(new AnimatedElement(new object[] {
								"asset", "Mini_Effects",
								"x", 2.1f,
								"y", 0.5f
								}));
							zzzs.animate("ZZZZ");
							
							RalnoTec.instance.sound.playClip("snore_loop", 1.0f, true, false, false, 1.0f);
						}
						_winCounter++;
					}
				}
			} break;
		}
		
		base.onUpdate ( dt );
	}
	
	public override bool onFinish ( bool won ) {
		
		return base.onFinish( won );
	}

	protected override void _onTransition(params object[] pParams) 
    {
		bool won = System.Convert.ToBoolean(pParams[0]);
		_bg.doDelete = true;
		
		// Stops any drag tween that is still running, so it does not keep moving the plankton
		// after the transition.
		_tweener.stop( animation.pos );
		
		if ( won ) 
        {
			_bg = addElement<Element>(new Element(new object[] {
				"asset", "flair_blue",
				"scaleX", 1.3349609f,
				"scaleY", 0.75f
				}));
			_bg.sortingLayerName = "Background";
			
			_endTimer = 3.0f;
			
			_tweener.tween( ViewManager.instance.worldCamera.renderable, 0.5f, WMTweener.tweenDict(new object[] {
				"size", 2.923077f
				}), true);
			
			_winTimer = this._winLimit;
			
			animation = new AnimatedElement(new object[] {
				"asset", "063_ClimbEar_mermaid_man",
				"scale", 0.6f,
				"x", 0.2f,
				"y", ConstantsApp.VIEW_H + 1
				});
			
			RalnoTec.instance.sound.playClip("monster_laugh_1", 1.0f, true, false, false, 1.0f);
			
			_play("win_1");
		} else {
			_endTimer = 4.2f;
			
			_play("lose_loop");
			animation.speed = 0.8f;

			animation.pos.x = 3.0f;
			animation.pos.y = 2.75f;
			// Abs makes the scale positive, so the enlarged plankton faces right however it was
			// flipped while being dragged.
			animation.renderable.scaleX = Mathf.Abs(animation.renderable.scaleX) * 2;
			animation.renderable.scaleY *= 2;
			
			// The drips are children of the enlarged plankton, so their offsets are relative to it
			// and they move with its tween.
			AnimatedElement drip0 = animation.addElement<AnimatedElement>(new AnimatedElement(new object[] {
				"asset", "063_ClimbEar_plankton",
				"x", -2,
				"y", -2.58f
				}));
			drip0.sortingLayerName = "Midground 2";
			drip0.animate("DripInitial");
			
			AnimatedElement drip1 = animation.addElement<AnimatedElement>(new AnimatedElement(new object[] {
				"asset", "063_ClimbEar_plankton",
				"x", 0.0f,
				"y", -1.33f
				}));
			drip1.sortingLayerName = "Midground 2";
			drip1.animate("DripInitial");
			
			_tweener.tween( animation.pos, 0.5f, WMTweener.tweenDict(new object[] {
				"x", 1.0f,
				"y", 2.15f
				}), true, "easeOut");
			
			_bg = addElement<Element>(new Element(new object[] {
				"asset", "063_background_lose1"
				}));
			_bg.renderable.scaleX = 0.66748047f;
			_bg.renderable.scaleY = 0.375f;
			_bg.sortingLayerName = "Midground 5";
			
			Element bgFront = addElement<Element>(new Element(new object[] {
				"asset", "063_background_lose2"
				}));
			bgFront.renderable.scaleX = 0.66748047f;
			bgFront.renderable.scaleY = 0.375f;
			bgFront.sortingLayerName = "Midground 1";
		}
		
		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 0.6f, true, false, false, 1.0f);
		
		base._onTransition( pParams );
	}
	
	public override void onEvent ( INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer ) 
    {
		// Only mouse-type input is handled; other input types return at once.
		if ( !pInput.Equals( INPUT_TYPE.INPUT_MOUSE ) ) 
        {
			return;
		}
		
		Vector3 p = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, this._rootTransform.position.z);
		
		if ( pPhase.Equals( INPUT_PHASE.UP) && _selected ) 
        {
			_selected = false;
		}
		
		if ( pPhase.Equals(INPUT_PHASE.MOVE) && _selected )				
        {			
			if ( pPointer.down && _selected ) 
            {
				_lastX = animation.pos.x;
				
				// The plankton is tweened to 0.25 above the pointer over 0.05 s. The DOWN hit box
				// is centred 0.25 below the plankton, which matches the grab point.
				_tweener.tween( animation.pos, 0.05f, WMTweener.tweenDict(new object[] {
						"x", p.x,
						"y", (p.y + 0.25f)
						}), true );
				
				
				
				float diff = p.x - _lastX;
				if ( diff != 0 ) 
                {
					// Flips the sprite when the move direction is opposite to its current facing;
					// a diff of zero leaves it unchanged.
					if ( (diff < 0 && animation.renderable.scaleX > 0) || (diff > 0 && animation.renderable.scaleX < 0) ) 
                    {
						//swap around scaleX
						animation.renderable.scaleX *= -1;
					}
				}
				
				bool hit =  false;
				bool done = false;
				// hit is overwritten on every pass, but done keeps any match, so the plankton is
				// on the path if it is within _radius of at least one point.
				for ( int i=0; i<_xs.Length; i++ ) 
                {
					hit = animation.pos.subtractCopy(_xs[i], _ys[i], 0).length <= _radius;
					done = done || hit;
				}
				
				// Straying off the path finishes without setting bool_game_win.
				if ( !done ) 
                {
					RalnoTec.instance.sound.playClip("gross_impact03", 1.0f, true, false, false, 1.0f);
					Finish();
				} else if ( animation.pos.x > ConstantsApp.VIEW_W * 0.85f ) 
                {
					RalnoTec.instance.setBool("bool_game_win", true );
					Finish();
				}
			}			
		}
		
		if ( pPhase.Equals(INPUT_PHASE.DOWN) ) 
        {
			// The 2 by 2 box is centred 0.25 below the plankton, so it covers about one unit
			// around the point the pointer holds it by.
			_hitRect.centerX = animation.pos.x;
			_hitRect.centerY = animation.pos.y - 0.25f;
			
			if ( _hitRect.containsVector3(p) ) 
            {
				_selected = true;
			}
		}
	}
	
	public override void onAnimationEvent ( ) 
    {
		switch ( _clip ) 
        {
			default:
			{
				
			} break;
		}
	}
}

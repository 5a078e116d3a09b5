/*
 * Runs a tilt-controlled wrecking-ball minigame. Each update during play turns the device's
 * sideways tilt into ball rotation and counts strikes, once the ball has swung back far enough and
 * then forward. Strikes play numbered hit clips on the crab building until the count passes a
 * difficulty-based limit, which sets the win flag and finishes. The transition then swaps in win
 * or lose clips. On a win, the ball swing, the crane clip, the plankton run and the crab explosion
 * and confetti hand off through tween callbacks and clip-complete delegates until endAnimComplete
 * is set.
 */
using UnityEngine;
using System;

public class ClearForChum : Game
{
	private Element _bg;
	private AnimatedElement _kk;
	private AnimatedElement _kkSign;
	private AnimatedElement _impact;
	private AnimatedElement _wreckingBall;
	
	private float gravity;
	
	/// <summary>
	/// Arms a strike once the ball reaches 55 degrees, and is cleared by the strike, so each strike
	/// needs a fresh back-swing.
	/// </summary>
	private bool _canSmash;

	private int _whacked;
	private int _maxWhacks;

	private AnimatedElement _tinyPlankton;

	private WMTweener _tweener;
	
	public ClearForChum () : base () 
    {
       	_tweener = new WMTweener();
    }
	
	public override void dispose () 
    {
		_tweener.dispose();
		base.dispose ();

		_bg = null;
		_kk = null;
		_kkSign = null;
		_impact = null;
	}
	
	public override void onInit () 
    {
		base.onInit ();
		_bg = addElement<Element>(new Element(new object[] {
			"asset", "064_BG_All",
			"scaleX", 0.7f,
			"scaleY", 0.4f
			}));
		_bg.sortingLayerName = "Background";

		// animation is the base-class clip that _play drives; onAnimationEvent reports its clips
		// through _clip.
		animation = new AnimatedElement(new object[] {
			"asset", "064_Game",
			"z", 1.0f,
			"x", -2.5f,
			"y", 2.0f, 
			"scale", 0.7f
			});
		animation.sortingLayerName = "Midground 2";
		
		_play("crane_idle");
		
		_wreckingBall = addElement<AnimatedElement>(new AnimatedElement(new object[] {
			"asset", "064_Game",
			"x", -1.25f,
			"y", -2.0f, 
			"scale", 0.7f
			}));
		_wreckingBall.sortingLayerName = "Midground 1";
		_wreckingBall.animate("BALL");
		
		_kk = addElement<AnimatedElement>(new AnimatedElement(new object[] {
			"asset", "064_KKrab",
			"z", 1.0f,
			"x", 3.0f,
			"y", 1.7f, 
			"scale", 0.8f
		}));
		_kk.sortingLayerName = "Midground 4";
		_kk.animate("1_static");
		
		_kkSign = addElement<AnimatedElement>(new AnimatedElement(new object[] {
			"asset", "064_KKrab",
			"x", 2.6f,
			"y", 1.7f, 
			"scale", 0.8f
		}));
		_kkSign.sortingLayerName = "Midground 5";
		// The sign clip name carries the current language code, so each language has its own sign
		// art.
		_kkSign.animate("sign_static_" +  LanguageManager.instance.getLanguage());
		
		// The debris effect waits at x = 20, away from the play area. A strike moves it to 1.8,
		// and OnAnimationEventImpact moves it back when the clip completes.
		_impact = addElement<AnimatedElement>(new AnimatedElement(new object[] {
			"asset", "064_Debris",
			"z", 1.0f,
			"x", 20.0f,
			"y", 1.3f
		}));
		_impact.addCompleteDelegate(OnAnimationEventImpact);
		_impact.sortingLayerName = "Midground 3";
		
		_impact.animate("hit_1");
		
		// For example, a _difficulty of 0.5 gives (int)3.0 = 3.
		_maxWhacks = (int)(4.0f * _difficulty + 1.0f);
	}
	
	public override void onUpdate ( float dt ) 
    {
		switch ( _stateGame ) 
        {
			case StateGame.Play:
			{	
				// Each update adds five degrees per unit of sideways tilt, with no dt factor, and
				// then clamps the result to ±85.
				_wreckingBall.renderable.rotationZ -= ( Input.acceleration.x * 5.0f );
				_wreckingBall.renderable.rotationZ = Mathf.Clamp( _wreckingBall.renderable.rotationZ, -85, 85 );
				
				if ( _wreckingBall.renderable.rotationZ >= 55 )
				{
					_canSmash = true;
				}
				
				if ( _wreckingBall.renderable.rotationZ <= -35 && _canSmash )
				{
					_canSmash = false;
					
					// The post-increment compares the old count. With _maxWhacks = 3, the strikes
					// see 0, 1 and 2 and play 1_hit to 3_hit, and the fourth strike sees 3 and
					// wins.
					if ( _whacked++ >= _maxWhacks )
					{
						RalnoTec.instance.sound.playClip("penguin_launch", 1.0f, true, false, false, 1.0f);

						RalnoTec.instance.setBool("bool_game_win", true );
						Finish();
						_impact.animate("hit_2");
						_impact.pos.x = 1.8f;
					} else {
						 _kk.animate( _whacked + "_hit" );
						 
						 _impact.animate("hit_1");
						_impact.pos.x = 1.8f;
					}
				}
			} break;
			case StateGame.Finished:
			{
				// The tweener advances only after finishing, where it drives the winning ball
				// swing.
				_tweener.update(dt);
			} break;
		}
		
		base.onUpdate( dt );
	}

	public void OnAnimationEventImpact () 
    {
		switch ( _impact.currentClip ) 
        {
			case "hit_1":
			case "hit_2":
			{
				_impact.pos.x = 20.0f;
			} break;
		}
	}
	
	public override bool onFinish ( bool won ) {
		return base.onFinish( won );
	}

	protected override void _onTransition(params object[] pParams) 
    {
		bool won = System.Convert.ToBoolean(pParams[0]);

		// The in-play effect and crane clip are removed before the result clip is created in the
		// same position.
		_impact.doDelete = true;
		animation.doDelete = true;

		animation = new AnimatedElement(new object[] {
			"asset", "064_"+( won ? "Win" : "Lose"),
			"z", 1.0f,
			"x", -2.5f,
			"y", 2.0f, 
			"scale", 0.7f
		});
		animation.sortingLayerName = "Midground 4";

		_play(won ? "Win_crane_1" : "Lose_1");
		
		if ( won ) 
        {
			// The crane clip is held still until Win_explode_1 completes and _onAnimationKrabEvent
			// sets its speed back to 1.
			animation.speed = 0.0f;
			
			_tweener.tween(_wreckingBall.renderable, 1.2f, WMTweener.tweenDict(new object[] {
					"rotationZ", -410.0f
				}), true).onComplete( _swingBack, new object[] { 90.0f, 0 } );
			
			_kk.doDelete = true;
			_kk = addElement<AnimatedElement>(new AnimatedElement(new object[] {
				"asset", "064_Win",
				"z", 1.0f,
				"x", 3.0f,
				"y", 1.7f, 
				"scale", 0.7f
				}));
			_kk.addCompleteDelegate( _onAnimationKrabEvent );
			_kk.sortingLayerName = "Midground 3";
			_kk.animate("Win_explode_1");
			
			_kkSign.animate("sign_win_explode_" + LanguageManager.instance.getLanguage());

			RalnoTec.instance.sound.playClip("penguin_launch", 1.0f, true, false, false, 1.0f);
		} else {
			_wreckingBall.doDelete = true;
		}
		
		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1.0f, true, false, false, 1.0f);
		
		base._onTransition( pParams );
	}

	/// <summary>
	/// The crab clips chain in order: explode 1 restarts the crane, explode 2 moves into confetti,
	/// and repeated confetti completions end the scene.
	/// </summary>
	void _onAnimationKrabEvent () 
    {
		switch ( _kk.currentClip ) 
        {
			case "Win_explode_1":
			{
				animation.speed = 1.0f;
			} break;
			case "Win_explode_2":
			{
				_kk.animate("Win_confetti_loop");
			} break;
			case "Win_confetti_loop":
			{
				_animationEventCounter++;
				// _animationEventCounter is incremented on each confetti completion, and the scene
				// ends once it goes above 2.
				if ( _animationEventCounter > 2 )
				{
					this.endAnimComplete = true;
				}
			} break;
		}
	}
	
	public override void onAnimationEvent ( ) 
    {
		switch ( _clip ) 
        {
			case "Win_crane_1":
			{
				// The crane clip completing spawns the running plankton. Its tween to the crab
				// calls _raisePlanktonScreen, which starts Win_explode_2.
				_tinyPlankton = addElement<AnimatedElement>(new AnimatedElement(new object[] {
					"asset", "064_Win",
					"x", -2.5f,
					"y", 2.0f,
					"scale", 0.7f
					}));
				_tinyPlankton.sortingLayerName = "Midground 5";
				_tinyPlankton.animate("Win_Plank_run");
				
				_tweener.tween( _tinyPlankton.pos, 1.0f, WMTweener.tweenDict(new object[] {
					"x", 3.0f,
					"y", 1.5f
					}), true).onComplete( _raisePlanktonScreen, new object[0] );
			} break;
			case "Lose_1":
			{
				this.endAnimComplete = true;
			}
			break;
		}
	}
	
	void _raisePlanktonScreen ( params object[] pParams ) 
    {
		_kk.animate("Win_explode_2");
	}
	
	/// <summary>
	/// Damped swing after the -410 tween. Even counts add the swing and odd counts subtract it, and
	/// the swing shrinks by 0.6 each step: -320, -374, -341.6, -361.04. At count 4 the ball settles
	/// at -360. Both arguments are unboxed, so they must be passed as float and int.
	/// </summary>
	void _swingBack ( params object[] pParams ) 
    {
		float swing = (float)pParams[0];
		int count = (int)pParams[1];
		
		if ( count <= 3 )
		{
			float target = ( count % 2 != 0 )
				? _wreckingBall.renderable.rotationZ - swing
				: _wreckingBall.renderable.rotationZ + swing;
			
			_tweener.tween(_wreckingBall.renderable, 0.7f, WMTweener.tweenDict(new object[] {
					"rotationZ", target
				}), true).onComplete( _swingBack, new object[] { swing * 0.6f, count + 1 } );
		} else {
			_tweener.tween(_wreckingBall.renderable, 0.3f, WMTweener.tweenDict(new object[] {
					"rotationZ", -360.0f
				}), true);
		}
	}
}

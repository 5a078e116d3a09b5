/*
 * Runs a drag-to-clean minigame. The player presses on the animated character at the start of a
 * curved trail of ick pieces and drags along it, clearing the next piece with each touch while the
 * character tweens forward and the camera follows. onInit picks a trail of 34, 50 or 68 points
 * from the difficulty and builds the scene; onEvent handles press, drag and release; onUpdate
 * advances timers, tweens and dirt particles. Clearing the last piece finishes with a win, after
 * which _onTransition swaps in the win or lose scene, and _onCompleteIckTransition builds the lose
 * scene once its wipe animation ends.
 */
using System;
using System.Collections;
using UnityEngine;

public class CleanIck : Game 
{
	/// <summary>
	/// Seconds until the next eating sound. It starts at 1, so the first clip plays about one
	/// scaled second into play; _playGarySound then reloads it with 2 to 4 seconds.
	/// </summary>
	private float _soundTimer = 1f;
	/// <summary>
	/// Counts completions of the lose wipe clip. The first completion builds the lose scene; any
	/// later one deletes the wipe.
	/// </summary>
	private int _loseLoop = 0;
	/// <summary>
	/// Next slot in the ten-element _dirt ring buffer; it wraps from 10 back to 0.
	/// </summary>
	private int _dirtIndex = 0;
	/// <summary>
	/// Cooldown that allows at most one dirt particle per 0.05 seconds. onEvent spawns a particle
	/// only when this is exactly 0, which the countdown in onUpdate sets on expiry.
	/// </summary>
	private float _dirtTimeDelay;
	/// <summary>
	/// Trail length. It must equal the length of the curve and rotation arrays chosen in onInit
	/// (34, 50 or 68), because bit i reads entry i of each array.
	/// </summary>
	private int _points = 34;
	/// <summary>
	/// Size of the clearing window. onEvent tests bits 0 to _currentIckIndex - 1, so at first only
	/// bit 0 is reachable; the window grows by one per successful step and is capped at _points.
	/// </summary>
	private int _currentIckIndex = 1;
	/// <summary>
	/// Level 1 to 3, derived from _difficulty. It sets the trail length and which onlookers are
	/// shown and updated.
	/// </summary>
	private int _levelDifficulty = 1;
	/// <summary>
	/// Particle asset suffix from the previous pick, used so consecutive dirt elements differ. It
	/// starts at 0, so the first pick can never collide.
	/// </summary>
	private int loc;
	
	/// <summary>
	/// Per-onlooker progress counters. Each is bumped at four chosen window sizes and mapped
	/// through Clamp01(part / 4), so four bumps drive that onlooker's frozen ick animation to its
	/// end.
	/// </summary>
	private float _SBPart;
	private float _SWPart;
	private float _SandyPart;
	private float _MKPart;
	
	/// <summary>
	/// Largest x the character has reached. The camera tweens only when the character passes it, so
	/// it never scrolls back left.
	/// </summary>
	private float _lastPosX;
	private Vector3 _pointer;
	/// <summary>
	/// Seconds the Finished state waits before setting endAnimComplete on the lose path;
	/// _onCompleteIckTransition sets it to 2.
	/// </summary>
	private float _endTimer;
	private float _transitioningTime;
	/// <summary>
	/// True from a press that lands on the character until a release, or until a step that leaves
	/// the pointer outside the character's box. MOVE events are ignored while it is false.
	/// </summary>
	private bool _down;
	
	private Element _bg;
	private Element _bg2;
	private AnimatedElement _SBIdle;
	private AnimatedElement _SB;
	private AnimatedElement _SWIdle;
	private AnimatedElement _SW;
	private AnimatedElement _SandyIdle;
	private AnimatedElement _Sandy;
	private AnimatedElement _MKIdle;
	private AnimatedElement _MK;
	/// <summary>
	/// Every element built in onInit is listed here; dispose clears the list.
	/// </summary>
	private ArrayList _gameElements;
	/// <summary>
	/// One entry per trail point. Its active flag keeps a cleared bit from being counted again.
	/// </summary>
	private Ick[] _ickBits;
	/// <summary>
	/// Pool of ten particles reused round-robin; alpha 0 hides an idle one.
	/// </summary>
	private Element[] _dirt;
	private Element[] _ickForeground;
	/// <summary>
	/// Angle per trail point. Bits are drawn at 360 minus the angle, and the character at 270 minus
	/// it.
	/// </summary>
	private float[] _rotation;
	private WMTweener _tweener;
	/// <summary>
	/// Reused 5 by 5 box centred on the character, used to test whether the pointer is on it.
	/// </summary>
	private WMRect _hitRect;
	private AnimatedElement _loseTransition;
	/// <summary>
	/// Reused scratch point holding the pointer position for the distance tests in onEvent.
	/// </summary>
	protected WMPoint _tempPos;

    public CleanIck()
	{
		_hitRect = new WMRect(0,0,0,0);
		_tempPos = new WMPoint(0,0,0);
		_tweener = new WMTweener();
		_gameElements = new ArrayList();
		_ickForeground = new Element[10];
	}
		
	public override void onInit()
	{
        base.onInit();
		
		// A value up to 0.33 keeps level 1 and the default 34 points, up to 0.66 gives level 2
		// with 50 points, and up to 1 gives level 3 with 68. A value above 1 falls through every
		// branch and stays at level 1.
		if(_difficulty <= 0.33f)
		{
			_levelDifficulty = 1;
		}
		else
		if(_difficulty <= 0.66f)
		{
			_levelDifficulty = 2;
			_points = 50;
		}
		else
		if(_difficulty <= 1f)
		{
			_levelDifficulty = 3;
			_points = 68;
		}

        _bg = addElement(new Element(new object[] { "asset", "066_background_play", "scaleX", 0.66748046875f, "scaleY", 0.375f }));
        _bg.sortingLayerName = "Background";
		_gameElements.Add(_bg);
		
        // A horizontally mirrored copy of the background, shifted 13.67 units right so the pair
        // spans a wider stretch of the level.
        _bg2 = addElement(new Element(new object[] { "asset", "066_background_play", "scaleX", -0.66748046875f, "scaleY", 0.375f }));
		_bg2.pos.x += 13.67f;
        _bg2.sortingLayerName = "Background";
		_gameElements.Add(_bg2);

        
		// Ten foreground strips spaced 3.1 units apart, running from x = -6 to x = 21.9. Every odd
		// index is mirrored through a negative scaleX.
		for(int i = 0; i < _ickForeground.Length; i++)
		{
            _ickForeground[i] = addElement(new Element(new object[] { "asset", "066_ick_front" }));
            _ickForeground[i].sortingLayerName = "Midground 1";
			
			_ickForeground[i].renderable.scaleX = 0.6f * (i % 2 == 0 ? 1 : -1);
			_ickForeground[i].renderable.scaleY = 0.6f;

			_ickForeground[i].pos.x = -6f + (i * 3.1f);
			_ickForeground[i].pos.y = 2.85f;
			
			_gameElements.Add(_ickForeground[i]);
		}
		
		
	    // Level 1 trail of 34 points. curvesX, curvesY and _rotation are read in parallel by
	    // index, so all three must have exactly _points entries.
	    float[] curvesX = new float[] {
                                        -4.78f,   -4.284f,   -3.78f,    -3.459f,    -3.5f,       -3.52f,      -3.32f,  -2.94f,   -2.43f, 
                                        -1.92f,   -1.4f,     -1.12f,    -1.12f,     -0.59f,      0,           0.62f,   1.24f,    1.79f,
                                        1.99f,    1.94f,     1.7f,      1.66f,      1.76f,       1.988f,      2.5f,    2.957f,   3.233f, 
										3.412f,   3.269f,    3.08f,     3.01f,      3.13f,       3.6f,        4.23f
		                                     };
		float[] curvesY = new float[] {
										1.7f,     1.7f,     1.734f,     1.5f,      1.13f,      0.75f,        0.48f,     0.4f,    0.41f,
										0.44f,    0.49f,    0.82f,      1.3f,      1.76f,      1.81f,        1.8f,      1.71f,  1.13f,    0.51f,
										-0.1f,    -0.58f,   -0.9f,      -1.1f,     -1.21f,     -1.23f,       -1.145f,   -0.995f,-0.92f,  -0.321f,  
										0.26f,    0.77f,    1.35f,      1.75f,      1.84f
		                                     };
		
        _rotation = new float[]
		{
			270f, 270f, 310.5f, 369.5f, 381.5f, 381,   326,   303,   273, 
			271, 273,   183,    215.5f, 261,    271,   271.5f, 323.5f, 367,   
			346.5f, 387.6f, 381,    351,    302.5f, 280.5f, 268.5f, 256.5f, 231,  
			188.5f, 175.5f, 196.5f, 193.5f, 218,    249,   285f
        };
		
        // The longer trails keep level 1's first 29 positions and then diverge. Level 3's first 50
        // entries repeat level 2's, and its extra points reach further right past the fourth
        // onlooker.
        if(_levelDifficulty == 2)
        {
			curvesX = null;
			curvesY = null;
			_rotation = null;
            
			curvesX = new float[] {
										-4.78f,   -4.284f,   -3.78f,    -3.459f,    -3.5f,       -3.52f,      -3.32f,  -2.94f,   -2.43f, 
										-1.92f,   -1.4f,     -1.12f,    -1.12f,     -0.59f,      0,           0.62f,   1.24f,    1.79f,
										1.99f,    1.94f,     1.7f,      1.66f,      1.76f,       1.988f,      2.5f,    2.957f,   3.233f, 
										3.412f,   3.269f,    3.279f,    3.127f,     3.21f,       3.668f,      4.23f,     4.82f,    5.4f,
										5.93f,    5.97f,     5.77f,     5.72f,      5.91f,       6.35f,       6.89f,     7.29f,    7.476f, 
										7.514f,   7.377f,    7.119f,    7.687f,     8.4f
		                                     };
											 
			curvesY = new float[] {
										1.7f,     1.7f,     1.734f,     1.5f,      1.13f,      0.75f,        0.48f,     0.4f,    0.41f,
										0.44f,    0.49f,    0.82f,      1.3f,      1.76f,      1.81f,        1.8f,      1.71f,  1.13f,    0.51f,
										-0.1f,    -0.58f,   -0.9f,      -1.1f,     -1.21f,     -1.23f,       -1.145f,   -0.995f,-0.92f,  -0.321f,  
										0.129f,   0.768f,   1.266f,     1.75f,     1.84f,       1.84f,        1.8f,      1.43f,    0.8f,
										0.33f,    -0.2f,    -0.63f,     -0.93f,    -0.829f,     -0.635f,      -0.315f,  0.05f,    0.61f, 
										1.221f,   1.615f,   1.74f
		                                     };
											
			_rotation = new float[]
			{
				270f, 270f,  310.5f, 369.5f, 381.5f, 381,   326,    303,   273, 
				271,  273,   183,    215.5f, 261,    271,   271.5f, 323.5f, 367,   
				346.5f, 387.6f, 381,   351,    302.5f, 280.5f, 268.5f, 256.5f, 231,  
				188.5f, 175.5f, 196.5f, 193.5f, 218,   249,   285f,
				285f,  305.5f, 341.5f, 396.5f, 378f,   340f,  321.5f, 291.5f, 273f,  
				247f,  214f,   190f,   178.5f, 245f,   249f,  278.5f 
			};
			
			
        }
		else
		if(_levelDifficulty == 3)
		{
			curvesX = null;
			curvesY = null;
			_rotation = null;
			
			curvesX = new float[] {
										-4.78f,   -4.284f,   -3.78f,    -3.459f,    -3.5f,       -3.52f,      -3.32f,  -2.94f,   -2.43f, 
										-1.92f,   -1.4f,     -1.12f,    -1.12f,     -0.59f,      0,           0.62f,   1.24f,    1.79f,
										1.99f,    1.94f,     1.7f,      1.66f,      1.76f,       1.988f,      2.5f,    2.957f,   3.233f, 
										3.412f,   3.269f,    3.279f,    3.127f,     3.21f,       3.668f,      4.23f,     4.82f,    5.4f,
										5.93f,    5.97f,     5.77f,     5.72f,      5.91f,       6.35f,       6.89f,     7.29f,    7.476f, 
										7.514f,   7.377f,    7.119f,    7.687f,     8.4f,        9.09f,       9.828f,    10.368f,  10.752f, 
										10.903f,  10.907f,   10.973f,   11.194f,    11.474f,     11.89f,      11.809f,   11.596f,  11.525f, 
										11.745f,  12.133f,   12.696f,   13.381f,    13.96f
		                                     };
											 
			curvesY = new float[] {
										1.7f,     1.7f,     1.734f,     1.5f,      1.13f,      0.75f,        0.48f,     0.4f,    0.41f,
										0.44f,    0.49f,    0.82f,      1.3f,      1.76f,      1.81f,        1.8f,      1.71f,  1.13f,    0.51f,
										-0.1f,    -0.58f,   -0.9f,      -1.1f,     -1.21f,     -1.23f,       -1.145f,   -0.995f,-0.92f,  -0.321f,  
										0.129f,   0.768f,   1.266f,     1.75f,     1.84f,       1.84f,        1.8f,      1.43f,    0.8f,
										0.33f,   -0.2f,      -0.63f,    -0.93f,    -0.829f,     -0.635f,      -0.315f,   0.05f,    0.61f, 
										1.221f,   1.615f,    1.74f,      1.74f,    1.639f,      1.341f,       0.82f,    0.278f,   -0.168f, 
										-0.642f,  -1.081f,   -1.341f,    -1.21f,   -0.714f,     -0.185f,      0.325f,   0.855f,   1.361f, 
										1.774f,   1.875f,    1.9f
		                                     };
											
			_rotation = new float[]
			{
				270f, 270f,  310.5f, 369.5f, 381.5f, 381,    326,   303,   273, 
				271,  273,   183,    215.5f, 261,    271,    271.5f, 323.5f, 367,   
				346.5f, 387.6f, 381,   351,    302.5f, 280.5f, 268.5f, 256.5f, 231,  
				188.5f, 175.5f, 196.5f, 193.5f, 218,   249,   285f,
				285f,  305.5f, 341.5f, 396.5f, 378f,   340f,  321.5f, 291.5f, 273f,  
				247f,  214f,   190f,   178.5f, 245f,   249f,  278.5f,
				281f,  299f,   320f,   351.5f, 367f,   359f,  361.9f, 343f,   304f,
				238f,  165f,   175f,   205f,   231f,   245.5f, 267f,   274.5f, 277f
			};
		}
	
		// Each bit is placed on its trail point and turned to 360 minus its angle; for example,
		// the first angle of 270 gives rotationZ 90.
		_ickBits = new Ick[_points];
		
		for (int i = 0; i < _ickBits.Length; i++)
		{
			_ickBits[i].element = addElement(new Element(new object[]
			                                 {
			                 					"id", "ick"
			                 				}));
            _ickBits[i].element.sortingLayerName = "Midground 1";
			_ickBits[i].element.renderable.rotationZ = 360f - _rotation[i];
			_ickBits[i].element.pos.x = curvesX[i];
			_ickBits[i].element.pos.y = curvesY[i];
			_ickBits[i].active = true;
			
			_gameElements.Add(_ickBits[i].element);
		}
		
		// The character starts on trail point 0, the only bit inside the initial clearing window.
		animation = new AnimatedElement(new object[]{
			"asset", "066_CleanIckgary",
			"scale", 0.7f,
			"x", curvesX[0],
			"y", curvesY[0]
		});
        animation.sortingLayerName = "Midground 1";
		
		_play("Gary_PAUSE");
		
		_gameElements.Add(animation);

        // Each onlooker is an idle parent with a child ick animation whose animator speed is 0.
        // The child therefore holds whatever position onEvent sets through animate's third
        // argument instead of playing on.
        _SBIdle = addElement<AnimatedElement>(new AnimatedElement(new object[] { 
			"asset", "066_CleanIckspongebob",
			"scaleX", 1f,
			"scaleY", 1f,
			"x",-2.25f,
			"y",2.8f
		}));
        _SBIdle.sortingLayerName = "Midground 4";
        // The idle loop gets a random third argument between 0 and 0.9, the same argument onEvent
        // later uses to position the ick animation.
        _SBIdle.animate("idle", 0, WMUtils.getRandom(0, 0.9f));
		
        _SB = _SBIdle.addElement<AnimatedElement>(new AnimatedElement(new object[] { 
			"asset", "066_CleanIckspongebob",
			"x", 0,
			"y", 0
		}));
		_SB.animator.speed = 0f;
        _SB.sortingLayerName = "Midground 3";
        _SB.animate("ick");
        _gameElements.Add(_SBIdle);

        _SWIdle = addElement(new AnimatedElement(new object[] { 
			"asset", "066_CleanIcksquidward",
			"scale", 1.2f,
			"x", 2.45f,
			"y", 2.6f
		}));
        _SWIdle.sortingLayerName = "Midground 4";
        _SWIdle.animate("idle", 0, WMUtils.getRandom(0, 0.9f));
		
        _SW = _SWIdle.addElement(new AnimatedElement(new object[] { 
			"asset", "066_CleanIcksquidward",
			"x", 0,
			"y", 0
		}));
		_SW.animator.speed = 0f;
        _SW.sortingLayerName = "Midground 3";
        _SW.animate("ick");
        _gameElements.Add(_SWIdle);

        _SandyIdle = addElement(new AnimatedElement(new object[] { 
			"asset", "066_CleanIcksandy",
			"scaleX", 1f,
			"scaleY", 1f,
			"x",6.75f,
			"y",2.3f
		}));
        _SandyIdle.sortingLayerName = "Midground 4";
        _SandyIdle.animate("idle", 0, WMUtils.getRandom(0, 0.9f));
		
        _Sandy = _SandyIdle.addElement(new AnimatedElement(new object[] { 
			"asset", "066_CleanIcksandy",
			"x", 0,
			"y", 0
		}));
        _Sandy.sortingLayerName = "Midground 3";
		_Sandy.animator.speed = 0f;
        _Sandy.animate("ick");
        _gameElements.Add(_SandyIdle);

        _MKIdle = addElement(new AnimatedElement(new object[] { 
			"asset", "066_CleanIckkrabs",
			"scaleX", 1f,
			"scaleY", 1f,
			"x", 11.35f,
			"y", 2.4f
		}));
        _MKIdle.sortingLayerName = "Midground 4";
        _MKIdle.animate("idle", 0, WMUtils.getRandom(0, 0.9f));
		
        _MK = _MKIdle.addElement(new AnimatedElement(new object[] { 
			"asset", "066_CleanIckkrabs",
			"x", 0,
			"y", 0
		}));
        _MK.sortingLayerName = "Midground 3";
		_MK.animator.speed = 0f;
        _MK.animate("ick");
        _gameElements.Add(_MKIdle);
		
		// The third onlooker is shown only from level 2, and the fourth only at level 3. These
		// match the trails long enough to reach their progress thresholds in onEvent.
		if(_levelDifficulty < 2)
		{
			_SandyIdle.renderable.visible = false;
		}
		
		if(_levelDifficulty < 3)
		{
			_MKIdle.renderable.visible = false;
		}
		
		// Picks a suffix from 1 to 4 for each particle, bumping it past the previous pick. For
		// example, a previous 4 and a roll of 4 give 5, which wraps to 1.
		int lastLoc = loc;
		_dirt = new Element[10];
		for(int i = 0; i < 10; i++)
		{
			lastLoc = loc;
			loc = World.random.Next(4);
			loc++;
			
			if (loc == lastLoc )
			{ 
				loc++;
				if(loc > 4)
				{
					loc = 1;
				}
			}
		
			_dirt[i] = addElement<Element>(new Element(new object[]{
				"asset", "066_IckParticle" + loc, "scale", 0.3f
			}));
			_dirt[i].sortingLayerName = "Foreground";
			_dirt[i].renderable.alpha = 0f;
		}
	}
	
	/// <summary>
	/// Runs when the lose wipe finishes a clip. The first ick_transition completion swaps in the
	/// lose scene: it deletes the play background and foreground, adds the lose background, moves
	/// and rescales the idle onlookers into blinking poses, deletes their ick children and the
	/// character, and starts _endTimer.
	/// </summary>
	private void _onCompleteIckTransition()
	{
		switch(_loseTransition.currentClip)
		{
			case "ick_transition":
			
				// Post-increment, so the first call sees 0 and builds the scene, while later calls
				// see 1 or more.
				if(_loseLoop++ < 1)
				{
					_endTimer = 2f;
					
					for(int i = 0; i < _ickForeground.Length; i++)
					{
						_ickForeground[i].doDelete = true;
					}
					
					_bg.doDelete = true;
					
					_bg = addElement(new Element(new object[] { "asset", "066_background_lose", "scaleX", 0.66748046875f, "scaleY", 0.375f }));
        			_bg.sortingLayerName = "Background";
					
					_bg2.doDelete = true;
				
					// Reactivates all four idle parents, including any hidden by level in onInit,
					// before they are repositioned.
					_SBIdle.setActive(true);
					_SWIdle.setActive(true);
					_SandyIdle.setActive(true);
					_MKIdle.setActive(true);
					
					_SBIdle.renderable.scaleX = _SBIdle.renderable.scaleY = 0.8f;
					_SBIdle.pos.x = -3.21f;
					_SBIdle.pos.y = 1.24f;
					_SBIdle.animate("Lose_blink", 0, WMUtils.getRandom(0, 0.9f));
					_SB.doDelete = true;
					
					_SWIdle.renderable.scaleX = _SWIdle.renderable.scaleY = 0.8f;
					_SWIdle.pos.x = -1.2f;
					_SWIdle.pos.y = -0.43f;
					_SWIdle.animate("Lose_blink", 0, WMUtils.getRandom(0, 0.9f));
					_SW.doDelete = true;
					
					_SandyIdle.renderable.scaleX = _SandyIdle.renderable.scaleY = 1f;
					_SandyIdle.pos.x = 2.74f;
					_SandyIdle.pos.y = -0.45f;
					_SandyIdle.animate("Lose_blink", 0, WMUtils.getRandom(0, 0.9f));
					_Sandy.doDelete = true;
				
					_MKIdle.renderable.scaleX = _MKIdle.renderable.scaleY = 1f;
					_MKIdle.pos.x = 1;
					_MKIdle.pos.y = 1.5f;
					_MKIdle.animate("Lose_blink", 0, WMUtils.getRandom(0, 0.9f));
					_MK.doDelete = true;
					
					animation.doDelete = true;
				}
				else
				{
					_loseTransition.doDelete = true;
				}
			break;
		}
	}

	/// <summary>
	/// Releases the tweener and scratch point, resets the camera that onUpdate tweened to follow
	/// the character, and drops every reference before the base disposal.
	/// </summary>
	public override void dispose()
	{
		_tweener.dispose();
		_tempPos.dispose();
		
		ViewManager.instance.worldCamera.reset();
		_gameElements.Clear();
		_bg = null;
		_bg2 = null;
		_SBIdle = null;
		_SB = null;
		_SWIdle = null;
		_SW = null;
		_SandyIdle = null;
		_Sandy = null;
		_MKIdle = null;
		_MK = null;
		_gameElements = null;
		_ickBits = null;
		_dirt = null;
		_ickForeground = null;
		_rotation = null;
		_tweener = null;
		_hitRect = null;
		_loseTransition = null;
		_tempPos = null;
		
		base.dispose ();
	}

    //The Update function is for updating things that run every frame
    public override void onUpdate(float dt)
	{
		// Publishes a debug label with the current clearing-window size on every frame, in every
		// state.
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #066", "swipes to win: " + _currentIckIndex});

		switch(_stateGame)
		{
		case StateGame.Play:
			
			_tweener.update(dt);
			
			// The camera follows only rightward progress, over 0.1 seconds with quadOut easing.
			if(animation.pos.x > _lastPosX)
			{
				_lastPosX = animation.pos.x;
				_tweener.tween(ViewManager.instance.worldCamera.renderable, 0.1f, WMTweener.tweenDict(new object[]
				                                                                    {
				                                                            				"x", animation.pos.x
				                                                            			}),
				                                                                    true,
				                                                                    "quadOut",
				                                                                    0f,
				                                                                    "def");
			}
			
			// Counts in time-scaled seconds. If _playGarySound declines to reload the timer, it
			// stays at 0 and no further clips play.
			if(_soundTimer > 0f)
			{
				_soundTimer -= dt * Time.timeScale;
				
				if(_soundTimer < 0f)
				{
					_soundTimer = 0;
					_playGarySound();
				}
			}
		
			if(_transitioningTime > 0f)
			{
				_transitioningTime -= dt * Time.timeScale;
				
				if(_transitioningTime <= 0f)
				{
					_transitioningTime = 0f;
				}
			}
		
			
			// Counts in raw dt. It clamps to exactly 0 because onEvent spawns a particle only on
			// that value.
			if(_dirtTimeDelay > 0f)
			{
				_dirtTimeDelay -= dt;
				
				if(_dirtTimeDelay <= 0f)
				{
					_dirtTimeDelay = 0f;
				}
			}
			
		    
			// Each particle moves by its velocity, gains 5 units per second of upward y velocity
			// each second, and loses 0.2 alpha per second. A particle spawned at alpha 1 therefore
			// fades out after 5 seconds, and alpha is clamped at 0.
			for(int i = 0; i < 10; i++)
			{
				if(_dirt[i].renderable.alpha >= 0f)
				{
					_dirt[i].updatePosFromVelocity(dt);
					_dirt[i].velocity.y += 5.0f * dt;
					
					_dirt[i].renderable.alpha -= (dt / 5);
					
					if (_dirt[i].renderable.alpha <= 0f)
					{
						_dirt[i].renderable.alpha = 0f;
					}
				}
			}
		break;
		
		case StateGame.Finished:
			_tweener.update(dt);
			
			// Reached on the lose path once _onCompleteIckTransition sets 2 seconds. The win path
			// instead gets endAnimComplete from onAnimationEvent.
			if(_endTimer > 0f)
			{
				_endTimer -= dt;

                if (_endTimer <= 0f)
				{
					endAnimComplete = true;
				}
			}
		break;
		}
		
		base.onUpdate(dt);
	}
	
	/// <summary>
	/// Plays one of five randomly chosen eating clips and schedules the next one 2 to 4 seconds
	/// later. It does so only while the round is unfinished and more than one second remains.
	/// </summary>
	private void _playGarySound()
	{
		if(!isFinished() && RalnoTec.instance.getFloat("float_seconds_left") > 1f)
		{
			_soundTimer = WMUtils.getRandom(2f, 4f);
		
			switch(WMUtils.getRandom(0, 4))
			{
			case 0:
				RalnoTec.instance.sound.playClip("GA_107_eating_EN", 1f, true, false, false, 1f);
			break;
			
			case 1:
				RalnoTec.instance.sound.playClip("GA_107_hock_slurping_EN", 1f, true, false, false, 1f);
			break;
			
			case 2:
				RalnoTec.instance.sound.playClip("GA_107_longSpit_EN", 1f, true, false, false, 1f);
			break;
			
			case 3:
				RalnoTec.instance.sound.playClip("GA_107_spitting_slurping_EN", 1f, true, false, false, 1f);
			break;
			
			case 4:
				RalnoTec.instance.sound.playClip("GA_107_three_hocks_EN", 1f, true, false, false, 1f);
			break;
			}
		}
	}
	
	public override bool onFinish(bool won)
	{
		// A win only sets _doTransition before deferring to the base; a loss leaves that flag as
		// the base has it.
		if(won)
		{
			_doTransition = true;
		}
		
		return base.onFinish(won);
	}
	
	/// <summary>
	/// Tears down play: it stops tweens, resets the camera, deletes the dirt and every trail bit,
	/// and stops all five eating clips. It then builds the win scene directly or starts the lose
	/// wipe, and plays a cheer or boos at half volume.
	/// </summary>
	protected override void _onTransition(params object[] pParams)
	{
		_tweener.stopAllTweens();
		ViewManager.instance.worldCamera.reset();
		
		// The first parameter carries the win flag.
		var __win = Convert.ToBoolean(pParams[0]);
		
		for(int i = 0; i < 10; i++)
		{
			_dirt[i].doDelete = true;
		}
		
		RalnoTec.instance.sound.stopClip("GA_107_eating_EN");
		RalnoTec.instance.sound.stopClip("GA_107_hock_slurping_EN");
		RalnoTec.instance.sound.stopClip("GA_107_longSpit_EN");
		RalnoTec.instance.sound.stopClip("GA_107_spitting_slurping_EN");
		RalnoTec.instance.sound.stopClip("GA_107_three_hocks_EN");
		
		for(int i = 0; i < _ickBits.Length; i++)
		{
			_ickBits[i].element.doDelete = true;
		}

        // The win scene clears the onlookers and foreground, centres the upright, unrotated
        // character at (0, 2) over a shadow, and plays its win clip at 0.62 speed.
        if (__win)
        {
			for(int i = 0; i < _ickForeground.Length; i++)
			{
				_ickForeground[i].doDelete = true;
			}
		
            RalnoTec.instance.sound.playClip("dinner_bell_01", 1f, true, false, false, 1f);
            
			animation.renderable.rotationZ = 0f;
			animation.renderable.scaleX = animation.renderable.scaleY = 1f;
			
			_bg.doDelete = true;
					
			_bg = addElement(new Element(new object[] { "asset", "066_background_win", "scaleX", 0.66748046875f, "scaleY", 0.375f }));
        	_bg.sortingLayerName = "Background";

			_bg2.doDelete = true;

			_SBIdle.doDelete = true;
			_SWIdle.doDelete = true;
			// The third and fourth onlookers were always created in onInit; their null checks only
			// matter if dispose has already run.
			if(_SandyIdle != null) _SandyIdle.doDelete = true;
			if(_MKIdle != null) _MKIdle.doDelete = true;
			
			animation.pos.x = 0;
			animation.pos.y = 2;
			
			_play("Gary Win");
			animation.speed = 0.62f;
			
			addElement(new Element(new object[]{
				"asset", "066_shadow", "scale", 1.2f, "y", 2.25f
			}));
			
			// Plays the sleeping meow 1.2 seconds into the win clip. endAnimComplete comes later,
			// from onAnimationEvent.
			_tweener.timer(1.2f, 0f).onComplete(_startEndGameStuff);

        }
        else
        {
			// The lose scene is not built here. _onCompleteIckTransition builds it when this wipe
			// completes.
			_loseTransition = addElement<AnimatedElement>(new AnimatedElement(new object[] { 
				"asset", "066_Transition",
				"scaleX", 1,
				"scaleY", 1,
				"x", 0,
				"y", 0
			}));
            _loseTransition.sortingLayerName = "Foreground";
			
			_loseTransition.addCompleteDelegate(_onCompleteIckTransition);
			
			_loseTransition.animate("ick_transition");
		}

		RalnoTec.instance.sound.playClip(__win ? "crowd_cheerv1" : "chrowdboosv1", 0.5f, true, false, false, 1f);
        
		base._onTransition(pParams);
		
	}
	
	/// <summary>
	/// Press starts a drag only on the character. Each drag step clears the reachable bits under
	/// the pointer, moves the character one point along the trail and grows the window. Release
	/// ends the drag.
	/// </summary>
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || isFinished()) return;
		
		// With no trail points there is nothing to clear.
		if(_points <= 0) return;
			
		// Converts the pointer to world space at the root's depth, so it compares directly with
		// element positions.
		_pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
		
		if(pPhase.Equals(INPUT_PHASE.DOWN))
		{
			// Builds a box extending 2.5 units around the character; with the character at (1, 0),
			// it spans x -1.5 to 3.5 and y -2.5 to 2.5.
			_hitRect.width = 5f;
			_hitRect.height = 5f;
			_hitRect.x = animation.pos.x - _hitRect.width * 0.5f;
			_hitRect.y = animation.pos.y - _hitRect.height * 0.5f;
			
			if(_hitRect.containsVector3(_pointer))
			{
				_down = true;
				
				_play("Gary Play_chew_000");
			}
		}
		else
		if(pPhase.Equals(INPUT_PHASE.MOVE) && _down)
		{
			_tempPos.x = _pointer.x;
			_tempPos.y = _pointer.y;
			
			bool __isWin = false;

			// Only bits inside the window are tested, so the player cannot skip ahead along the
			// trail.
			for(int i = 0; i < _currentIckIndex; i++)
			{			
				// A bit counts as touched when it is active and lies within 1.3 world units of the
				// pointer.
				bool __canSee = _tempPos.subtractCopy(_ickBits[i].element.pos.x, _ickBits[i].element.pos.y, 0).length <= 1.3f && 
						_ickBits[i].active;
				
                if(__canSee && _ickBits[i].active == true)
                {
					_ickBits[i].active = false;	
					_ickBits[i].element.renderable.alpha = 0f;
					
					// Clearing the last trail bit is the only win condition.
					if(i == _points - 1)
					{
						RalnoTec.instance.setBool("bool_game_win", true);
						Finish();
					}

					if(_dirtTimeDelay == 0f)
					{
						_dirtTimeDelay = 0.05f;
						_dirt[_dirtIndex].renderable.alpha = 1f;
						// The particle starts at the newest bit in the window, which is not
						// necessarily bit i.
						_dirt[_dirtIndex].pos.x = _ickBits[_currentIckIndex - 1].element.pos.x;
						_dirt[_dirtIndex].pos.y = _ickBits[_currentIckIndex - 1].element.pos.y;
						
						_dirt[_dirtIndex].velocity.x = WMUtils.getRandom(-5f, -2f);
						_dirt[_dirtIndex].velocity.y = WMUtils.getRandom(-1f, 1f);
						_dirtIndex++;
						
						if(_dirtIndex >= 10)
						{
							_dirtIndex = 0;
						}
					}
					
					// These thresholds test the window size, not the cleared bit's index. _SB
					// steps at 8, 11, 14 and 16, _SW at 25 to 34, _SandyPart at 41 to 50, and
					// _MKPart at 57 to 67. Each bump moves that counter one quarter of the way.
					if(_currentIckIndex == 8)
					{	
						_SBPart++;
					}
					else
					if(_currentIckIndex == 11)
					{
						_SBPart++;
					}
					else
					if(_currentIckIndex == 14)
					{
						_SBPart++;
					}
					else
					if(_currentIckIndex == 16)
					{
						_SBPart++;
					}
					else
					if(_currentIckIndex == 25)
					{
						_SWPart++;
					}
					else
					if(_currentIckIndex == 28)
					{
						_SWPart++;
					}
					else
					if(_currentIckIndex == 31)
					{
						_SWPart++;
					}
					else
					if(_currentIckIndex == 34)
					{
						_SWPart++;
					}
					else
					if(_currentIckIndex == 41)
					{
						_SandyPart++;
					}
					else
					if(_currentIckIndex == 44)
					{
						_SandyPart++;
					}
					else
					if(_currentIckIndex == 47)
					{
						_SandyPart++;
					}
					else
					if(_currentIckIndex == 50)
					{
						_SandyPart++;
					}
					else
					if(_currentIckIndex == 57)
					{
						_MKPart++;
					}
					else
					if(_currentIckIndex == 60)
					{
						_MKPart++;
					}
					else
					if(_currentIckIndex == 64)
					{
						_MKPart++;
					}
					else
					if(_currentIckIndex == 67)
					{
						_MKPart++;
					}

					// After two _SB bumps the argument is 0.5. The other three subtract 0.01 after
					// clamping, so their arguments run from -0.01 to 0.99.
					_SB.animate("ick", 0, Mathf.Clamp01(_SBPart / 4));
					
					_SW.animate("ick", 0, Mathf.Clamp01(_SWPart / 4) - 0.01f);
					
					if(_levelDifficulty > 1)
					{
						_Sandy.animate("ick", 0, Mathf.Clamp01(_SandyPart / 4) - 0.01f);
					}
					
					if(_levelDifficulty > 2)
					{
						_MK.animate("ick", 0, Mathf.Clamp01(_MKPart / 4) - 0.01f);
					}
				}
				
				// __isWin only means some bit was cleared on this move, because __canSee already
				// requires the bit to be active.
				__isWin = __isWin || __canSee;
			}
			
			// When a bit was cleared, the character steps to the newest window bit and the window
			// grows by one.
			if(__isWin)
			{
				_hitRect.width = 5f;
				_hitRect.height = 5f;
				_hitRect.x = animation.pos.x - _hitRect.width * 0.5f;
				_hitRect.y = animation.pos.y - _hitRect.height * 0.5f;
				
				// The drag ends if the pointer has left the box around the character's position
				// before this step's tween.
				if(!_hitRect.containsVector3(_pointer))
				{
					_down = false;
					
					_play("Gary_PAUSE");
				}
				
				// With a window of 2 after clearing bit 1, the character moves to point 1 and
				// turns to 270 minus 270, which is 0.
				_tweener.tween(animation.pos, 0.05f, WMTweener.tweenDict(new object[]
				                                                         {
				                                                          		"x", _ickBits[_currentIckIndex - 1].element.pos.x,
																				"y", _ickBits[_currentIckIndex - 1].element.pos.y
				                                                         }),
				                                                         true,
				                                                         "",
				                                                         0f,
				                                                         "def");
				
				_tweener.tween(animation.renderable, 0.05f, WMTweener.tweenDict(new object[]
				                                                         {
				                                                          		"rotationZ", 270f - _rotation[_currentIckIndex - 1]
				                                                         }),
				                                                         true,
				                                                         "",
				                                                         0f,
				                                                         "def");
				
				// The cap keeps the last loop bound at _ickBits.Length, so later steps index no
				// further than the last bit.
				_currentIckIndex ++;
				
				if(_currentIckIndex > _ickBits.Length)
				{
					_currentIckIndex = _ickBits.Length;
				}
			}
			
		}
		else
		if(pPhase.Equals(INPUT_PHASE.UP))
		{
			// Releasing anywhere ends the drag and returns the character to its pause clip.
			_down = false;
			
			_play("Gary_PAUSE");
		}
	}
	
	/// <summary>
	/// Timer callback from the win path in _onTransition; it only plays the sleeping meow clip.
	/// </summary>
	private void _startEndGameStuff(params object[] pParams)
	{		
		RalnoTec.instance.sound.playClip("GA_sleepMeow_EN", 1f, true, false, false, 1f);
	}
	
	private void _endGame(params object[] pParams)
    {
        Finish();
    }
	
	private void _endMove(params object[] pParams)
    {
    }

    /// <summary>
    /// The win path relies on this event from the Gary Win clip to set endAnimComplete.
    /// </summary>
    public override void onAnimationEvent()
	{
        switch(_clip)
		{
			case "Gary Win":
                endAnimComplete = true;
			break;

		}
	}
}

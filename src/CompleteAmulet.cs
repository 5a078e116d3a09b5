/*
 * Runs a drag-and-drop puzzle in which four drifting pieces must each be dropped onto a fixed
 * target point. onInit builds the background, a dotted guide, the result animation parked
 * off-screen and the pieces. onUpdate drifts unplaced pieces and, at higher difficulty, pops
 * placed ones back out. onEvent grabs a piece on press, drags it with per-piece clamps while held,
 * and places or returns it on release. _arms counts the pieces still to place: each placement
 * lowers it and each pop-out raises it, and reaching zero calls Finish, after which onFinish and
 * onAnimationEvent play the result.
 */
using System;
using UnityEngine;

public class CompleteAmulet : Game
{
	/**
	 * SQUID ARM
	 */
	class SquidArm : AnimatedElement
	{
		public WMPoint start;
		public WMPoint end;
		/// <summary>
		/// Set by the game when the piece is dropped on its target; while true, update() leaves the
		/// position alone.
		/// </summary>
		public bool placed;
		/// <summary>
		/// Countdown in seconds that onUpdate decrements while the piece is placed at difficulty
		/// 0.5 or higher; it is set to 2 in onInit and by moveArmsAway.
		/// </summary>
		public float placedTime;

		private SineMod _sineModX;
		private SineMod _sineModY;

		/// <summary>
		/// id picks the angular slot and the clip, c is the total used to divide the circle, _d is
		/// the difficulty passed to the wave setup, and e becomes the target.
		/// </summary>
		public SquidArm(int id, int c, float _d, WMPoint e) : base(new object[]{"id","SquidArm","asset","041_CompleteAmulet"})
		{
			_sineModX = new SineMod();
			_sineModY = new SineMod();
			
			restartArms(_d);

			// Pieces sit on an ellipse 4 wide and 1.6 high (4 × 0.4), and odd ids get an extra
			// random x offset in [-2.5, 2.5]. With c = 4 and id 1 the angle is π/2, so x is about
			// 0 plus the offset and y = -1.6.
			float randomCtr = WMUtils.getRandom(-2.5f, 2.5f);			
			if(id % 2 == 1) {
				pos.x = (float) (4 * Math.Cos(Math.PI * 2 * id / c) + randomCtr);
			} else {
				pos.x = (float) (4 * Math.Cos(Math.PI * 2 * id / c));
			}
			pos.y = -(float) (4 * Math.Sin(Math.PI * 2 * id / c) * 0.4000000059604645);

			// Clip names are 1-based, so id 0 plays "Play Arm 1".
			animate("Play Arm "+ (id +1));

			// start is a separate point set to the spawn coordinates after the offset. A failed
			// drop and moveArmsAway both snap the piece back to it.
			start = new WMPoint(0,0,0);
			start.toPoint(pos);
			end = e;

			sortingLayerName = "Midground 1";
		}

		public override void update(float dt)
		{
			if(!placed)
			{
				pos.x = _sineModX.applyWave(pos.x, dt);
				pos.y = _sineModY.applyWave(pos.y, dt);
			}
			base.update(dt);
		}
		
		public void stopArms()
		{
			_sineModX.stop();
			_sineModY.stop();
		}

		/// <summary>
		/// Both axes get wave parameters that grow with _d, plus a small random part. At _d = 1,
		/// for example, the first x argument is 0.04 plus up to 0.005, and the first y argument is
		/// 0.02 plus up to 0.01.
		/// </summary>
		public void restartArms(float _d)
		{
			_sineModX.doWave(0.05f * WMUtils.getRandom(0f, 0.1f) + (float) (_d * 0.04), (float) (Math.PI * 0.5f + Math.PI * _d), (float) (Math.PI * 0.5f * WMUtils.getRandom(0f, 0.1f)));
			_sineModY.doWave(0.01f * (float) World.random.NextDouble() + (float) (_d * 0.02), (float) (Math.PI + Math.PI * _d), (float) (Math.PI * 0.5 * World.random.NextDouble()));
		}

		/// <summary>
		/// Pops a placed piece back out: clears placed, restarts the 2 s countdown, returns it to
		/// start and restarts the drift. The caller must raise _arms to match.
		/// </summary>
		public void moveArmsAway(float _diff)
		{
			placed = false;
			placedTime = 2f;
			pos.toPoint(start);
			restartArms(_diff);
		}

		public override void dispose()
		{
			// end is the WMPoint handed in by onInit, so this piece disposes it along with its own
			// start.
			end.dispose();
			start.dispose();
			
			base.dispose();
			end = null;
			start = null;

			_sineModX = null;
			_sineModY = null;
		}
	}

	private SquidArm[] _arm;

	private Vector3 _pointer;
	private WMRect _hitRect;
	private Element _bg;
	private Element dottedCircle;

	/// <summary>
	/// Starts as the piece count, which sizes _arm in onInit, and is then reused as the number of
	/// pieces still to place.
	/// </summary>
	private int _arms = 4;
	private int animCount = -1;
	/// <summary>
	/// Index of the piece being dragged, or -1 when none is held.
	/// </summary>
	private int _grabbed = -1;
	private int loseLoop;
    /// <summary>
    /// Number of pop-outs so far, capped at Mathf.Ceil(_difficulty). That cap is 1 for both
    /// difficulty 0.5 and 1.0.
    /// </summary>
    private int popTimes;
	public CompleteAmulet() : base()
	{
		popTimes = 0;
	}

	public override void dispose()
	{
		base.dispose();
		_arm = null;
		_hitRect = null;
	}
	
	public override void onInit()
	{
		base.onInit();
		
		_bg = this.addElement<Element>(new Element(new object[]{
			"asset", "MG_041_Play",
			"scaleX", 0.667f,
			"scaleY", 0.375f,
			"z", 1
		}));
		_bg.sortingLayerName = "Background";

		dottedCircle = this.addElement<Element>(new Element(new object[]{
			"asset", "amulet_dottedLine",
			"x", -0.28f,
			"y", -0.3f
			}));
		dottedCircle.sortingLayerName = "Midground 5";
		
		
		animation = new AnimatedElement(new object[]{
			"asset", "041_CompleteAmulet",
			"y", ConstantsApp.VIEW_H
		});
		animation.sortingLayerName = "Midground 1";
		// The result animation is created now but kept four view widths to the right until
		// onFinish moves it to x = 0.
		animation.pos.x = ConstantsApp.VIEW_W * 4f;
		_arm = new SquidArm[_arms];
		// Targets indexed like the pieces; the drag clamps in onEvent assume this order.
		WMPoint[] pts = {
			new WMPoint(1.09f,0.62f,0f),
			new WMPoint(0f, -1.29f, 0f),
			new WMPoint(-1.46f,-0.38f,0f),
			new WMPoint(-0.5f,1.41f,0f)
		};
		
		for (int i = 0; i < _arms; i++)
		{
			_arm[i] = this.addElement<SquidArm>(new SquidArm(i, _arms, _difficulty, pts[i]));
			// The constructor leaves placedTime at 0, and with 0 a piece would pop out on the
			// first frame after it is placed.
			_arm[i].placedTime = 2f;
		}
		
		_hitRect = new WMRect(0f,0f,0f,0f);
		
	}

	
	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[] {
			"game #041",
			"items left:"+ _arms
		}); 
		
		switch(_stateGame) {
			case Game.StateGame.Play:
				for (int i = 0; i < _arm.Length; i++)
				{
					// At difficulty ≥ 0.5, a piece that has stayed placed for 2 seconds pops back
					// out. This shares the popTimes cap with the release-time pop-outs in onEvent.
					if(_difficulty >= 0.5f && _arm[i].placed){
						_arm[i].placedTime -= dt;
						if(_arm[i].placedTime <= 0 && popTimes < Mathf.Ceil(_difficulty))
						{
							_arm[i].moveArmsAway(_difficulty);
							_arms++;
                            popTimes++;
						}
					}

					/** 
					* if the item is already placed
					* then it shouldn't be updated
					**/
					if(_grabbed == i || _arm[i].placed){
						// The held piece is frozen too, so its drift does not fight the pointer.
						_arm[i].stopArms();
					}else{
						_arm[i].update(dt);
					}
				}
				break;

			case Game.StateGame.Finished:
				break;
		}

		base.onUpdate(dt);
	}
	
	public override bool onFinish(bool won)
	{
		for (int i = 0; i < _arm.Length; i++)
		{
			_arm[i].renderable.visible = false;
		}
		
		dottedCircle.doDelete = true;
		_bg.doDelete = true;

		animation.pos.x = 0;
		// A scale of 1.5 is set for a 16:9 ratio (1.7777778) and scales linearly with
		// ConstantsApp.ratio, so a ratio of 1.5 gives about 1.27.
		animation.renderable.scaleY = animation.renderable.scaleX = 1.5f * (ConstantsApp.ratio / 1.7777778f);
		
		_play(won ? "Win Group1" : "Lose", 0, 0f);
		if(won)
		{
			_bg = this.addElement<Element>(new Element(new object[]{
				"asset", "flair_green",
				"scaleX", 1.36f,
				"scaleY", 0.77f,
				"z", 1
			}));
			_bg.sortingLayerName = "Background";
		}else
		{
			_bg = this.addElement<Element>(new Element(new object[]{
				"asset", "MG_041_Lose",
				"scaleX", 0.667f,
				"scaleY", 0.375f,
				"z", 1
			}));
			_bg.sortingLayerName = "Background";

			animation.speed = 0.75f;
			animation.pos.x = -0.75f;
			animation.pos.y = 2.50f;	
		}
		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 0.5f, true, false, false, 1);

		_onGameCompleted(won);
		return won;
	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Ignores non-mouse input and all input once the game is finished.
		if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || isFinished()) return;
	
		_pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
		// Release while holding a piece: a drop inside a 2 × 2 box centred on that piece's end
		// places it; otherwise the piece returns to start and resumes drifting.
		if(pPhase.Equals(INPUT_PHASE.UP) && _grabbed > -1)
		{
			_hitRect.width = 2f;
			_hitRect.height = 2f;
			
			_hitRect.x = _arm[_grabbed].end.x - _hitRect.width * 0.5f;
			_hitRect.y = _arm[_grabbed].end.y - _hitRect.height * 0.5f;
			
			if(_hitRect.contains(_pointer.x, _pointer.y))
			{
				_arm[_grabbed].placed = true;
				_arm[_grabbed].pos.toPoint(_arm[_grabbed].end);

				RalnoTec.instance.sound.playClip("sbmg_amulet_pieceslocksinplacev1", 1, true, false, false, 1f);

                if (--_arms <= 0)
				{
					RalnoTec.instance.setBool("bool_game_win", true);
					Finish();
				}
				else
				{
					// At difficulty ≥ 0.5 a placement can pop a neighbouring placed piece: placing
					// 2 frees 0, 0 frees 1, 1 frees 3, and 3 frees 2. Only the matching branch
					// runs, under the shared popTimes cap.
					if(_grabbed == 2 && _arm[0].placed && _difficulty >= 0.5f && popTimes < Mathf.Ceil(_difficulty))
					{
						_arm[0].moveArmsAway(_difficulty);
						_arms++;
                        popTimes++;
					}
					else if(_grabbed == 0 && _arm[1].placed && _difficulty >= 0.5f && popTimes < Mathf.Ceil(_difficulty)
					){
						_arm[1].moveArmsAway(_difficulty);
						_arms++;
                        popTimes++;
					}
					else if(_grabbed == 1 && _arm[3].placed && _difficulty >= 0.5f  && popTimes < Mathf.Ceil(_difficulty))
					{
						_arm[3].moveArmsAway(_difficulty);
						_arms++;
                        popTimes++;
					}
					else if(_grabbed == 3 && _arm[2].placed && _difficulty >= 0.5f  && popTimes < Mathf.Ceil(_difficulty))
					{
						_arm[2].moveArmsAway(_difficulty);
						_arms++;
                        popTimes++;
					}
				}
					
			}
			else
			{
				_arm[_grabbed].pos.toPoint(_arm[_grabbed].start);
				_arm[_grabbed].restartArms(_difficulty);
			}
			
			// Cleared in both outcomes so the next press can grab again.
			_grabbed = -1;
			
		}else
		{
			if(pPhase.Equals(INPUT_PHASE.DOWN))
			{
				// Press: takes the first unplaced piece whose 4 × 4 box around its current
				// position holds the pointer. Placed pieces under the pointer are skipped, so one
				// behind them can still be grabbed.
				for (int i = 0; i < _arm.Length; i++)
				{
					_hitRect.width = 4f;
					_hitRect.height = 4f;
					
					_hitRect.x = _arm[i].pos.x - _hitRect.width * 0.5f;
					_hitRect.y = _arm[i].pos.y - _hitRect.height * 0.5f;
										
					if(_hitRect.containsVector3(_pointer))
					{
						if( _arm[i].placed == false)
						{
							_grabbed = i;
							RalnoTec.instance.sound.playClip("sbmg_amulet_pieceslidesv1", 1, true, false, false, 1);
							break;
						}	
					}
				}
			}
			
			// This also runs on the press itself, so the grabbed piece jumps to the pointer at
			// once.
			if(pPointer.down)
			{
				if(_grabbed > -1)
				{
					// Each piece stays on its own side: piece 0 at x ≥ 1, piece 1 at y ≤ 3, piece
					// 2 at x ≤ -1 and piece 3 at y ≥ -1.6. Dragging piece 0 to x = -2 leaves it at
					// x = 1.
					switch(_grabbed)
					{
						case 0:
							_pointer.x = Math.Max(_pointer.x, 1f);
							break;
						case 1:
							_pointer.y = Math.Min(_pointer.y, 3f);
							break;
						case 2:
							_pointer.x = Math.Min(_pointer.x, -1f);
							break;
						case 3:
							_pointer.y = Math.Max(_pointer.y, -1.6f);
							break;
					}
					
					_arm[_grabbed].pos.to(_pointer.x, _pointer.y, 0f);					
				}
			}
		}
	}
	
	public override void onAnimationEvent()
	{
		switch(_clip)
		{
		case "Win Group1":
			// Win clip: the first completion plays one voice line, and the second plays two clips
			// that share the same random number i.
			if(loseLoop == 0)
			{
				RalnoTec.instance.sound.playClip("KR_030_EN", 1, true, false, false, 1);
			}else if(loseLoop == 1)
			{
				int i = WMUtils.getRandom(1, 3);
				RalnoTec.instance.sound.playClip("SB_129_hahaha_"+i+"_EN", 1, true, false, false, 1);
				RalnoTec.instance.sound.playClip("PA_085_hahaha_"+i+"_EN", 1, true, false, false, 1);
			}
			// Post-increment, so endAnimComplete is set on the third completion, when loseLoop is
			// 2 before the increment.
			if(loseLoop++ > 1) { 
				endAnimComplete = true;
			}
			break;
		
		case "Lose":
			// animCount starts at -1, so the first completion is step 0. Steps 0–2 play the clink
			// at pitch 1, 1.2 and 1.4, step 5 ends the animation, and the counter wraps after 5.
			if(++animCount > 5) { animCount = 0; }
			switch (animCount) {
				case 0:
					RalnoTec.instance.sound.playClip("clink_1", 0.7f, true, false, false, 1);
					break;
				case 1:
					RalnoTec.instance.sound.playClip("clink_1", 0.7f, true, false, false, 1.2f);
					break;
				case 2:
					RalnoTec.instance.sound.playClip("clink_1", 0.7f, true, false, false, 1.4f);
					break;
				case 3:
					RalnoTec.instance.sound.playClip("pah", 1, true, false, false, 1);
					RalnoTec.instance.sound.playClip("spongebob_wumboware_glassbreaking", 0.6f, true, false, false, 1);
					break;
				case 4:
					RalnoTec.instance.sound.playClip("sand", 1, true, false, false, 1);
					break;
				case 5:
					endAnimComplete = true;
					break;
			}
			break;
		}
    }
}

/*
 * Runs a steering minigame: a field of cones laid out at start scrolls upward with two tiling road
 * backdrops, device tilt moves the boat sideways, and touching any cone ends the round as a loss.
 * onInit builds the elements and the cone pattern and starts the engine loop plus an opening line
 * whose completion arms the repeating random exclamations in onUpdate. onFinish swaps the scene
 * for a win or lose backdrop and animation. The lose path then chains through onAnimationEvent, a
 * tween timer and sound completions (SBTalks, SBTalksAgain, SBIdle). The "bool_game_win" flag is
 * set true up front and only a collision clears it.
 */
using System;

public class DriveBoat : Game {
	private Element _road1;
	private Element _road2;
	private Element _skids;
	private bool _crashed;
	private bool _sbWoah;
	private bool playSFX = true;
	private int loseLoop;
	private int _cones;
	private int _previousLine;
	private Element _boat;
	private Element[] _marks;
	private AnimatedElement _puffWin;
	private float _speed;
	private float _bgHeight;
	private float _woahTimer;

	private string _sbWoahClip;
	
	public DriveBoat () {
		// A lower _speed steers faster, since onUpdate scales tilt by 1/_speed. Difficulty 0 gives
		// 0.5, a factor of 4.5 with the 2.25 gain; difficulty 1 gives 0.22, about 10.2.
		_speed = 0.5f - (_difficulty * 0.28f);

		// Cone count is 200 at difficulty 0. Otherwise it is 150 plus the truncated difficulty
		// share, e.g. 0.5 gives 150 + 62 = 212 and 1 gives 275.
		if(_difficulty == 0f) {
			_cones = 200;
		} else {
			_cones = 150 + (int)((_difficulty) * 125f);
		}
	
	
		// Gives onFinish's stopClip and the isPlaying check in onUpdate a name before any line has
		// been picked.
		_sbWoahClip = "SB_060_4_EN";
		_previousLine = 1;
		
	}
	override public void onInit() {
		_road1 = this.addElement<Element>(new Element(
			"asset", "MG_029_play",
			"scaleX", 0.667f,
			"scaleY", 0.375f
		)) as Element;
		_road1.sortingLayerName = "Background";
		// Vertical tile size of the road art. road2 starts one tile above road1 so the pair covers
		// the seam, and onUpdate wraps each one by two tiles.
		_bgHeight = 20f * _road1.renderable.scaleY;
			
		_road2 = this.addElement<Element>(new Element(
			"asset", "MG_029_play",
			"scaleX", 0.667f,
			"scaleY", 0.375f
		)) as Element;
		_road2.sortingLayerName = "Background";
		_road2.pos.y = _bgHeight;

		_boat = this.addElement<Element>(new Element(
			"asset", "bob_puff_boat",
			"scale", 0.5f,
			"x", 0f
		)) as Element;
		_boat.sortingLayerName = "Midground 1";
		
		// animation is not passed to addElement here; it stays hidden until onFinish shows it for
		// the win or lose clip.
		animation = new AnimatedElement(new object[] {
			"asset", "029_DriveBoat",
			"scale", 0.5f,
			"x", 1.5f,
			"y", 1f
		});
		animation.sortingLayerName = "Midground 1";
		animation.renderable.visible = false;

		_puffWin = this.addElement<AnimatedElement>(new AnimatedElement(
			"asset", "029_DriveBoat",
			"scale", 0.5f,
			"x", 1.5f,
			"y", 1f
		)) as AnimatedElement;
		_puffWin.sortingLayerName = "Midground 2";
		_puffWin.renderable.visible = false;



		_marks = new Element[_cones];
		
		// The sign of lDir only picks the direction of the sine phase; cones are laid out once and
		// never moved sideways afterward.
		float lDir = WMUtils.getRandom(-1f, 1f);
		float lNudge = 0;
		bool lOpen = true;
		
		for (int i = 0; i < _marks.Length; i++) {
			_marks[i] = this.addElement<Element>(new Element(
				"asset", "road_cone_small",
				"scale", 0.5f
			)) as Element;
			_marks[i].sortingLayerName = "Midground 2";
			
			// Cones alternate right for even i and left for odd i. While the opening stays wide
			// they sit at ±2.5; the first cone past i=4 whose sine falls within ±0.2 closes it for
			// good, and later cones sit at ±2.1 shifted by the sine. At difficulty 0 the angle
			// grows by 5π/200 per cone, so cones 0–37 stay wide and cone 38 (sin≈0.16) starts the
			// weave.
			lNudge = (float)Math.Sin((5f + (_difficulty*17f)) * (lDir > 0 ? 1 : -1) * Math.PI * i / _cones);
			if (lOpen && (i < 5 || lNudge > 0.2f || lNudge < -0.2f)) {
				_marks[i].pos.x = (2.5f) * (i%2 == 0 ? 1 : -1);
			} else {
				lOpen = false;
				_marks[i].pos.x = (lNudge) + (2.1f) * (i%2 == 0 ? 1 : -1);
			}
			
			// Cones start below the boat and 0.4 apart: cone 0 sits at y -1 and cone 199 at -80.6.
			_marks[i].pos.y = 0.4f * -i - 1;
		}

		RalnoTec.instance.sound.playClip("car_engine_loop_4_cylinder_06_fast_b", 0.3f, false, true, false, 1f);
		RalnoTec.instance.sound.playClip("SB_059_EN", 1f, true, false, false, 1f).onComplete(_startWoahs);
		// Starts as a win; only a cone hit in onUpdate sets this false.
		RalnoTec.instance.setBool("bool_game_win", true);
		
		base.onInit();
	}
	
	override public void dispose() {
		_road1 = null;
		_road2 = null;
		_puffWin = null;
		base.dispose();
	}

	override public void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info", new string[] {"game #029", "game speed: "+UnityEngine.Time.timeScale});

		switch(_stateGame) {
			case StateGame.Play:
				if(!_crashed) {
					// playSFX flips to false after the first Play frame, so the squeal plays once
					// per round.
					if(playSFX) {
						RalnoTec.instance.sound.playClip("spongebob_wumboware_tiressquealing", 1f, true, false, false, 1f);
						playSFX = !playSFX;
					}
					if(_sbWoah) {
						_woahTimer -= dt;

						// A new line waits both for the 2–3 second gap and for the current clip to
						// end.
						if(_woahTimer <= 0 && ! RalnoTec.instance.sound.isPlaying(_sbWoahClip)) {
							int rand = WMUtils.getRandom(1, 4);
							// Avoids repeating the last line: a repeat advances by one and wraps 4
							// to 1, so previous 2 with a roll of 2 gives 3.
							if(rand == _previousLine) {
								rand ++;
								if(rand > 4) {
									rand = 1;
								}
							}
							_previousLine = rand;
							_sbWoahClip = "SB_060_"+rand+"_EN";
							RalnoTec.instance.sound.playClip(_sbWoahClip, 1f, true, false, false, 1f);

							_woahTimer = WMUtils.getRandom(2f, 3f);

						}
					}
					
					for (int i = 0; i < _marks.Length; i++) {
						// Scroll rate per second is 5.25 + 2.25·difficulty world units, scaled by
						// timeScale. The cones and both road tiles share this rate, so they stay
						// aligned.
						_marks[i].pos.y += dt * UnityEngine.Time.timeScale * (5.25f + (_difficulty*2.25f));

						// A hit is any cone within 0.7 sideways and 1.2 vertically of y 0. The
						// break stops further checks once the round is finished.
						if(System.Math.Abs(_marks[i].pos.x - _boat.pos.x) <= 0.7f && System.Math.Abs(_marks[i].pos.y) <= 1.2f) {
							RalnoTec.instance.setBool("bool_game_win", false);
							Finish();
							break;
						}
					}

					// Skips scrolling and steering on the frame in which a collision finished the
					// game.
					if(!isFinished()) {

						_road1.pos.y += dt * UnityEngine.Time.timeScale * (5.25f + (_difficulty*2.25f));
						_road2.pos.y += dt * UnityEngine.Time.timeScale * (5.25f + (_difficulty*2.25f));
						// Once a tile passes the top edge by half its height, it jumps back two
						// tiles and lands behind the other.
						if(_road1.pos.y > ConstantsApp.VIEW_H + _bgHeight * 0.5f) {
							_road1.pos.y -= _bgHeight * 2;
						}
						if(_road2.pos.y > ConstantsApp.VIEW_H + _bgHeight * 0.5f) {
							_road2.pos.y -= _bgHeight * 2;
						}
		
						// Steering integrates the accelerometer's x tilt; the boat's x is not
						// clamped here.
						_boat.pos.x += dt * UnityEngine.Input.acceleration.x * (1f/_speed) * 2.25f * UnityEngine.Time.timeScale;

					}
					
				}
			break;

		
			case StateGame.Finished:
			break;
		}
	
		base.onUpdate(dt);
	}

	public override bool onFinish (bool won) {
		// Hides the play scene and reuses _road1 for the result backdrop.
		_road1.doDelete = true;
		_road2.doDelete = true;

		_boat.renderable.visible = false;
		RalnoTec.instance.sound.stopClip(_sbWoahClip);

		for (int i = 0; i < _marks.Length; i++) {
			_marks[i].renderable.visible = false;
		}
		
		RalnoTec.instance.sound.stopClip("car_engine_loop_4_cylinder_06_fast_b");
		
		_road1 = this.addElement<Element>(new Element(
			"asset", "MG_029_win_lose",
			"scaleX", 0.667f,
			"scaleY", 0.375f
		)) as Element;
		_road1.sortingLayerName = "Background";
		
		
		animation.renderable.visible = true;
		animation.render();
		// The lose clip sits higher (y 3) than the win clip (y 1).
		animation.pos.y = won ? 1f : 3;
		
		if(!won) {
			// The lose clip starts frozen, and InflatePuff restarts it after 0.2 seconds.
			World.tween.timer(0.2f, 0f).onComplete(InflatePuff);		
			
			animation.speed = 0f;
			_play("lose");
		} else {
			// A win shows two layered clips: SpongeBob's front on Midground 1 and the puff on
			// Midground 2.
			_play("win_SB_Front");

			_puffWin.renderable.visible = true;
			_puffWin.render();
			_puffWin.animate("win_PUFF_Back");
			RalnoTec.instance.sound.playClip("SB_061_EN", 1f, true, false, false, 1f);			
		}
		
		RalnoTec.instance.sound.playClip(won ? "spongebob_wumboware_enginerev" : "spongebob_wumboware_crash", 1f, true, false, false, 1f);
		
		
		_onGameCompleted(won);

		return won;
	}

	private void InflatePuff(params object[] pParams) {
		animation.speed = 1f;
	}


	private void SBTalks(params object[] pParams) {
		_play("lose_loop SB Flap 1");
		RalnoTec.instance.sound.playClip("SB_062_1_EN", 1f, true, false, false, 1f).onComplete(SBTalksAgain);
	}
	private void SBTalksAgain(params object[] pParams) {
		// Starts the new flap state at the current normalized time so the mouth motion stays
		// continuous.
		float norm = animation.currentAnimatorStateInfo.normalizedTime;
		_play("lose_loop SB Flap 2", 0, norm);
		RalnoTec.instance.sound.playClip("SB_062_2_EN", 1f, true, false, false, 1f).onComplete(SBIdle);
	}
	private void SBIdle(params object[] pParams) {
		float norm = animation.currentAnimatorStateInfo.normalizedTime;
		_play("lose_loop SB Look", 0, norm);
	}
	
	
	/// <summary>
	/// Armed when the opening line ends; a 1 second timer delays the first exclamation.
	/// </summary>
	void _startWoahs(params object[] pParams) {
		_sbWoah = true;
		_woahTimer = 1;
	}


	
	override public void onAnimationEvent(){
		switch(_clip) {
			
			case "win_SB_Front":
				// loseLoop is shared with the lose-look case, and the post-increment means the
				// third event ends the result animation.
				if(loseLoop++ > 1) {
					endAnimComplete = true;
				}
			break;
			
			case "lose_loop":
			break;
			
			case "lose_loop SB Look":
				if(loseLoop++ > 1) {
					endAnimComplete = true;
				}
			break;
			
			case "lose":
				// Lose chain: lose_loop plays, then after 0.5 s SBTalks plays flap 1 with a line.
				// Each line's completion starts the next flap, ending on the look loop.
				_play("lose_loop");
				World.tween.timer(0.5f, 0f).onComplete(SBTalks);		
			break;
		}
	}
}

/*
 * A lane-dodging game. The yacht (animation) sits in one of three lanes, and up or down swipes
 * move it between them. Debris flies left in each lane, but only the current lane launches new
 * items, on a short timer. Any flying item touching _sandyRect sets the win flag false and
 * finishes, while the flag otherwise stays true from onInit. onFinish halts the debris and sends
 * the yacht off to the right. _changeScene then swaps the background and starts the win or lose
 * clips, which onAnimationEvent chains until endAnimComplete is set.
 */
using UnityEngine;

public class YankYacht : Game {
	private class Debris : AnimatedElement {
		public WMRect hitRect;
		
		public bool active;
		
		public float moveSpeed;
		
		public float dimension;
		
		public bool moveDebris = true;
		
		public float maxOffscreen;
		
		public string hitSound;
		
		/// <summary>
		/// An item is created VIEW_W plus 4 to 8 units to the right. Its row fixes y = −3.4 +
		/// 3.2·row (−3.4, −0.2, 3.0), its clip and its hit sound. dimension is the hit width plus
		/// 1. An item is recycled once x is below −maxOffscreen and is then parked at x = VIEW_W +
		/// dimension.
		/// </summary>
		public Debris(int row, int itemNum, float rectDimension, float mS) : base(new object[] {
			"id",
			"Debris",
			"asset",
			"039_Items"
		}) {
			pos.x = ConstantsApp.VIEW_W + WMUtils.getRandom(4f, 8f);
			pos.y = -3.4f + row * 3.2f;
			dimension = rectDimension + 1f;
			moveSpeed = mS;
			maxOffscreen = ConstantsApp.VIEW_W + dimension;
			// The hit box is 1.2 tall, lifted 0.6 above pos.y, and as wide as rectDimension. Its
			// centerX is re-synced every update because only pos moves.
			hitRect = new WMRect(pos.x, pos.y + 0.6f, rectDimension, 1.2f);
			hitRect.centerX = pos.x;
			switch (row) {
			case 0:
				animate("item_top_" + itemNum);
				hitSound = (itemNum == 1) ? "sbmg_ungah_jumpv1" : "stamp_hit";
				break;
			case 1:
				animate("item_middle_" + itemNum);
				hitSound = (itemNum == 1) ? "sbmg_findplankton_moveslocv1" : "tomato_splat_05";
				break;
			case 2:
				animate("item_bottom_" + itemNum);
				hitSound = (itemNum == 1) ? "clink_1" : "knock";
				break;
			default:
				break;
			}
			return;
		}
		public override void dispose() {
			hitRect = null;
			base.dispose();
			return;
		}
		public override void update(float dt) {
			hitRect.centerX = pos.x;
			base.update(dt);
			return;
		}
		public void launchObject() {
			velocity.x = moveSpeed;
			active = true;
			return;
		}
		/// <summary>
		/// Stops the item and parks it just past the right edge, ready for launchObject.
		/// </summary>
		public void resetObject() {
			active = false;
			velocity.x = 0f;
			pos.x = ConstantsApp.VIEW_W + dimension;
			return;
		}
	}
	/// <summary>
	/// One per lane, holding two debris items used in turn through debrisNum (0, 1, 0, ...). active
	/// marks that the lane has launched, which blocks further launches; in the shown code only a
	/// lane change clears it.
	/// </summary>
	private struct Lane {
		public YankYacht.Debris[] items;
		
		public bool active;
		
		public float launchTimer;
		
		public int debrisNum;
	}
	private int _currentLane;
	
	private int loseLoop;
	
	private float _flipTimer;
	
	private bool _down;
	
	private bool _flipBg;
	
	private AnimatedElement _effect;
	
	private Element _bg1;
	
	private Element _bg2;
	
	private YankYacht.Lane[] _lanes;
	
	private WMRect _sandyRect;
	
	private WMTweener _tweener;
	
	private bool _scrollBg = true;
	
	public YankYacht() : base() {
		_tweener = new WMTweener();
		_flipTimer = 0.1f;
		_lanes = new YankYacht.Lane[3];
		// Picks a random starting lane; lane n puts the yacht at y = −3 + 2.5·n (−3, −0.5, 2).
		_currentLane = WMUtils.getRandom(0, 2);
		return;
	}
	public override void dispose() {
		_tweener.dispose();
		_bg1 = null;
		_bg2 = null;
		_effect = null;
		for (var laneIndex = 0; laneIndex < _lanes.Length; laneIndex++) {
			for (var itemIndex = 0; itemIndex < _lanes[laneIndex].items.Length; itemIndex++) {
				_lanes[laneIndex].items[itemIndex] = null;
			}
		}
		_lanes = null;
		base.dispose();
		return;
	}
	public override void onInit() {
		base.onInit();
		// Win is the default; only a collision in onUpdate sets the flag false.
		RalnoTec.instance.setBool("bool_game_win", true);
		_bg1 = this.addElement<Element>(new Element(new object[] {
			"asset",
			"039_BG_play"
		}));
		_bg1.renderable.scaleX *= 0.66748047f;
		_bg1.renderable.scaleY *= 0.375f;
		_bg1.sortingLayerName = "Background";
		_bg2 = this.addElement<Element>(new Element(new object[] {
			"asset",
			"039_BG_play"
		}));
		_bg2.renderable.scaleX *= 0.66748047f;
		_bg2.renderable.scaleY *= 0.375f;
		_bg2.sortingLayerName = "Background";
		// The second copy sits one tile width (13.67) to the right so the two tile while
		// scrolling.
		_bg2.pos.x += 13.67f;
		animation = new AnimatedElement(new object[] {
			"asset",
			"039_Sandy_Yacht",
			"scaleX",
			-0.4f,
			"scaleY",
			0.4f,
			"x",
			-(ConstantsApp.VIEW_W) + 3f,
			"y",
			-3f + _currentLane * 2.5f
		});
		animation.sortingLayerName = "Midground 3";
		_play("Play_idle_1");
		_effect = this.addElement<AnimatedElement>(new AnimatedElement(new object[] {
			"asset",
			"Mini_Effects",
			"x",
			20f,
			"y",
			ConstantsApp.VIEW_H / 2,
			"scale",
			1.5f
		}));
		_effect.sortingLayerName = "Default";
		_effect.animate("Burst");
		_effect.speed = 2f;
		// A 2×2 box whose right edge is at the yacht's x. onUpdate keeps its centre 2 above the
		// yacht's y as the yacht moves between lanes.
		_sandyRect = new WMRect(animation.pos.x - 1f, animation.pos.y - 1f, 2f, 2f);
		_sandyRect.right = animation.pos.x;
		_sandyRect.centerY = animation.pos.y + _sandyRect.height;
		_lanes[0].items = new YankYacht.Debris[2];
		_lanes[1].items = new YankYacht.Debris[2];
		_lanes[2].items = new YankYacht.Debris[2];
		// Speed is −7 − 5·difficulty: −7 at 0 and −12 at 1. The negative value moves debris left.
		_lanes[0].items[0] = this.addElement<YankYacht.Debris>(new YankYacht.Debris(0, 1, 1f, -7f - _difficulty * 5));
		_lanes[0].items[1] = this.addElement<YankYacht.Debris>(new YankYacht.Debris(0, 2, 3f, -7f - _difficulty * 5));
		_lanes[0].active = false;
		_lanes[0].launchTimer = 0.2f;
		_lanes[0].debrisNum = 0;
		_lanes[1].items[0] = this.addElement<YankYacht.Debris>(new YankYacht.Debris(1, 1, 1f, -7f - _difficulty * 5));
		_lanes[1].items[1] = this.addElement<YankYacht.Debris>(new YankYacht.Debris(1, 2, 1f, -7f - _difficulty * 5));
		_lanes[1].active = false;
		_lanes[1].launchTimer = 0.2f;
		_lanes[1].debrisNum = 0;
		_lanes[2].items[0] = this.addElement<YankYacht.Debris>(new YankYacht.Debris(2, 1, 2f, -7f - _difficulty * 5));
		_lanes[2].items[1] = this.addElement<YankYacht.Debris>(new YankYacht.Debris(2, 2, 1.5f, -7f - _difficulty * 5));
		_lanes[2].active = false;
		_lanes[2].launchTimer = 0.2f;
		_lanes[2].debrisNum = 0;
		return;
	}
	public override void onUpdate(float dt) {
		switch (_stateGame) {
		case Game.StateGame.Play:
		case Game.StateGame.Finished:
			_tweener.update(dt);
			_sandyRect.centerY = animation.pos.y + _sandyRect.height;
			if (_scrollBg) {
				// The backgrounds scroll at 15 times scaled dt. Each one wraps forward by two tile
				// widths (27.34) once it passes −VIEW_W minus half a tile (6.835).
				_bg1.pos.x -= dt * Time.timeScale * 15f;
				_bg2.pos.x -= dt * Time.timeScale * 15f;
				if (_bg1.pos.x < -(ConstantsApp.VIEW_W) - 6.835f) {
					_bg1.pos.x += 27.34f;
				}
				if (_bg2.pos.x < -(ConstantsApp.VIEW_W) - 6.835f) {
					_bg2.pos.x += 27.34f;
				}
				for (var it = 0; it < _lanes.Length; it++) {
					for (var lo = 0; lo < _lanes[it].items.Length; lo++) {
						// Inactive items still integrate velocity, but resetObject zeroes it, so
						// they stay parked.
						_lanes[it].items[lo].updatePosFromVelocity(dt);
						if (_lanes[it].items[lo].moveDebris && _lanes[it].items[lo].active) {
							if (_lanes[it].items[lo].pos.x < -(_lanes[it].items[lo].maxOffscreen)) {
								_lanes[it].items[lo].resetObject();
							}
							else if (_lanes[it].items[lo].pos.x < 0 && _lanes[it].active) {
								_lanes[_currentLane].launchTimer = 0.2f;
							}
							// A hit sets the lose flag and finishes. Returning skips the remaining
							// items and base.onUpdate for this frame.
							if (_lanes[it].items[lo].hitRect.intersects(_sandyRect)) {
								_effect.pos.to(animation.pos.x + 0.5f, animation.pos.y, 0f);
								_effect.animate("Burst", 0, 0f);
								RalnoTec.instance.sound.playClip(_lanes[it].items[lo].hitSound, 1f, true, false, false, 1f);
								RalnoTec.instance.setBool("bool_game_win", false);
								Finish();
								return;
							}
						}
					}
				}
				_lanes[_currentLane].launchTimer -= dt;
				// An item launches only when the timer has run out, the game isn't finished, the
				// lane's next item isn't in flight, and the lane hasn't launched since it was last
				// entered.
				if (_lanes[_currentLane].launchTimer < 0 && !isFinished() && !_lanes[_currentLane].items[_lanes[_currentLane].debrisNum].active && !_lanes[_currentLane].active) {
					_lanes[_currentLane].items[_lanes[_currentLane].debrisNum].launchObject();
					_lanes[_currentLane].active = true;
					_lanes[_currentLane].debrisNum += 1;
					if (_lanes[_currentLane].debrisNum > 1) {
						_lanes[_currentLane].debrisNum = 0;
					}
					_lanes[_currentLane].launchTimer = 0.2f;
				}
			}
			else if (!_scrollBg && _flipBg) {
				_flipTimer -= dt;
				if (_flipTimer <= 0f) {
					_bg1.renderable.scaleY *= -1;
					_flipTimer = 0.1f;
				}
			}
			break;
		default:
			break;
		}
		base.onUpdate(dt);
		return;
	}
	protected override void _onTransition(params object[] pParams) {
		for (var _i = 0; _i < _lanes.Length; _i++) {
			for (var _ii = 0; _ii < _lanes[_i].items.Length; _ii++) {
				// Moves all debris to x = −100 when the transition starts.
				_lanes[_i].items[_ii].pos.x = -100f;
			}
		}
		base._onTransition(pParams);
		return;
	}
	public override bool onFinish(bool won) {
		_tweener.stopAllTweens();
		_doTransition = true;
		// Setting moveDebris false stops recycling and hit tests in onUpdate. Items still in view
		// drift left at 18, and the others stop.
		for (var _i = 0; _i < _lanes.Length; _i++) {
			for (var _ii = 0; _ii < _lanes[_i].items.Length; _ii++) {
				_lanes[_i].items[_ii].moveDebris = false;
				_lanes[_i].items[_ii].velocity.x = (_lanes[_i].items[_ii].active && _lanes[_i].items[_ii].pos.x < _lanes[_i].items[_ii].maxOffscreen && _lanes[_i].items[_ii].pos.x > -(_lanes[_i].items[_ii].maxOffscreen)) ? -18 : 0;
			}
		}
		RalnoTec.instance.sound.playClip("sbmg_dunkhunk_gustofairv1", 1f, true, false, false, 1f);
		// The yacht tweens off to the right over 1.5 seconds, rising to y 2.5 on a win.
		// _changeScene runs when the tween completes, so base.onFinish is reached only there.
		if (won) {
			_play("Play_idle_1", 0, 0f);
			_tweener.tween(animation.pos, 1.5f, WMTweener.tweenDict(new object[] {
				"x",
				ConstantsApp.VIEW_W + 5f,
				"y",
				2.5f
			}), true, string.Empty, 0f, "def").onComplete(_changeScene, new object[] {
				won
			});
		}
		else {
			_play("Play_idle_3", 0, 0f);
			_tweener.tween(animation.pos, 1.5f, WMTweener.tweenDict(new object[] {
				"x",
				ConstantsApp.VIEW_W + 5f
			}), true, string.Empty, 0f, "def").onComplete(_changeScene, new object[] {
				won
			});
		}
		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 1f, true, false, false, 1f);
		return won;
	}
	private void _changeScene(params object[] pParams) {
		// Replaces both scrolling backgrounds with a single win or lose background. A win brings
		// the yacht back from the left to x = −3 and then calls _bringInYacht. A loss swaps the
		// character for the lose sprite and starts the background flip.
		var won = (bool)pParams[0];
		_scrollBg = false;
		_bg1.doDelete = true;
		_bg2.doDelete = true;
		_bg1 = this.addElement<Element>(new Element(new object[] {
			"asset",
			(won ? "039_BG_win" : "039_BG_lose"),
			"scaleX",
			0.7f,
			"scaleY",
			0.4f
		}));
		_bg1.sortingLayerName = "Background";
		if (won) {
			RalnoTec.instance.sound.playClip("sand_drag_loop", 0.6f, true, true, false, 1f);
			animation.pos.x = - ConstantsApp.VIEW_W - 5f;
			_play("Win_1");
			_tweener.tween(animation.pos, 1f, WMTweener.tweenDict(new object[] {
				"x",
				-3f,
				"y",
				1.6f
			}), true, string.Empty, 0f, "def").onComplete(_bringInYacht, new object[0]);
		}
		else {
			RalnoTec.instance.sound.playClip("wind01", 1f, true, false, false, 1f);
			_flipBg = true;
			animation.doDelete = true;
			animation = new AnimatedElement(new object[] {
				"asset",
				"039_Lose",
				"scale",
				0.8f
			});
			animation.sortingLayerName = "Midground 3";
			_play("lose_1", 0, 0f);
		}
		_onGameCompleted(won);
		base.onFinish(won);
		return;
	}
	private void _bringInYacht(params object[] pParams) {
		_tweener.tween(animation.pos, 0.3f, WMTweener.tweenDict(new object[] {
			"x",
			-1f
		}), true, string.Empty, 0f, "def");
		_play("Win_2");
		return;
	}
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (isFinished()) {
			return;
		}
		// A DOWN arms _down, and a later up or down swipe consumes it, so one press moves at most
		// one lane.
		if (pPhase.Equals(INPUT_PHASE.DOWN)) {
			_down = true;
		}
		else if (pPointer.swipe.Equals(POINTER_SWIPE.UP) && _down) {
			// The lane is clamped to 0–2. Clearing active on both the old and new lane lets the
			// new lane launch its next item.
			_lanes[_currentLane].active = false;
			_currentLane -= 1;
			if (_currentLane < 0) {
				_currentLane = 0;
			}
			_lanes[_currentLane].active = false;
			_tweener.tween(animation.pos, 0.1f, WMTweener.tweenDict(new object[] {
				"y",
				-3f + _currentLane * 2.5f
			}), true, "bump", 0f, "def");
			RalnoTec.instance.sound.playClip("whip_whoosh_01_medium_09", 1f, true, false, false, 1f);
			_down = false;
		}
		else if (pPointer.swipe.Equals(POINTER_SWIPE.DOWN) && _down) {
			_lanes[_currentLane].active = false;
			_currentLane += 1;
			if (_currentLane > 2) {
				_currentLane = 2;
			}
			_lanes[_currentLane].active = false;
			_tweener.tween(animation.pos, 0.1f, WMTweener.tweenDict(new object[] {
				"y",
				-3f + _currentLane * 2.5f
			}), true, "bump", 0f, "def");
			RalnoTec.instance.sound.playClip("whip_whoosh_01_medium_09", 1f, true, false, false, 1f);
			_down = false;
		}
		return;
	}
	public override void onAnimationEvent() {
		// Each clip's end event chains to the next, from lose_1 through lose_7, and Win_2 steps
		// through its sounds. The shared _animationEventCounter is incremented before it is
		// compared, so each branch fires on the event whose new count matches.
		switch (_clip) {
		case "lose_1":
			_play("lose_2");
			break;
		case "lose_2":
			_animationEventCounter += 1;
			if (this._animationEventCounter == 0) {
				RalnoTec.instance.sound.playClip("elmo_bounce_sfx_2", 1f, true, false, false, 1f);
			}
			else if (this._animationEventCounter == 1) {
				_play("lose_3");
			}
			break;
		case "lose_3":
			_play("lose_4");
			break;
		case "lose_4":
			_animationEventCounter += 1;
			if (this._animationEventCounter == 0) {
				RalnoTec.instance.sound.playClip("tomato_splat_05", 1f, true, false, false, 1f);
			}
			else if (this._animationEventCounter == 1) {
				_play("lose_5");
			}
			break;
		case "lose_5":
			_play("lose_6");
			break;
		case "lose_6":
			_animationEventCounter += 1;
			if (this._animationEventCounter == 0) {
				RalnoTec.instance.sound.playClip("my-leg", 1f, true, false, false, 1f);
			}
			else if (this._animationEventCounter == 1) {
				_play("lose_7");
			}
			break;
		case "lose_7":
			_animationEventCounter += 1;
			// The lose sequence completes on this clip's event once the counter passes 1.
			if (_animationEventCounter > 1) {
				RalnoTec.instance.sound.stopClip("wind01");
				endAnimComplete = true;
			}
			break;
		case "Win_2":
			_animationEventCounter += 1;
			if (this._animationEventCounter == 0) {
				RalnoTec.instance.sound.playClip("slidewhistledown_faster", 1f, true, false, false, 1f);
			}
			else if (this._animationEventCounter == 1) {
				RalnoTec.instance.sound.stopClip("sand_drag_loop");
			}
			else if (this._animationEventCounter == 2) {
				RalnoTec.instance.sound.playClip("big_crash_1", 0.8f, true, false, false, 1f);
			}
			else if (this._animationEventCounter == 3) {
				RalnoTec.instance.sound.playClip("hs_ding", 1f, true, false, false, 1f);
			}
			else if (this._animationEventCounter == 4) {
				RalnoTec.instance.sound.stopClip("hs_ding");
				endAnimComplete = true;
			}
			break;
		case "old_lose":
			// This is a post-increment: with loseLoop starting at 0, the fourth event is the first
			// where the previous value exceeds 2.
			var previousLoop = loseLoop;
			loseLoop = previousLoop + 1;
			if (previousLoop > 2) {
				endAnimComplete = true;
			}
			break;
		default:
			break;
		}
		return;
	}
}

/*
 * Runs a swipe minigame in which _sb on the left and _krabs on the right each scrub a "baby Play"
 * clip whose normalized time is their size. Left and right swipes shrink them, and at difficulty
 * 0.5 or more onUpdate grows any character that is not talking. Shrinking one below zero starts a
 * voice line and lip-flap, and the voice's completion callback hands the character back to the
 * scrubbed, growing state. The round is won on the frame both sizes are at or below zero. onFinish
 * defers to _onTransition, which stages either the win clips or a lose path where both clips play
 * on and their complete delegates swap in the adult lip-flaps.
 */
using UnityEngine;

public class SprayGooGas : Game {
	/// <summary>
	/// Yes pauses both growth and the per-frame scrubbing so a lip-flap clip can play; No returns
	/// the character to its size-driven clip.
	/// </summary>
	private enum TalkingState {
		No = 0,
		Yes = 1
	}
		
	private AnimatedElement _sb;
	private TalkingState _sbTalk = TalkingState.Yes;
	private AnimatedElement _krabs;
	private TalkingState _kTalk = TalkingState.Yes;
	
	private AnimatedElement _puffCloud;
	private AnimatedElement _puffKrabs, _puffSB;
	
	private int loseLoop = 0;

	/// <summary>
	/// Normalized time of each "baby Play" clip; growth holds it at .99 or below, and negative
	/// values mean shrunk past empty, drawn as 0.
	/// </summary>
	private float sizeSB, sizeKrabs;

	private Element _bg;

	private bool won;

	public SprayGooGas():base() {
	}
	
	public override void dispose() {
		RalnoTec.instance.sound.stopClip("KR_033_EN");
		RalnoTec.instance.sound.stopClip("SB_127_EN");
		RalnoTec.instance.sound.stopClip("KR_032_EN");
		RalnoTec.instance.sound.stopClip("SB_126_EN");

		_bg = null;
		_sb = null;
		_krabs = null;
		_puffCloud = null;
		_puffKrabs = null;
		_puffSB = null;

		base.dispose();
	}
	
	public override void onInit() {
		base.onInit();
		
		_bg = addElement(new Element(new object[] {
			"asset", "088_background",
			"scaleX", 0.66748047f,
			"scaleY", 0.375f
		}));
		_bg.sortingLayerName = "Background";

		animation = new AnimatedElement(new object[] {
			"asset", "088_SprayGooGas",
			"y", 1.5f,
			"scale", 0.5f
		});
		animation.sortingLayerName = "Midground 2";
		_play("Plankton Idle");

		sizeSB = .99f;
		_sb = addElement(new AnimatedElement(new object[] {
			"asset", "088_SprayGooGas",
			"x", -3f,
			"y", 1.85f
		}));
		_sb.addCompleteDelegate(OnSbAnimationEvent);
		_sb.sortingLayerName = "Midground 4";
		_sbTalk = TalkingState.No;
		// Speed 0 freezes the clip at normalized time sizeSB, so size is shown only by scrubbing,
		// which onUpdate repeats each frame.
		_sb.animate("SB baby Play", 0, sizeSB);
		_sb.speed = 0f;

		sizeKrabs = .99f;
		_krabs = addElement(new AnimatedElement(new object[] {
			"asset", "088_SprayGooGas",
			"x", 3f,
			"y", 1.5f
		}));
		_krabs.sortingLayerName = "Midground 4";
		_krabs.addCompleteDelegate(OnAnimationEventKrab);
		_kTalk = TalkingState.No;
		_krabs.animate("MrK baby Play", 0, sizeKrabs);
		_krabs.speed = 0f;
		
		// The puff clouds start off screen at x ±15 and are moved in only by a swipe; _puffSB is
		// mirrored through its negative scaleX.
		_puffCloud = addElement(new AnimatedElement(new object[] { 
			"asset", "088_SprayGooGas", 
			"x", 15f,
			"y", 1.5f,
			"scale", 0.5f 
		}));
		_puffCloud.animate("Goo Puff 2", 0, 1f);
		_puffCloud.sortingLayerName = "Midground 3";

		_puffKrabs = addElement(new AnimatedElement(new object[] { 
			"asset", "088_SprayGooGas", 
			"x", 15f,
			"y", 1.5f, 
			"scale", 0.5f 
		}));
		_puffKrabs.animate("Goo Puff 2", 0, 1f);
		_puffKrabs.sortingLayerName = "Midground 3";
		
		_puffSB = addElement(new AnimatedElement(new object[] { 
			"asset", "088_SprayGooGas", 
			"x", -15f,
			"y", 1.5f, 
			"scaleX", -.5f, 
			"scaleY", .5f 
		}));
		_puffSB.animate("Goo Puff 2", 0, 1f);
		_puffSB.sortingLayerName = "Midground 3";
	}

	/// <summary>
	/// With the game finished, the end of the baby clip leads into the adult lip-flap and voice
	/// KR_032, after which onKrabVOComplete freezes the baby clip at full size 1; on a win, the
	/// lip-flap clip chains into its loop.
	/// </summary>
	public void OnAnimationEventKrab() {
		switch (_krabs.currentClip) {
			case "MrK baby_Win_LIPFLAP":
				_krabs.animate("MrK baby_Win_Loop");
				break;
			case "MrK baby Play":
				if (isFinished()) {										
					RalnoTec.instance.sound.playClip("KR_032_EN", 1f, true).onComplete(onKrabVOComplete);
					sizeKrabs = 1f;
					_krabs.animate("MrK_Adult_LipFlap");
					_krabs.speed = 1.6f;
				}
				break;
		}
	}
	
	private void OnSbAnimationEvent() {
		switch (_sb.currentClip) {
			case "SB baby Play":
				if (isFinished()) {										
					RalnoTec.instance.sound.playClip("SB_126_EN", 1f, true).onComplete(onSBVOComplete);
					sizeSB = 1f;
					_sb.animate("SB_Adult_LIPFLAP");
					_sb.speed = 1.1f;
				}
				break;
		}
	}
	
	
	public override void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info",
			new string[] {
			"game #039",
			"Mark 1 Size: " + sizeSB,
			"Mark 2 Size: " + sizeKrabs,
			"If Both Sizes < 30%, You WIN"
		});
		
		switch (_stateGame) {
			case StateGame.Play:
				// Growth per second is 0.05 + 0.05 × difficulty, times Time.timeScale, e.g. 0.075
				// at difficulty 0.5; below difficulty 0.5 sizes never grow.
				if (sizeSB < 1f && _sbTalk.Equals(TalkingState.No) && _difficulty >= .5f) {
					sizeSB += dt * Time.timeScale * (0.05f + _difficulty * 0.05f);
					if (sizeSB >= 1f) {
						sizeSB = .99f;
					}
				}
				if (sizeKrabs < 1f && _kTalk.Equals(TalkingState.No) && _difficulty >= .5f) {
					sizeKrabs += dt * Time.timeScale * (0.05f + _difficulty * 0.05f);
					if (sizeKrabs >= 1f) {
						sizeKrabs = .99f;
					}
				}

				// Both must be at or below zero in the same frame; shrinking one further only
				// pushes it more negative, buying time for the other.
				if (sizeSB <= 0f && sizeKrabs <= 0) {
					RalnoTec.instance.setBool("bool_game_win", true);
					Finish();
				}
				
				if (_sbTalk.Equals(TalkingState.No)) {
					_sb.animate("SB baby Play", 0, sizeSB < 0f ? 0f : sizeSB);
				}
				
				if (_kTalk.Equals(TalkingState.No)) {
					_krabs.animate("MrK baby Play", 0, sizeKrabs < 0f ? 0f : sizeKrabs);
				}
				break;
			case StateGame.Finished:
				break;
		}
		base.onUpdate(dt);
	}
	
	/// <summary>
	/// Defers the ending to _onTransition, which reads the outcome from pParams[0].
	/// </summary>
	public override bool onFinish(bool won) {
		_doTransition = true;
		return base.onFinish(won);
	}
	
	protected override void _onTransition(params object[] pParams) {
		won = System.Convert.ToBoolean(pParams[0]);
		
		_puffCloud.doDelete = true;
		_puffSB.doDelete = true;
		_puffKrabs.doDelete = true;

		RalnoTec.instance.sound.stopClip("SB_127_EN");
		RalnoTec.instance.sound.stopClip("KR_033_EN");
	
		if (won) {
			// On a win _sb is parked at x 300, off screen, while the shooter and _krabs are
			// shifted and scaled into a two-character pose.
			_sb.pos.x = 300f;
			
			animation.pos.x = -2.5f;
			animation.pos.y = 1.1f;
			animation.renderable.scaleY = animation.renderable.scaleX = .5f;
			
			_krabs.pos.x = 2.5f;
			_krabs.renderable.scaleY = _krabs.renderable.scaleX = .5f;
			_krabs.speed = 1.6f;
			_krabs.animate("MrK baby_Win_LIPFLAP");								

			RalnoTec.instance.sound.playClip("KR_033_EN", 1f, true);
		} else {
			// On a loss both baby clips resume from their current sizes at speed 0.8, playing on
			// toward the end, where the complete delegates swap in the adult lip-flaps.
			RalnoTec.instance.sound.playClip("sbmg_googas_krabsgrowsv1", 1f, true);
			_sb.animate("SB baby Play", 0, sizeSB);
			_sb.speed = .8f;
			_krabs.animate("MrK baby Play", 0, sizeKrabs);
			_krabs.speed = .8f;
		}
		_play(won ? "SB baby_Win_updated" : "Plankton Lose Initial");
		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 0.5f, true);
		
		base._onTransition(pParams);
	}
	
	/// <summary>
	/// Acts only on a released mouse swipe; a right swipe hits _krabs and a left one hits _sb,
	/// while any other direction still plays the shot, cloud and sound below without changing a
	/// size.
	/// </summary>
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) ||
			pPointer.swipe.Equals(POINTER_SWIPE.NONE) ||
			!pPhase.Equals(INPUT_PHASE.UP)
			) {
			return;
		}

		if (pPointer.swipe.Equals(POINTER_SWIPE.RIGHT)) {
			_krabs.speed = 0f;
			// Each hit removes 0.3 − 0.15 × difficulty, e.g. 0.3 at difficulty 0 and 0.15 at
			// difficulty 1, so hard rounds need twice the swipes.
			sizeKrabs -= 0.3f - _difficulty * 0.15f;
			
			_puffCloud.pos.x = .66f;
			_puffCloud.renderable.scaleX = .5f;
		
			// Below zero, the voice starts only if it is not already playing, but the size is
			// always reset to −0.05 − 1.5 × difficulty; at difficulty 0.5 that is −0.8, about 10.7
			// seconds of growth after the voice ends before it is back at zero.
			if (sizeKrabs < 0f) {
				if (!RalnoTec.instance.sound.isPlaying("KR_033_EN")) {
					RalnoTec.instance.sound.playClip("KR_033_EN", 1f, true).onComplete(onKrabVOComplete);
					_kTalk = TalkingState.Yes;
					_krabs.animate("MrK baby Play_LIPFLAP");
					_krabs.speed = 1.7f;
				}							
				sizeKrabs = -0.05f - _difficulty * 1.5f;
			}

			animation.renderable.scaleX = .5f;

			_puffKrabs.pos.x = 3;
			_puffKrabs.animate("Goo Puff 2", 0, 0);
		}
		
		if (pPointer.swipe.Equals(POINTER_SWIPE.LEFT)) {
			_sb.speed = 0f;
			sizeSB -= 0.3f - _difficulty * 0.15f;						
			
			_puffCloud.pos.x = -0.76f;
			_puffCloud.renderable.scaleX = -.5f;
			
			if (sizeSB < 0f) {
				if (!RalnoTec.instance.sound.isPlaying("SB_127_EN")) {
					RalnoTec.instance.sound.playClip("SB_127_EN", 1f, true).onComplete(onSBVOComplete);
					_sbTalk = TalkingState.Yes;
					_sb.animate("SB baby Play_LIPFLAP");
					_sb.speed = 1.1f;
				}							
				sizeSB = -0.05f - _difficulty * 1.5f;
			}
			
			animation.renderable.scaleX = -.5f;
			
			_puffSB.pos.x = -3;
			_puffSB.animate("Goo Puff 2", 0 ,0);
		}

		_play("Plankton Play Shoot", 0, 0f);
		_puffCloud.animate("Goo Puff 1", 0, 0f);
		
		RalnoTec.instance.sound.playClip("spongebob_wumboware_fart", .8f, true);
	}
	
	/// <summary>
	/// During play or after a loss, this returns _krabs to the scrubbed, non-talking state so
	/// onUpdate grows it again; after a win it leaves the win clips running.
	/// </summary>
	private void onKrabVOComplete(params object[] pParams) {						
		// A voice stopped by dispose still completes, after the characters are gone.
		if (_krabs == null) return;
		if (!isFinished() || 
			(isFinished() && !won)) {
			_kTalk = TalkingState.No;
			_krabs.animate("MrK baby Play", 0, sizeKrabs);
			_krabs.speed = 0f;
		}
	}

	private void onSBVOComplete(params object[] pParams) {						
		if (_sb == null) return;
		if (!isFinished() || 
			(isFinished() && !won)) {
			_sbTalk = TalkingState.No;
			_sb.animate("SB baby Play", 0, sizeSB);
			_sb.speed = 0f;
		} else if (isFinished() && won) {
			_sb.doDelete = true;
		}
	}
	
	public override void onAnimationEvent() {
		switch (_clip) {
			case "Plankton Play Shoot":
				_play("Plankton Idle");
				break;
			case "SB baby_Win_updated":
				_play("SB baby_Win_Loop_updated");
				break;
			case "SB baby_Win_Loop_updated":
				// Compared before its increment, loseLoop exceeds 4 on the sixth completion of the
				// win loop, which ends the sequence.
				if (loseLoop++ > 4) {
					this.endAnimComplete = true;
				}				
				break;
			case "Plankton Lose Initial":
				// Sounds follow the counter after incrementing: 0 plays the canister break, 1
				// plays the shrink, and any later end switches to the lose idle clip with a last
				// sound.
				_animationEventCounter++;
				if (_animationEventCounter == 0) {
					RalnoTec.instance.sound.playClip("sbmg_googas_canisterbreaksv2alt", 1f, true);
				} else if (_animationEventCounter == 1) {
					RalnoTec.instance.sound.playClip("sbmg_googas_planktonshrinksv1", 1f, true);
				} else {
					_play("Plankton Lose Idle");
					RalnoTec.instance.sound.playClip("pah", 1f, true);
				}
				break;
			case "Plankton Lose Idle":
				this.endAnimComplete = true;
				break;
		}
	}
}

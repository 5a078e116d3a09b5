/*
 * Runs a swipe minigame in which each swipe pulls a coloured blanket, and difficulty sets how many
 * swipes are needed. onEvent accepts a finished mouse swipe, starts the pull through
 * _grabNewBlanket and updates the counters. _updateBlanketPlay, driven from onUpdate, completes
 * the pull 0.1 seconds later. A win finishes through a short timer and shows the win animation
 * with confetti. A loss moves _finishState from Triggered to Active, lets any pending pull end,
 * plays one last pull, then runs _onCompleteTransition from a timer for the lose animation.
 */
using UnityEngine;

public class PullCovers : Game {
	
	private int _swipeToWin = 5;
	private int _swipeToWinMAX = 5;
	private int _playAnimIndex = 1;
	
	/// <summary>
	/// Tracks the loss sequence: None until a loss, Triggered while a pending pull finishes, Active
	/// during the final pull.
	/// </summary>
	private enum FinishState { None, Triggered, Active }
	
	private Element _bg;
	private Element _blanketUp;
	private Element _blanketDown;
	private AnimatedElement _blanketFront;

	private WMTweener _tweener;

	private Color [] _colorList;

	private Element _blanketTray;
	private Element [] _blankets;
	private Element _swipe;
	private int _colorIndex;
	private float _timeToWin;
	private float _timeToEndAnim;

	/// <summary>
	/// Counts down the 0.1 second gap between the two halves of a pull; while it is above zero, new
	/// swipes are ignored.
	/// </summary>
	private float _timeToPlay;
	
	private FinishState _finishState;
	
	/// <summary>
	/// Starts at 0 and drops by 0.01 for each piled blanket, so each pile gets its own depth.
	/// </summary>
	private float _pileZ;
	
	public PullCovers() {
		_tweener = new WMTweener();
	}
	
	public override void onInit() {
		base.onInit();

		// With _difficulty 0.5 both counters become 5 + 5 = 10; the maximum is kept to measure the
		// fraction of swipes left.
		_swipeToWinMAX = _swipeToWin = 5 + (int)(_difficulty * 10);
		
		_bg = addElement<Element>(new Element("asset","086_Minigame086bg","scaleX",0.667f,"scaleY",0.375f));
		_bg.sortingLayerName = "Background";

		animation = new AnimatedElement("asset", "086_PullCovers", "x",1.95f,"y",5.6f);
		animation.sortingLayerName = "Midground 4";
		_play("Blanket_Play_Back1");
		
		_colorList = new Color[7];
		_colorList[0] = Color.blue;
		_colorList[1] = Color.red;
		_colorList[2] = Color.green;
		_colorList[3] = Color.cyan;
		_colorList[4] = Color.grey;
		_colorList[5] = Color.yellow;
		_colorList[6] = Color.white;
		// Random start colour; onEvent steps it backwards through the list, wrapping from 0 to 6.
		_colorIndex = World.random.Next(_colorList.Length);

		_blanketDown = addElement<Element>(new Element("asset", "086_BlanketDown","x",0.22f,"y",1.49f,"scale",0.95f)); // mid-left
		_blanketDown.sortingLayerName = "Midground 2";
		
		_blanketDown.color = _colorList[_colorIndex];
		
		_blankets = new Element[3];
		// The three extra blankets are children of this tray, so the loss sequence can slide and
		// hide them together.
		_blanketTray = addElement<Element>(new Element("id","BlanketTray"));
		_blankets[0] = _blanketTray.addElement<Element>(new Element("asset", "086_BlanketDown","x",0.22f,"y",1.25f,"scale",0.9f,"z",0.2f)); // up-right
		_blankets[1] = _blanketTray.addElement<Element>(new Element("asset", "086_BlanketDown","x",0.22f,"y",1.3f,"scale",0.9f,"z",0.1f)); // mid-right
		_blankets[2] = _blanketTray.addElement<Element>(new Element("asset", "086_BlanketDown","x",0.22f,"y",1.35f,"scale",0.9f));
		
		_blankets[2].color = _colorList[1];
		_blankets[1].color = _colorList[3];
		_blankets[0].color = _colorList[5];

		_blankets[0].sortingLayerName = "Midground 3";
		_blankets[1].sortingLayerName = "Midground 3";
		_blankets[2].sortingLayerName = "Midground 3";
		
		_blanketUp = addElement<Element>(new Element("asset", "086_BlanketUp","x",3.3f,"y",0.45f)); // mid-down
		_blanketUp.sortingLayerName = "Midground 1";
		
		_blanketUp.color = _colorList[_colorIndex];
		// Hidden until the first pull completes, so the first swipe adds nothing to the pile.
		_blanketUp.renderable.alpha = 0;
		
		_blanketFront = addElement<AnimatedElement>(new AnimatedElement("asset", "086_PullCovers","x",1.95f,"y",5.6f));
		_blanketFront.sortingLayerName = "Foreground";
		
		_blanketFront.animate("Blanket_Play_Front1");
		
		_swipe = addElement<Element>(new Element("asset", "086_swipe_motion","x",-0.57f,"y",-0.79f));
		_swipe.sortingLayerName = "Mechanic";
		_swipe.alpha = 0;

		RalnoTec.instance.sound.playClip("PA_077_EN");
		RalnoTec.instance.sound.playClip("SB_121_EN_3");
	}

	public override void dispose() {
		
		// Stops the listed voice and effect clips so they do not play on after the game is gone.
		RalnoTec.instance.sound.stopClip("PA_077_EN");
		
		RalnoTec.instance.sound.stopClip("PA_078_EN");
		RalnoTec.instance.sound.stopClip("PA_079_EN");
		RalnoTec.instance.sound.stopClip("PA_080_EN");
		
		RalnoTec.instance.sound.stopClip("SB_121_EN_3");
		RalnoTec.instance.sound.stopClip("SB_122_EN");
		RalnoTec.instance.sound.stopClip("SB_123_EN");
		RalnoTec.instance.sound.stopClip("SB_124_EN");
		
		RalnoTec.instance.sound.stopClip("spongebob_wumboware_splat2");




		_tweener.stopAllTweens();
		_tweener.dispose();
		for (int i = 0; i < _blankets.Length; i++){
			_blankets[i] = null;
		}
		_blankets = null;
		_bg = null;
		_blanketUp = null;
		_blanketDown = null;
		_blanketFront = null;
		_tweener = null;
		_colorList = null;

		base.dispose();
	}
	
	public override void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info",new string[] {"game #086", "swipes to win: " + _swipeToWin});
		switch(_stateGame) {
			case StateGame.Play:
				_tweener.update(dt);
				_updateBlanketPlay(dt);
				if (_timeToWin > 0)
				{
					_timeToWin -= dt;
					if (_timeToWin <= 0)
					{
						_timeToWin = 0;
						Finish();
					}
				}
				
			break;
			case StateGame.Finished:
				_tweener.update(dt);
				switch(_finishState){
					case FinishState.Triggered:
						// If a pull was mid-way when the game was lost, it plays to its end before
						// the final pull starts.
						if (_timeToPlay <= 0) {
							_finishState = FinishState.Active;
							_grabNewBlanket();
						}
						else {
							_updateBlanketPlay(dt);
						}
					break;

					case FinishState.Active:
						_updateBlanketFinish(dt);
					break;
				}
			break;
		}
		
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won){
		if (won) {
			_blanketDown.doDelete = true;
			_blanketUp.doDelete = true;
			_blanketFront.doDelete = true;
			_blanketDown = null;
			_blanketUp = null;
			_blanketFront = null;
			
			_tweener.stop(_swipe.renderable);
			_swipe.alpha = 0;
			
			animation = new AnimatedElement("asset", "086_WinLose","x",1.95f,"y",5.6f);
			animation.sortingLayerName = "Midground 4";
			
			_play("Win");
			
			AnimatedElement confetti = null;
			confetti = addElement<AnimatedElement>(new AnimatedElement("asset", "086_WinLose","x",-5f));
			confetti.animate("Win Confetti");
			confetti.sortingLayerName = "Midground 3";
			
			confetti = addElement<AnimatedElement>(new AnimatedElement("asset", "086_WinLose","x",0f));
			confetti.animate("Win Confetti");
			confetti.sortingLayerName = "Midground 3";
			
			confetti = addElement<AnimatedElement>(new AnimatedElement("asset", "086_WinLose","x",5f));
			confetti.animate("Win Confetti");
			confetti.sortingLayerName = "Midground 3";

			confetti = null;
		}
		else {
			_finishState = FinishState.Triggered;
			// Slides the tray over 0.1 seconds; the tween advances only because onUpdate keeps
			// updating the tweener in the Finished state.
			_tweener.tween(_blanketTray.pos,0.1f,WMTweener.tweenDict("y",0.15f));
		}
		
		_onGameCompleted(won);
		return won;
	}

	private void _onCompleteTransition(params object[] pParams){
		// Reached only from the timer set in _updateBlanketFinish; it removes the pull elements
		// and replaces the character with the lose animation.
		_blanketDown.doDelete = true;
		_blanketUp.doDelete = true;
		_blanketFront.doDelete = true;
		_blanketDown = null;
		_blanketUp = null;
		_blanketFront = null;
		
		_tweener.stop(_swipe.renderable);
		_swipe.alpha = 0;
		animation = new AnimatedElement("asset", "086_WinLose","x",1.95f,"y",5.6f);
		animation.sortingLayerName = "Midground 4";
		_play("Lose");

	}

	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		/* the counter is to prevent the user to tap the screen (hide and seek style)
		 * and the current game will advance so fast while the animation is completes. */
		if ((RalnoTec.instance.getBool("bool_game_win")) || (_timeToPlay > 0)) return;
		
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || 
		    pPointer.swipe.Equals(POINTER_SWIPE.NONE) || 
		    !pPhase.Equals(INPUT_PHASE.UP)) return;

		
		// The pull starts with the old animation index and colour; the counters below change
		// before _updateBlanketPlay finishes it, so its second half and the blanket underneath use
		// the new values.
		_grabNewBlanket();
		
		// Steps down with wrap-around, so index 0 becomes 6.
		if (--_colorIndex < 0) _colorIndex = _colorList.Length - 1;
		
		if (--_swipeToWin <= 0) {
			RalnoTec.instance.setBool("bool_game_win", true);
			_timeToWin = 0.1f;
		}
		else {
			// Example with a maximum of 10: at 7 left (0.7) the first tray blanket hides and index
			// 2 is used, at 5 left (0.5) the second hides and index 3 is used, and at 2 left (0.2)
			// the third hides and index 4 is used. Later swipes in the same band only hide the
			// same blanket again.
			float val = _swipeToWin/(float)_swipeToWinMAX;

			if (val <= 0.75f && val > 0.5f) {
				_blankets[0].setActive(false);
				_playAnimIndex = 2;
			}
			else if (val <= 0.5f && val > 0.25f) {
				_blankets[1].setActive(false);
				_playAnimIndex = 3;
			}
			else if (val <= 0.25f) {
				_blankets[2].setActive(false);
				_playAnimIndex = 4;
			}
		}

		RalnoTec.instance.sound.playClip("swish");
	}

	public override void onAnimationEvent() {
		switch(_clip) {
			case "Win" :
			_animationEventCounter ++;
			// Each event advances the shared counter. At 0 one voice pair plays, chosen by the
			// sign of one random value so the two clips always match (078 with 122, or 079 with
			// 123). At 1 the animation is marked complete.
			switch(_animationEventCounter) {

				case 0:
					float val = WMUtils.getRandom(-2f,2f);
					
					RalnoTec.instance.sound.playClip((val <= 0 ? "PA_078_EN" : "PA_079_EN"));
					RalnoTec.instance.sound.playClip((val <= 0 ? "SB_122_EN" : "SB_123_EN"));
				break;


				case 1:
					endAnimComplete = true;

				break;
			}//endswitch
			break;

			case "Lose" :
			_animationEventCounter ++;

			// At 0 the lose voice pair plays, 1 does nothing, 2 plays the splat, and 3 marks the
			// animation complete.
			switch(_animationEventCounter) {
				case 0:
					RalnoTec.instance.sound.playClip("SB_124_EN");
					RalnoTec.instance.sound.playClip("PA_080_EN");
				break;
				case 1:
				break;

				case 2:
					RalnoTec.instance.sound.playClip("spongebob_wumboware_splat3");
					
				break;

				case 3:
					endAnimComplete = true;
				break;
				
			}//endswitch
			break;

			default:
			break;

		}
	}



	private void _grabNewBlanket() {
		// Only a blanket that was actually shown is piled, and it must be piled before the
		// recolour below so the pile keeps the pulled blanket's colour.
		if (_blanketUp.renderable.alpha != 0) _addBlanketToPile();
		
		_blanketUp.renderable.alpha = 0;
		
		_blanketUp.color = _colorList[_colorIndex];
		
		if (_playAnimIndex > 1) {
			_play("Blanket_Play_Back1_" + _playAnimIndex);
		}
		else _play("Blanket_Play_Back1");
		_blanketFront.renderable.visible = true;
		_blanketFront.render();
		
		// Restarts the gap timer that _updateBlanketPlay or _updateBlanketFinish counts down.
		_timeToPlay = 0.1f;
	}
	
	private void _updateBlanketPlay(float dt) {
		if (_timeToPlay > 0) {
			_timeToPlay -= dt;
			// When the gap ends, the pulled blanket appears, the second half of the pull plays,
			// the swipe hint flashes, and the blanket underneath takes the current colour.
			if (_timeToPlay <= 0) {
				_timeToPlay = 0;
				
				_blanketUp.renderable.alpha = 1;
				
				if (_playAnimIndex > 1) {
					_play("Blanket_Play_Back2_" + _playAnimIndex);
				}
				else _play("Blanket_Play_Back2");

				
				
				_showSwipe();
				_blanketFront.renderable.visible = false;
				_blanketDown.color = _colorList[_colorIndex];
			}
		}
	}

	private void _updateBlanketFinish(float dt) {
		if (_timeToPlay > 0) {
			_timeToPlay -= dt;
			if (_timeToPlay <= 0) {
				_timeToPlay = 0;
				
				_blanketUp.renderable.alpha = 1;
				
				
				if (_playAnimIndex > 1) {
					_play("Blanket_Play_Back2_" + _playAnimIndex);
				}
				else _play("Blanket_Play_Back2");
				
				_showSwipe();
				_blanketFront.renderable.visible = false;
				// Unlike a normal pull, the blanket left underneath turns white (index 6) and the
				// tray is hidden.
				_blanketDown.color = _colorList[6];
				_blanketTray.setActive(false);
				
				// The lose animation starts 1.3 seconds times the current time scale later,
				// through the tweener's timer.
				_tweener.timer(1.3f * Time.timeScale,0).onComplete(_onCompleteTransition);
			}
		}
	}
	
	private void _showSwipe() {
		_swipe.alpha = 0;
		// Flashes the hint by tweening its alpha to 1 in 0.01 seconds and to 0 over 0.2 seconds.
		_tweener.tween(_swipe.renderable,0.01f,WMTweener.tweenDict("alpha",1f));
		_tweener.tween(_swipe.renderable,0.2f,WMTweener.tweenDict("alpha",0f),false);
	}
	
	private void _addBlanketToPile() {
		_pileZ -= 0.01f;
		// The pile variant is picked at random, and its colour copies _blanketUp before
		// _grabNewBlanket recolours it.
		Element pile = addElement<Element>(new Element("asset","086_blanket_pile_" + WMUtils.getRandom(1,3),"x",3.83f,"y",3.12f,"z",_pileZ));
		pile.color = _blanketUp.color;
	}
}

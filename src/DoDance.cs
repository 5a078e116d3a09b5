/*
 * Runs a tap-to-dance minigame: each mouse press switches the character to a random dance clip.
 * The winning pose (index 3) can only be drawn once a difficulty-based number of taps is used up.
 * Holding that pose for more than 3 seconds without another tap wins. The pose also pulses red and
 * purple overlays and cheers, while other dances fade them and boo. On finish the overlays fade,
 * and the transition plays a win clip with two extra dancers or a lose clip with a tomato.
 */
using System;
using UnityEngine;

public class DoDance : Game {
	private int _tapBase = 5;
	private int _tapRange = 10;
	
	private int _tapsToProceed;
	private int loseLoop;
	
	private Element _bg;
	
	private string[] _list;
	
	private AnimatedElement _swCloneWin1;
	private AnimatedElement _swCloneWin2;
	
	private AnimatedElement _tomato;
	
	/// <summary>
	/// Index into _list; 3 is the winning pose, and each index has its own y offset so its clip
	/// lines up.
	/// </summary>
	private int _selection;
	
	private float _timeToPoseAndWin;
	
	private Element _purpleLayer;
	private Element _redLayer;
	
	private WMTweener	_tweener;
	
	public DoDance() { }
	
	public override void onInit() {
		base.onInit();
		
		_tweener = new WMTweener();
		
		// At least 5 taps plus difficulty times 10 rounded down, e.g. difficulty 0.35 gives 5 + 3
		// = 8.
		_tapsToProceed = _tapBase+(int)(_difficulty * _tapRange);
		
		_bg = addElement(((BackgroundLoader)RalnoTec.instance.getObject("object_bg_loader")).GetBackground("DoDance"));
		_bg.renderable.scaleX *= 0.5f;
		_bg.renderable.scaleY *= 0.5f;
		_bg.sortingLayerName = "Background";
		
		_list = new string[4];
		_list[0] = "Play_dance_a";
		_list[1] = "Play_dance_b";
		_list[2] = "Play_dance_c";
		_list[3] = "Play_dance_d";
		
		animation = new AnimatedElement("asset","DoDance", "scale", 0.5f, "y", 2f);
		animation.sortingLayerName = "Midground 3";
		
		_selection = World.random.Next(_list.Length);
		
		// The round never opens on the winning pose.
		while(_selection==3) {
			_selection = World.random.Next(_list.Length);
		}
		
		switch(_selection) {
			case 0:
				animation.pos.y = 2;
				break;
				
			case 1:
				animation.pos.y = 0.8f;
				break;
				
			case 2:
				animation.pos.y = 2.25f;
				break;
				
			case 3:
				animation.pos.y = -0.5f;
				break;
			
			default: 
				animation.pos.y = 2;
				break;
		}
		
		_play(_list[_selection]);
		
		_swCloneWin1 = addElement(new AnimatedElement("asset","DoDance", "scale", 0.5f, "x", -3.6f, "y", 2.8f));
		_swCloneWin1.sortingLayerName = "Midground 3";
		_swCloneWin1.renderable.visible = false;
		
		_swCloneWin2 = addElement(new AnimatedElement("asset","DoDance", "scale", 0.5f, "x", 4.3f, "y", 2.9f));
		_swCloneWin2.sortingLayerName = "Midground 3";
		_swCloneWin2.renderable.visible = false;
		
		_tomato  = addElement(new AnimatedElement("asset","DoDance", "scale", 0.5f, "x", 0f, "y", 0f));
		_tomato.sortingLayerName = "Midground 2";
		_tomato.renderable.visible = false;
		
		_purpleLayer = addElement(new Element(
			"asset", "white",
			"scaleX", 800f,
			"scaleY", 500f
		));
		_purpleLayer.sortingLayerName = "Foreground";
		_purpleLayer.color = Color.magenta;
		_purpleLayer.renderable.alpha = 0;
		
		_redLayer = addElement(new Element(
			"asset", "white",
			"scaleX", 800f,
			"scaleY", 500f
		));
		_redLayer.sortingLayerName = "Foreground";
		_redLayer.color = Color.red;
		_redLayer.renderable.alpha = 0;
	}
	
	public override void dispose() {
		_tweener.dispose();
		base.dispose();
	}
	
	public override void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info", new string[] {"game #087", "taps to start cool dance (randomly): "+_tapsToProceed});
		
		switch(_stateGame) {
			case StateGame.Play:
				_tweener.update(dt);
				switch(_selection) {
					case 0:
						break;
						
					case 1:
						break;
						
					case 2:
						break;
						
					case 3:
						// Accumulates only while pose 3 holds; onEvent clears it on every tap, so
						// the 3 s must pass without tapping.
						_timeToPoseAndWin+=dt;
						
						if(_timeToPoseAndWin > 3) {
							RalnoTec.instance.setBool("bool_game_win", true);
							Finish();
						}
						break;
				}
				break;
				
			case StateGame.Finished:
				_tweener.update(dt);
				break;
		}
		
		base.onUpdate(dt);
	}
	
	public override bool onFinish(bool won) {
		if(won) {
			_doTransition = true;
		}
		
		_tweener.tween(_redLayer.renderable, 0.2f, WMTweener.tweenDict("alpha", 0f));
		_tweener.tween(_purpleLayer.renderable, 0.2f, WMTweener.tweenDict("alpha", 0f));
		
		return base.onFinish(won);
	}
	
	protected override void _onTransition(params object[] pParams) {
	
		// pParams[0] carries the won flag.
		bool _won = Convert.ToBoolean(pParams[0]);
		
		_play(_won ? "Win_Squidward" : "lose");
		
		animation.pos.y = 2.4f;
		
		if(_won) {
			_swCloneWin1.renderable.visible = true;
			_swCloneWin1.render();
			_swCloneWin1.animate("Win_squid02");
			
			_swCloneWin2.renderable.visible = true;
			_swCloneWin2.render();
			_swCloneWin2.animate("Win_squid01");
			
		} else {
			_tomato.renderable.visible = true;
			_tomato.render();
			_tomato.animate("lose tomato");
		}
		
		RalnoTec.instance.sound.playClip(_won ? "crowd_cheerv1" : "chrowdboosv1");
		
		base._onTransition(pParams);
	}
	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if(!(pInput.Equals(INPUT_TYPE.INPUT_MOUSE) && pPhase.Equals(INPUT_PHASE.DOWN))) {
			return;
		}
		
		// The count stops at zero, and from then on the draw may land on pose 3.
		if(_tapsToProceed > 0) {
			_tapsToProceed--;
		}
		
		_selection = World.random.Next(_list.Length);
		
		if(_tapsToProceed > 0) {
			while(_selection==3) {
				_selection = World.random.Next(_list.Length);
			}
		}
		switch(_selection) {
			case 0:
				animation.pos.y = 2;
				_tweener.tween(_redLayer.renderable, 0.2f, WMTweener.tweenDict("alpha", 0f));
				_tweener.tween(_purpleLayer.renderable, 0.2f, WMTweener.tweenDict("alpha", 0f));
				
				_playingCheerOrBoo(false);
				break;
				
			case 1:
				animation.pos.y = 0.8f;
				_tweener.tween(_redLayer.renderable, 0.2f, WMTweener.tweenDict("alpha", 0f));
				_tweener.tween(_purpleLayer.renderable, 0.2f, WMTweener.tweenDict("alpha", 0f));
				
				_playingCheerOrBoo(false);
				break;
				
			case 2:
				animation.pos.y = 2.25f;
				_tweener.tween(_redLayer.renderable, 0.2f, WMTweener.tweenDict("alpha", 0f));
				_tweener.tween(_purpleLayer.renderable, 0.2f, WMTweener.tweenDict("alpha", 0f));
				
				_playingCheerOrBoo(false);
				break;
				
			case 3:
				animation.pos.y = -0.5f;
				// Red fades in to 0.3, then _transitionColorIn and _transitionColorOut call each
				// other on completion, swapping red and purple every 0.3 s.
				_tweener.tween(_redLayer.renderable, 0.3f, WMTweener.tweenDict("alpha", 0.3f)).onComplete(_transitionColorIn);
				
				_playingCheerOrBoo(true);
				break;
			
			default: 
				animation.pos.y = 2;
				_tweener.tween(_redLayer.renderable, 0.2f, WMTweener.tweenDict("alpha", 0f));
				_tweener.tween(_purpleLayer.renderable, 0.2f, WMTweener.tweenDict("alpha", 0f));
				
				_playingCheerOrBoo(false);
				break;
		}
		
		_play(_list[_selection]);
		
		_timeToPoseAndWin = 0;
	}
	
	/// <summary>
	/// Starts the crowd clip only when it is not already playing, so rapid taps don't stack it.
	/// </summary>
	private void _playingCheerOrBoo(bool cheer) {
		if(!RalnoTec.instance.sound.isPlaying(cheer ? "crowd_cheerv1" : "chrowdboosv1")) {
			RalnoTec.instance.sound.playClip(cheer ? "crowd_cheerv1" : "chrowdboosv1");
		}
	}
	
	private void _transitionColorIn(params object[] pParams) {
		_tweener.tween(_redLayer.renderable, 0.3f, WMTweener.tweenDict("alpha", 0f)).onComplete(_transitionColorOut);
		_tweener.tween(_purpleLayer.renderable, 0.3f, WMTweener.tweenDict("alpha", 0.3f));
	}
	
	private void _transitionColorOut(params object[] pParams) {
		_tweener.tween(_redLayer.renderable, 0.3f, WMTweener.tweenDict("alpha", 0.3f)).onComplete(_transitionColorIn);
		_tweener.tween(_purpleLayer.renderable, 0.3f, WMTweener.tweenDict("alpha", 0f));
	}
	
	public override void onAnimationEvent() {
		switch(_clip) {
			case "Win_Squidward":
			case "lose":
				// The counter is read before incrementing, so the fourth Win_Squidward or lose
				// event marks the end animation complete.
				if(loseLoop++ > 2) {
					endAnimComplete = true;
				}
				break;
		}
	}
}

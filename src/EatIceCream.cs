/*
 * Runs a licking minigame: each swipe that ends inside the cone's hit area counts one lick,
 * alternates the lick clips, plays a random eating line and advances the cone's melt frame.
 * Reaching the lick target wins. _onTransition branches on its first parameter: true plays the win
 * laugh, and false brings in the seahorse whose completion callback runs the cone-stealing
 * sequence. After finishing, onUpdate advances _tweener and a one-second end timer that StopPat
 * starts.
 */
using System;

public class EatIceCream : Game {
	private int _tapsToWin = 6;
	private int _maxTaps;
	private int _creamAnim = 0;
	private int _currentPatrickVO = 1;
	private int _prevPatrickVO = 1;
	private int loseLoop;
	private float _endTimer;
	
	private Element _bg;
	private AnimatedElement _seaHorse;
	private AnimatedElement _arm;
	private AnimatedElement _iceCream;
	private WMRect _hitRect;

	private WMTweener _tweener;
	private bool lickup = true;

	public EatIceCream() {
		_tweener = new WMTweener();
	}
	
	override public void dispose() {
		_tweener.dispose();
		
		_seaHorse = null;
		_arm = null;
		_iceCream = null;
		_bg = null;
		_tweener = null;
		
		_hitRect = null;
		
		RalnoTec.instance.sound.stopClip("PA_082_EN_"+_currentPatrickVO);
		
		base.dispose();
	}
	
	override public void onInit() {
		base.onInit();
		
		// Starts as a 10 by 10 area; onInit then recentres it on the cone.
		_hitRect = new WMRect(0f, 0f, 10f, 10f);
		_hitRect.centerX = 1.7f;
		_hitRect.centerY = 2.5f;
		
		// The lick target is 6 plus the truncated 8·difficulty, so 0.5 gives 10 and 1 gives 14.
		// _maxTaps keeps the total for the melt frame.
		_tapsToWin += (int)(_difficulty * 8f);
		_maxTaps = _tapsToWin;
		
		_bg = this.addElement<Element>(new Element("asset", "101_background_all")) as Element;
		_bg.renderable.scaleX *= 0.66748047f;
		_bg.renderable.scaleY *= 0.375f;
		_bg.sortingLayerName = "Background";

		animation = new AnimatedElement(
			"asset", "101_IceCream",
			"x", -1.4f,
			"y", 1.3f
		);
		animation.sortingLayerName = "Midground 4";
		
		_iceCream = this.addElement<AnimatedElement>(new AnimatedElement(
			"asset", "101_IceCream",
			"x", -1.4f,
			"y", 1.3f
		)) as AnimatedElement;
		_iceCream.sortingLayerName = "Midground 3";
		_iceCream.animate("IceCreamCone");
		// The cone clip is frozen; onUpdate picks its frame by normalized time instead.
		_iceCream.speed = 0;
		
		_hitRect.centerX = _iceCream.pos.x;
		_hitRect.centerY = _iceCream.pos.y;
		
		// The seahorse waits off-screen at x 30, paused, until _onTransition moves it in.
		_seaHorse = this.addElement<AnimatedElement>(new AnimatedElement(
			"asset", "101_IceCream",
			"x", 30f,
			"y", 1.3f
		)) as AnimatedElement;
		_seaHorse.animate("Lose_Patrick_1");
		_seaHorse.speed = 0;
		_seaHorse.addCompleteDelegate(OnHorseAnimationEvent);
		
		_play("LickDown", 0, 0);
	}

	override public void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info", new string[] {
			"game speed: "+UnityEngine.Time.timeScale,
			"swipes to win: "+_tapsToWin
		});
	
		switch(_stateGame) {
			case StateGame.Play:
				
				
				
				// Melt progress is licks over total, so 3 of 6 licks shows the cone at normalized
				// time 0.5.
				_iceCream.animate("IceCreamCone", 0, (float)_creamAnim / (float)_maxTaps);
				
				
				
			break;

			case StateGame.Finished:
				// The tweener advances only after finishing, which is when its timers, such as the
				// 1.2 s expression change, are used.
				_tweener.update(dt);
				// StopPat sets a 1 s timer; when it runs out, the result animation counts as
				// complete.
				if(_endTimer > 0) {
					_endTimer -= dt;
					if(_endTimer <= 0) {
						endAnimComplete = true;
					}
				}
			break;
		}
	
		base.onUpdate(dt);
	}
	
	public override bool onFinish (bool won) {
		RalnoTec.instance.sound.stopClip("PA_082_eating"+_currentPatrickVO+"_EN");	
		
		if(won) _doTransition = true;
		
		return base.onFinish(won);
	}
	
	protected override void _onTransition (params object[] pParams) {
		RalnoTec.instance.sound.stopClip("PA_082_EN_"+_currentPatrickVO);
		
		// True plays the win with Patrick centred and laughing; false brings the seahorse in from
		// the right.
		Boolean lose = Convert.ToBoolean(pParams[0]);
		
		if(!lose) {
			_seaHorse.pos.x = ConstantsApp.VIEW_W - 3.4f;
			_seaHorse.animate("Lose_Patrick_1");
			_seaHorse.speed = 1;
			RalnoTec.instance.sound.playClip("horse_0"+WMUtils.getRandom(1, 8), 1f, true, false, false, 1f);		
		}		
		else {
			_play("Win");
			_iceCream.doDelete = true;
			animation.pos.x = 0f;
			animation.pos.y = 2f;
			RalnoTec.instance.sound.playClip("PA_084_laugh_EN", 1f, true, false, false, 1f);
		}
		
		// Cheers play for true and boos for false, both at low volume.
		RalnoTec.instance.sound.playClip(lose ? "crowd_cheerv1" : "chrowdboosv1", 0.2f, true, false, false, 1f);
		
		base._onTransition(pParams);
	}

	override public void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.UP)) return;
		
		
		if(isFinished()) return;
		
		var p = pPointer.currentPos;
		var w = ViewManager.instance.worldCamera.screenToWorldPoint(p.x, p.y, _rootTransform.position.z);
		
		if(!pPointer.swipe.Equals(POINTER_SWIPE.NONE)) {
			if(_hitRect.containsVector3(w)) {
				
				RalnoTec.instance.sound.playClip("spongebob_wumboware_lick", 1f, true, false, false, 1f);
				
				RalnoTec.instance.sound.stopClip("PA_082_eating"+_currentPatrickVO+"_EN");
				
				// The line number is the roll plus one. A repeat of the last number advances once
				// more and wraps past 4 to 1, so a last line of 4 with a result of 4 becomes 1.
				_currentPatrickVO = World.random.Next(4);
				
				_currentPatrickVO ++;
				if(_currentPatrickVO == _prevPatrickVO) {
					_currentPatrickVO ++;
					if(_currentPatrickVO > 4) {
						_currentPatrickVO = 1;
					}
				}
				_prevPatrickVO = _currentPatrickVO;
				RalnoTec.instance.sound.playClip("PA_082_eating"+_currentPatrickVO+"_EN", 1.0f, true, false, false, 1f);
				
				 
				// Lick clips alternate on each hit regardless of which one is playing.
				_play(lickup ? "LickUp" : "LickDown");
				lickup = !lickup;
				_creamAnim ++;
				
				if(--_tapsToWin <= 0) {
					RalnoTec.instance.setBool("bool_game_win", true);
					Finish();
				}
			}
		}
	}
	
	private void changePatsExpression(params object[] pParams) {
		_play("Lose_Patrick_Bad Seahorse");
	}
	
	private void StopPat(params object[] pParams) {
		animation.speed = 0f;
		_endTimer = 1;
	}
	private void OnHorseAnimationEvent() {
		switch(_seaHorse.currentClip) {
			case "Lose_Patrick_1":
				// Runs when the seahorse's first clip completes. The cone is eaten, Patrick
				// reacts, an arm overlay is added, and the expression changes after 1.2 s.
				RalnoTec.instance.sound.playClip("spongebob_wumboware_41_chomp", 1f, true, false, false, 1f);
				_iceCream.doDelete = true;
				animation.pos.x = 0;
				_seaHorse.animate("Lose_Patrick_2");
				_play("Lose_Patrick_MY ICE CMEAM");
				_tweener.timer(1.2f, 0f).onComplete(changePatsExpression);
				
				_arm = this.addElement<AnimatedElement>(new AnimatedElement(
					"asset", "101_IceCream",
					"x", -1.05f,
					"y", 2.5f,
					"scale", 0.7f
				)) as AnimatedElement;
				_arm.sortingLayerName = "Midground 2";
				_arm.animate("NEWLose_Patrick_MY ICE CREAM_ARM");
				
				// When this line ends, StopPat freezes Patrick and starts the end timer.
				RalnoTec.instance.sound.playClip("PA_083_icecream_EN", 1f, true, false, false, 1f).onComplete(StopPat);
				
			break;
			
			case "Lose_Patrick_2":
			break;
		}
	}
	
	override public void onAnimationEvent(){
		switch(_clip) {
			
			case "Win":
				// With the post-increment, the seventh Win event ends the animation.
				if(loseLoop++ > 5) {
					endAnimComplete = true;
				}
			break;
		}
	}
}

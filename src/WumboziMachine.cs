/*
 * Drives an animated slot-machine scene that, after a play session, counts the session score into
 * a two-column light meter, hands out card awards and then settles into a game-over idle loop.
 * Control moves through a top-level state (Idle, Pull, Score, Fanfare, Awards, GameOver,
 * Leaderboard) plus sub-states for the tally, the scoring steps and the award sequence. Most
 * transitions are triggered by completion callbacks from the main and card-slot animations, by
 * tweener timers, or by taps in handleInput, while the per-frame update advances the score
 * count-up and the award timer. Meter progress (leftover score and next light index) is read from
 * and written back to the saved session, so it carries across instances. Outcomes are announced to
 * other code as "event_wumbozi_machine" events on the shared dispatcher.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WumboziMachine : AnimatedElement, IPrimaryButton {

	/// <summary>
	/// Top-level phase; update and handleInput switch on it, and _setState runs the entry work for
	/// each value.
	/// </summary>
	enum StateWumboziMachine		
	{
		None,
		Idle,
		Pull,
		Fanfare,
		GameOver,
		Leaderboard,
		Awards,
		Score
	}

	/// <summary>
	/// Whether the score count-up is running; update only advances the tally while this is Looping.
	/// </summary>
	enum StateTally
	{
		None,
		Looping,
		Paused,
		Finished
	}

	/// <summary>
	/// Steps of the award sequence: intro clip, dispensing cards one by one, exit fanfare, closing
	/// clip.
	/// </summary>
	enum StateAwards
	{
		None,
		Start,
		Looping,
		Finishing,
		Finished
	}

	/// <summary>
	/// Which part of the score is being counted: the session score first, then an optional daily
	/// bonus that is shown and counted up, then the final total.
	/// </summary>
	enum StateScoring
	{
		None,
		Minigames,
		Daily,
		DailyTally,
		Finished
	}

	private SubButtonElement _mainButton;
	private WMTweener _tweener;

	/// <summary>
	/// Score needed for an award; it also sizes the light meter, because the eight meter rows
	/// together cost exactly this much score.
	/// </summary>
	private int _awardThreshold;
	/// <summary>
	/// Score accumulated toward the next meter row, carried between instances through the saved
	/// session.
	/// </summary>
	private float _meterScore;
	/// <summary>
	/// Index (0 to 7) of the next meter row to light; rows below it are already lit.
	/// </summary>
	private int _nextLight;
	/// <summary>
	/// Counts camera shake steps; _shakeCamera clears it when the sequence ends.
	/// </summary>
	private int _shakes;
	private bool _startBonuses;

	private WumboziMachine.StateWumboziMachine _state;
	private WumboziMachine.StateTally _stateTally;
	private WumboziMachine.StateAwards _stateAwards;
	private WumboziMachine.StateScoring _stateScoring;

	/// <summary>
	/// Count-up value that chases _goalScore during the Score state.
	/// </summary>
	private float _tallyScore;
	private float _goalScore;

	/// <summary>
	/// Awards still waiting to be dispensed; _giveAward decrements it and _showPrize uses it to
	/// work out which award to reveal.
	/// </summary>
	private int _awardsEarned;
	/// <summary>
	/// Countdown before the next award is dispensed; zero or below means no countdown is pending.
	/// </summary>
	private float _awardLoopTimer;

	private CardDatabase _cardDB;
	private WumboziLight[,] _lights;
	private WumboziLight _wumboLight;
	private AnimatedElement _mainAnimation;
	private AnimatedElement _magicAnimation;
	private AnimatedElement _cardSlotAnimation;
	private TextElement _textScore;
	private AnimatedElement _burstMagic;
	private AnimatedElement _wumboSymbol;
	private TextElement _scoreThreshold;
	private IList<Award> _awards;
	private IList<CardInfo> _awardInfos;
	private WumboziHorses _horses;
	private WumboziMagic _magic;
	private CollectionBook _book;

	/// <summary>
	/// Set by doTallyFanfareMagic; it stops the idle variations and makes the fanfare end in the
	/// glitch clip instead of the awards sequence.
	/// </summary>
	private bool _glitch;
	private float _baseScaleX = 1.0f;
	private float _baseScaleY = 1.0f;

	/// <summary>
	/// Number of callbacks received from the current main clip, minus one. _doMainAnimation resets
	/// it to -1, so the first callback of each clip sees 0, and the per-clip switches use it as a
	/// step index.
	/// </summary>
	private int animCount = -1;
	/// <summary>
	/// Last voice clip started, kept so later steps and dispose can stop it by name.
	/// </summary>
	private string wumboVoiceClip = "WB_109_EN";
	/// <summary>
	/// Set once the last meter row is reached; after that the meter stops filling and the daily
	/// bonus is not counted up. Nothing shown resets it.
	/// </summary>
	private bool _flagCountOver;

	/// <summary>
	/// While true, _doShake keeps rescheduling itself.
	/// </summary>
	private bool _shakeActive = true;
	/// <summary>
	/// Base tally rate in score per second; _increaseTallySpeed adds up to 250 on top.
	/// </summary>
	private float _tallySpeed = 100.0f;
	private float _baseTextScale = 0.8f;
	// Timers
	private float _idleMin = 3.0f;
	private float _idleMax = 7.0f;

	/// <summary>
	/// Previous idle choice, so _doIdle avoids picking the same variation twice in a row.
	/// </summary>
	private int _lastIdle = -1;

	static Dictionary<string, int> fx;
	static Dictionary<string, int> fy;
	static Dictionary<string, int> fz;

	public WumboziMachine(WMTweener pTweener, params object[] pParams) : base(pParams) {
		_tweener = pTweener;
		// The button is created here but only becomes a child element when addSubButtons is
		// called.
		_mainButton = new SubButtonElement(this, pTweener, new object[0]);
		_mainButton.setCustomHitSize(12f, 16f, 0f, 0f);
		_cardDB = SaveManager.instance.saveData.cardDatabase;
		_awards = new List<Award>();
		_awardInfos = new List<CardInfo>();
		// Restore meter progress from the saved session so a partly filled meter continues where
		// it stopped.
		_meterScore = SaveManager.instance.saveData.gameData.session.meterScore;
		_nextLight = SaveManager.instance.saveData.gameData.session.meterNextLight;

		_mainAnimation = new AnimatedElement(new object[]{"id", "Wumbozi Master Prefab", "asset", "WumboMaster"});
		_magicAnimation = new AnimatedElement(new object[]{"id", "Wumbozi Magic Master Prefab", "asset", "Wumbo_Magic_Overlay"});
		_cardSlotAnimation = new AnimatedElement(new object[]{"id", "Wumbozi Card Slot Prefab", "asset", "Wumbo_Card_Slot"});
		// Only the main and card-slot clips report back; their callbacks drive most of the state
		// changes.
		_mainAnimation.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(_onAnimationEventWumbozi));
		_cardSlotAnimation.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(_onAnimationEventCardSlot));
		addElement<AnimatedElement>(_mainAnimation);
		addElement<AnimatedElement>(_magicAnimation);
		addElement<AnimatedElement>(_cardSlotAnimation);

		_burstMagic = addElement<AnimatedElement>(new AnimatedElement(new object[]{"asset", "moving magic"}));
		_burstMagic.sortingLayerName = "Foreground";
		_burstMagic.lockSortingLayer();
		_burstMagic.setActive(false);

		_horses = addElement<WumboziHorses>(new WumboziHorses(new object[]{"id", "Horses", "asset", "HorseAnimations"}));
		_horses.DoIdle();
		_magic = addElement<WumboziMagic>(new WumboziMagic(new object[]{"id", "Magic"}));

		// Eight rows, each with a left light [i,0] and a right light [i,1]. Colours cycle yellow,
		// pink, blue by row; for example row 4 gives 4 % 3 = 1, so pink.
		_lights = new WumboziLight[8, 2];
		TypeWumboziLight lightType = TypeWumboziLight.None;
		for (int i = 0; i < _lights.GetLength(0); i++) {
			switch (i % 3) {
				case 0:
					lightType = TypeWumboziLight.Yellow;
					break;
				case 1:
					lightType = TypeWumboziLight.Pink;
					break;
				case 2:
					lightType = TypeWumboziLight.Blue;
					break;
			}
			// Each row sits 0.7 lower than the one above and 0.043 further from the centre, so the
			// two columns fan outward as they go down.
			_lights[i, 0] = addElement<WumboziLight>(new WumboziLight(new object[]{"asset", "WumboLights", "x", -2.74f - 0.043f * i, "y", 0.97f - 0.7f * i, "type", lightType}));
			_lights[i, 1] = addElement<WumboziLight>(new WumboziLight(new object[]{"asset", "WumboLights", "x", 2.83f + 0.043f * i, "y", 0.97f - 0.7f * i, "type", lightType}));
			// Mirror the right-hand light horizontally.
			_lights[i, 1].renderable.scaleX *= -1f;
			// Rows already lit in an earlier session are shown in their static lit pose.
			if (i < _nextLight) {
				_lights[i, 0].DoStatic();
				_lights[i, 1].DoStatic();
			}
		}
		_wumboLight = addElement<WumboziLight>(new WumboziLight(new object[]{"asset", "WumboLights", "x", 0, "y", -5.24f, "type", TypeWumboziLight.Wumbo}));

		Element title = addElement<Element>(new Element(new object[]{"asset", "menu_the_great_wumbozi_" + LanguageManager.instance.getLanguage(), "y", 4.7f}));
		title.sortingLayerName = "Midground 5";
		title.lockSortingLayer();

		// Entering Idle starts the random idle-animation loop through _primeIdle.
		_setState(StateWumboziMachine.Idle);
	}

	public int awardThreshold {
		get { return _awardThreshold; }
		set { _awardThreshold = value; }
	}

	/// <summary>
	/// Turning this on starts a new shake chain after a random 1 to 3 second delay; turning it off
	/// lets the running chain stop at its next reschedule.
	/// </summary>
	public bool shakeActive {
		get { return _shakeActive; }
		set {
			_shakeActive = value;
			if (_shakeActive) {
				_doShake(WMUtils.getRandom(1f, 3f));
			}
		}
	}

	/// <summary>
	/// Resets the UI camera in case a shake is in progress, stops the current voice line and drops
	/// references before the base dispose. Timer callbacks such as _triggerWumboziFlap check
	/// doDelete and null before acting.
	/// </summary>
	public override void dispose() {
		ViewManager.instance.uiCamera.reset();
		for (int i = 0; i < _lights.GetLength(0); i++) {
			for (int j = 0; j < _lights.GetLength(1); j++) {
				_lights[i, j] = null;
			}
		}
		RalnoTec.instance.sound.stopClip(wumboVoiceClip);
		_lights = null;
		_book = null;
		_mainButton = null;
		_tweener = null;
		_cardDB = null;
		_wumboLight = null;
		_mainAnimation = null;
		_magicAnimation = null;
		_cardSlotAnimation = null;
		_textScore = null;
		_wumboSymbol = null;
		_scoreThreshold = null;
		_awards = null;
		_awardInfos = null;
		_horses = null;
		_magic = null;
		_burstMagic = null;
		base.dispose();
	}

	/// <summary>
	/// Each frame: in Score, advances the count-up and feeds each increment to the light meter; in
	/// Awards, runs the countdown between dispensed cards and ends the sequence once every award
	/// has left.
	/// </summary>
	public override void update(float dt) {
		base.update(dt);
		switch (_state) {
			case StateWumboziMachine.Score:
				// The count-up stops as soon as it reaches the goal, so the bonus step below is
				// scheduled only once per goal. _resumeScoreTallying raises the goal to start it
				// again for the daily bonus.
				if (_isTallyLooping() && _tallyScore < _goalScore) {
					// Example: a speed bonus of 125 at 60 frames per second gives (100 + 125) / 60
					// = 3.75 points per frame.
					float delta = dt * (_tallySpeed + _increaseTallySpeed());
					_tallyScore += delta;
					_fillLightMeter(delta);
					// _fillLightMeter may already have set the tally to the goal when the last row
					// lit.
					if (_tallyScore >= _goalScore) {
						Debug.Log("Bonus");
						// The shown value is capped at the award threshold; with threshold 1000
						// and goal 1500 it shows 1000.
						if (_tallyScore >= _awardThreshold) {
							_textScore.setText(_awardThreshold.ToString());
						} else {
							_textScore.setText(_goalScore.ToString());
						}
						_tweener.timer(0.5f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(_startBonusNotifications), new object[0]);
					} else if (_tallyScore < _goalScore) {
						// Only the session score and the daily-bonus count-up show running
						// numbers; each frame the text pops to 0.5 above its base scale.
						if (_stateScoring == StateScoring.Minigames || _stateScoring == StateScoring.DailyTally) {
							_textScore.setText(Mathf.Round(_tallyScore).ToString());
							_tweener.tween(_textScore.renderable, 0.05f, WMTweener.tweenDict(new object[]{"scaleX", _baseTextScale + 0.5f, "scaleY", _baseTextScale + 0.5f}), true, string.Empty, 0f, "scale");
						}
					}
					Debug.Log("FILLING: " + _tallyScore + ", GOAL: " + _goalScore);
				}
				break;
			case StateWumboziMachine.Awards:
				if (_stateAwards == StateAwards.Looping) {
					// _showPrize arms this at 0.25; the step below runs once, on the frame the
					// value drops below zero.
					if (_awardLoopTimer > 0f) {
						_awardLoopTimer -= dt;
						if (_awardLoopTimer < 0f) {
							// If cards are still pending, dispense the next one. Otherwise play a
							// closing voice line: a fixed one in Story5, and one of two picked at
							// random in other states.
							if (_awardsEarned > 0) {
								_giveAward();
							} else {
								if (SaveManager.instance.saveData.storyData.storyState == StoryState.Story5) {
									wumboVoiceClip = "WB_120_EN";
									_doMainAnimation("Award 2 _120_VO");
								} else {
									int voiceLine = WMUtils.getRandom(1, 2);
									if (voiceLine == 1) {
										wumboVoiceClip = "WB_118_EN";
										_doMainAnimation("Award 2 _156_VO");
									} else if (voiceLine == 2) {
										wumboVoiceClip = "WB_119_EN";
										_doMainAnimation("Award 2 _157_VO");
									}
								}
								_playClip(wumboVoiceClip, 1f, true, false, false, 1f);
							}
						}
					}
					// Checked on every looping frame; with an empty award list it is true at once.
					if (_checkIfAllAwardsHaveLeft()) {
						_setStateAwards(StateAwards.Finishing);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Switches off all sixteen meter lights, and the central light only when asked.
	/// </summary>
	public void turnOffLights(bool pTurnOffWumboLight = false) {
		for (int i = 0; i < 8; i++) {
			_lights[i, 0].TurnOff();
			_lights[i, 1].TurnOff();
		}
		if (pTurnOffWumboLight) {
			_wumboLight.TurnOff();
		}
		_playClip("valtenex_wumboware_13_lightbulb2", 0.85f, true, false, false, 1f);
	}

	/// <summary>
	/// Completion of this clip dispatches MachineLeverPull.
	/// </summary>
	public void pullLever() {
		_setState(StateWumboziMachine.Pull);
		_playClip("valtenex_wumboware_3_leverpull_demo2", 0.85f, true, false, false, 1f);
		_doMainAnimation("Machine Lever Pull");
		_horses.DoLeverPull();
	}

	/// <summary>
	/// The machine stays in Pull until the pull-out clip completes. That callback then either skips
	/// straight to game over or starts the score sequence.
	/// </summary>
	public void doGameOver() {
		_setState(StateWumboziMachine.Pull);
		_doMainAnimation("MachineIdle_Pull Out");
		_horses.DoPullOut();
	}

	/// <summary>
	/// Completion of the highscore start clip brings in the card slot; the slot's completion
	/// dispatches MachineLeaderboard.
	/// </summary>
	public void doLeaderboard() {
		_setState(StateWumboziMachine.Leaderboard);
		_doMainAnimation("Machine highscore start");
		RalnoTec.instance.sound.stopClip(wumboVoiceClip);
		_horses.DoPullOut();
	}

	/// <summary>
	/// Completion of the end clip returns to GameOver without dispatching MachineGameOver.
	/// </summary>
	public void doCloseLeaderboard() {
		RalnoTec.instance.sound.stopClip(wumboVoiceClip);
		_doMainAnimation("Machine highscore end");
	}

	/// <summary>
	/// Taps (UP phase) let the player skip ahead. During the shuffle a tap starts scoring at once;
	/// during a count-up it completes the count; during the fanfare it jumps to awards; during the
	/// award intro it starts dispensing.
	/// </summary>
	public void handleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		switch (_state) {
			case StateWumboziMachine.Score:
				if (_mainAnimation.currentClip.Equals("Machine shuffle") && pPhase == INPUT_PHASE.UP) {
					_checkScore();
				} else if (_stateTally == StateTally.Looping && pPhase == INPUT_PHASE.UP) {
					// Skipping still feeds the remaining score through the meter, so the lights
					// and saved progress match a full count-up.
					_fillLightMeter(_goalScore - _tallyScore);
					_tallyScore = _goalScore;
					_startBonusNotifications();
				}
				break;
			case StateWumboziMachine.Fanfare:
				if (_mainAnimation.currentClip.Equals("NEW_Wumbo Fanfare_wlites") && pPhase == INPUT_PHASE.UP) {
					_setState(StateWumboziMachine.Awards);
				}
				break;
			case StateWumboziMachine.Awards:
				bool handled = false;
				// Awards are offered the input from last-added to first, stopping at the first
				// that handles it; only an unhandled tap advances the intro.
				for (int i = _awards.Count - 1; i >= 0; i--) {
					if (_awards[i].handleInput(pInput, pPhase, pPointer)) {
						handled = true;
						break;
					}
				}
				if (_mainAnimation.currentClip.Equals("Award 1") && !handled && pPhase == INPUT_PHASE.UP) {
					_setStateAwards(StateAwards.Looping);
				}
				break;
		}
	}

	/// <summary>
	/// Passed to each Award as its magic callback. Plays a yellow burst at the award's position, at
	/// half scale and with a random rotation.
	/// </summary>
	private void _doMagicBurstAward(Award pAward) {
		_burstMagic.setActive(true);
		_burstMagic.animate("burst 2", 0, 0f);
		_burstMagic.color = ConstantsApp.magicColorYellow;
		_burstMagic.pos.toPoint(pAward.pos);
		_burstMagic.renderable.scaleX = _burstMagic.renderable.scaleY = 0.5f;
		_burstMagic.renderable.rotationZ = WMUtils.getRandom(0f, 360f);
	}

	/// <summary>
	/// Captures the scale set by the base init, so the hover and press tweens below scale relative
	/// to it.
	/// </summary>
	protected override void _init(WMDictionary<string, object> pDict) {
		base._init(pDict);
		_baseScaleX = renderable.scaleX;
		_baseScaleY = renderable.scaleY;
	}

	public void renderUp() {
	}

	/// <summary>
	/// Hover grows the machine to 101% of its base scale, press shrinks it to 99%, and release or
	/// pointer-out returns it to 100%.
	/// </summary>
	public void renderOver() {
		_tweener.tween(_render, 0.15f, WMTweener.tweenDict(new object[]{"scaleX", _baseScaleX * 1.01f, "scaleY", _baseScaleY * 1.01f}), true, "quadIn", 0f, "def");
	}

	public void renderOut() {
		_tweener.tween(_render, 0.5f, WMTweener.tweenDict(new object[]{"scaleX", _baseScaleX * 1f, "scaleY", _baseScaleY * 1f}), true, "elasticOut", 0f, "def");
	}

	public void renderDown() {
		_tweener.tween(_render, 0.15f, WMTweener.tweenDict(new object[]{"scaleX", _baseScaleX * 0.99f, "scaleY", _baseScaleY * 0.99f}), true, "quadOut", 0f, "def");
	}

	public void renderReturnUp() {
		_tweener.tween(_render, 0.15f, WMTweener.tweenDict(new object[]{"scaleX", _baseScaleX * 1f, "scaleY", _baseScaleY * 1f}), true, "quadOut", 0f, "def");
		renderUp();
	}

	public void renderDisabled() {
	}

	/// <summary>
	/// Hidden on every state change; the states that need them show them again.
	/// </summary>
	private void _disableAnimations() {
		_cardSlotAnimation.renderable.visible = false;
		_magicAnimation.renderable.visible = false;
	}

	/// <summary>
	/// Every transition hides the overlay animations and idles the magic before running the entry
	/// work for the new state. Re-entering the current state repeats that work, as _finishTally
	/// does with Score.
	/// </summary>
	private void _setState(StateWumboziMachine pState) {
		_disableAnimations();
		_magic.DoIdle();
		_state = pState;
		switch (_state) {
			case StateWumboziMachine.Awards:
				_setStateAwards(StateAwards.Start);
				break;
			case StateWumboziMachine.Fanfare:
				// The fanfare starts from a dark board, central light included.
				turnOffLights(true);
				break;
			case StateWumboziMachine.GameOver:
				_playClip("poof_03", 0.3f, true, false, false, 1f);
				break;
			case StateWumboziMachine.Leaderboard:
				_playClip("poof_03", 0.3f, true, false, false, 1f);
				break;
			case StateWumboziMachine.Idle:
				_primeIdle();
				break;
		}
	}

	/// <summary>
	/// Reaching Finished creates the collection book once, placed 10 units beyond the view width on
	/// the right, so the award intro can slide it in.
	/// </summary>
	private void _setStateTally(StateTally pState) {
		_stateTally = pState;
		switch (_stateTally) {
			case StateTally.Finished:
				if (_book == null) {
					_book = addElement<CollectionBook>(new CollectionBook(_tweener, new object[]{"asset", "Collection_book", "x", ConstantsApp.VIEW_W + 10f, "z", -0.2f, "scale", 1.2f}));
					_book.sortingLayerName = "Foreground";
					_book.lockSortingLayer();
					_book.render();
				}
				break;
		}
	}

	/// <summary>
	/// Start plays the intro clip, whose last step moves to Looping. Looping dispenses the first
	/// card. Finishing sends the book away, dispatches MachineCollect and moves to Finished after 2
	/// seconds. Finished plays the end clip, whose completion leads to game over.
	/// </summary>
	private void _setStateAwards(StateAwards pState) {
		_stateAwards = pState;
		switch (_stateAwards) {
			case StateAwards.Start:
				// The book only comes in when there is something to collect.
				if (_awardsEarned > 0) {
					_book.EnterStageTo(ConstantsApp.VIEW_W - 0.5f, -1.5f, -0.2f);
				}
				_doMainAnimation("Award 1");
				_horses.DoAward();
				_magic.DoAward();
				break;
			case StateAwards.Looping:
				_doMainAnimation("Award 2 _ Loop");
				// Clearing the timer keeps update from dispensing again until _showPrize arms it.
				_awardLoopTimer = 0f;
				_giveAward();
				break;
			case StateAwards.Finishing:
				_leaveBook();
				RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_wumbozi_machine", new object[]{"type", EventWumboziMachine.MachineCollect}));
				// When the first fanfare clip ends, _playSound plays the second one using the
				// packed name and volume.
				_playClip("sbmg_fanfarewinnerv1", 0.7f, true, false, false, 1f).onComplete(new WMSoundClip.SoundOverDelegate(_playSound), new object[]{"sbmg_slotswinnerv3", 0.7f});
				_tweener.timer(2f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(_completeAwardsFinishing), new object[0]);
				break;
			case StateAwards.Finished:
				RalnoTec.instance.sound.stopClip(wumboVoiceClip);
				_doMainAnimation("Award End");
				_horses.DoAwardEnd();
				break;
		}
	}

	private void _completeAwardsFinishing(params object[] pParams) {
		_setStateAwards(StateAwards.Finished);
	}

	/// <summary>
	/// Daily starts the daily-bonus display at once; Finished ends the count-up and shows the
	/// total.
	/// </summary>
	private void _setStateScoring(StateScoring sState) {
		Debug.Log("Scoring State: " + sState);
		_stateScoring = sState;
		switch (_stateScoring) {
			case StateScoring.Daily:
				_showDailyBonus(0f);
				break;
			case StateScoring.Finished:
				_setStateTally(StateTally.Finished);
				_showTotalScore(0f);
				break;
		}
	}

	/// <summary>
	/// Hides every award along with the departing book.
	/// </summary>
	private void _leaveBook(params object[] pParams) {
		_book.LeaveStage();
		for (int i = 0; i < _awards.Count; i++) {
			_awards[i].renderable.visible = false;
		}
	}

	/// <summary>
	/// After the delay in pParams[0], which must be a boxed float, rocks the machine between +2 and
	/// -2 degrees and settles it at 0. The last tween's completion schedules the next shake with a
	/// new 1 to 3 second delay, so the chain runs until _shakeActive is false.
	/// </summary>
	private void _doShake(params object[] pParams) {
		if (_shakeActive) {
			_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", 2f}), true, string.Empty, (float)pParams[0], "shake");
			_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", -2f}), false, string.Empty, 0f, "shake");
			_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", 2f}), false, string.Empty, 0f, "shake");
			_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", -2f}), false, string.Empty, 0f, "shake");
			_tweener.tween(_render, 0.1f, WMTweener.tweenDict(new object[]{"rotationZ", 2f}), false, string.Empty, 0f, "shake");
			_tweener.tween(_render, 0.05f, WMTweener.tweenDict(new object[]{"rotationZ", 0f}), false, string.Empty, 0f, "shake").onComplete(new WMTweenDef.TweenCompleteDelegate(_doShake), new object[]{WMUtils.getRandom(1f, 3f)});
		}
	}

	/// <summary>
	/// Zooms the UI camera in by 5% and starts a chain of random offsets of up to 0.6 on each axis.
	/// </summary>
	private void _startShakeCamera(params object[] pParams) {
		if (ViewManager.instance.uiCamera != null) {
			ViewManager.instance.uiCamera.size *= 0.95f;
		}
		_shakes++;
		_tweener.tween(ViewManager.instance.uiCamera.renderable, 0.05f, WMTweener.tweenDict(new object[]{"x", WMUtils.getRandom(-0.6f, 0.6f), "y", WMUtils.getRandom(-0.6f, 0.6f)}), false, "bump", 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_shakeCamera), new object[0]);
	}

	private void _shakeCamera(params object[] pParams) {
		// Because of the post-increment, the checks see 1 through 9: eight more offsets follow the
		// first, and at 9 the camera is reset and the counter cleared.
		if (_shakes++ > 8) {
			ViewManager.instance.uiCamera.reset();
			_shakes = 0;
			return;
		}
		_tweener.tween(ViewManager.instance.uiCamera.renderable, 0.05f, WMTweener.tweenDict(new object[]{"x", WMUtils.getRandom(-0.6f, 0.6f), "y", WMUtils.getRandom(-0.6f, 0.6f)}), false, "bump", 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_shakeCamera), new object[0]);
	}

	/// <summary>
	/// Returns a tally speed bonus from 0 to 250 based on the share of games unlocked. In Story1,
	/// Story2 and the Story3 states only non-IAP games count, and the first ten unlocked ones are
	/// ignored: 25 of 30 unlocked gives (25 - 10) / 30 = 0.5, so 125. In later states all games
	/// count: 20 of 40 unlocked also gives 125. With no games it returns 0, which avoids dividing
	/// by zero.
	/// </summary>
	private float _increaseTallySpeed() {
		int totalGames = 0;
		float ratio = 0f;
		StoryState story = SaveManager.instance.saveData.storyData.storyState;
		if (story == StoryState.Story1 || story == StoryState.Story2 || story == StoryState.Story3A || story == StoryState.Story3B || story == StoryState.Story3C) {
			totalGames = SaveManager.instance.saveData.cardDatabase.numberOfNonIAPGames;
			if (totalGames <= 0) {
				return 0f;
			}
			ratio = Mathf.Max(0f, (float)(SaveManager.instance.saveData.cardDatabase.numberOfUnlockedNonIAPGames - 10) / (float)totalGames);
		} else {
			totalGames = SaveManager.instance.saveData.cardDatabase.numberOfGames;
			if (totalGames <= 0) {
				return 0f;
			}
			ratio = Mathf.Max(0f, (float)SaveManager.instance.saveData.cardDatabase.numberOfUnlockedGames / (float)totalGames);
		}
		return Mathf.Min(ratio, 1f) * 250f;
	}

	/// <summary>
	/// Lights both lights of the current row, plays a bulb sound whose pitch rises by 0.1 per row,
	/// advances the index and saves it.
	/// </summary>
	private void _turnOnLight() {
		// An index past the last row wraps to 0 and returns to the normal tally loop. Reaching row
		// 6 switches the horses and magic to the intense loop for the last two rows.
		if (_nextLight > 7) {
			_nextLight = 0;
			_doNormalTally();
		} else if (_nextLight == 6) {
			_doIntenseTally();
		}
		_lights[_nextLight, 0].TurnOn();
		_lights[_nextLight, 1].TurnOn();
		float pitch = _nextLight * 0.1f;
		_playClip("valtenex_wumboware_12_lightbulb1", 0.85f, true, false, false, pitch);
		_nextLight++;
		SaveManager.instance.saveData.gameData.session.meterNextLight = _nextLight;
	}

	private void _doIntenseTally() {
		_horses.DoTallyLoop2();
		_magic.DoTally2();
	}

	private void _doNormalTally() {
		_horses.DoTallyLoop1();
		_magic.DoTally1();
	}

	private void _triggerWumboziFlap(params object[] pParams) {
		// Runs from a timer, so it may fire after the machine has been deleted.
		if (!doDelete && _mainAnimation != null) {
			int line = WMUtils.getRandom(2, 8);
			if (line == 2) {
				_doMainAnimation("Machine Game Over 112_Lip");
				wumboVoiceClip = "WB_11" + line + "_EN";
				_playClip(wumboVoiceClip, 1f, true, false, false, 1f).onComplete(new WMSoundClip.SoundOverDelegate(_stopFlapping), new object[0]);
			} else if (line == 5) {
				_doMainAnimation("Machine Game Over 115_Lip");
				wumboVoiceClip = "WB_11" + line + "_EN";
				_playClip(wumboVoiceClip, 1f, true, false, false, 1f).onComplete(new WMSoundClip.SoundOverDelegate(_stopFlapping), new object[0]);
			} else if (line == 8) {
				int variant = WMUtils.getRandom(1, 2);
				_doMainAnimation("Machine Game Over 12" + variant + "_Lip");
				wumboVoiceClip = "WB_12" + variant + "_EN";
				_playClip(wumboVoiceClip, 1f, true, false, false, 1f).onComplete(new WMSoundClip.SoundOverDelegate(_stopFlapping), new object[0]);
			} else {
				wumboVoiceClip = "WB_11" + line + "_EN";
				_playClip(wumboVoiceClip, 1f, true, false, false, 1f);
				if (SaveManager.instance.saveData.storyData.storyState == StoryState.Story4) {
					_doMainAnimation("Machine Game Over Idle_Boss");
				} else {
					_doMainAnimation("Machine Game Over Idle");
				}
			}
		}
	}

	/// <summary>
	/// Receives every callback from the main clip and acts on the current clip name. For multi-step
	/// clips, animCount selects the step, and each step usually plays a sound or starts the next
	/// clip or state. The clip names here must match the names passed to _doMainAnimation.
	/// </summary>
	private void _onAnimationEventWumbozi() {
		switch (_mainAnimation.currentClip) {
			// Idle clips play sounds on their steps and call _primeIdle on their last step, which
			// keeps the idle loop going.
			case "Machine Poke":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("metal_squeak_small_02", 0.4f, true, false, false, 1f);
						break;
					case 1:
						_playClip("sbmg_mechanical_sqeekv1", 0.4f, true, false, false, 1f);
						break;
					case 2:
						_playClip("sbmg_mechanicalv1", 0.85f, true, false, false, 1f);
						break;
					case 3:
						_playClip("sbmg_mechanicalv1", 0.85f, true, false, false, 1f);
						break;
					case 4:
						_playClip("metal_squeak_small_08", 0.4f, true, false, false, 1f);
						break;
					case 5:
						_primeIdle();
						break;
				}
				break;
			case "Machine Lean":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("sbmg_mechanicalv2", 0.85f, true, false, false, 1f);
						break;
					case 1:
						_playClip("metal_squeak_small_08", 0.4f, true, false, false, 1f);
						break;
					case 2:
						_playClip("rusty_iron_knob_turn_single_10", 0.4f, true, false, false, 1f);
						break;
					case 3:
						_playClip("metal_squeak_small_02", 0.4f, true, false, false, 1f);
						break;
					case 4:
						_primeIdle();
						break;
				}
				break;
			case "Machine Handle Glow":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("magical_sweep_15", 0.4f, true, false, false, 1f);
						break;
					case 1:
						RalnoTec.instance.sound.stopClip("magical_sweep_15");
						_primeIdle();
						break;
				}
				break;
			case "Machine Look":
				_primeIdle();
				break;
			case "Machine Glitch":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("metal_squeak_small_08", 0.7f, true, false, false, 1f);
						_playClip("sbmg_machine_shutsdownv1", 0.85f, true, false, false, 1f);
						break;
					case 1:
						_playClip("metal_squeak_small_02", 0.7f, true, false, false, 1f);
						break;
					case 2:
						_playClip("poof_03", 0.3f, true, false, false, 1f);
						break;
					case 3:
						_primeIdle();
						break;
				}
				break;
			case "Award 1":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("card_shuffle01", 0.85f, true, false, false, 1f);
						_playClip("magical_sweep_01", 0.7f, true, false, false, 1f);
						break;
					case 1:
						_playClip("magical_sweep_13", 0.85f, true, false, false, 1f);
						break;
					case 2:
						_playClip("spin", 0.85f, true, false, false, 1f);
						break;
					case 3:
						_playClip("poof_03", 0.3f, true, false, false, 1f);
						break;
					case 4:
						if (_wumboSymbol != null) {
							_wumboSymbol.pos.x -= 100f;
						}
						// Fourth step of the intro: shifts the symbol back by the 100 units that
						// _onLastLight added, then starts dispensing.
						_setStateAwards(StateAwards.Looping);
						break;
				}
				break;
			// After a closing voice line, the award loop clip resumes.
			case "Award 2 _120_VO":
			case "Award 2 _156_VO":
			case "Award 2 _157_VO":
				_doMainAnimation("Award 2 _ Loop");
				break;
			case "Award End":
				_setState(StateWumboziMachine.GameOver);
				_doGameOverIdle(true);
				break;
			case "NEW_Wumbo Fanfare_wlites":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("sbmg_slotswinnerv1", 0.7f, true, false, false, 1f);
						break;
					case 1:
						_playClip("sbmg_slotswinnerv2", 0.7f, true, false, false, 1f);
						_startShakeCamera();
						break;
					// _glitch diverts the fanfare into the glitch clip instead of the awards.
					case 2:
						if (_glitch) {
							_doMainAnimation("Machine Glitch");
							_horses.DoAwardEnd();
						} else {
							Debug.Log("[WumboziMachine](doAwards)");
							_setState(StateWumboziMachine.Awards);
						}
						break;
				}
				break;
			case "Machine Game Over Start":
				_doMainAnimation("Machine Game Over Idle");
				break;
			case "Machine Game Over Start_Boss":
				_doMainAnimation("Machine Game Over Idle_Boss");
				break;
			// On the fourth step of either game-over idle clip, a flap is scheduled 2.5 to 5
			// seconds later. The flap's clip resets the step count, and when it returns to idle
			// the cycle repeats.
			case "Machine Game Over Idle":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("sbmg_mechanical_sqeekv1", 0.85f, true, false, false, 1f);
						break;
					case 1:
						_playClip("sbmg_mechanical_sqeekv2", 0.85f, true, false, false, 1f);
						break;
					case 2:
						_playClip("sbmg_mechanical_sqeekv1", 0.85f, true, false, false, 1f);
						break;
					case 3:
						_tweener.timer(WMUtils.getRandom(2.5f, 5f), 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(_triggerWumboziFlap), new object[0]);
						break;
				}
				break;
			case "Machine Game Over Idle_Boss":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("sbmg_mechanical_sqeekv1", 0.85f, true, false, false, 1f);
						break;
					case 1:
						_playClip("sbmg_mechanicalv1", 0.85f, true, false, false, 1f);
						break;
					case 2:
						_playClip("sbmg_mechanicalv2", 0.85f, true, false, false, 1f);
						break;
					case 3:
						_playClip("sbmg_mechanicalv1", 0.85f, true, false, false, 1f);
						break;
					case 4:
						_playClip("sbmg_mechanical_sqeekv2", 0.85f, true, false, false, 1f);
						break;
					case 5:
						_tweener.timer(WMUtils.getRandom(2.5f, 5f), 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(_triggerWumboziFlap), new object[0]);
						break;
				}
				break;
			// Lip-sync clips only add sounds on their steps; _stopFlapping returns to idle when
			// the voice line ends.
			case "Machine Game Over 112_Lip":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("sbmg_mechanicalv1", 0.85f, true, false, false, 1f);
						break;
					case 1:
						_playClip("sbmg_mechanicalv2", 0.85f, true, false, false, 1f);
						break;
				}
				break;
			case "Machine Game Over 115_Lip":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("rusty_iron_knob_turn_single_10", 0.4f, true, false, false, 1f);
						break;
					case 1:
						_playClip("metal_squeak_small_02", 0.4f, true, false, false, 1f);
						break;
					case 2:
						_playClip("sbmg_mechanicalv1", 0.85f, true, false, false, 1f);
						break;
					case 3:
						_playClip("sbmg_mechanicalv2", 0.85f, true, false, false, 1f);
						break;
					case 4:
						_playClip("rusty_iron_knob_turn_single_10", 0.4f, true, false, false, 1f);
						break;
				}
				break;
			case "Machine Game Over 121_Lip":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("sbmg_mechanicalv1", 0.85f, true, false, false, 1f);
						break;
					case 1:
						_playClip("sbmg_mechanical_sqeekv1", 0.4f, true, false, false, 1f);
						break;
					case 2:
						_playClip("rusty_iron_knob_turn_single_10", 0.4f, true, false, false, 1f);
						break;
					case 3:
						_playClip("sbmg_mechanicalv2", 0.85f, true, false, false, 1f);
						break;
				}
				break;
			case "Machine Game Over 122_Lip":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("metal_squeak_small_02", 0.4f, true, false, false, 1f);
						break;
					case 1:
						_playClip("metal_squeak_small_08", 0.4f, true, false, false, 1f);
						break;
					case 2:
						_playClip("metal_squeak_small_02", 0.4f, true, false, false, 1f);
						break;
					case 3:
						_playClip("rusty_iron_knob_turn_single_10", 0.4f, true, false, false, 1f);
						break;
					case 4:
						_playClip("sbmg_mechanical_sqeekv1", 0.4f, true, false, false, 1f);
						break;
					case 5:
						_playClip("sbmg_mechanical_sqeekv2", 0.4f, true, false, false, 1f);
						break;
					case 6:
						_playClip("sbmg_mechanicalv1", 0.85f, true, false, false, 1f);
						break;
					case 7:
						_playClip("sbmg_mechanicalv2", 0.85f, true, false, false, 1f);
						break;
					case 8:
						_playClip("sbmg_mechanicalv1", 0.85f, true, false, false, 1f);
						break;
					case 9:
						_playClip("sbmg_mechanicalv2", 0.85f, true, false, false, 1f);
						break;
					case 10:
						_playClip("sbmg_mechanical_sqeekv1", 0.4f, true, false, false, 1f);
						break;
					case 11:
						_playClip("sbmg_mechanicalv2", 0.85f, true, false, false, 1f);
						break;
				}
				break;
			// Slows the loop to half speed while the card slot shoots out.
			case "Machine highscore start":
				_cardSlotAnimation.setActive(true);
				_doMainAnimation("Machine highscore Loop");
				_mainAnimation.speed = 0.5f;
				_cardSlotAnimation.animate("Slot shoot");
				_cardSlotAnimation.sortingLayerName = "Midground 2";
				break;
			case "Machine highscore end":
				_setState(StateWumboziMachine.GameOver);
				_doGameOverIdle(false);
				break;
			case "Machine Lever Pull":
				RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_wumbozi_machine", new object[]{"type", EventWumboziMachine.MachineLeverPull}));
				break;
			case "MachineIdle_Pull Out":
				// When checkIfSkipScoring is true, the whole score sequence is skipped and the
				// machine goes straight to game over.
				if (SaveManager.instance.saveData.storyData.checkIfSkipScoring()) {
					_setState(StateWumboziMachine.GameOver);
					_doGameOverStart();
				} else {
					_setState(StateWumboziMachine.Score);
					_doMainAnimation("Machine shuffle");
					_setStateScoring(StateScoring.Minigames);
					_horses.DoShuffle();
					_magic.DoShuffle();
				}
				break;
			case "Machine shuffle":
				animCount++;
				switch (animCount) {
					case 0:
						_playClip("card_shuffle01", 0.85f, true, false, false, 1f);
						_playClip("magical_sweep_01", 0.7f, true, false, false, 1f);
						break;
					case 1:
						_playClip("card_shuffle03", 0.85f, true, false, false, 1f);
						_playClip("magical_sweep_02", 0.7f, true, false, false, 1f);
						break;
					case 2:
						// After two sound steps the shuffle moves on to scoring, unless a tap
						// already did.
						_checkScore();
						break;
				}
				break;
			case "Machine Score Tally Start":
				animCount++;
				// Starts the count-up on the clip's second step, then restarts into the loop clip.
				if (animCount == 1) {
					_startTally();
					_playClip("spin", 0.85f, true, true, false, 1f);
					_mainAnimation.resetCurrentClip();
					_doMainAnimation("Machine Score Tally Loop");
				}
				break;
			case "Machine Score Tally End":
				RalnoTec.instance.sound.stopClip("spin");
				// Stops the looping spin sound started along with the count-up.
				_giveOutAwards();
				break;
		}
	}

	/// <summary>
	/// Card-slot callbacks: a finished card ejection reveals the next award; a finished leaderboard
	/// shot hides the slot, dispatches MachineLeaderboard and plays one of two voice lines.
	/// </summary>
	private void _onAnimationEventCardSlot() {
		switch (_cardSlotAnimation.currentClip) {
			case "Award Card - Slot":
				_showPrize();
				break;
			case "Slot shoot":
				_cardSlotAnimation.renderable.visible = false;
				RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_wumbozi_machine", new object[]{"type", EventWumboziMachine.MachineLeaderboard}));
				RalnoTec.instance.sound.stopClip(wumboVoiceClip);
				wumboVoiceClip = WMUtils.getRandom(-2f, 2f) >= 0f ? "WB_123_EN" : "WB_124_EN";
				_playClip(wumboVoiceClip, 1f, true, false, false, 1f);
				break;
		}
	}

	/// <summary>
	/// Skipped if the machine was deleted, or if the leaderboard opened while the line was playing.
	/// </summary>
	private void _stopFlapping(params object[] pParams) {
		if (!doDelete && _mainAnimation != null && _state != StateWumboziMachine.Leaderboard) {
			if (SaveManager.instance.saveData.storyData.storyState == StoryState.Story4) {
				_doMainAnimation("Machine Game Over Idle_Boss");
			} else {
				_doMainAnimation("Machine Game Over Idle");
			}
		}
	}

	/// <summary>
	/// Sound-over callback that expects the clip name in pParams[0] and the volume in pParams[1].
	/// </summary>
	private void _playSound(params object[] pParams) {
		if (!doDelete) {
			string clip = pParams[0].ToString();
			float volume = Convert.ToSingle(pParams[1]);
			_playClip(clip, volume, true, false, false, 1f);
		}
	}

	/// <summary>
	/// After the symbol flips forward, the threshold text grows in from zero scale and the symbol
	/// holds its back pose; after it flips back, it is hidden.
	/// </summary>
	public void onAnimationEventWumboSymbol() {
		if (_wumboSymbol != null) {
			switch (_wumboSymbol.currentClip) {
				case "Flip_forward":
					if (_scoreThreshold != null) {
						_scoreThreshold.renderable.scaleX = _scoreThreshold.renderable.scaleY = 0f;
						_scoreThreshold.setActive(true);
						_scoreThreshold.sortingLayerName = "Midground 1";
						_scoreThreshold.sortingOrder = 10;
						_tweener.tween(_scoreThreshold.renderable, 0.2f, WMTweener.tweenDict(new object[]{"scaleX", _baseTextScale + 0.4f, "scaleY", _baseTextScale + 0.4f}), true, string.Empty, 0f, "def");
					}
					_wumboSymbol.animate("Back_static");
					break;
				case "Flip_back":
					_wumboSymbol.renderable.visible = false;
					break;
			}
		}
	}

	/// <summary>
	/// Adds score to the meter and lights as many rows as it pays for. Rows 0 to 5 each cost a
	/// twelfth of the award threshold, and rows 6 and 7 a quarter each, so all eight cost the whole
	/// threshold; with threshold 1200 that is 100 for each early row and 300 for each of the last
	/// two. The comparisons are strict, so an exact match waits for more score. Returns true only
	/// when the last row lit during this call.
	/// </summary>
	private bool _fillLightMeter(float pDeltaScore) {
		bool reachedLast = false;
		if (!_flagCountOver) {
			_meterScore += pDeltaScore;
			bool filling = true;
			while (filling) {
				if (_nextLight < 6) {
					if (_meterScore > _awardThreshold * 0.5 / 6d) {
						_turnOnLight();
						_meterScore -= _awardThreshold * 0.5f / 6f;
					} else {
						filling = false;
					}
				}
				if (_nextLight == 6) {
					if (_meterScore > _awardThreshold * 0.5f / 2f) {
						_turnOnLight();
						_meterScore -= _awardThreshold * 0.5f / 2f;
					} else {
						filling = false;
					}
				}
				// Lighting the last row resets the meter through _onLastLight, blocks further
				// filling and snaps the tally to its goal.
				if (_nextLight == 7) {
					if (_meterScore > _awardThreshold * 0.5f / 2f) {
						_turnOnLight();
						_meterScore -= _awardThreshold * 0.5f / 2f;
						_onLastLight();
						_flagCountOver = true;
						reachedLast = true;
						filling = false;
						_tallyScore = _goalScore;
					} else {
						filling = false;
					}
				}
			}
			// Saves the leftover so the next session continues the partial row.
			SaveManager.instance.saveData.gameData.session.meterScore = _meterScore;
		}
		return reachedLast;
	}

	/// <summary>
	/// _turnOnLight has already advanced past row 7; this resets the index to 0, turns the central
	/// light on, switches the rows off and shifts the symbol +100 on x.
	/// </summary>
	private void _onLastLight(params object[] pParams) {
		if (_wumboSymbol != null) {
			_wumboSymbol.pos.x += 100f;
		}
		_nextLight = 0;
		SaveManager.instance.saveData.gameData.session.meterNextLight = _nextLight;
		if (!_wumboLight.IsOn()) {
			_wumboLight.TurnOn();
		}
		_doNormalTally();
		turnOffLights(false);
	}

	/// <summary>
	/// Acts only in Score. Creates the score text once, pops it in from zero scale, starts the
	/// looping tally sound and sets the tally to Looping so update begins counting. A session score
	/// of 2000 or more picks from one pair of voice lines; lower scores pick from another set and
	/// add two giggles.
	/// </summary>
	private void _startTally() {
		if (_isCalculatingScore()) {
			if (_textScore == null) {
				_textScore = addElement<TextElement>(new TextElement(new object[]{"asset", "TikiIslandFont", "text", "0", "y", -0.6f, "scale", _baseTextScale, "anchor", TextAnchor.MiddleCenter}));
				_textScore.color = new Color(0.80784315f, 0.3019608f, 0.94509804f);
			}
			_textScore.setActive(true);
			_textScore.render();
			_textScore.sortingLayerName = "Midground 3";
			_textScore.renderable.scaleX = _textScore.renderable.scaleY = 0f;
			_tweener.tween(_textScore.renderable, 0.2f, WMTweener.tweenDict(new object[]{"scaleX", _baseTextScale, "scaleY", _baseTextScale}), true, string.Empty, 0f, "def");
			_textScore.setText("0");
			_playClip("sbmg_scoretallyv1", 0.6f, true, true, false, 1f);
			_setStateTally(StateTally.Looping);
			if (SaveManager.instance.saveData.gameData.session.scoreSession >= 2000) {
				wumboVoiceClip = WMUtils.getRandom(-1f, 1f) <= 0f ? "WB_125_EN" : "WB_126_EN";
				_playClip(wumboVoiceClip, 1f, true, false, false, 1f);
			} else {
				int voiceLine = WMUtils.getRandom(1, 3);
				if (voiceLine == 1) {
					wumboVoiceClip = "WB_110_EN";
				} else if (voiceLine == 2) {
					wumboVoiceClip = "WB_116_EN";
				} else if (voiceLine == 3) {
					wumboVoiceClip = "WB_117_EN";
				}
				_playClip(wumboVoiceClip, 1f, true, false, false, 1f);
				_playClip("sbmg_seahorsegigglev1", 1f, true, false, false, 1f);
				_playClip("sbmg_seahorsegigglev2", 1f, true, false, false, 1f);
			}
		}
	}

	/// <summary>
	/// Called when the count-up finishes. If the session total reaches the threshold, advances the
	/// two tutorial steps that wait for it and queues awards from _awardInfos; otherwise a
	/// consolation voice line plays.
	/// </summary>
	private void _addAward() {
		Debug.Log("ADD AWARD? " + SaveManager.instance.saveData.gameData.session.scoreTotal);
		if (SaveManager.instance.saveData.gameData.session.scoreTotal >= _awardThreshold) {
			switch (SaveManager.instance.saveData.tutorialData.tutorialState) {
				case TutorialState.FTUE06:
					SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE07);
					break;
				case TutorialState.FTUE12:
					SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE13);
					break;
			}
			if (SaveManager.instance.saveData.storyData.checkForSpecialAwardStoryPhase()) {
				_unlockStoryItem();
			} else {
				_unlockItem();
			}
		} else {
			_playClip("WB_111_EN", 1f, true, false, false, 1f);
		}
	}

	/// <summary>
	/// In Story1, builds one Card award per entry in _awardInfos. In Story4, builds Card awards for
	/// all entries but the last and an AllStar award for the last, which needs at least one entry.
	/// Awards start above the view, at VIEW_H + 2.
	/// </summary>
	private void _unlockStoryItem() {
		Award award = null;
		if (SaveManager.instance.saveData.storyData.storyState == StoryState.Story1) {
			_awardsEarned = 1;
			for (int i = 0; i < _awardInfos.Count; i++) {
				award = new Award(_tweener, Award.AwardType.Card, new Award.AwardMagicDelegate(_doMagicBurstAward), new object[]{"cardInfo", _awardInfos[i], "y", ConstantsApp.VIEW_H + 2f});
				award.sortingLayerName = "Midground 1";
				addElement<Award>(award);
				_awards.Add(award);
			}
		} else if (SaveManager.instance.saveData.storyData.storyState == StoryState.Story4) {
			_awardsEarned = 6;
			for (int i = 0; i < _awardInfos.Count - 1; i++) {
				award = new Award(_tweener, Award.AwardType.Card, new Award.AwardMagicDelegate(_doMagicBurstAward), new object[]{"cardInfo", _awardInfos[i], "y", ConstantsApp.VIEW_H + 2f});
				award.sortingLayerName = "Midground 1";
				addElement<Award>(award);
				_awards.Add(award);
			}
			CardInfo lastInfo = _awardInfos[_awardInfos.Count - 1];
			award = new Award(_tweener, Award.AwardType.AllStar, new Award.AwardMagicDelegate(_doMagicBurstAward), new object[]{"cardInfo", lastInfo, "y", ConstantsApp.VIEW_H + 2f});
			award.sortingLayerName = "Midground 1";
			addElement<Award>(award);
			_awards.Add(award);
		}
	}

	/// <summary>
	/// Queues one award from the first entry in _awardInfos, so addAwardInfo must have been called
	/// before the count-up finishes; an AllstarInfo entry gives an AllStar award. In Story5,
	/// nothing is queued once no non-golden games remain.
	/// </summary>
	private void _unlockItem() {
		if (SaveManager.instance.saveData.storyData.storyState == StoryState.Story5 && _cardDB.numberOfNonGoldenGames <= 0) {
			Debug.Log("You have no more non-golden games to unlock.");
			return;
		}
		_awardsEarned++;
		CardInfo info = _awardInfos[0];
		Award.AwardType awardType = Award.AwardType.Card;
		if (info is AllstarInfo) {
			awardType = Award.AwardType.AllStar;
		}
		Award award = new Award(_tweener, awardType, new Award.AwardMagicDelegate(_doMagicBurstAward), new object[]{"cardInfo", info, "y", ConstantsApp.VIEW_H + 2f});
		award.sortingLayerName = "Midground 1";
		addElement<Award>(award);
		_awards.Add(award);
	}

	/// <summary>
	/// Callers add the cards to award before scoring ends; _unlockItem and _unlockStoryItem read
	/// this list.
	/// </summary>
	public void addAwardInfo(CardInfo pInfo) {
		_awardInfos.Add(pInfo);
	}

	/// <summary>
	/// Entry to the fanfare; its clip steps lead on to the awards or, when _glitch is set, to the
	/// glitch clip.
	/// </summary>
	public void doTallyFanfare(params object[] pParams) {
		_setState(StateWumboziMachine.Fanfare);
		_doMainAnimation("NEW_Wumbo Fanfare_wlites");
		_horses.DoFanfare();
		_magic.DoFanfare(false);
	}

	/// <summary>
	/// Marks the machine as glitched, which also halts the idle loop, and shows the fanfare magic
	/// overlay on the foreground layer.
	/// </summary>
	public void doTallyFanfareMagic(params object[] pParams) {
		_glitch = true;
		_doMainAnimation("Machine Idle");
		_magicAnimation.sortingLayerName = "Foreground";
		_magicAnimation.renderable.visible = true;
		_magicAnimation.render();
		_magicAnimation.animate("Fanfare Magic");
	}

	private void _resumeTally() {
		if (_isCalculatingScore()) {
			_setStateTally(StateTally.Looping);
		}
	}

	/// <summary>
	/// Runs one second after the total is shown. Queues awards, plays the tally end clip (whose
	/// completion calls _giveOutAwards) and shrinks the score text away.
	/// </summary>
	private void _finishTally(params object[] pParams) {
		Debug.Log("FINISHING TALLY");
		_setStateTally(StateTally.Finished);
		_addAward();
		_doMainAnimation("Machine Score Tally End");
		// Re-entering Score hides the overlays and idles the magic.
		_setState(StateWumboziMachine.Score);
		_horses.DoTallyEnd();
		_tweener.tween(_textScore.renderable, 0.05f, WMTweener.tweenDict(new object[]{"scaleX", _baseTextScale, "scaleY", _baseTextScale}), true, string.Empty, 0f, "scale");
		_tweener.tween(_textScore.renderable, 0.2f, WMTweener.tweenDict(new object[]{"scaleX", 0f, "scaleY", 0f}), true, string.Empty, 0f, "def");
		RalnoTec.instance.sound.stopClip("sbmg_scoretallyv1");
		RalnoTec.instance.sound.stopClip(wumboVoiceClip);
	}

	private bool _isCalculatingScore() {
		return _state == StateWumboziMachine.Score;
	}

	private bool _isTallyPaused() {
		return _stateTally == StateTally.Paused;
	}

	private bool _isTallyLooping() {
		return _stateTally == StateTally.Looping;
	}

	private bool _isTallyFinsihed() {
		return _stateTally == StateTally.Finished;
	}

	/// <summary>
	/// With awards queued the fanfare starts; otherwise the machine goes straight to game over.
	/// </summary>
	private void _giveOutAwards() {
		if (_awardsEarned > 0) {
			doTallyFanfare();
		} else {
			_setState(StateWumboziMachine.GameOver);
			_doGameOverStart();
		}
	}

	/// <summary>
	/// Starts the card-slot ejection, whose completion calls _showPrize. The count is decremented
	/// here, so _showPrize sees the number still remaining.
	/// </summary>
	private void _giveAward() {
		if (_awardsEarned > 0) {
			_playClip("sbmg_magicsplashv1", 0.85f, true, false, false, 1f);
			_playClip("sbmg_menuwoosh_globalv1", 0.85f, true, false, false, 1f);
			_cardSlotAnimation.setActive(true);
			_cardSlotAnimation.render();
			_cardSlotAnimation.sortingLayerName = "Midground 2";
			_cardSlotAnimation.pos.y = 0f;
			_playClip("swish", 0.85f, true, false, false, 1f);
			_cardSlotAnimation.animate("Award Card - Slot");
			_awardsEarned--;
		}
	}

	/// <summary>
	/// The index is the number of awards already shown: with 3 awards, the first ejection leaves 2
	/// earned, so the index is 3 - 2 - 1 = 0. Awards are spread evenly from 10% of VIEW_H below the
	/// top, downward over a full VIEW_H: index 0 at top, 1 at top - 0.5 * VIEW_H, 2 at top -
	/// VIEW_H. A single award sits at y 0, and each later award is 0.1 nearer on z.
	/// </summary>
	private void _showPrize() {
		// Arms the countdown in update that dispenses the next card or plays the closing line.
		_awardLoopTimer = 0.25f;
		_cardSlotAnimation.renderable.visible = false;
		int index = _awards.Count - _awardsEarned - 1;
		float top = -ConstantsApp.VIEW_H * 0.1f;
		float range = ConstantsApp.VIEW_H;
		float y = 0f;
		if (_awards.Count > 1) {
			y = top - (float)index / (float)(_awards.Count - 1) * range;
		}
		float x = -ConstantsApp.VIEW_W + 0.5f;
		float z = index * -0.1f;
		_awards[index].enterStageTo(x, y, z);
	}

	/// <summary>
	/// Expects a SleeveCard in pParams[0].
	/// </summary>
	private void _doCardFloat(params object[] pParams) {
		SleeveCard card = pParams[0] as SleeveCard;
		card.startFloat(0.001f, 0.015f, 1.0995574f, 0.47123894f);
	}

	/// <summary>
	/// The goal is the session score. A goal of zero or less skips the count-up and goes to game
	/// over; otherwise the tally intro clip starts and the symbol flips to show the threshold.
	/// </summary>
	private void _checkScore() {
		if (SaveManager.instance.saveData.storyData.forceWumboziAward) {
			_goalScore = SaveManager.instance.saveData.gameData.session.scoreSession;
		} else {
			_goalScore = SaveManager.instance.saveData.gameData.session.scoreSession;
		}
		if (_goalScore <= 0f) {
			_setState(StateWumboziMachine.GameOver);
			_doGameOverStart();
		} else {
			_doMainAnimation("Machine Score Tally Start");
			_addWumboSymbol();
			_setScoreThresholdText(_awardThreshold);
			_horses.DoTally();
			_magic.DoTally1();
		}
	}

	/// <summary>
	/// Each call adds a new symbol element and points _wumboSymbol at it; its callbacks go to
	/// onAnimationEventWumboSymbol.
	/// </summary>
	private void _addWumboSymbol() {
		_wumboSymbol = addElement<AnimatedElement>(new AnimatedElement(new object[]{"id", "Animation", "asset", "ScoreThreshold", "x", 0.03f, "y", -5.4f}));
		_wumboSymbol.sortingLayerName = "Midground 1";
		_wumboSymbol.addCompleteDelegate(new AnimatedElement.AnimationListenerDelegate(onAnimationEventWumboSymbol));
		_wumboSymbol.animate("Flip_forward");
	}

	/// <summary>
	/// Creates the threshold text once. Each update keeps it hidden until the symbol flip or
	/// _changeThreshold shows it.
	/// </summary>
	private void _setScoreThresholdText(int num) {
		if (_scoreThreshold == null) {
			_scoreThreshold = addElement<TextElement>(new TextElement(new object[]{"asset", "TikiIslandFont", "text", "0", "y", -5.3f, "scale", _baseTextScale, "anchor", TextAnchor.MiddleCenter}));
			_scoreThreshold.color = new Color(1f, 1f, 1f);
		}
		_scoreThreshold.renderable.visible = false;
		_scoreThreshold.setText(num.ToString());
	}

	/// <summary>
	/// True for an empty list.
	/// </summary>
	private bool _checkIfAllAwardsHaveLeft() {
		foreach (Award award in _awards) {
			if (!award.hasLeft()) {
				return false;
			}
		}
		return true;
	}

	private bool _checkIfAllAwardsAreIdling() {
		foreach (Award award in _awards) {
			if (!award.isIdling()) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Acts only in Idle: plays the base idle clip, then a random idle variation after 3 to 7
	/// seconds.
	/// </summary>
	private void _primeIdle() {
		if (_state == StateWumboziMachine.Idle) {
			_doMainAnimation("Machine Idle");
			_horses.DoIdle();
			_tweener.timer(WMUtils.getRandom(_idleMin, _idleMax), 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(_doIdle), new object[0]);
		}
	}

	private void _doIdle(params object[] pParams) {
		if (_glitch) {
			return;
		}
		if (_state == StateWumboziMachine.Idle) {
			string idleName = string.Empty;
			int choice = WMUtils.getRandom(0, 4);
			// A pick equal to the last one moves to the next choice, wrapping from past 4 back to
			// 0, so the same variation does not play twice in a row.
			if (choice == _lastIdle) {
				choice++;
				if (choice > 4) {
					choice = 0;
				}
			}
			_lastIdle = choice;
			switch (choice) {
				case 0:
					idleName = "Poke";
					break;
				case 1:
					idleName = "Lean";
					_playClip("WB_003_EN", 1f, true, false, false, 1f);
					break;
				case 2:
					idleName = "Handle Glow";
					break;
				case 3:
					idleName = "Look";
					break;
				case 4:
					idleName = "Glitch";
					break;
			}
			_doMainAnimation("Machine " + idleName);
			_horses.DoIdleAniamtion(idleName);
		}
	}

	/// <summary>
	/// Announces MachineGameOver, plays the start clip (the boss variant in Story4, which then
	/// chains to its idle clip) and flips the symbol to show the session total.
	/// </summary>
	private void _doGameOverStart() {
		RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_wumbozi_machine", new object[]{"type", EventWumboziMachine.MachineGameOver}));
		if (SaveManager.instance.saveData.storyData.storyState == StoryState.Story4) {
			_doMainAnimation("Machine Game Over Start_Boss");
			_horses.DoGameOver(false, true);
		} else {
			_doMainAnimation("Machine Game Over Start");
			_horses.DoGameOver(false, false);
		}
		_doScoreFlip();
		_playClip("sbmg_slotsloserv1", 0.7f, true, false, false, 1f);
	}

	/// <summary>
	/// Goes straight to the game-over idle clip. The award-end path passes true to announce game
	/// over; the leaderboard-close path passes false.
	/// </summary>
	private void _doGameOverIdle(bool pDispatchEvent) {
		if (pDispatchEvent) {
			RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_wumbozi_machine", new object[]{"type", EventWumboziMachine.MachineGameOver}));
		}
		if (SaveManager.instance.saveData.storyData.storyState == StoryState.Story4) {
			_doMainAnimation("Machine Game Over Idle_Boss");
			_horses.DoGameOver(true, true);
		} else {
			_doMainAnimation("Machine Game Over Idle");
			_horses.DoGameOver(true, false);
		}
		_doScoreFlip();
	}

	/// <summary>
	/// Runs only when no symbol is showing, so repeated game-over calls do not flip it again.
	/// </summary>
	private void _doScoreFlip() {
		if (_wumboSymbol == null || !_wumboSymbol.renderable.visible) {
			_wumboLight.TurnOff();
			_setScoreThresholdText(SaveManager.instance.saveData.gameData.session.scoreTotal);
			if (_wumboSymbol != null) {
				_wumboSymbol.setActive(true);
				_wumboSymbol.animate("Flip_forward");
			} else {
				_addWumboSymbol();
			}
		}
	}

	/// <summary>
	/// Flips the symbol back, which then hides it, and shrinks the threshold text away.
	/// </summary>
	public void flipClose() {
		if (_wumboSymbol != null) {
			_wumboSymbol.animate("Flip_back");
		}
		if (_scoreThreshold != null) {
			_tweener.tween(_scoreThreshold.renderable, 0.05f, WMTweener.tweenDict(new object[]{"scaleX", _baseTextScale, "scaleY", _baseTextScale}), true, string.Empty, 0f, "scale");
			_tweener.tween(_scoreThreshold.renderable, 0.2f, WMTweener.tweenDict(new object[]{"scaleX", 0f, "scaleY", 0f}), true, string.Empty, 0f, "def");
		}
	}

	/// <summary>
	/// Applies a sorting layer to all sixteen meter lights and the central light.
	/// </summary>
	public void setLightSortingLayer(string pLayer) {
		for (int i = 0; i < _lights.GetLength(0); i++) {
			for (int j = 0; j < _lights.GetLength(1); j++) {
				_lights[i, j].sortingLayerName = pLayer;
			}
		}
		_wumboLight.sortingLayerName = pLayer;
	}

	public void setMagicSortingLayer(string pLayer) {
		_magic.sortingLayerName = pLayer;
	}

	public void disable() {
		_mainButton.disable();
	}

	public void enable() {
		_mainButton.enable();
	}

	/// <summary>
	/// The listener is added to the main button's own dispatcher.
	/// </summary>
	public void setMainDelegate(WMEventDispatcher.EventDelegate eventDelegate) {
		_mainButton.dispatcher.addEventListener("solterexBtnClick", eventDelegate);
	}

	public void addSubButtons() {
		addElement<SubButtonElement>(_mainButton);
	}

	/// <summary>
	/// Timer callback after the daily bonus is shown. Switches to DailyTally, which shows running
	/// numbers, and raises the goal so update resumes the count-up from where the session score
	/// stopped.
	/// </summary>
	private void _resumeScoreTallying(params object[] pParams) {
		_setStateScoring(StateScoring.DailyTally);
		_goalScore += Convert.ToInt32(pParams[0]);
	}

	/// <summary>
	/// Advances the scoring steps when a count-up ends: the daily bonus comes after the session
	/// score, and the final total after the bonus.
	/// </summary>
	private void _startBonusNotifications(params object[] pParams) {
		switch (_stateScoring) {
			case StateScoring.Minigames:
				_setStateScoring(StateScoring.Daily);
				break;
			case StateScoring.Daily:
			case StateScoring.DailyTally:
				_setStateScoring(StateScoring.Finished);
				break;
		}
	}

	/// <summary>
	/// With a positive daily bonus, the score text shrinks away and _continueDailyBonus shows the
	/// bonus; with none, scoring finishes at once.
	/// </summary>
	private void _showDailyBonus(params object[] pParams) {
		float delay = Convert.ToSingle(pParams[0]);
		int dailyBonus = SaveManager.instance.saveData.gameData.session.scoreTotalDailyBonus;
		if (dailyBonus > 0) {
			_tweener.tween(_textScore.renderable, 0.1f, WMTweener.tweenDict(new object[]{"scaleX", 0f, "scaleY", 0f}), true, string.Empty, delay, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_continueDailyBonus), new object[]{dailyBonus});
		} else {
			_setStateScoring(StateScoring.Finished);
		}
	}

	/// <summary>
	/// Shows the localized daily-bonus label with the amount. If the meter has already completed,
	/// the bonus is not counted up and scoring finishes directly.
	/// </summary>
	private void _continueDailyBonus(params object[] pParams) {
		int dailyBonus = Convert.ToInt32(pParams[0]);
		_textScore.setText(LanguageManager.instance.get("gameover.dailybonus", null) + dailyBonus.ToString());
		_tweener.tween(_textScore.renderable, 0.1f, WMTweener.tweenDict(new object[]{"scaleX", _baseTextScale + 0.5f, "scaleY", _baseTextScale + 0.5f}), true, string.Empty, 0f, "def");
		if (!_flagCountOver) {
			_tweener.timer(0.6f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(_resumeScoreTallying), new object[]{dailyBonus});
		} else {
			_startBonusNotifications();
		}
	}

	/// <summary>
	/// Shrinks the score text; _continueShowScore then replaces it with the session total.
	/// </summary>
	private void _showTotalScore(params object[] pParams) {
		float delay = Convert.ToSingle(pParams[0]);
		_tweener.tween(_textScore.renderable, 0.1f, WMTweener.tweenDict(new object[]{"scaleX", 0f, "scaleY", 0f}), true, string.Empty, delay, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_continueShowScore), new object[0]);
	}

	/// <summary>
	/// Also shrinks the threshold text (_changeThreshold then regrows it showing the total) and
	/// schedules _finishTally one second later.
	/// </summary>
	private void _continueShowScore(params object[] pParams) {
		_textScore.setText(SaveManager.instance.saveData.gameData.session.scoreTotal.ToString());
		_tweener.tween(_textScore.renderable, 0.1f, WMTweener.tweenDict(new object[]{"scaleX", _baseTextScale + 0.5f, "scaleY", _baseTextScale + 0.5f}), true, string.Empty, 0f, "def");
		_tweener.tween(_scoreThreshold.renderable, 0.05f, WMTweener.tweenDict(new object[]{"scaleX", _baseTextScale, "scaleY", _baseTextScale}), true, string.Empty, 0f, "scale");
		_tweener.tween(_scoreThreshold.renderable, 0.2f, WMTweener.tweenDict(new object[]{"scaleX", 0f, "scaleY", 0f}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(_changeThreshold), new object[0]);
		_tweener.timer(1f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(_finishTally), new object[0]);
	}

	/// <summary>
	/// Parses the score text, which _continueShowScore has just set to the session total.
	/// </summary>
	private void _changeThreshold(params object[] pParams) {
		_setScoreThresholdText(int.Parse(_textScore.getText()));
		_scoreThreshold.renderable.visible = true;
		_tweener.tween(_scoreThreshold.renderable, 0.3f, WMTweener.tweenDict(new object[]{"scaleX", _baseTextScale + 0.4f, "scaleY", _baseTextScale + 0.4f}), true, string.Empty, 0f, "scale");
	}

	/// <summary>
	/// Single entry point for main clips. Resetting animCount here is what makes each clip's step
	/// switch start at 0.
	/// </summary>
	private void _doMainAnimation(string pAnimation, int pLayer = 0, float pNormalizedTime = 0f) {
		animCount = -1;
		_mainAnimation.animate(pAnimation, pLayer, pNormalizedTime);
	}
}

/*
 * Runs the game-over screen. At build time it lays out a background, a machine element and an
 * off-screen tray of buttons, and copies the session score and streak. It checks those against the
 * stored high scores and resolves the end-of-session award before it tells the machine to play its
 * game-over sequence. After that, most control comes back as machine events on the global
 * dispatcher: game over slides the tray in, leaderboard opens three-letter initials entry, lever
 * pull restarts play, and collect shows a collection notice. While initials are being accepted,
 * update polls the mobile keyboard each frame. Most button handlers act only while the screen is
 * on top and open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenGameover : ScreenBase
{
	/// <summary>
	/// Tracks the initials-entry flow. Only Accept makes update poll the keyboard, and moving to
	/// Done runs the save handler.
	/// </summary>
	private enum StateHighscore
	{
		None,
		Accept,
		Done
	}

	private Element _bg;

	private WumboziMachine _wumboziMachine;

	private ButtonBase _buttonMenu;

	private ButtonBase _buttonReplay;

	private TextElement _replayText;

	private ButtonBase _buttonHighscore;

	private ButtonBase _buttonSkipHighscore;

	private ButtonBase _buttonSave;

	private Element _tray;

	private Element _highscoreBg;

	private TextFieldButton _highscoreFrame;

	private TextElement _highscoreText;

	private Element _leaderboard;

	/// <summary>
	/// Copied from the session in _buildScreen before _checkForHighscore runs, because that check
	/// and _saveHighScore compare against this value.
	/// </summary>
	private int _score;

	private int _streak;

	/// <summary>
	/// Counts the chained shake tweens. Calls made with values 0 through 4 each start a tween, and
	/// the call made at 5 resets the camera and sets this back to 0.
	/// </summary>
	private int _shakes;

	private StateHighscore _stateHighscore;

	/// <summary>
	/// The last text read from the keyboard in update.
	/// </summary>
	private string _currentText;

	public ScreenGameover(string pId, params object[] pParams)
		: base(pId, pParams)
	{
	}

	/// <summary>
	/// Clears the forced-award flag so the forced award set for this game over does not carry into
	/// the next one, then drops element references before the base dispose.
	/// </summary>
	public override void dispose()
	{
		SaveManager.instance.saveData.storyData.forceWumboziAward = false;
		_bg = null;
		_highscoreFrame = null;
		_highscoreBg = null;
		_highscoreText = null;
		_buttonSave = null;
		_wumboziMachine = null;
		_buttonMenu = null;
		_buttonReplay = null;
		_buttonHighscore = null;
		_buttonSkipHighscore = null;
		_tray = null;
		_leaderboard = null;
		base.dispose();
	}

	protected override void _buildScreen()
	{
		_bg = addElement(new Element("asset", "TallyBG2", "scaleX", 0.66748047f, "scaleY", 0.375f));
		_bg.sortingLayerName = "Background";
		_wumboziMachine = addElement(new WumboziMachine(_tween, "id", "WumboziMachine", "y", 1.25f, "scale", 0.75f));
		_wumboziMachine.addSubButtons();
		_wumboziMachine.disable();
		_wumboziMachine.sortingLayerName = "Midground 5";
		_wumboziMachine.setLightSortingLayer("Midground 4");
		_wumboziMachine.setMagicSortingLayer("Midground 3");
		_tray = addElement(new Element("id", "Tray", "y", 1f, "z", -0.1f));
		_buttonMenu = _tray.addElement(new ButtonBase(_tween, "id", "Button Menu", "asset", "SquareButton", "x", 0f, "y", 0f));
		_buttonMenu.addElement(LanguageManager.instance.getLocalizedElement("gameover.menu")).textColor = ConstantsApp.buttonTextColor;
		_buttonMenu.sortingLayerName = "Midground 3";
		_buttonMenu.dispatcher.addEventListener("solterexBtnClick", _doButtonMenuClick);
		_buttonMenu.setButtonScaleBase(0.5f, 0.5f);
		_buttonMenu.setCustomHitSize(5f, 1.5f, 0f, 0f);
		_buttonReplay = _tray.addElement(new ButtonBase(_tween, "id", "Button Replay", "asset", "SquareButton", "x", 0f, "y", -0.75f));
		_replayText = LanguageManager.instance.getLocalizedElement("gameover.replay");
		_replayText.textColor = ConstantsApp.buttonTextColor;
		_buttonReplay.addElement(_replayText);
		_buttonReplay.sortingLayerName = "Midground 3";
		_buttonReplay.dispatcher.addEventListener("solterexBtnClick", _doButtonReplayClick);
		_buttonReplay.setButtonScaleBase(0.5f, 0.5f);
		_buttonReplay.setCustomHitSize(5f, 1.5f, 0f, 0f);
		// The score must be read before the highscore check below, because the check compares
		// _score.
		_score = SaveManager.instance.saveData.gameData.session.scoreTotal;
		_streak = SaveManager.instance.saveData.gameData.session.highestWinStreak;
		// The highscore, skip, name-box and save controls exist only when the score strictly beats
		// a stored entry. _showButtons tests them for null before use.
		if (_checkForHighscore())
		{
			_buttonHighscore = _tray.addElement(new ButtonBase(_tween, "id", "Button Score", "asset", "fancy_button", "x", 0f, "y", 1f, "z", -0.2f));
			_buttonHighscore.addElement(LanguageManager.instance.getLocalizedElement("gameover.enterHighscore")).textColor = ConstantsApp.buttonTextColor;
			_buttonHighscore.sortingLayerName = "Midground 3";
			AnimatedElement animatedElement = _buttonHighscore.addElement(new AnimatedElement("id", "Animation", "asset", "Highscore_Button_Glow", "z", 0.1f));
			animatedElement.animate("buttonglow").sortingLayerName = "Midground 4";
			_buttonHighscore.setButtonScaleBase(0.6f, 0.6f);
			_buttonHighscore.dispatcher.addEventListener("solterexBtnClick", _doButtonHighscoreClick);
			_buttonHighscore.setCustomHitSize(6f, 2f, 0f, 0f);
			_buttonSkipHighscore = _tray.addElement(new ButtonBase(_tween, "asset", "SquareButton", "x", 0, "y", 0, "z", -0.2f));
			_buttonSkipHighscore.addElement(LanguageManager.instance.getLocalizedElement("cutscene.skip")).textColor = ConstantsApp.buttonTextColor;
			_buttonSkipHighscore.sortingLayerName = "Midground 3";
			_buttonSkipHighscore.setButtonScaleBase(0.5f, 0.5f);
			_buttonSkipHighscore.dispatcher.addEventListener("solterexBtnClick", _doButtonSkipHighscoreClick);
			_buttonSkipHighscore.setCustomHitSize(5f, 1.5f, 0f, 0f);
			_highscoreBg = addElement(new Element("asset", "flair_green", "scaleX", 1.3349609f, "scaleY", 0.75f));
			// The name box starts above the view and the save button below it.
			// _showLeaderboardEntry slides both to y -1.45.
			_highscoreFrame = addElement(new TextFieldButton(_tween, "asset", "name-box", "x", -0.65f, "y", ConstantsApp.VIEW_H + 3f, "z", -0.2f));
			_highscoreFrame.dispatcher.addEventListener("solterexBtnClick", _onHighscoreTextClick);
			_highscoreText = _highscoreFrame.addElement(new TextElement("asset", "TikiIslandFont", "text", string.Empty, "anchor", TextAnchor.MiddleCenter, "z", -0.01f, "y", 0.2f, "spacing", 1f));
			_buttonSave = addElement(new ButtonBase(_tween, "id", "Button Save", "asset", "CircleButton", "x", 4f, "y", (0f - ConstantsApp.VIEW_H) - 3f, "z", -0.1f));
			_buttonSave.addElement(LanguageManager.instance.getLocalizedElement("gameover.save")).textColor = ConstantsApp.buttonTextColor;
			_buttonSave.dispatcher.addEventListener("solterexBtnClick", _doButtonSaveClick);
			_buttonSave.setCustomHitSize(4f, 3f, 0f, 0f);
			_buttonSave.setButtonScaleBase(0.6f, 0.6f);
			_buttonSave.sortingLayerName = "Foreground";
			_highscoreFrame.sortingLayerName = "Foreground";
			_highscoreBg.sortingLayerName = "Foreground";
			// Kept hidden until _showLeaderboardEntry makes it visible and fades it in from alpha
			// 0.
			_highscoreBg.renderable.visible = false;
		}
		// Parks the tray past the right edge of the view; _showButtons slides it in when the
		// machine reports game over.
		_tray.pos.x = ConstantsApp.VIEW_W + 5f;
		// This must run before doGameOver so the machine already has its awardThreshold and any
		// award info when its sequence starts.
		_resolveProgress();
		_wumboziMachine.doGameOver();
	}

	/// <summary>
	/// Reopens the keyboard only when it is not already active, so extra taps on the name box do
	/// not open it a second time.
	/// </summary>
	private void _onHighscoreTextClick(WMEvent pEvent)
	{
		if (!WMMobileKeyboardInput.instance.isActive())
		{
			WMMobileKeyboardInput.instance.open(string.Empty, TouchScreenKeyboardType.Default, false, false, false, false, "Enter input.");
		}
	}

	protected override void _addEventListeners()
	{
		base._addEventListeners();
		// Machine events arrive through the global dispatcher, so the listener is removed in
		// _removeEventListeners to stop this screen from handling them after it closes.
		RalnoTec.instance.dispatcher.addEventListener("event_wumbozi_machine", _onEventWumboziMachine);
	}

	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
		RalnoTec.instance.dispatcher.removeEventListener("event_wumbozi_machine", _onEventWumboziMachine);
	}

	protected override void _openScreen()
	{
		// Opening and closing complete at once, with no transition.
		_onOpenComplete();
	}

	protected override void _onOpenComplete(params object[] pParams)
	{
		// Each tutorial state that reaches this screen moves to the next step; any other state is
		// left as it is.
		switch (SaveManager.instance.saveData.tutorialData.tutorialState)
		{
		case TutorialState.FTUE05:
			SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE06);
			break;
		case TutorialState.FTUE11:
			SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE12);
			break;
		case TutorialState.FTUE17:
			SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.FTUE18);
			break;
		}
		base._onOpenComplete(pParams);
	}

	protected override void _closeScreen()
	{
		_onCloseComplete();
	}

	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Input reaches the machine only when this screen is on top and open, and only for mouse
		// phases other than MOVE.
		if (!_isOnTop)
		{
			return;
		}
		switch (_state)
		{
		case SCREEN_STATE.OPEN:
			if (pInput.Equals(INPUT_TYPE.INPUT_MOUSE) && !pPhase.Equals(INPUT_PHASE.MOVE))
			{
				_wumboziMachine.handleInput(pInput, pPhase, pPointer);
			}
			break;
		case SCREEN_STATE.OPENING:
		case SCREEN_STATE.CLOSING:
			break;
		}
	}

	public override void update(float dt)
	{
		switch (_stateHighscore)
		{
		// While the keyboard is open, live input of up to three characters is shown padded with
		// underscores, so "AB" shows as "AB_". Longer input is cut back to three characters on the
		// keyboard itself, and the next frame shows the shortened text.
		case StateHighscore.Accept:
			if (WMMobileKeyboardInput.instance.isOpen())
			{
				_currentText = WMMobileKeyboardInput.instance.getRealTimeInput();
				if (_currentText.Length <= 3)
				{
					_highscoreText.setText(_currentText.PadRight(3, '_'));
				}
				else
				{
					WMMobileKeyboardInput.instance.setText(_currentText.Substring(0, 3));
				}
			}
			else if (WMMobileKeyboardInput.instance.updateText)
			{
				// The flag is cleared first so the final input after the keyboard closes is read
				// only once.
				WMMobileKeyboardInput.instance.updateText = false;
				_currentText = WMMobileKeyboardInput.instance.getFinalInput();
				if (_currentText.Length <= 3)
				{
					_highscoreText.setText(_currentText.PadRight(3, '_'));
				}
				else
				{
					WMMobileKeyboardInput.instance.setText(_currentText.Substring(0, 3));
				}
			}
			break;
		case StateHighscore.None:
			break;
		case StateHighscore.Done:
			break;
		}
		base.update(dt);
	}

	private void _setStateHighscore(StateHighscore pState)
	{
		_stateHighscore = pState;
		// Done runs the same path as a press of the save button, with a null event.
		if (_stateHighscore == StateHighscore.Done)
		{
			_doButtonSaveClick(null);
		}
	}

	private void _saveHighScore()
	{
		List<HighScore> list = SaveManager.instance.saveData.gameData.highScores;
		int index = 0;
		string finalInput = WMMobileKeyboardInput.instance.getFinalInput();
		// Underscores are removed, and an empty name stores nothing.
		string name = finalInput.Replace("_", string.Empty);
		if (!string.IsNullOrEmpty(name))
		{
			// Inserts before the first entry with a lower score, which keeps the list descending
			// if it already is. Breaking right after the insert stops the enumeration of the
			// changed list. A score that beats no entry, or a list with no entries, adds nothing.
			foreach (HighScore item in list)
			{
				if (_score > item.score)
				{
					list.Insert(index, new HighScore(name, _score, _streak, DateTime.Now));
					break;
				}
				index++;
			}
			// Trims the list to three entries. For example, [500,300,100] with 400 becomes
			// [500,400,300,100] and is then trimmed to [500,400,300].
			int extra = list.Count - 3;
			if (extra > 0)
			{
				list.RemoveRange(3, extra);
			}
		}
	}

	/// <summary>
	/// Returns true only when the score is strictly greater than some stored score. An empty list
	/// and ties both give false.
	/// </summary>
	private bool _checkForHighscore()
	{
		List<HighScore> list = SaveManager.instance.saveData.gameData.highScores;
		foreach (HighScore item in list)
		{
			if (_score > item.score)
			{
				return true;
			}
		}
		return false;
	}

	private void _doButtonReplayClick(WMEvent pEvent)
	{
		if (_isOnTop && _state.Equals(SCREEN_STATE.OPEN))
		{
			// Only starts the machine animation. The restart itself happens when the machine sends
			// MachineLeverPull.
			_wumboziMachine.flipClose();
			_wumboziMachine.pullLever();
			RalnoTec.instance.sound.playClip("SingleCardFlick");
		}
	}

	private void _doButtonMenuClick(WMEvent pEvent)
	{
		if (_isOnTop && _state.Equals(SCREEN_STATE.OPEN))
		{
			_returnToMenu();
			RalnoTec.instance.sound.playClip("SingleCardFlick");
		}
	}

	/// <summary>
	/// Stops the music, plays the game-over end sting, hides notifications and asks the flow to
	/// close this screen.
	/// </summary>
	private void _returnToMenu()
	{
		RalnoTec.instance.sound.stopMusic();
		World.gameSoundHandler.PlayMusicEndSting(GameSoundHandler.GameMusic.GameOver);
		NotificationManager.instance.hideNotifications();
		Main.dispatchFlowEvent("flow_close_gameover");
	}

	private void _doButtonSaveClick(WMEvent pEvent)
	{
		if (!_isOnTop || !_state.Equals(SCREEN_STATE.OPEN))
		{
			return;
		}
		// Entry is accepted only when three characters remain after underscores are removed.
		// Otherwise the camera shakes and entry stays open.
		string finalInput = WMMobileKeyboardInput.instance.getFinalInput();
		string initials = finalInput.Replace("_", string.Empty);
		if (initials.Length != 3 || initials.Contains("_"))
		{
			_shakeCamera();
			return;
		}
		// On success: save the score, re-enable menu and replay, animate the entry away, close the
		// machine's leaderboard and the keyboard, then disable save so the score cannot be added
		// twice.
		_saveHighScore();
		_buttonMenu.enable();
		_buttonReplay.enable();
		_hideLeaderboardEntry();
		_wumboziMachine.doCloseLeaderboard();
		WMMobileKeyboardInput.instance.close();
		_buttonSave.disable();
	}

	private void _doButtonHighscoreClick(WMEvent pEvent)
	{
		if (_isOnTop && _state.Equals(SCREEN_STATE.OPEN))
		{
			// All tray buttons are disabled so nothing else runs during entry. The highscore
			// button shrinks and fades, and entry opens when the machine answers with
			// MachineLeaderboard.
			_buttonMenu.disable();
			_buttonReplay.disable();
			_buttonHighscore.disable();
			_buttonSkipHighscore.disable();
			_tween.tween(_buttonHighscore.renderable, 0.3f, WMTweener.tweenDict("scaleX", 0, "scaleY", 0, "alpha", 0), false, "easeIn", 0f, "def");
			_wumboziMachine.doLeaderboard();
			RalnoTec.instance.sound.playClip("SingleCardFlick");
		}
	}

	private void _onEventWumboziMachine(WMEvent pEvent)
	{
		// Events without a "type" key are ignored; the stored int is cast to the machine event
		// enum.
		if (!pEvent.data.ContainsKey("type"))
		{
			return;
		}
		switch ((EventWumboziMachine)(int)pEvent.data["type"])
		{
		case EventWumboziMachine.MachineGameOver:
			// The machine's game-over sequence has finished, so the tray buttons are shown.
			_showButtons();
			break;
		case EventWumboziMachine.MachineLeaderboard:
			_showLeaderboardEntry();
			// Shows the name box, opens the keyboard and moves to Accept so update starts polling
			// input.
			WMMobileKeyboardInput.instance.open(string.Empty, TouchScreenKeyboardType.Default, false, false, false, false, "Enter input.");
			_setStateHighscore(StateHighscore.Accept);
			break;
		case EventWumboziMachine.MachineLeverPull:
			// Records the session play before asking the flow to close this screen for a replay.
			SaveManager.instance.saveData.gameData.trackSessionPlay();
			NotificationManager.instance.hideNotifications();
			Main.dispatchFlowEvent("flow_close_gameover_replay");
			break;
		case EventWumboziMachine.MachineCollect:
		{
			CardDatabase cardDatabase = SaveManager.instance.saveData.cardDatabase;
			// Shows the unlocked-game count against a total built from the database counts, except
			// in Story4 and Story5.
			if (!SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story5) && !SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story4))
			{
				NotificationManager.instance.showNotification("collection.amount", 6f, 0f, new object[] { cardDatabase.getUnlockedGames().Count, cardDatabase.numberOfNonIAPGames + cardDatabase.numberOfUnlockedIAPGames - 4 }, true);
			}
			// The voice clip plays only when none of the three listed clips is playing.
			if (!RalnoTec.instance.sound.isPlaying("WB_118_EN") && !RalnoTec.instance.sound.isPlaying("WB_119_EN") && !RalnoTec.instance.sound.isPlaying("WB_120_EN"))
			{
				RalnoTec.instance.sound.playClip("WB_099_EN");
			}
			break;
		}
		}
	}

	private void _shakeCamera(params object[] pParams)
	{
		if (ViewManager.instance.uiCamera == null)
		{
			ViewManager.instance.uiCamera.size *= 0.95f;
		}
		if (_shakes++ > 4)
		{
			ViewManager.instance.uiCamera.reset();
			_shakes = 0;
		}
		else
		{
			// Each step tweens the UI camera to a random offset within ±0.1 with a bump ease.
			// onComplete calls this method again, so the shakes chain until the counter passes 4.
			_tween.tween(ViewManager.instance.uiCamera.renderable, 0.05f, WMTweener.tweenDict("x", WMUtils.getRandom(-0.1f, 0.1f), "y", WMUtils.getRandom(-0.1f, 0.1f)), false, "bump", 0f, "def").onComplete(_shakeCamera, new object[0]);
		}
	}

	private void _showLeaderboardEntry()
	{
		// Fades the green background from alpha 0 to 1 over 0.5s while the name box and save
		// button rise into view.
		_highscoreBg.renderable.visible = true;
		_highscoreBg.renderable.alpha = 0f;
		_tween.tween(_highscoreBg.renderable, 0.5f, WMTweener.tweenDict("alpha", 1f), true, "quadOut", 0f, "def");
		_tween.tween(_highscoreFrame.pos, 0.2f, WMTweener.tweenDict("y", -1.45f), true, "quadOut", 0f, "def");
		_tween.tween(_buttonSave.pos, 0.2f, WMTweener.tweenDict("y", -1.45f), true, "quadOut", 0f, "def");
	}

	private void _hideLeaderboardEntry()
	{
		_buttonHighscore.setActive(false);
		_buttonSkipHighscore.setActive(false);
		// The leaderboard element is created once, below the view at -2.5 × VIEW_H, and reused on
		// later calls.
		if (_leaderboard == null)
		{
			_leaderboard = addElement(new Element("asset", "Leaderboard1", "x", 0, "y", (0f - ConstantsApp.VIEW_H) * 2.5f, "z", -0.1f, "scale", 0.8f));
			_leaderboard.sortingLayerName = "Foreground";
		}
		_tween.tween(_highscoreBg.renderable, 1f, WMTweener.tweenDict("alpha", 0f), true, "quadIn", 0f, "def");
		// The leaderboard rises to y 0 over 0.5s. A second tween with a 0.5s delay, added without
		// overwriting the first, sends it back down, and _onHideLeaderboardEntryComplete runs when
		// it arrives.
		_tween.tween(_leaderboard.pos, 0.5f, WMTweener.tweenDict("y", 0f), true, "quad", 0f, "def");
		_tween.tween(_leaderboard.pos, 0.5f, WMTweener.tweenDict("y", (0f - ConstantsApp.VIEW_H) * 2.5f), false, "quadIn", 0.5f, "def").onComplete(_onHideLeaderboardEntryComplete, new object[0]);
		_tween.tween(_highscoreFrame.renderable, 0.5f, WMTweener.tweenDict("x", 0f, "y", 0f, "scaleX", 0.5f, "scaleY", 0.5f, "rotationZ", 15f), true, "quadIn", 0f, "def");
		// Added without overwrite so it runs alongside the shrink-and-rotate tween above instead
		// of replacing it.
		_tween.tween(_highscoreFrame.renderable, 0.5f, WMTweener.tweenDict("scaleX", 0f, "scaleY", 0f), false, string.Empty, 0f, "def");
		_tween.tween(_buttonSave.pos, 0.2f, WMTweener.tweenDict("y", (0f - ConstantsApp.VIEW_H) - 3f), true, "quadIn", 0f, "def");
	}

	private void _onHideLeaderboardEntryComplete(params object[] pParams)
	{
		// With a ready story the player returns to the menu. Otherwise only the highscore button
		// is disabled, and menu and replay stay enabled from the save handler.
		_highscoreBg = null;
		if (SaveManager.instance.saveData.storyData.isStoryReady())
		{
			_returnToMenu();
		}
		else
		{
			_buttonHighscore.disable();
		}
	}

	private void _doButtonSkipHighscoreClick(WMEvent pEvent)
	{
		_buttonHighscore.disable();
		_buttonSkipHighscore.disable();
		// Both buttons fly up off the tray and the screen returns to the menu at once.
		_tween.tween(_buttonHighscore.pos, 0.3f, WMTweener.tweenDict("x", 0f, "y", 10f), true, "easeIn", 0f, "def");
		_tween.tween(_buttonSkipHighscore.pos, 0.3f, WMTweener.tweenDict("x", 0f, "y", 11.2f), true, "easeIn", 0f, "def");
		RalnoTec.instance.sound.playClip("SingleCardFlick");
		_returnToMenu();
	}

	private void _showButtons()
	{
		// With a ready story and highscore controls present, only highscore and skip are shown, so
		// the player must enter or skip. With a ready story and no highscore, the screen goes
		// straight to the menu. Otherwise highscore shows if it exists, skip stays hidden, and
		// replay and menu show.
		if (SaveManager.instance.saveData.storyData.isStoryReady() && _buttonHighscore != null && _buttonSkipHighscore != null)
		{
			_buttonHighscore.setActive(true);
			_buttonSkipHighscore.setActive(true);
			_buttonReplay.setActive(false);
			_buttonMenu.setActive(false);
		}
		else if (SaveManager.instance.saveData.storyData.isStoryReady())
		{
			_returnToMenu();
		}
		else
		{
			if (_buttonHighscore != null)
			{
				_buttonHighscore.setActive(true);
			}
			if (_buttonSkipHighscore != null)
			{
				_buttonSkipHighscore.setActive(false);
			}
			_buttonReplay.setActive(true);
			_buttonMenu.setActive(true);
		}
		// The tray slides to VIEW_W - 2, overshoots to VIEW_W - 1.5, then settles back. The later
		// two tweens are added without overwrite so they run after the first.
		_tween.tween(_tray.pos, 0.3f, WMTweener.tweenDict("x", ConstantsApp.VIEW_W - 2f, "y", 1f), true, "easeIn", 0f, "def");
		_tween.tween(_tray.pos, 0.15f, WMTweener.tweenDict("x", ConstantsApp.VIEW_W - 1.5f, "y", 1f), false, "easeOut", 0f, "def");
		_tween.tween(_tray.pos, 0.15f, WMTweener.tweenDict("x", ConstantsApp.VIEW_W - 2f, "y", 1f), false, "easeIn", 0f, "def");
	}

	protected void _setCameraView(float pX, float pY, float pScale, float pDur = 0.3f, string pEase = "easeIn", WMTweenDef.TweenCompleteDelegate pDelegate = null, object[] pArgs = null, bool pOverwrite = true, float pDelay = 0f)
	{
		// A zero duration sets the camera at once. Size is 3.8 / pScale, so a scale of 2 gives
		// 1.9.
		if (pDur == 0f)
		{
			ViewManager.instance.uiCamera.renderable.x = pX;
			ViewManager.instance.uiCamera.renderable.y = pY;
			ViewManager.instance.uiCamera.size = 3.8f / pScale;
			return;
		}
		WMTweenDef wMTweenDef = _tween.tween(ViewManager.instance.uiCamera.renderable, pDur, WMTweener.tweenDict("x", pX, "y", pY, "size", 3.8f / pScale), pOverwrite, pEase, pDelay, "def");
		if (pDelegate != null)
		{
			wMTweenDef.onComplete(pDelegate, pArgs);
		}
	}

	private void _resolveProgress()
	{
		float score = SaveManager.instance.saveData.gameData.session.scoreTotal;
		int threshold = ConstantsApp.awardThreshold;
		// Forcing the award sets the threshold to the score itself, so the score >= threshold test
		// below always passes.
		if (SaveManager.instance.saveData.storyData.forceWumboziAward)
		{
			threshold = SaveManager.instance.saveData.gameData.session.scoreTotal;
		}
		_wumboziMachine.awardThreshold = threshold;
		DeltaDNAManager.Item[] pItems = null;
		// Meeting the threshold clears failed and unlocks either the story-phase items or a random
		// award. Missing it sets failed before checkStory runs.
		if (score >= threshold)
		{
			SaveManager.instance.saveData.storyData.failed = false;
			if (SaveManager.instance.saveData.storyData.checkForSpecialAwardStoryPhase())
			{
				pItems = _unlockItemStory();
			}
			else
			{
				pItems = _unlockItem();
			}
		}
		else
		{
			SaveManager.instance.saveData.storyData.failed = true;
		}
		SaveManager.instance.saveData.storyData.checkStory();
		StoryState storyState = StoryState.None;
		if (SaveManager.instance.saveData.storyData.isStoryReady())
		{
			storyState = SaveManager.instance.saveData.storyData.storyState;
		}
		if (pItems == null)
		{
			// The analytics event always logs the configured threshold, not a forced one. Story
			// state is included only when the story is ready, and a reward only when items were
			// unlocked.
			DeltaDNAManager.instance.logAchievementEvent("main results", ConstantsApp.awardThreshold, storyState, null);
		}
		else
		{
			DeltaDNAManager.instance.logAchievementEvent("main results", ConstantsApp.awardThreshold, storyState, new DeltaDNAManager.Reward(string.Empty, pItems));
		}
	}

	/// <summary>
	/// Only Story1 and Story4 unlock anything here; any other state returns null. Each unlocked
	/// game is shown by the machine and added to newlyRewardedGames.
	/// </summary>
	private DeltaDNAManager.Item[] _unlockItemStory()
	{
		CardDatabase cardDB = SaveManager.instance.saveData.cardDatabase;
		GameInfo[] games = null;
		DeltaDNAManager.Item[] items = null;
		int count = 0;
		if (SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story1))
		{
			count = 1;
			items = new DeltaDNAManager.Item[count];
			games = cardDB.unlockGames(new string[] { "LaunchViking" });
			for (int i = 0; i < games.Length; i++)
			{
				items[i] = new DeltaDNAManager.Item(games[i], 1);
				_wumboziMachine.addAwardInfo(games[i]);
				SaveManager.instance.saveData.cardDatabase.newlyRewardedGames.Add(games[i]);
			}
		}
		else if (SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story4))
		{
			// Six slots: the unlocked games fill from index 0, and the last slot gets the all-star
			// at index 4, whose unlocked count goes up by one. The all-star is not added to
			// newlyRewardedGames.
			count = 6;
			items = new DeltaDNAManager.Item[count];
			games = cardDB.unlockGames(new string[] { "ScareChild", "DefeatJShrimp", "GetTickler", "RockBand", "CompleteAmulet" });
			for (int i = 0; i < games.Length; i++)
			{
				items[i] = new DeltaDNAManager.Item(games[i], 1);
				_wumboziMachine.addAwardInfo(games[i]);
				SaveManager.instance.saveData.cardDatabase.newlyRewardedGames.Add(games[i]);
			}
			IList<AllstarInfo> allStars = cardDB.getAllStars();
			CardInfo cardInfo = allStars[4];
			cardInfo.unlocked++;
			items[count - 1] = new DeltaDNAManager.Item(cardInfo, 1);
			_wumboziMachine.addAwardInfo(cardInfo);
		}
		return items;
	}

	private DeltaDNAManager.Item[] _unlockItem()
	{
		CardDatabase cardDatabase = SaveManager.instance.saveData.cardDatabase;
		// In Story5 with no non-golden games left this returns null, so nothing is awarded and the
		// analytics event carries no reward.
		if (SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story5) && cardDatabase.numberOfNonGoldenGames <= 0)
		{
			Debug.Log("You have no more non-golden games to unlock.");
			return null;
		}
		CardInfo cardInfo = null;
		cardInfo = cardDatabase.unlockRandomAward();
		_wumboziMachine.addAwardInfo(cardInfo);
		// Only game awards go into newlyRewardedGames; other card awards are only shown by the
		// machine and logged.
		if (cardInfo is GameInfo)
		{
			SaveManager.instance.saveData.cardDatabase.newlyRewardedGames.Add(cardInfo as GameInfo);
		}
		return new DeltaDNAManager.Item[1]
		{
			new DeltaDNAManager.Item(cardInfo, 1)
		};
	}
}

/*
 * A tap-timing minigame: a row of notes slides right along a track, and the player taps while the
 * front unhit note sits between x -1 and 1. The constructor sizes the note arrays from
 * _difficulty, onInit builds the scene, onUpdate moves notes and flashes the lights, and onEvent
 * scores taps and steps the scale sound. A missed note or a stray tap sets the Losing state, which
 * calls Finish after half a second. Winning comes from the "game" clip's animation event once
 * every note is hit. _onTransition then swaps in win or lose scenery, and _endTimer counts down to
 * endAnimComplete.
 */
using System;
using UnityEngine;

public class RockBand : Game
{
	private int				_hitNotes;
	private int				_totalNotes;
	private float		    _endTimer;
	private float		    _bgSwitchTimer;

	private bool			_canFail;
	private bool			_changeBg;
	
	private string			_sbNote;
	private int				_sbNoteNum = 1;
	private BandState		bState;
	
	private WMTweener		_tweener;
	
	private Element[]		_notes;
	private bool[]			_isNoteOverMark;
	
	private Element			_bg1;
	private Element			_bg2;
	private Element			_successBG;
	
	private AnimatedElement _winFG;
	private AnimatedElement _loseTomato;
	
	private enum BandState {
		Winning,
		Losing,
		Rocking
	}

	public RockBand()
	{
		_tweener			= new WMTweener();
		
		// Note count grows with difficulty: 0 gives 5 notes, and 0.5 gives 5 + ceil(4) = 9.
		// _difficulty is read in the constructor body, so it holds whatever the base constructor
		// left in it.
		_totalNotes			= 5 + (int)Mathf.Ceil(_difficulty * 8);
		_notes				= new Element[_totalNotes];
		_isNoteOverMark		= new bool[_totalNotes];
		// The rising scale sound is built from _sbNoteNum, which starts at 1; onEvent changes it
		// on each hit.
		_sbNote				= "SB_028_scaleup_" + _sbNoteNum + "_EN";
	}
		
	public override void dispose()
	{
		_tweener.dispose();
		
		_bg1			= null;
		_bg2			= null;
		_successBG		= null;
		_winFG			= null;
		_loseTomato		= null;
		
		base.dispose();
		
		_tweener			= null;
		
		for (int i=0; i < _notes.Length; i++) {
			_notes[i]		= null;
		}
		_notes				= null;
		_isNoteOverMark		= null;
		
		// Stops the power-down sound that _onLightsOff plays after a loss, in case it is still
		// running.
		RalnoTec.instance.sound.stopClip("circuit_breaker_switch_large_with_power_down_02");
	}
	
	public override void onInit()
	{
		base.onInit();

		animation			= new AnimatedElement(new object[]{
			"asset",	"003_RockBand",
			"scale",	0.5f,
			"y",		0.275f
		});
		animation.sortingLayerName = "Midground 3";
		_play("game");
		
		_bg1				= addElement(new AnimatedElement( new object[]{
			"asset", "MG_003_lightball_01",
			"scaleX", 0.667f,
			"scaleY", 0.375f,
			"z", 1f
		})) as AnimatedElement;
		_bg1.sortingLayerName = "Background";
		
		_bg2				= addElement(new AnimatedElement( new object[]{
			"asset", "MG_003_lightball_02",
			"scaleX", 0.667f,
			"scaleY", 0.375f,
			"z", 1f
		})) as AnimatedElement;
		_bg2.sortingLayerName = "Default";
		_bg2.renderable.alpha = 0;
		
		// Notes start left of the view. Each one is placed further left than the previous one, so
		// array order is arrival order and index 0 arrives first, which onEvent relies on.
		float notePosX = -ConstantsApp.VIEW_W / 2.5f;
		for (int i=0; i < _notes.Length; i++) {
			_isNoteOverMark[i]	= false;
			
			int selection		= WMUtils.getRandom(1, 5);
			Debug.Log("selection " + selection);
			_notes[i]			= addElement(new Element(new object[]{
				"asset", "musicnotes_white_0" + selection,
				"scale", 0.3f
			}));
			_notes[i].color		= Color.black;
			_notes[i].sortingLayerName = "Midground 1";
			
			// Each gap is NextDouble in [0,1) plus a random value between 1.3-0.4d and 2.35+0.4d.
			// At difficulty 0.5 that is 1.1 to 2.55, plus up to 1.
			notePosX			= _notes[i].pos.x = notePosX - (float)(World.random.NextDouble() + WMUtils.getRandom(1.3f - (_difficulty * 0.4f), 2.35f + (_difficulty * 0.4f)));
			_notes[i].pos.y		= -1.9f;
			// Speed grows with difficulty: 0.5 gives 2.75 + 1 = 3.75 units per second.
			_notes[i].velocity.x= 2.75f + _difficulty * 2;
		}
		
		_successBG			= addElement(new Element( new object[]{
			"asset", "MG_003_lightball_03",
			"scaleX", 0.667f,
			"scaleY", 0.375f,
			"z", 0.9f
		})) as Element;
		_successBG.sortingLayerName = "Midground 5";
		_successBG.renderable.alpha = 0;
		
		_winFG				= addElement(new AnimatedElement( new object[]{
			"asset", "003_RockBand",
			"scale", 0.5f,
			"y", 0f
		})) as AnimatedElement;
		_winFG.sortingLayerName = "Foreground";
		_winFG.renderable.visible = false;
		
		_loseTomato			= addElement(new AnimatedElement( new object[]{
			"asset", "003_RockBand",
			"scale", 0.5f,
			"y", 0f
		})) as AnimatedElement;
		_loseTomato.addCompleteDelegate(OnAnimationEventTomato);
		_loseTomato.sortingLayerName = "Midground 2";
		_loseTomato.renderable.visible = false;
		
		RalnoTec.instance.sound.playClip("SB_027_EN");
		// The light-flash period shrinks with difficulty: 0.4s at 0, and 0.15s at 1.
		_bgSwitchTimer		= 0.4f - (_difficulty * 0.25f);
		SetBandState(BandState.Rocking);
	}
	
	public void OnAnimationEventTomato()
	{
		switch(_loseTomato.currentClip)
		{
			case "Lose tomato splat":
				RalnoTec.instance.sound.playClip("Food_splatv1");
				break;
		}
	}
	
	public override void onUpdate (float dt)
	{
		// Shows how many notes are still unhit.
		RalnoTec.instance.setObject ("object_game_info", new string[] {"game #015", "bubbles left:" + (_totalNotes - _hitNotes)});
		
		switch (_stateGame) {
		case StateGame.Play:
			_tweener.update(dt);
			
			for (int i=0; i < _notes.Length; i++) {
				
				if (_notes[i] == null) { continue; }
				
				// Notes move only while Rocking, so the row freezes once Losing is set.
				if(bState.Equals(BandState.Rocking) ) {
					
					_notes[i].updatePosFromVelocity(dt);
					
					if (_isNoteOverMark[i]) {
						// A marked note that reaches x 1 still on the track was never hit, because
						// a hit tweens y downward below -1.9. It turns red and fades, but it keeps
						// moving with its flag cleared, so at x 2 the next branch sets Losing.
						if (_notes[i].pos.x >= 1f && _notes[i].pos.y >= -1.9f) {
							
							_isNoteOverMark[i] = false;
							_notes[i].color = Color.red;
							_tweener.tween(_notes[i].renderable, 0.05f, WMTweener.tweenDict(new object[]{"scaleX", 0.3f, "scaleY", 0.3f}), true, string.Empty, 0f, "def");
							_tweener.tween(_notes[i].renderable, 0.2f, WMTweener.tweenDict(new object[]{"alpha", 0f}), false, string.Empty, 0f, "def");
						}
					} else if (_notes[i].pos.x >= 2f  && _notes[i].pos.y >= -1.9f) {
						
						// An unmarked note reaching x 2 at track height ends the game. At 2.75
						// units per second, a missed note gets there about 0.36s after leaving the
						// window.
						_notes[i].color	= Color.red;
						SetBandState(BandState.Losing);
					} else if (_notes[i].pos.x > -1f && _notes[i].pos.x < 1f 
					           && _notes[i].pos.y == -1.9f) {
						
						// Requires y to equal exactly -1.9, which holds only for notes never
						// tweened down. Setting _canFail means stray taps are punished only after
						// some note has entered the window.
						_isNoteOverMark[i] = true;
						_notes[i].color = new Color(0.1686f, 0.9176f, 0.3921f);
						_tweener.tween(_notes[i].renderable, 0.05f, WMTweener.tweenDict(new object[]{"scaleX", 0.7f, "scaleY", 0.7f}), true, string.Empty, 0f, "def");
						_canFail = true;
					}
				}
			}
			
			if (_bgSwitchTimer > 0)
			{
				_bgSwitchTimer -= dt;
				if (_bgSwitchTimer < 0)
				{
					// Toggles the second light layer fully on or off each period.
					_bg2.renderable.alpha = _changeBg ? 0 : 1;
					_changeBg = !_changeBg;
					_bgSwitchTimer = 0.4f - (_difficulty * 0.25f);
				}
			}

			break;
			
		case StateGame.Finished:
			_tweener.update (dt);
			
			if (_endTimer > 0) {
				_endTimer	-= dt;
				if (_endTimer <= 0) {
					// Stops that sound only after a loss, before signalling endAnimComplete.
					if (bState.Equals (BandState.Losing))
						RalnoTec.instance.sound.stopClip("cricket02");
					endAnimComplete	= true;
				}
			}
			
			if (_bgSwitchTimer > 0)
			{
				_bgSwitchTimer -= dt;
				// After a loss _successBG stays null, so the flash is skipped on that path.
				if (_bgSwitchTimer < 0 && _successBG != null)
				{
					_successBG.renderable.alpha = _changeBg ? 0 : 1;
					_changeBg = !_changeBg;
					_bgSwitchTimer = 0.4f - (_difficulty * 0.25f);
				}
			}

			break;
		}
		
		base.onUpdate(dt);
	}
	
	public override bool onFinish (bool won)
	{
		// Requests the scenery transition before the base finish logic runs.
		_doTransition	= true;
		return base.onFinish(won);
	}
	
	protected override void _onTransition (params object[] pParams)
	{		
		_tweener.stopAllTweens();

		// The first transition parameter is the win flag.
		bool result		= Convert.ToBoolean(pParams[0]);
		
		for (int i=0; i < _notes.Length; i++) {
			if (_notes[i] != null) {
				_notes[i].doDelete = true;
			}
			// Every slot is nulled, so onUpdate's null check skips deleted notes.
			_notes[i] = null;
		}
		_bg1.doDelete = true;
		_bg2.doDelete = true;
		_successBG.doDelete = true;
		_successBG = null;
		
		_bg1				= addElement(new Element( new object[]{
			"asset", "MG_003_marchingband_floor",
			"scaleX", 0.667f,
			"scaleY", 0.375f,
			"z", 1f
		})) as Element;
		_bg1.sortingLayerName = "Background";
		
		if (result) {
			_bgSwitchTimer	= 0.4f - (_difficulty * 0.25f);
			_bg2			= addElement(new Element( new object[]{
				"asset", "MG_003_win_lightball_1",
				"scaleX", 0.667f,
				"scaleY", 0.375f,
				"z", 1f
			})) as Element;
			_bg2.sortingLayerName = "Default";
			
			_successBG		= addElement(new Element( new object[]{
				"asset", "MG_003_win_lightball_2",
				"scaleX", 0.667f,
				"scaleY", 0.375f,
				"z", 1f
			})) as Element;
			_successBG.sortingLayerName = "Default";
			_successBG.renderable.alpha = 0;
            _winFG.renderable.visible = true;
            _winFG.render();
			_winFG.animate("win_foreground_no glowwater");
            _winFG.speed = 2f;			
			// After 0.2s, _igniteStage switches the foreground to its full win animation.
			_tweener.timer(0.2f, 0f).onComplete(_igniteStage);
			
			RalnoTec.instance.sound.playClip("crowd_cheerv1", 0.6f);
			_endTimer = 3;
		} else {
			RalnoTec.instance.sound.playClip("chrowdboosv1");
			_tweener.timer(3.5f, 0f).onComplete(_onLightsOff);
			
			_endTimer = 5;
		}
		
		animation.pos.y			= 0;
		
		_play(result ? "win_mouthopen" : "lose");
        animation.speed = 1f;

		base._onTransition(pParams);
	}
	
	private void _onLightsOff(params object[] pParams)
	{
		RalnoTec.instance.sound.playClip ("circuit_breaker_switch_large_with_power_down_02");
		Element black	= addElement(new Element(new object[]{
			"asset", "black",
			"scaleX", 1366f,
			"scaleY", 786f
		}));
		black.sortingLayerName  = "Midground 1";
		black.renderable.alpha = 0;
		
		_tweener.tween(black.renderable, 0.05f, WMTweener.tweenDict(new object[]{"alpha", 1f}), true, string.Empty, 0f, "def");
		animation.sortingLayerName = "Foreground";
		_play("lose2");
	}

	public override void onEvent (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		
		if (pInput.Equals(INPUT_TYPE.INPUT_MOUSE) && pPhase.Equals(INPUT_PHASE.DOWN)) {
			// Once every note is hit, taps are ignored; this also keeps _hitNotes inside the
			// array.
			if (_hitNotes >= _notes.Length) {
				return;
			}
			
			// _notes[_hitNotes] is the front unhit note. A tap while it is outside the window
			// loses, but only after _canFail has been set.
			if (_notes[_hitNotes].pos.x < -1 || _notes[_hitNotes].pos.x > 1) {
				if (_canFail) {
					SetBandState(BandState.Losing);
					return;
				}
			}
			
			if (_notes[_hitNotes].pos.x > -1 && _notes[_hitNotes].pos.x < 1) {
				// Stops earlier "def" tweens on the renderable, such as the scale-up from marking,
				// before the hit tweens start.
				_tweener.stop(_notes[_hitNotes].renderable, "def");
				// A hit note drops below the screen and fades, taking 0.6s at difficulty 0 and
				// 0.3s at 1. This is why it no longer counts as on the track.
				_tweener.tween(_notes[_hitNotes].pos, 0.6f - _difficulty * 0.3f, WMTweener.tweenDict(new object[]{"y", -ConstantsApp.VIEW_H - 2f}), true, "bounce", 0f, "def");
				_tweener.tween(_notes[_hitNotes].renderable, 0.6f - _difficulty * 0.3f, WMTweener.tweenDict(new object[]{"alpha", 0f}), true, "ease", 0f, "def");
				
				_hitNotes++;
				// With 9 notes, hits 1 to 6 raise the number from 1 to 7, and hits 7 and 8 lower
				// it to 6 and then 5. The last hit plays the scale-down clip instead.
				if (_totalNotes > 5) {
					if (_hitNotes > 6) {
						_sbNoteNum--;
					} else {
						_sbNoteNum++;
					}
				} else {
					_sbNoteNum++;
				}
				RalnoTec.instance.sound.stopClip(_sbNote);
				// After the last hit, the clips chain: scale-down, then PlayFinalNote's bad note,
				// then _stopFlapping.
				if (_totalNotes - _hitNotes <= 0) {
					_sbNote = "SB_028_scaledown_1_EN";
					RalnoTec.instance.setBool("bool_game_win", true);
					RalnoTec.instance.sound.playClip(_sbNote).onComplete(PlayFinalNote);
				} else {
					_sbNote = "SB_028_scaleup_" + _sbNoteNum + "_EN";
					RalnoTec.instance.sound.playClip(_sbNote);
				}
				
				// Flashes the success light over 0.1s; FadesOut dims it 0.3s later. Both durations
				// are divided by Time.timeScale.
				_tweener.tween(_successBG.renderable, 0.1f / Time.timeScale, WMTweener.tweenDict(new object[]{"alpha", 1f}), true, string.Empty, 0f, "def");
				_tweener.timer(0.3f / Time.timeScale, 0f).onComplete(FadesOut);
				
				// Restarts the "game" clip from time 0, so its animation event, where completion
				// is checked, fires after this hit.
				_play("game", 0, 0);
			}
		}
	}

	void FadesOut(params object[] pParams)
	{
		// _successBG is null after a loss, and between teardown and rebuild in _onTransition.
		if(_successBG != null)
		{
			_tweener.tween(_successBG.renderable, 0.1f / Time.timeScale, WMTweener.tweenDict(new object[]{"alpha", 0f}), true, string.Empty, 0f, "def");
		}
	}
	
	void PlayFinalNote(params object[] pParams)
	{
		RalnoTec.instance.sound.playClip("SB_028_badnote_reverb_EN").onComplete(_stopFlapping);
	}
	
    private void SetBandState(BandState bS) {
		bState				= bS;
		
		switch (bState) {
		case BandState.Rocking:
			break;
		case BandState.Winning:
			Finish();
			break;
		case BandState.Losing:
			RalnoTec.instance.sound.stopClip(_sbNote);
			RalnoTec.instance.sound.playClip("SB_028_scaleup_8_EN");
			RalnoTec.instance.sound.playClip("game_over 2");
			// Waits half a second so the game-over sounds start before Finish.
			_tweener.timer(0.5f, 0f).onComplete(shutDown);
			break;
		}
	}

	private void _igniteStage(params object[] pParams) {
		_winFG.animate("win_foreground");
	}
	
	private void shutDown(params object[] pParams) {
		Finish();
	}

	private void _stopFlapping(params object[] pParams) {
		// Carries the current normalized time over, so the closed-mouth clip resumes at the same
		// point of the loop.
		float _currentNormalizedTime = animation.currentAnimatorStateInfo.normalizedTime;
		_play("win_mouthclosed", 0, _currentNormalizedTime);
	}
	
	public override void onAnimationEvent()  {
		switch (_clip)
		{
			// Winning is reached only here, when the "game" clip's animation event fires with no
			// notes left.
			case "game":
				if (_totalNotes - _hitNotes <= 0) {
					SetBandState(BandState.Winning);
				}
				break;
			case "lose":
				RalnoTec.instance.sound.playClip("Food_splatv1");
				// Reveals the tomato and starts its splat clip; OnAnimationEventTomato plays the
				// splat sound again when that clip completes.
				_loseTomato.renderable.visible = true;
				_loseTomato.render();
				_loseTomato.animate("Lose tomato splat");
				break;
		}
	}	
}

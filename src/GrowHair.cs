/*
 * Runs a rubbing minigame: dragging the pointer across eight hair tufts on a tray wears down each
 * tuft's required rubbing, and a tuft that reaches zero appears and counts as rubbed. onEvent
 * turns pointer moves into Rub calls and switches the main animation between idle and rubbing
 * poses, while onUpdate finishes with a win once every tuft is rubbed. On finish, SetState stages
 * the win or lose scene; the end is flagged by the win voice clip's completion, by lose animation
 * events or by a three-second timer. HairTuff is the per-tuft state machine.
 */
using UnityEngine;

public class GrowHair : Game {
  private Element _bg;
  /// <summary>
  /// Total rubbing for the game, reduced by 20 per unit of difficulty in onInit and split twelve
  /// ways for each tuft.
  /// </summary>
  private float _movesToWin = 150;
  private bool _win;
  private HairTuff[] _hairTuffs;
  /// <summary>
  /// _endTimer counts down the finished phase; _endStep is the remaining time at which the win
  /// background next flips.
  /// </summary>
  private float _endTimer = 3f, _endStep = 2.85f;
  private AnimatedElement _sweat;

  /// <summary>
  /// Counts events of the second do-nothing clip from -1, so its first event is case 0.
  /// </summary>
  private int animCount = -1;

  private AnimatedElement _winPatrickPupil;

  private Element _tray;

  public GrowHair():base() {
  }

  public override void dispose() {
    base.dispose();
    _sweat = null;
    _hairTuffs = null;
  }

  public override void onInit() {
    base.onInit();
    // Difficulty 0 leaves 150, giving each tuft 12.5 moves, about 0.083 s of rubbing at 150 per
    // second; difficulty 1 leaves 130, about 10.8 moves each.
    _movesToWin -= _difficulty*20;

    _tray = addElement<Element> (new Element ("id","Tray", "scale",1.25f, "y",1.5f));
    _bg = addElement<Element>(new Element("asset", "010_MG_010_play_lose", "scaleX",0.667f, "scaleY",0.375f, "x",0f,"y",0f));
    _bg.sortingLayerName = "Background";

    animation = new AnimatedElement("asset", "010_GrowHair", "scale",1.25f, "y",1.5f);
    animation.sortingLayerName = "Midground 5";

    // The sweat is a tray child hidden until rubbing starts.
    _sweat = _tray.addElement<AnimatedElement>(new AnimatedElement("asset", "010_GrowHair"));
    _sweat.sortingLayerName = "Midground 1";
    _sweat.renderable.visible = false;

    _hairTuffs = new HairTuff[8];
    for (int i = 0; i < _hairTuffs.Length; i++) {
      // Tuft i plays clip Hair(i+1) of the shared asset.
      _hairTuffs[i] = new HairTuff("Hair"+(i+1), _movesToWin / 12f, "asset", "010_GrowHair");
      _tray.addElement<HairTuff> (_hairTuffs[i]);

      _hairTuffs[i].sortingLayerName = "Midground 2";
      // Gives each tuft its own depth, 0.01 apart.
      _hairTuffs[i].pos.z = (-.01f* (i));
    }

    // Hit-rectangle centres per tuft, tested against the world-space pointer passed to Rub.
    _hairTuffs[0].SetHitRectPosition(-.58f,-.32f);
    _hairTuffs[1].SetHitRectPosition(-.28f,-1.26f);
    _hairTuffs[2].SetHitRectPosition(.38f,-1.99f);
    _hairTuffs[3].SetHitRectPosition(1.32f,-1.54f);
    _hairTuffs[4].SetHitRectPosition(1.51f,-.82f);
    _hairTuffs[5].SetHitRectPosition(.61f,-1.26f);
    _hairTuffs[6].SetHitRectPosition(0f,-.53f);
    _hairTuffs[7].SetHitRectPosition(.92f,-.65f);

    RalnoTec.instance.sound.playClip("PA_034_EN", 1f, true,true);

    SetState(StateGrowHair.Idle);
  }

  public override void onUpdate(float dt) {
    RalnoTec.instance.setObject("object_game_info", new string[] {
      "game speed: "+Time.timeScale,
      "rubs to win: "+_movesToWin
    });

    switch (_stateGame) {
      case StateGame.Play:
        // won stays true only if every tuft reports rubbed; the loop stops at the first that
        // doesn't.
        bool won = true;
        foreach (HairTuff hT in _hairTuffs) {
          won = won && hT.IsRubbed();

          if (!won) {
            break;
          }
        }

        if (won) {
          RalnoTec.instance.setBool("bool_game_win", true);

          Finish();
        }
        break;
      case StateGame.Finished:
        if (_endTimer > 0) {
          _endTimer -= dt * Time.timeScale;

          // On a win the background's vertical scale flips sign at 2.85 s left and every 0.15 s
          // after, at most once per frame.
          if (_win && _endTimer <= _endStep) {
            _bg.renderable.scaleY *= -1f;
            _endStep -= .15f;
          }

          // After three scaled seconds the end is flagged whatever the clips or events have done.
          if (_endTimer <= 0) {
            endAnimComplete = true;
          }
        }
        break;
    }
    base.onUpdate(dt);
  }

  /// <summary>
  /// Stores the result, stops the voice clip, stages the end scene and reports completion here,
  /// returning won without calling the base finish.
  /// </summary>
  public override bool onFinish(bool won) {
    _win = won;
    RalnoTec.instance.sound.stopClip("PA_034_EN");
    if (won) { 
      SetState(StateGrowHair.Win);
    } else {
      SetState(StateGrowHair.Lose);
    }
    _onGameCompleted(won);

    return won;
  }

  public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
    if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE))return;

    // Releasing the pointer returns to the idle pose.
    if (pPhase.Equals(INPUT_PHASE.UP)) {
      SetState(StateGrowHair.Idle);
    } else if (pPhase.Equals(INPUT_PHASE.MOVE) && pPointer.down) {
      bool isRubbing = false;

      // Only the first move of a drag from Idle switches the pose, so the rubbing clip isn't
      // restarted on every move.
      if (_state.Equals(StateGrowHair.Idle)) {
        SetState(StateGrowHair.Rubbing);
      }

      Vector3 mousePos = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos);
      foreach (HairTuff hT in _hairTuffs) {
        // Because of the short-circuit, once one tuft reports a hit the rest are not asked this
        // event and keep their previous rubbing flag.
        isRubbing = isRubbing || hT.Rub(mousePos);        
      }
    }
  }

  #region Game Specific

  private enum StateGrowHair {None, Idle, Rubbing, Lose, Win , Rubbing_Work};
  private StateGrowHair _state;

  /// <summary>
  /// Records the state and sets up the main animation, sweat and, at the end, the scene elements
  /// for it.
  /// </summary>
  private void SetState(StateGrowHair pState) {
    _state = pState;

    switch (_state) {
      case StateGrowHair.Idle:
        _play("Idle");
        _sweat.renderable.visible = false;
        _sweat.render();
        break;

      case StateGrowHair.Rubbing:
        _play("Rubbed");
        _sweat.renderable.visible = true;
        _sweat.render();
        _sweat.animate("Sweat");
      
        break;

      case StateGrowHair.Lose:

        _sweat.doDelete = true;

      // Becomes true if any tuft was rubbed, so the do-nothing clip plays only when none was;
      // FallOff doesn't touch the rubbed flag.
      bool wasntRubbedOnce = false;

        foreach (HairTuff hT in _hairTuffs) {
          hT.FallOff();
        wasntRubbedOnce = wasntRubbedOnce || hT.IsRubbed();
        }

      if (!wasntRubbedOnce) {
        _play("Lose_when_do_nothing_01");
        RalnoTec.instance.sound.playClip("sbmg_growhair_hairpopsupv1");
      } else {
        _play("Lose");
        RalnoTec.instance.sound.playClip("sbmg_growhair_hairfallsoffv1");
        // Picks one of the whimper voice clips at random.
        int rP = WMUtils.getRandom(1,4);
        RalnoTec.instance.sound.playClip("PA_095_whimpering_"+rP+"_EN", 1f, true);
      }
        break;

      case StateGrowHair.Win:
        
        // The win removes the play background, sweat and tufts and shows a new background at twice
        // the play scale.
        _bg.doDelete = true;
        _sweat.doDelete = true;

        foreach (HairTuff hT in _hairTuffs) {
          hT.doDelete = true;
        }

        _bg = addElement<Element>(new Element("asset", "flair_green", "scaleX",1.3349609f, "scaleY",0.75f));
        _bg.sortingLayerName = "Background";

        _winPatrickPupil = addElement<AnimatedElement>(new AnimatedElement("asset", "010_GrowHair", "x",.1f,"y",.4f));
        _winPatrickPupil.sortingLayerName = "Foreground";
        _winPatrickPupil.animate("Win_pupil");

        animation.pos.x = 0f;
        animation.pos.y = 0f;
        
        _play("Win_LipFlap");

        RalnoTec.instance.sound.playClip("spongebob_wumboware_wolfwhistle", 0.1f, true);
        int r = WMUtils.getRandom(5,6);
        // The voice clip is chosen from r; its completion flags the end.
        RalnoTec.instance.sound.playClip("PA_03"+r+"_EN", 1f, true).onComplete(_endGame);
        break;

      case StateGrowHair.Rubbing_Work:
        _play("Rubbed_Working");
        _sweat.renderable.visible = true;
        _sweat.render();
        _sweat.animate("Sweat");
      break;
    }
  }

  public override void onAnimationEvent () {
    switch (_clip) {
      case "Lose_when_do_nothing_01":
        // Waits half a second before the second do-nothing clip.
        World.tween.timer(.5f).onComplete(PatrickEnds);
        break;

      case "Lose_when_do_nothing_02":
        animCount++;

        switch (animCount) {
          case 0:
            RalnoTec.instance.sound.playClip("sbmg_growhair_hairfallsoffv1");
          break;

          case 1:
            endAnimComplete = true;
          break;
        }
        break;
    }
  }

  private void PatrickEnds (params object[] pArgs) {
    _play("Lose_when_do_nothing_02");
  }

  private void _endGame(params object[] pArgs) {
    endAnimComplete = true;
  }

  #endregion

  #region HairTuff

  /// <summary>
  /// One tuft: hidden and held still on its clip until enough rubbing builds up, then shown and
  /// marked rubbed at once; FallOff plays its clip at normal speed for the lose scene.
  /// </summary>
  public class HairTuff:AnimatedElement {
    #region Params
    private enum StateHair {None, NotRubbed, Growing,  Rubbed, Dead};
    private StateHair _state;
    private WMRect _hitRect;
    /// <summary>
    /// Remaining rubbing; reaching zero or below grows the tuft.
    /// </summary>
    private float _movesToMake;
    private string _animationString = string.Empty;
    private bool _isRubbing, _isRubbed;
    private float _movesPerSec = 150;
    #endregion

    #region Setup
    public HairTuff(string pAnimation, float pMoves, params object[] pParams):base(pParams) {
      _animationString = pAnimation;
      _movesToMake = pMoves;
      // A 0.8 by 0.8 square, centred at the origin until SetHitRectPosition moves it.
      _hitRect = new WMRect (0f, 0f, .8f, .8f);

      SetState(StateHair.NotRubbed);
    }
    
    public override void dispose() {
      World.tween.stop(renderable, "def");
      base.dispose();
    }

    public override void update(float dt){
      base.update(dt);

      switch(_state){
        case StateHair.NotRubbed:
        // Counts down only while unrubbed and while the last Rub found the pointer inside; the
        // flag keeps its value between move events.
        if (_isRubbing) {
          _movesToMake -= (_movesPerSec * dt);
          CheckIfCanGrow();
        }
        break;
      }
    }

    public void SetHitRectPosition(float pX, float pY) {
      _hitRect.centerX = pX;
      _hitRect.centerY = pY;
    }
    #endregion

    #region State

    private void SetState(StateHair pState) {
      _state = pState;

      switch (_state) {
        case StateHair.NotRubbed:
          // Speed 0 holds the clip on its current frame.
          animator.speed = 0;
          Debug.Log(_animationString);
          animate(_animationString);
          renderable.visible = false;
          break;

        // Growing passes straight on to Rubbed, so a tuft never remains in it.
        case StateHair.Growing:
          renderable.visible = true;
          render();
          animator.speed = 0;
          animate(_animationString);

          DoRubbed();
          break;

        case StateHair.Rubbed:
          _isRubbed = true;
          RalnoTec.instance.sound.playClip("sbmg_growhair_hairpopsupv1");
          break;

        case StateHair.Dead:
          // Speed 1 lets the held clip play for the fall.
          animator.speed = 1;
          animate(_animationString);
          break;
      }
    }

    private void DoRubbed(params object[] pParams) {
      SetState(StateHair.Rubbed);
    }

    /// <summary>
    /// Updates the rubbing flag from a hit test only while unrubbed; afterwards it returns false.
    /// </summary>
    public bool Rub(Vector3 pPointer) {
      if (_state.Equals(StateHair.NotRubbed)) {
        _isRubbing = _hitRect.containsVector3(pPointer);

        return _isRubbing;
      }

      return false;
    }

    public void FallOff() {
      SetState(StateHair.Dead);
    }

    private void CheckIfCanGrow() {
      if (_state.Equals(StateHair.NotRubbed) && _movesToMake <= 0) {
        SetState(StateHair.Growing);
      }
    }

    public bool IsRubbed() {
      return _isRubbed;
    }
    #endregion
  }
  #endregion
}

/*
 * Plays the transition screen between rounds as a timed chain of states (Score, Lives, Card,
 * Mechanic, then Tilt), where each step schedules the next through a timer on the class's own
 * tweener. It reads lives, scores and a lost-life flag from the save session, and the next game's
 * info and several flags from the RalnoTec object store. From these it builds life icons, score
 * texts, the game's card, a gesture demonstration and, when enabled, a countdown. All of it
 * animates only while update runs and the game is unpaused.
 */
using UnityEngine;
using TextAnchor = UnityEngine.TextAnchor;

public class Interstitial : Element {
  private enum InterstitialState {
    None,
    Lives,
    Card,
    Score,
    Mechanic,
    Tilt
  }

  private WMTweener _tweener;
  private Card _card;
  private TextElement _count;
  /// <summary>
  /// These are the default countdown labels. The constructor swaps in localization keys for tilt or
  /// shake games, and _showCountdown passes only the last entry through LanguageManager.
  /// </summary>
  private string[] _countText = new string[]{ "3", "2", "1", "Tilt!" };
  private TextElement _increase;
  private Element _score;
  private TextElement _scoreText;
  private TextElement _scoreGainedText;
  private TextElement _streakScoreGained;
  private Element _coin;
  private GameInfo _info;
  private AnimatedElement _gesture;
  private AnimatedElement tablet;
  private Element[] _xs;
  private AnimatedElement[] _lives;
  private int _gameScore;
  private int _bonusScore;
  private int _totalScore;
  private bool _doCountdown;
  private int _countId;
  /// <summary>
  /// Counts completion events for clips that alternate between two sounds; -1 means the next event
  /// is the first. The tablet and gesture handlers share this counter.
  /// </summary>
  private int _animCount = -1;
  private InterstitialState _state;
  /// <summary>
  /// Taken from the countdown flag. When it is true the tablet is not added, the gesture sits
  /// higher, and a countdown may run.
  /// </summary>
  private bool _dropTablet = true;
  private InterstitialSpeed _speed;

  public Interstitial(params object[] pParams)
    : base(pParams) {
    _tweener = new WMTweener();
    // In this story and game state only one life slot is shown, centred; otherwise three slots sit
    // at x -2.5, 0 and 2.5. _lives and _xs are parallel arrays, so index i in both refers to the
    // same slot.
    if (SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story4) && SaveManager.instance.saveData.gameData.isGameStateWumbozi()) {
      _lives = new AnimatedElement[] {
        addElement<AnimatedElement>( new AnimatedElement("asset", "Transition_SB", "id", "Life", "x", 0.0f, "y", 1.0f, "z", -0.15f, "scale", 0.5f) ),
      };
      _xs = new Element[] {        
        addElement<Element>( new Element("asset", "TransitorySpongebob", "id", "Life", "x", 0.0f, "y", 1.0f, "z", -0.2f, "scale", 0.5f) ),
      };
    }
    else {
      _lives = new AnimatedElement[] {
        addElement<AnimatedElement>( new AnimatedElement("asset", "Transition_SB", "id", "Life", "x",-2.5f, "y", 1.0f, "z", -0.15f, "scale", 0.5f) ),
        addElement<AnimatedElement>( new AnimatedElement("asset", "Transition_SB", "id", "Life", "x", 0.0f, "y", 1.0f, "z", -0.15f, "scale", 0.5f) ),
        addElement<AnimatedElement>( new AnimatedElement("asset", "Transition_SB", "id", "Life", "x", 2.5f, "y", 1.0f, "z", -0.15f, "scale", 0.5f) ),
      };
      _xs = new Element[] {
        addElement<Element>        ( new Element("asset", "TransitorySpongebob", "id", "Life", "x", -2.5f, "y", 1.0f, "z", -0.2f, "scale", 0.5f) ),
        addElement<Element>        ( new Element("asset", "TransitorySpongebob", "id", "Life", "x", 0.0f, "y", 1.0f, "z", -0.2f, "scale", 0.5f) ),
        addElement<Element>        ( new Element("asset", "TransitorySpongebob", "id", "Life", "x", 2.5f, "y", 1.0f, "z", -0.2f, "scale", 0.5f) ),
      };
    }
    // The crosses start hidden; _updateLives decides for each slot whether the life or the cross
    // shows.
    foreach (Element e in _xs) {
      e.renderable.visible = false;
    }

    Element bg = addElement<AnimatedElement>(
      new AnimatedElement("asset", "TransBG", "scaleX", 0.6669922f, "scaleY", 1125f/3000f));
    bg.sortingLayerName = "Background";

    _count = addElement<TextElement>(
      new TextElement("asset", "TikiIslandFont", "text", string.Empty, "anchor", TextAnchor.MiddleCenter, "z", -0.03f));
    _count.sortingLayerName = "Foreground";

    _info = RalnoTec.instance.getObject("object_current_game") as GameInfo;
    if (_info.mechanicString.Contains("Tilt")) {
      _countText = new string[] { "3", "2", "1", "game.action.tilt" };
    }
    else if (_info.mechanicString.Contains("Shake")) {
      _countText = new string[] { "3", "2", "1", "game.action.shake" };
    }

    _increase = addElement<TextElement>(
      LanguageManager.instance.getLocalizedElement("interstitial.faster", -ConstantsApp.VIEW_W * 2,3.0f,0f));
    _increase.setAnchor(TextAnchor.MiddleCenter);
    _increase.renderable.alpha = 0.0f;

    // The flag is cleared after use, so the message shows and the voice clip plays only for the
    // interstitial that first sees it set; otherwise the message stays fully transparent.
    if (RalnoTec.instance.getBool("object_interstitial_increase")) {
      _increase.renderable.alpha = 1.0f;
      _increase.sortingLayerName = "Midground 1";
      RalnoTec.instance.sound.playClip("WB_016_EN", 1f, true);
      RalnoTec.instance.setBool("object_interstitial_increase", false);
    }

    // The stored object is unboxed to int and then cast to the speed enum; _updateLives uses it to
    // choose the life animation.
    _speed = (InterstitialSpeed)(int)RalnoTec.instance.getObject("object_interstitial_state");

    _count.setText(string.Empty);
    _updateLives();

    _dropTablet = RalnoTec.instance.getBool("bool_interstitial_countdown");
    _doCountdown = _dropTablet && ConstantsDebug.CheckIfOptionCountdown();
    // Starts the state chain; every later state is entered from a tweener timer.
    _setState(InterstitialState.Score);
  }

  private void _onParticleComplete() {
  }

  public override void dispose() {
    _tweener.dispose();
    _tweener = null;
    _card = null;
    _count = null;
    _increase = null;
    _score = null;
    _scoreText = null;
    _scoreGainedText = null;
    _streakScoreGained = null;
    _coin = null;
    _info = null;
    _gesture = null;
    tablet = null;
    for (int i = 0; i < _xs.Length; ++i) {
      _xs[i] = null;
    }
    _xs = null;
    for (int i = 0; i < _lives.Length; ++i) {
      _lives[i] = null;
    }
    _lives = null;
    for (int i = 0; i < _countText.Length; ++i) {
      _countText[i] = null;
    }
    _countText = null;
    base.dispose();
  }

  public override void update(float dt) {
    // While paused the tweener is not advanced, so every pending state timer and tween freezes
    // with it.
    if (Main.isPaused) {
      return;
    }
    _tweener.update(dt);
    base.update(dt);
  }

  /// <summary>
  /// Runs as a self-repeating chain. Each call shows the next label at zero scale, tweens it to 1.2
  /// over 0.5 s after a 0.1 s delay, and calls itself again on completion. With four labels it
  /// shows 3, 2, 1 and the localized last label, and the fifth call stops at the bound check.
  /// </summary>
  private void _showCountdown(params object[] pParams) {
    if (_countId >= _countText.Length) {
      return;
    }
    // Only the final entry is looked up through LanguageManager; the digits are shown as they are.
    if (_countId == _countText.Length-1) {
      _count.setText(LanguageManager.instance.get(_countText[_countId++]));
    }
    else {
      _count.setText(_countText[_countId++]);
    }
    _count.renderable.scaleX = 0f;
    _count.renderable.scaleY = 0f;
    _tweener.tween(_count.renderable, 0.5f, WMTweener.tweenDict("scaleX", 1.2f, "scaleY", 1.2f), true, "blastOut", 0.1f)
      .onComplete(_showCountdown);
  }

  private void _updateLives() {
    int lives = SaveManager.instance.saveData.gameData.session.lives;
    // Slots below the life count show a life and the rest show a cross. For example, two lives
    // over three slots show lives in slots 0 and 1 and a cross in slot 2.
    for (int i = 0; i < _xs.Length; ++i) {
      if (i < lives) {
        _lives[i].renderable.visible = true;
        _xs[i].renderable.visible = false;
      }
      else {
        _lives[i].renderable.visible = false;
        _xs[i].renderable.visible = true;
      }
      // Both icons of each slot have their pos y set to 1.5 view heights; _showScore separately
      // tweens their renderables' y to 1.
      _xs[i].pos.y = ConstantsApp.VIEW_H * 1.5f;
    }
    foreach (AnimatedElement el in _lives) {
      el.pos.y = ConstantsApp.VIEW_H * 1.5f;

      switch(_speed) {
      case InterstitialSpeed.Faster:
        el.animate("Faster");
        break;
      case InterstitialSpeed.Fastest:
        el.animate("Fastest");
        break;
      case InterstitialSpeed.Lose:
        el.animate("Lose");
        break;
      case InterstitialSpeed.Win:
        el.animate("Win");
        break;
      }
    }
  }

  /// <summary>
  /// pParams[0] must be an InterstitialState, and each timer passes the next state as its argument.
  /// Without a streak bonus, Tilt is entered after 1 + 0.5 + 0.25 + 1.75 = 3.5 s; with one, after
  /// 2.6 + 0.5 + 0.25 + 1.75 = 5.1 s.
  /// </summary>
  private void _setState(params object[] pParams) {
    _state = (InterstitialState)pParams[0];
    switch (_state) {
    case InterstitialState.Score:
      _showScore();
      // _showScore has just loaded _bonusScore, so the longer wait covers the extra streak-bonus
      // animation.
      _tweener.timer(_bonusScore > 0 ? 2.6f : 1f).onComplete(_setState, InterstitialState.Lives);
      break;
    case InterstitialState.Lives:
      _hideScore();
      _tweener.timer(0.5f).onComplete(_setState, InterstitialState.Card);
      break;
    case InterstitialState.Card:
      _showCard();
      _tweener.timer(0.25f).onComplete(_setState, InterstitialState.Mechanic);
      break;
    case InterstitialState.Mechanic:
      _showMechanic();
      _tweener.timer(1.75f).onComplete(_setState , InterstitialState.Tilt);
      break;
    case InterstitialState.Tilt:
      // Without a countdown the Tilt state does nothing more, leaving the card and gesture as they
      // stand.
      if (_doCountdown) {
        _countId = 0;
        // _card and _gesture were created in the Card and Mechanic states, which always come
        // before Tilt in the chain. Here the card slides out upward and straightens, and the
        // gesture moves to its raised position before the countdown starts.
        WMTweenUtils.easeSlideOutToDir(_card, _tweener, TWEEN_DIR.TOP);
        _tweener.tween(_card.renderable, 0.25f, WMTweener.tweenDict("scaleX", 1.0f, "scaleY", 1.0f, "rotationZ", 0.0f), false);
        _tweener.tween(_gesture.pos, 0.15f, WMTweener.tweenDict("x", -0.05f, "y", 1.63f), false);
        _showCountdown();
      }
      break;
    }
  }

  public void _bubbleDelay( params object[] pParams ) {
  }
  
  private void _hideScore() {
    _tweener.tween(_increase.pos, 0.25f, WMTweener.tweenDict("x", ConstantsApp.VIEW_W*1.5f), true, "easeIn");
    // Relies on _showScore having created _score, _scoreText and _scoreGainedText in its branch
    // for a non-zero game score.
    if (_gameScore > 0) {
      _tweener.timer(0.5f).onComplete(_bubbleDelay);
      // Shows the final total; e.g. previous 100, game 50 and bonus 20 give 170.
      _scoreText.setText("" + (_totalScore+_gameScore+_bonusScore));
      _scoreGainedText.renderable.visible = false;
      if (_streakScoreGained != null) {
        _streakScoreGained.renderable.visible = false;
      }
      _tweener.tween(_scoreText.renderable, 0.25f, WMTweener.tweenDict("y", -0.1f), true, "bump");
      _tweener.tween(_score.renderable, 0.25f, WMTweener.tweenDict("y", -ConstantsApp.VIEW_H*1.5f), false, "bumpIn", 0.5f);
    }
    foreach (AnimatedElement el in _lives) {
      _tweener.tween(el.renderable, 0.25f, WMTweener.tweenDict("y", ConstantsApp.VIEW_H*1.5f), false, "easeIn");
    }
    foreach (Element el in _xs) {
      _tweener.tween(el.renderable, 0.25f, WMTweener.tweenDict("y", ConstantsApp.VIEW_H*1.5f), false, "easeIn");
    }
  }

  private void _showCard() {
    // The card is display-only: it is disabled, has no effects or shadow, and starts at zero scale
    // at one view height.
    _card = addElement<Card>(new Card(_tweener, null, Card.TypeCard.Interstitial, "cardInfo", _info));
    _card.disable();
    _card.toggleEffects(false);
    _card.toggleShadow(false);
    _card.renderable.scaleX = 0f;
    _card.renderable.scaleY = 0f;
    _card.pos.y = ConstantsApp.VIEW_H;
    // The card pops to 1.32, then settles to 1.2 while rotating to 20, and moves to x -1.75, y 0
    // after a 0.1 s delay.
    _tweener.tween(_card.renderable, 0.15f, WMTweener.tweenDict("scaleX", 1.32f, "scaleY", 1.32f), true, "easeOut");
    _tweener.tween(_card.renderable, 0.25f, WMTweener.tweenDict("scaleX", 1.2f, "scaleY", 1.2f, "rotationZ", 20f), false);
    _tweener.tween(_card.pos, 0.25f, WMTweener.tweenDict("x", -1.75f, "y", 0), false, string.Empty, 0.1f);
    RalnoTec.instance.sound.playClip("card_deal01", 1f, true);
  }

  private void _showMechanic() {
    // The falling tablet is shown only when the countdown flag is off.
    if (!_dropTablet) {
      tablet = addElement<AnimatedElement>(new AnimatedElement("asset", "Motions", "x", 1.75f, "y", 0.75f));
      tablet.addCompleteDelegate(OnAnimationTabletEvent);
      tablet.Layer = 5;
      tablet.sortingLayerName = "Midground 2";
      tablet.animate("DeviceDrop");
      WMTweenUtils.easeSlideInFromDir(tablet, _tweener, TWEEN_DIR.BOTTOM);
    }

    // The gesture starts at 1.5 view heights with speed 0, so its clip stays frozen until the
    // tween lands. The tween goes to y 1.63 when the countdown flag is on, or to y 0.75 after a
    // 0.75 s delay when it is off; _animateGesture then sets speed to 1.
    _gesture = addElement<AnimatedElement>(new AnimatedElement("asset", "Motions", "x", 2.0f, "y", ConstantsApp.VIEW_H*1.5f, "z", -1));
    _gesture.addCompleteDelegate(OnAnimationGestureEvent);
    _gesture.Layer = 5;
    _gesture.sortingLayerName = "Midground 1";
    _gesture.animate(_info.mechanicString);
    _gesture.speed = 0.0f;
    _tweener.tween(_gesture.pos, 0.25f, WMTweener.tweenDict("y", _dropTablet ? 1.63f : 0.75f), false, string.Empty, _dropTablet ? 0f : 0.75f).onComplete(_animateGesture);
  }

  private string getWhacky() {
    return " " + (new string[] { "Mustache bonus", "Just because bonus", "Empty box bonus", "Wumbonus!", "Drinkable Sausage Bonus" })[WMUtils.getRandom(0,4)];
  }

  private void _animateGesture(params object[] pParams) {
    _gesture.speed = 1.0f;
  }

  private void _addDirectionVO(params object[] pParams) {
    if (_info.mechanicString.Contains("Left")) {
      RalnoTec.instance.sound.playClip("WB_029_EN", 1f, true);
    }
    else if (_info.mechanicString.Contains("UP")) {
      RalnoTec.instance.sound.playClip("WB_030_EN", 1f, true);
    }
    else if (_info.mechanicString.Contains("DOWN")) {
      RalnoTec.instance.sound.playClip("WB_032_EN", 1f, true);
    }
    else {
      RalnoTec.instance.sound.playClip("WB_031_EN", 1f, true);
    }
  }

  private void _showScore() {
    foreach (AnimatedElement el in _lives) {
      _tweener.tween(el.renderable, 0.15f, WMTweener.tweenDict("y", 1.0f), true, "easeOut");
    }
    foreach (Element el in _xs) {
      _tweener.tween(el.renderable, 0.15f, WMTweener.tweenDict("y", 1.0f), true, "easeOut");
    }
    // The lost-life flag is cleared once its sound plays, so a later interstitial does not repeat
    // it.
    if (SaveManager.instance.saveData.gameData.session.lostLife) {
      RalnoTec.instance.sound.playClip("SB_136_awww_EN", 1f, true);
      SaveManager.instance.saveData.gameData.session.lostLife = false;
    }

    _tweener.tween(_increase.pos, 0.5f, WMTweener.tweenDict("x", 0f), true, "bumpOut", 0.25f);
    if (SaveManager.instance.saveData.gameData.dailyBonus > 0 && SaveManager.instance.saveData.gameData.isGameStateWumbozi()) {
      // The coin asset name is the daily asset name with the current language appended.
      _coin = addElement<Element>(new Element("asset", SaveManager.instance.saveData.gameData.dailyAsset + LanguageManager.instance.getLanguage(), "scale", 0.3f, "x", -ConstantsApp.VIEW_W*0.85f, "y", -ConstantsApp.VIEW_H*0.75f));
      _coin.sortingLayerName = "Midground 4";
    }

    _gameScore = SaveManager.instance.saveData.gameData.session.scoreGame;
    _bonusScore = SaveManager.instance.saveData.gameData.session.scoreStreakBonus;
    _totalScore = SaveManager.instance.saveData.gameData.session.scorePrevious;

    // With nothing to show, no score elements are created and _score stays null.
    if (_totalScore + _gameScore + _bonusScore == 0) {
      return;
    }

    _score = addElement<Element>(new Element("id", "Score", "y", -1.5f));
    _scoreText = _score.addElement<TextElement>(new TextElement("id", "Score", "asset", "TikiIslandFont", "text", "" + _totalScore, "anchor", TextAnchor.MiddleCenter, "scale", 2));
    // With no game score, the total just sinks away over 1.75 s. Otherwise a "+N" text rises from
    // y -4 to -2, then after 0.9 s shrinks into the total at y 0 and hands over to
    // _addStreakScore, with a swoosh at 1.05 s.
    if (_gameScore == 0) {
      _tweener.tween(_score.renderable, 1.75f, WMTweener.tweenDict("y", -ConstantsApp.VIEW_H*1.5f), false);
    }
    else {
      _scoreGainedText = _score.addElement<TextElement>(new TextElement("id", "Score", "asset", "TikiIslandFont", "text", "+ " + _gameScore, "anchor", TextAnchor.UpperCenter, "y", -4.0f, "z", -0.1f));
      _scoreGainedText.sortingLayerName = "Midground 5";
      _tweener.timer(1.05f).onComplete(_playSwoosh);
      _tweener.tween(_scoreGainedText.renderable, 0.2f, WMTweener.tweenDict("y", -2.0f), true, "easeOut", 0.0f, "scoreMove");
      _tweener.tween(_scoreGainedText.renderable, 0.2f, WMTweener.tweenDict("y", 0, "scaleX", 0.3f, "scaleY", 0.3f), false, "ease", 0.9f, "scoreMove").onComplete( _addStreakScore);
    }
  }

  /// <summary>
  /// Repeats the score animation for the streak bonus. The total first shows the previous plus game
  /// score, e.g. 100 + 50 = 150, while the bonus text rises; _hideScore later shows the full sum.
  /// </summary>
  private void _addStreakScore( params object[] pParams ) {
    if (_bonusScore > 0) {
      _scoreText.setText("" + (_totalScore+_gameScore));
      _scoreGainedText.renderable.visible = false;
      _streakScoreGained = _score.addElement<TextElement>(new TextElement("id", "Score", "asset", "TikiIslandFont", "text", " + " + _bonusScore + LanguageManager.instance.@get("gameover.forWinstreak"), "anchor", TextAnchor.UpperCenter, "y", -4.0f, "z", -0.1f));
      _streakScoreGained.sortingLayerName = "Midground 5";
      _tweener.timer(1.05f).onComplete(_playSwoosh);
      _tweener.tween(_streakScoreGained.renderable, 0.2f, WMTweener.tweenDict("y", -2.0f), true, "easeOut", 0.0f, "scoreMove");
      _tweener.tween(_streakScoreGained.renderable, 0.2f, WMTweener.tweenDict("y", 0, "scaleX", 0.1f, "scaleY", 0.1f), false, "ease", 0.9f, "scoreMove");
    }
  }

  private void _playSwoosh( params object[] pParams ) {
    RalnoTec.instance.sound.playClip("whip_whoosh_01_medium_09", 0.8f, true);
  }

  /// <summary>
  /// Each completion of the DeviceDrop clip alternates between two sounds: the first plays the fall
  /// clip, the second plays the sweep and resets the count to -1.
  /// </summary>
  private void OnAnimationTabletEvent() {
    switch (tablet.currentClip) {
    case "DeviceDrop":
      _animCount++;
      switch (_animCount) {
      case 0:
        RalnoTec.instance.sound.playClip("sbmg_ipadfallv1", 1f, true);
        break;
      case 1:
        RalnoTec.instance.sound.playClip("magical_sweep_14", 0.6f, true);
        _animCount = -1;
        break;
      }
      break;
    }
  }

  private void OnAnimationGestureEvent() {
    switch (_gesture.currentClip) {
    case "Shake_Vigorous":
      RalnoTec.instance.sound.playClip("sbmg_screenmovedemo1", 1f, true);
      break;
    case "Flick_DOWN_Tap_Stop":
      // Alternates between two finger sounds in the same way as the tablet handler, using the same
      // shared counter.
      _animCount++;
      switch (_animCount) {
      case 0:
        RalnoTec.instance.sound.playClip("sbmg_fingerdemov1", 1f, true);
        break;
      case 1:
        RalnoTec.instance.sound.playClip("sbmg_fingerpokedemo1", 1f, true);
        _animCount = -1;
        break;
      }
      break;
    case "Tap":
    case "Tap_and_Hold":
      RalnoTec.instance.sound.playClip("sbmg_fingerpokedemo1", 1f, true);
      break;
    default:
      RalnoTec.instance.sound.playClip("sbmg_fingerdemov1", 1f, true);
      break;
    }
  }
}

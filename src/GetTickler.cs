/*
 * Runs a throwing minigame: each mouse press makes Sandy throw an eclair from a small reusable
 * pool, eclairs fly right, and an eclair reaching the Tickler while it is hittable knocks it back
 * and lights one splash marker, with two hits winning. While hittable the Tickler creeps left;
 * after a random delay it alternates between crouching and jumping, and eclairs pass by without
 * scoring meanwhile. onUpdate drives the timers, movement and collisions, SetTicklerState sets up
 * each pose, and onAnimationEvent moves poses on when clips signal. On finish, _onTransition
 * stages the won or lost scene and deletes the markers and all eclairs.
 */
using System;
using UnityEngine;

public class GetTickler : Game {

  private Element _bg;
  private enum TicklerState { Lost, Won, Jumping, Crouching, Hittable };
  private AnimatedElement _sandy;
  private WMList<Element> _pEclairs;
  private WMList<Element> _aEclairs;
  private Element _shadowSandy;
  private Element _shadowTickler;
  /// <summary>
  /// Marker pairs, one per required hit: a head icon and a splash that is moved onto its icon when
  /// that hit lands.
  /// </summary>
  private Element[] tHead, tHit;
  
  /// <summary>
  /// Field initializers run before the constructor body, so this value sizes the marker arrays; it
  /// then counts down once per hit.
  /// </summary>
  private int _tapsToWin = 2;
  /// <summary>
  /// True while the Tickler is in a dodge pose, which switches onUpdate from timing the next dodge
  /// to timing the exit from a crouch.
  /// </summary>
  private bool _timeToChange;
  private TicklerState tState;
  /// <summary>
  /// Its parity picks the dodge: odd crouches, even jumps, so starting from 0 the first dodge is a
  /// crouch.
  /// </summary>
  private int whichState;
  private int numHits;
  private float _ticklerDelay;
  /// <summary>
  /// Scaled time since the current dodge began; only a crouch uses it.
  /// </summary>
  private float _timeToMove;
  /// <summary>
  /// Scaled time spent hittable since the last dodge began; compared against _ticklerDelay.
  /// </summary>
  private float _timeToDodge;
  private float _hitMovement;
  /// <summary>
  /// Throw cooldown; any negative value lets the next press throw.
  /// </summary>
  private float _shotDelay;
  /// <summary>
  /// X of the next marker pair: starts at -1 and steps by 2, so the two pairs sit at -1 and 1.
  /// </summary>
  private float _markPos;

  public GetTickler(){
    _timeToMove = 0;
    _timeToDodge = 0;
    // Leftward creep speed while hittable: difficulty 0 gives 0.7 units per second, difficulty 1
    // gives 1.5.
    _hitMovement = .7f+_difficulty*.8f;
    
    _shotDelay = -1;
    _pEclairs = new WMList<Element>();
    _aEclairs = new WMList<Element>();
    _markPos = -1;
    tHead = new Element[_tapsToWin];
    tHit = new Element[_tapsToWin];
  }

  public override void dispose(){
    RalnoTec.instance.sound.stopClip("chipmunk_laugh_3_fast_composite");
    _pEclairs.Clear();
    _aEclairs.Clear();
    _sandy = null;

    _bg = null;
    tHead = null;
    tHit = null;
    _shadowSandy = null;
    _shadowTickler = null;
    base.dispose();
  }

  public override void onInit(){
  	base.onInit();
  	//background    
    _bg = addElement<Element>(new Element("asset", "060_background_play", "scaleX",0.66748047f, "scaleY",0.375f));
    _bg.sortingLayerName = "Background";

    //Tickler
    animation = new AnimatedElement("asset", "060_GetTickler", "x", ConstantsApp.VIEW_W / 1.4f, "y", 1.5f, "scale",.5f);
    animation.sortingLayerName = "Midground 4";
    _shadowTickler = animation.addElement<Element>(new Element("asset", "060_shadow", "scale",2.5f, "y",2.3f));

    //Sandy
    _sandy = addElement<AnimatedElement>(new AnimatedElement("asset", "060_GetTickler", "x", -ConstantsApp.VIEW_W / 1.4f, "y", 2.4f, "scale", .5f));
    _sandy.sortingLayerName = "Midground 4";
    _sandy.animate("Game_SandyThrow", 0, 1f);
    _sandy.speed = 2;
    
    _shadowSandy = _sandy.addElement<Element>(new Element("asset", "060_shadow", "scale",2f, "x",.15f, "y",.5f));
    
    //Eclair Stuff
    _pEclairs.Capacity = _aEclairs.Capacity = 4;

    for (int i = 0; i < _pEclairs.Capacity; i++) {
      Element eF = addElement<Element>(new Element("asset", "060_EclairSmall", "x",20f, "scale",.5f));
      eF.sortingLayerName = "Midground 5";
      eF.renderable.visible = false;

      _pEclairs.Insert(0, eF);
    }

    //Hit Markers & such
    for (int h = 0; h < tHead.Length; h++) {
      tHead[h] = addElement<Element>(new Element("asset", "060_TicklerIcon", "x",_markPos, "y",-2f));
      tHead[h].sortingLayerName = "Midground 3";

      // The splash waits at y 20, away from its icon at y -2, until its hit lands.
      tHit[h] = addElement<Element>(new Element("asset", "060_TicklerSplash", "x",_markPos, "y",20f, "rotZ",-180f));
      tHit[h].sortingLayerName = "Midground 2";
      _markPos+=2;
    }

    //Initial Starter Bits
    _ticklerDelay = WMUtils.getRandom(1-.8f*_difficulty, 1.5f-.9f*_difficulty);
    SetTicklerState(TicklerState.Hittable);
  }
  
  public override void onUpdate( float dt ) {
  	// Publishes debug info every frame, including the hits still needed.
  	RalnoTec.instance.setObject("object_game_info", new string[] {
      "game #038",
  		 "Hits to win: " + _tapsToWin
    });
    
    switch (_stateGame) {
      case StateGame.Play:
        //Jumping/Crouching Logic
        if (_timeToChange) {

          _timeToMove+= Time.timeScale*dt;

          if (_timeToMove >= _ticklerDelay) {
              if (tState.Equals(TicklerState.Crouching)) {
                // Once the delay has passed, the crouch clip plays backwards, and reaching its
                // start makes the Tickler hittable again; jumps end through the jump clip's
                // animation event instead.
                animation.speed = -1f;

                AnimatorStateInfo cStateInfo5 = animation.currentAnimatorStateInfo;
                
                if (cStateInfo5.normalizedTime<=0f) {
                  SetTicklerState(TicklerState.Hittable);
                }
              }
            }
          } else {
            _timeToDodge += Time.timeScale * dt;

            if (_timeToDodge >= _ticklerDelay) {
              whichState++;

              if (whichState % 2 == 1) {
                SetTicklerState(TicklerState.Crouching);
              } else {
                SetTicklerState(TicklerState.Jumping);
              }
            }
          }

        if (tState.Equals(TicklerState.Hittable)) {
          // Only a hittable Tickler creeps toward Sandy, so dodges also pause its advance.
          animation.pos.x -= dt*Time.timeScale*_hitMovement;
        }
        //Shooting Logic
        if (_shotDelay > -1) {
          // Decrements only while above -1, so the value settles just below -1 between throws.
          _shotDelay -= dt*Time.timeScale;
        }

        for (int i = 0; i < _aEclairs.Count; i++) {
          // Eclairs move right at 10 units per scaled second.
          _aEclairs[i].pos.x += dt*Time.timeScale*10f;

          //Collision Logic
          if (tState.Equals(TicklerState.Hittable) && _aEclairs[i].pos.x >= animation.pos.x - .5f && _aEclairs[i].pos.x <= animation.pos.x + .5f) {
            _play("Game_Tickler HIT");
            // Knockback for this frame is 30 units per scaled second, e.g. 0.5 units at dt 1/60
            // and time scale 1, clamped to the start position.
            animation.pos.x += dt*Time.timeScale*30;
            if(animation.pos.x >= ConstantsApp.VIEW_W/1.4f){
              animation.pos.x = ConstantsApp.VIEW_W/1.4f;
            }

            // The spent eclair is replaced in the pool by a new hidden one with the same scale and
            // layer, and the original is marked for deletion.
            Element eF = addElement<Element>(new Element("asset", "060_EclairSmall", "x",-14f, "scale",_aEclairs[i].renderable.scaleX));
            eF.sortingLayerName = _aEclairs[i].sortingLayerName;
            eF.renderable.visible = false;
            _pEclairs.Insert(0, eF);
            _aEclairs[i].doDelete = true;
            _aEclairs.Remove(_aEclairs[i]);
            eF = null;

            RalnoTec.instance.sound.playClip("spongebob_wumboware_splat3");
            // numHits indexes the marker pairs in hit order; this drops that hit's splash just
            // above its icon.
            tHit[numHits].pos.y = tHead[numHits].pos.y+.1f;
            numHits++;
            _tapsToWin -= 1;
            if (_tapsToWin <= 0) {
              RalnoTec.instance.setBool("bool_game_win", true);
              
              Finish();
            }
            i--;
            // Leaving the loop after a removal means at most one eclair is resolved per frame, and
            // eclairs after it are not moved this frame.
            break;
          } else if (_aEclairs[i].pos.x >= ConstantsApp.VIEW_W + 1f) {
            Element eF = addElement<Element>(new Element("asset", "060_EclairSmall", "x",_aEclairs[i].pos.x, "scale",_aEclairs[i].renderable.scaleX));
            eF.sortingLayerName = _aEclairs[i].sortingLayerName;
            eF.renderable.visible = false;
            _pEclairs.Insert(0, eF);
            _aEclairs[i].doDelete = true;
            _aEclairs.Remove(_aEclairs[i]);
            eF = null;

            i--;
            break;
          }
        }
        break;    
      case StateGame.Finished:
        break;
    }
    base.onUpdate( dt );
  }
  
  public override bool onFinish(bool won){
    // Sets the transition flag before the base finish; _onTransition reads the result from its
    // first parameter.
    _doTransition = true;

    return base.onFinish(won);
  }
  protected override void _onTransition(params object[] pParams){
    bool won = Convert.ToBoolean(pParams[0]);
    if (won) {
      SetTicklerState(TicklerState.Won);
    } else {
      SetTicklerState(TicklerState.Lost);
    }

    // The markers are deleted and the arrays nulled, so no code may index tHead or tHit after
    // this.
    for (int i = 0; i < tHead.Length; i++) {
      tHead[i].doDelete = true;
      tHit[i].doDelete = true;
    }

    tHead = null; tHit = null;

    // Drains both eclair lists, marking every element for deletion.
    while (_aEclairs.Count>0) {
      _aEclairs.Pop().doDelete = true;
    }
    _aEclairs.Clear();
    
    while (_pEclairs.Count>0) {
      _pEclairs.Pop().doDelete = true;
    }
    _pEclairs.Clear();
    
    _bg.doDelete = true;
    _bg = addElement<Element>(new Element("asset", "060_background_end", "scaleX",0.66748047f, "scaleY",0.375f));
    _bg.sortingLayerName = "Background";
    // Cheers on a win, boos on a loss, both at volume 0.4.
    RalnoTec.instance.sound.playClip(won? "crowd_cheerv1" : "chrowdboosv1", 0.4f);
    base._onTransition(pParams);
  }

  public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
    // Only mouse presses throw; moves and releases are ignored.
    if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN)) {
      return;
    } 

    if (_shotDelay < 0) {
      _sandy.animate("Game_SandyThrow");
      RalnoTec.instance.sound.playClip("short_swoosh 2", 1f, true);
      Element eF;

      // Takes a pooled eclair; with the pool empty, an eclair already in flight is taken and
      // relaunched from Sandy.
      if (_pEclairs.Count != 0) {
        eF = _pEclairs.Pop(); 
      } else {
        Debug.Log("RAWR");
        eF = _aEclairs.Pop();
      }

      // Launch point is one unit right of and two units below Sandy.
      eF.pos.x = _sandy.pos.x+1f;
      eF.pos.y = _sandy.pos.y - 2f;
      eF.renderable.visible = true;
      _aEclairs.Insert(0, eF);

      //Reset Variables
      eF = null;

      // The next throw is allowed after 0.8 scaled seconds.
      _shotDelay = .8f;
    }
  }
  /// <summary>
  /// Dodge poses set _timeToChange and reset _timeToDodge, Hittable clears _timeToChange and
  /// _timeToMove, and each of these three draws a new delay; Won and Lost stage the end scene.
  /// </summary>
  private void SetTicklerState(TicklerState tS) {
    tState = tS;

    switch (tState) {
      case TicklerState.Lost:

      _shadowSandy.doDelete = true;
        _shadowTickler.doDelete = true;
        _sandy.animate("Lose_Sandy");
        _sandy.speed = 1;
        _sandy.pos.x = .2f;

        animation.pos.x = ConstantsApp.VIEW_W / 2 - 1.5f;
        animation.pos.y = ConstantsApp.VIEW_H / 1.2f;
        animation.speed = 1f;
        animation.sortingLayerName = "Midground 1";

        _play("Lose_TicklerArm_NEW");
        RalnoTec.instance.sound.playClip("chipmunk_laugh_3_fast_composite", 1f, true, true);
      break;

      case TicklerState.Won:

      _shadowSandy.doDelete = true;
        _shadowTickler.doDelete = true;
        animation.pos.x = ConstantsApp.VIEW_W / 8;
        animation.pos.y = ConstantsApp.VIEW_H/1.7f;
        // The won pose enlarges the Tickler by 20 percent on both axes and removes Sandy below.
        animation.renderable.scaleX *= 1.2f;
        animation.renderable.scaleY *= 1.2f;
        animation.speed = 1f;
        _sandy.doDelete = true;

        _play("Win_Initial_edit");
      break;

      case TicklerState.Jumping:
        _timeToChange = true;
        animation.speed = 1.2f;
        _play("Game_TicklerJump");
        // Difficulty 0 draws a delay between 1 and 1.5 s; difficulty 1 between 0.2 and 0.6 s.
        _ticklerDelay = WMUtils.getRandom(1-.8f*_difficulty, 1.5f-.9f*_difficulty);
        _timeToDodge = 0f;
      break;

      case TicklerState.Crouching:
        _timeToChange = true;
        animation.speed = 1.5f;
        _play("Game_TicklerCrouch");
        _ticklerDelay = WMUtils.getRandom(1-.8f*_difficulty, 1.5f-.9f*_difficulty);
        _timeToDodge = 0f;
      break;

      case TicklerState.Hittable:
        // _timeToDodge is not reset here; it was zeroed when the dodge began.
        _timeToChange = false;
        _timeToMove = 0;
        _play("Game_Tickler Idle");
        animation.speed = 1f;
        
        _ticklerDelay = WMUtils.getRandom(1-.8f*_difficulty, 1.5f-.9f*_difficulty);
      break;
    }
  }
  public override void onAnimationEvent() {
    switch (_clip) {
      case "Game_Tickler HIT":
        _play("Game_Tickler Idle");
      break;

      case "Game_TicklerCrouch":
        // Freezes the crouch at this event's frame until onUpdate plays it back in reverse.
        animation.speed = 0f;      
        _timeToChange = true;
      break;

      case "Game_TicklerJump":
        SetTicklerState(TicklerState.Hittable);
      break;

      case "Win_Initial_edit":
      // The first three events play a splat and the fourth starts Win_Loop; the counter carries on
      // into the loop.
      _animationEventCounter++;
      if (_animationEventCounter == 4) {
        _play("Win_Loop");
      } else {
        RalnoTec.instance.sound.playClip("spongebob_wumboware_splat3");
      }
      break;

      case "Win_Loop":
        _animationEventCounter++;
        // Continuing the same counter, the end is flagged from the ninth event on, with a splat on
        // each even count.
        if (_animationEventCounter>=9) {
          endAnimComplete = true;
        }
        if (_animationEventCounter%2==0) {
          RalnoTec.instance.sound.playClip("spongebob_wumboware_splat3");
        }
      break;

      case "Lose_TicklerArm_NEW":
        // Post-increment: the end is flagged on an event where the counter had already reached 5
        // before it.
        if (_animationEventCounter++>=5) {
          endAnimComplete = true;
        }
      break;
    }
  }
}

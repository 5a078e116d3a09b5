/*
 * Runs a burger-building minigame in which the player drags ingredients from five slots onto a bun
 * in a randomly chosen order. onInit picks the order and its bun clip, lays out the slots and
 * parks a glow and a floating hand over the next expected slot. onEvent handles press, drag and
 * release. Each correct drop lowers _requiredIngredients and advances the bun clip, while a wrong
 * drop ends the game. onFinish swaps in win or lose art and sounds, and onUpdate counts _endTimer
 * down to set endAnimComplete.
 */
using UnityEngine;

public class PutFixinsOn : Game
{	
	
	float _endTimer;
	/// <summary>
	/// _numberIngredients - _requiredIngredients is the index into _order of the next ingredient
	/// expected, and also the fraction of the bun clip already shown.
	/// </summary>
	int _validCombos = 5, _numberIngredients = 5, _requiredIngredients = 5, _grabbed = -1;

	int[] _order;
	string _bunClip;
	bool _handActive;
	bool _win;

	Ingredient[] _ingredients;

	AnimatedElement _bun, _bin;
	Element _bg, _burger, _glow;
	WMTweener _tweener;
	WMRect _hitRect;
	Vector3 _pointer;
    SineMod _sineModX, _sineModY;
	float _endStep = 2.85f;
	
	public PutFixinsOn() : base()
    {
		_tweener = new WMTweener();
		_hitRect = new WMRect(0, 0, 0, 0);

		// The cast truncates, so only _difficulty 0 removes one ingredient: (1 - 0) * 1 = 1 gives
		// 4 required, while _difficulty 0.5 gives (int)0.5 = 0 and keeps 5.
		_requiredIngredients -= (int)((1f - _difficulty) * 1);
	}
	
	public override void dispose()
    {
		_tweener.dispose();
		
		base.dispose();
		_hitRect = null;
		_ingredients = null;
		_bg = null;
		_bun = null;
		_burger = null;
		_glow = null;
		_bin = null;
        _sineModX = null;
        _sineModY = null;
	}
	
	public override void onInit()
    {
        _sineModX = new SineMod();
        _sineModY = new SineMod();

        // The two waves make the hand drift slightly on each axis; onUpdate applies them every
        // frame.
        _sineModX.doWave(0.01f, Mathf.PI * 1f, 0);
        _sineModY.doWave(0.01f, Mathf.PI * 2f, 0);
        
        //Set Background
        _bg = addElement(new Element(new object[] {
			"asset", "053_background_play"
		}));

		_bg.renderable.scaleX *= 0.667480468f;
        _bg.renderable.scaleY *= 0.375f;

        _bg.sortingLayerName = "Background";

        //Set Buns
        animation = new AnimatedElement(new object[]
        {
            "asset", "053_PutFixinsOn",
            "scale", 0.5f,
            "x", 1.2f,
            "y", 7f,
            "rotZ", 90f
        });

        animation.sortingLayerName = "Midground 1";
        // The hand's clip is frozen at speed 0 until an ingredient is grabbed and GrabIngredient
        // plays another clip.
        animation.animate("ConstructedHand");
        animation.speed = 0;
        _bun = addElement(new AnimatedElement(new object[]
        {
            "asset", "053_PutFixinsOn",
            "scale", 0.5f,
            "y", (ConstantsApp.VIEW_H / 2f)
        }));

        _bun.sortingLayerName = "Midground 3";

        _bin = addElement(new AnimatedElement(new object[]
        {
            "asset", "053_PutFixinsOn",
            "scale", 0.5f,
            "y", -1.52f
        }));

        _bin.sortingLayerName = "Midground 4";
        _bin.animate("SB_Play");

        _glow = addElement(new Element(new object[] {
            "asset", "053_patty_bin_glow",
            "y", -1.52f
        }));

        _glow.sortingLayerName = "Midground 3";

        //Select order by random
        switch (WMUtils.getRandom (1, _validCombos)) {
			// Each case pairs an ingredient order with the bun clip that shows that stack; the bun
			// always goes last.
			case 1:
				_order = new int[]{(int)INGREDIENTS.MEAT, (int)INGREDIENTS.CHEESE, (int)INGREDIENTS.LETTUCE, (int)INGREDIENTS.MUSTARD, (int)INGREDIENTS.BUN};
				_bunClip = "Patty_build_play_01";
				break;
			case 2:
				_order = new int[]{(int)INGREDIENTS.CHEESE, (int)INGREDIENTS.MEAT, (int)INGREDIENTS.LETTUCE, (int)INGREDIENTS.MUSTARD, (int)INGREDIENTS.BUN};
				_bunClip = "Patty_build_play_02";
				break;
			case 3:
				_order = new int[]{(int)INGREDIENTS.MUSTARD, (int)INGREDIENTS.MEAT, (int)INGREDIENTS.CHEESE, (int)INGREDIENTS.LETTUCE, (int)INGREDIENTS.BUN};
				_bunClip = "Patty_build_play_03";
				break;
			case 4:
				_order = new int[]{(int)INGREDIENTS.MEAT, (int)INGREDIENTS.MUSTARD, (int)INGREDIENTS.LETTUCE, (int)INGREDIENTS.CHEESE, (int)INGREDIENTS.BUN};
				_bunClip = "Patty_build_play_04";
				break;
			case 5:
				_order = new int[]{(int)INGREDIENTS.MEAT, (int)INGREDIENTS.LETTUCE, (int)INGREDIENTS.MUSTARD, (int)INGREDIENTS.CHEESE, (int)INGREDIENTS.BUN};
				_bunClip = "Patty_build_play_05";
				break;
			default:
				_order = null;
				_bunClip = string.Empty;
				break;
		}

        _bun.speed = 0f;
        // The bun clip is held at speed 0 and positioned by normalized time: with 4 required it
        // starts at (5 - 4) / 5 = 0.2, showing one layer already placed.
        _bun.animate(_bunClip, 0, (float)(_numberIngredients - _requiredIngredients) / _numberIngredients);

        //Set up ingredients
        _ingredients = new Ingredient[_numberIngredients];

        // Ingredient is a struct, so the array elements exist without allocation and are written
        // in place; slots sit at x = -3.8, -1.9, 0, 1.9 and 3.8.
        for (int i = 0; i < _ingredients.Length; i++) {
            _ingredients[i].originPosX = (-3.8f + 1.9f * i);
            _ingredients[i].originPosY = -1.52f;
        }

        // _order holds INGREDIENTS values used as slot indices, so slot i must hold the ingredient
        // whose enum value is i.
        _glow.pos.x = _ingredients[_order[_numberIngredients - _requiredIngredients]].originPosX;
        animation.pos.x = _glow.pos.x;
        animation.pos.y = _ingredients[_order[_numberIngredients - _requiredIngredients]].originPosY + 7;

        RalnoTec.instance.sound.playClip("SB_094_EN", 1f, true, false, false, 1);

        base.onInit();
	}
	
	public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[] { "game #053", "items left:" + _requiredIngredients });

        switch (_stateGame)
        {		
			case Game.StateGame.Play:
				_tweener.update(dt);

                animation.pos.x = _sineModX.applyWave(animation.pos.x, dt);
                animation.pos.y = _sineModY.applyWave(animation.pos.y, dt);
            break;
			case Game.StateGame.Finished:
				_tweener.update(dt);

                // On a win, each time _endTimer passes _endStep the background is flipped
                // vertically and the step drops by 0.15, flipping at 2.85, 2.70 and so on for a
                // flicker.
                if (_endTimer > 0) {
                    _endTimer -= dt;

                    if (_endTimer <= _endStep && _win)
                    {
                        // By now _bg is the win flair element that onFinish created, not the play
                        // background.
                        _bg.renderable.scaleY *= -1;
                        _endStep -= 0.15f;
                    }

                    if (_endTimer <= 0) {
                        endAnimComplete = true;
                    }
                }

                animation.pos.x = _sineModX.applyWave(animation.pos.x, dt);
                animation.pos.y = _sineModY.applyWave(animation.pos.y, dt);
   			
			break;
		}
		
		base.onUpdate(dt);
	}

	public override bool onFinish(bool won)
	{
        // _win is read later by onUpdate to decide whether the end flicker runs.
        _win = won;
        _tweener.stopAllTweens();
        _grabbed = -1;
        _handActive = false;
        _sineModX.stop();
        _sineModY.stop();
        animation.renderable.visible = false;
        animation.speed = 0;

        // The play-scene elements are marked for deletion, and _bg is then reassigned to new win
        // or lose art.
        _bin.doDelete = true;
        _bun.doDelete = true;
		_bg.doDelete = true;
        _glow.doDelete = true;

        RalnoTec.instance.sound.stopClip("SB_094_EN");
        RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1", 0.3f, true, false, false, 1);

        if (won) {
            _endTimer = 3f;
            _bg = addElement(new Element(new object[]
            {                
                "asset", "flair_green",
				"scaleX", 1.3349609f,
				"scaleY", 0.75f
            }));

            _bg.sortingLayerName = "Background";

            _burger = addElement(new Element(new object[]
            {                
                "asset", "053_win"
            }));

            _burger.sortingLayerName = "Midground 5";

            RalnoTec.instance.sound.playClip("sbmg_addthelove_choirv1", 1f, true, false, false, 1);

            // The SB_095_EN line plays one second after the win art appears.
            _tweener.timer(1f).onComplete(_playSbLine);
        }
        else {            
            _bg = addElement(new Element(new object[]
            {                
                "asset", "053_background_lose",
                "scaleX", 0.667480468f,
                "scaleY", 0.375f
            }));

            _endTimer = 4f;

            // When the lose line finishes, PlayEh waits a further 0.5 s before SBDisgust.
            RalnoTec.instance.sound.playClip("KR_029_EN", 1f, true, false, false, 1)
                .onComplete(PlayEh);
        }

		_onGameCompleted(won);
		
		return won;
	}
	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {	
		// Input is ignored once the game has finished, so late releases cannot change the result.
		if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || isFinished())
			return;
		
		// The pointer is projected onto the root transform's depth so it can be compared with
		// element positions.
		_pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);

		// A release only counts when an ingredient was picked up; the drop zone is a 3 by 2
		// rectangle centred on the bun.
		if (pPhase.Equals(INPUT_PHASE.UP) && _grabbed > -1) {
			_hitRect.width = 3f;
			_hitRect.height = 2f;
			_hitRect.centerX = _bun.pos.x;
			_hitRect.centerY = _bun.pos.y;

			if (_hitRect.contains(_pointer.x, _pointer.y))
			{
                RalnoTec.instance.sound.playClip("game_food_splat_3", 1f, true, false, false, 1);

                // _grabbed is a slot index and is compared directly with the expected INGREDIENTS
                // value.
                if (_grabbed != _order[_numberIngredients - _requiredIngredients])
				{					
					Finish();
					return;
				}
				else
				{					
					// For example, from 5 to 4 moves the expected index to 1 and the bun clip to
					// 0.2.
					_requiredIngredients--;
					
					if (_requiredIngredients <= 0) {
                        RalnoTec.instance.setBool("bool_game_win", true);
                        Finish();
					}
					else {
						// The glow and hand then move to the slot of the newly expected
						// ingredient.
						int _ix = _order[_numberIngredients - _requiredIngredients];

                        _tweener.tween(_glow.renderable, 0.2f, WMTweener.tweenDict(new object[] {
							"x", _ingredients[_ix].originPosX
						}));

                        _tweener.tween(animation.pos, 0.5f, WMTweener.tweenDict(new object[]
                        {
                            "x", _ingredients[_ix].originPosX,
                            "y", _ingredients[_ix].originPosY + 7
                        }), false);
                    }
				}

                // Runs after a correct or wrong drop inside the bun, so the bun shows the current
                // count.
                _bun.animate(_bunClip, 0, (float)(_numberIngredients - _requiredIngredients) / _numberIngredients);
            }

            // Any release, inside or outside the bun, drops the ingredient and resets the hand to
            // its idle clip.
            _grabbed = -1;
            _handActive = false;
            _play("ConstructedHand");
			return;
		}
		
		if (pPhase.Equals(INPUT_PHASE.DOWN)) {
			// A press picks the first slot whose 2 by 2 rectangle contains the pointer; at most
			// one is grabbed.
			for (int i = 0; i < _ingredients.Length; i++) {
				_hitRect.width = 2f;
				_hitRect.height = 2f;
				_hitRect.centerX = _ingredients[i].originPosX;
				_hitRect.centerY = _ingredients[i].originPosY;
				
				if(_hitRect.containsVector3(_pointer)) {					
					_grabbed = i;

                    GrabIngredient(i);

                    // The hand jumps to 5 units above the slot in 0.05 s; only once this tween
                    // finishes can it follow the pointer.
                    _tweener.tween(animation.pos, 0.05f, WMTweener.tweenDict(new object[] {
                        "x", _ingredients[_grabbed].originPosX,
                        "y", _ingredients[_grabbed].originPosY + 5
                    }), false)
                        .onComplete(_onHandComplete);

                    break;
				}
			}
		}
		
		// While held, each input event re-tweens the hand toward the pointer, offset 5 units up so
		// the held ingredient sits under it.
		if (pPointer.down && _grabbed > -1 && _handActive) {
            _tweener.tween(animation.pos, 0.05f, WMTweener.tweenDict(new object[]
            {
                "x", _pointer.x,
                "y", _pointer.y + 5
            }));
        }
    }

    private void _playSbLine(params object[] pParams) {
        RalnoTec.instance.sound.playClip("SB_095_EN", 1f, true, false, false, 1);
    }

    /// <summary>
    /// If the ingredient was released before the pick-up tween finished, the hand stays inactive so
    /// it does not start following the pointer.
    /// </summary>
    private void _onHandComplete(params object[] pParams) {
        if (_grabbed < 0) {
            _handActive = false;
            return;
        }

        _handActive = true;
    }

    private void PlayEh(params object[] pParams)
    {
        if (_tweener != null)
            _tweener.timer(0.5f).onComplete(SBDisgust);
    }

    private void SBDisgust(params object[] pParams)
    {
        RalnoTec.instance.sound.playClip("SB_135_eh_EN", 1f, true, false, false, 1);
    }

    public override void onAnimationEvent()
    {        
        switch(_clip) {
			case "SB_Play":
                break;
		}
	}

    /// <summary>
    /// Maps a slot index to the hand clip holding that ingredient, so it relies on the same slot
    /// layout as _order.
    /// </summary>
    private void GrabIngredient(int pIndex) {
        switch(pIndex) {
            case 0:
                _play("ConstructedHand_Meat");
                break;
            case 1:
                _play("ConstructedHand_Mustard");
                break;
            case 2:
                _play("ConstructedHand_Bun");
                break;
            case 3:
                _play("ConstructedHand_Cheese");
                break;
            case 4:
                _play("ConstructedHand_Lettuce");
                break;
        }
    }

	private struct Ingredient
	{
        public float originPosX;
        public float originPosY;
	}
}

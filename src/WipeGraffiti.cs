/*
 * A wiping game. Graffiti pieces are placed on random spots of a grid. While the pointer is held
 * and moving, the cloth follows it, and each move inside a piece's hit box lowers that piece's
 * resistance and fades it. Once every piece is clean, the win flag is set and Finish is called.
 * The transition then plays the win animation, or on a loss redraws the uncleaned pieces as
 * drawings, moving those near the character. _endTimer then counts down to endAnimComplete.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WipeGraffiti : Game {
	private struct Graffiti {
		public AnimatedElement obj;
		public WMRect hitRect;
		public int resistence;
		public bool cleaned;
	}
	private int numGraffiti;
	
	private int maxResistance;
	
	private Element _bg;
	
	private AnimatedElement _cloth;
	
	private WipeGraffiti.Graffiti[] _graffiti;
	
	private bool _soundReady = true;
	
	private float _soundLimit = 0.51f;
	
	private WMPoint _currentPoint;
	
	private WMList<WMPoint> _mSpots;
	
	private WMList<WMPoint> _loseSpots;
	
	private AnimatedElement _sReflection;
	
	private float _endTimer;
	
	private float _soundTimer;
	
	private float _rightPoint;
	
	private float _topPoint;
	
	private WMTweener _tweener;
	
	private Vector3 _pointer;
	
	public WipeGraffiti() : base() {
		_tweener = new WMTweener();
		_soundTimer = _soundLimit;
		return;
	}
	public override void dispose() {
		_tweener.dispose();
		base.dispose();
		for (var index = 0; index < _graffiti.Length; index++) {
			_graffiti[index].obj.doDelete = true;
			_graffiti[index].obj = null;
		}
		_mSpots.Clear();
		_mSpots = null;
		_loseSpots.Clear();
		_loseSpots = null;
		_currentPoint = null;
		_cloth = null;
		_bg = null;
		return;
	}
	public override void onInit() {
		base.onInit();
		// This value also serves as the count still to clean, which onEvent lowers. Difficulty 0
		// gives 2 pieces, 0.5 gives 3 and 1 gives 4.
		numGraffiti = 2 + (int)(_difficulty * 2f);
		// Wipe events needed per piece: 50 at difficulty 0, 33 at 0.5 (0.5·35 truncates to 17) and
		// 15 at 1.
		maxResistance = 50 - (int)(_difficulty * 35f);
		_bg = this.addElement<Element>(new Element(new object[] {
			"asset",
			"061_MG_061_all",
			"scaleX",
			0.68f,
			"scaleY",
			0.375f,
			"x",
			0f,
			"y",
			0f
		}));
		_bg.sortingLayerName = "Background";
		_cloth = this.addElement<AnimatedElement>(new AnimatedElement(new object[] {
			"asset",
			"061_WipeGraffitti"
		}));
		_cloth.sortingLayerName = "Midground 2";
		_cloth.animate("Gameplay Wipe");
		_cloth.speed = 0f;
		_mSpots = new WMList<WMPoint>();
		_loseSpots = new WMList<WMPoint>();
		_rightPoint = ConstantsApp.VIEW_W - 0.5f;
		_topPoint = ConstantsApp.VIEW_H - 1f;
		// Builds a 5-row grid of candidate spots from the top-right corner. It has 8 columns on
		// screens at least 16:9 (ratio 1.778) and 7 otherwise. Each step moves a third of (VIEW_W
		// − 0.5) left, and each row moves two fifths of VIEW_H down.
		var i = 0;
		while (i < 5) {
			var f = 0;
			while (f < (ConstantsApp.ratio >= 1.778f ? 8 : 7)) {
				var pT = new WMPoint(_rightPoint, _topPoint, 0f);
				// Spots inside this box near the top centre go into neither list. Of the rest,
				// those right of x = −2 are also kept as lose spots.
				if (_rightPoint < 1.53f && _rightPoint > -1.15f && _topPoint > 1.27f) {
					pT = new WMPoint(_rightPoint, _topPoint, 0f);
				}
				else {
					_mSpots.Add(pT);
					if (_rightPoint > -2f) {
						_loseSpots.Add(pT);
					}
				}
				_rightPoint -= (ConstantsApp.VIEW_W - 0.5f) * 2 / 6;
				f++;
			}
			_rightPoint = ConstantsApp.VIEW_W - 0.5f;
			_topPoint -= ConstantsApp.VIEW_H * 2 / 5;
			i++;
		}
		_graffiti = new WipeGraffiti.Graffiti[numGraffiti];
		var _graffit = World.random.Next(1, 6);
		var _ranI = WMUtils.getRandom(0, _mSpots.Count - 1);
		var _row = 0;
		while (_row < numGraffiti) {
			// Each chosen spot is copied and removed from both lists, so no two pieces share a
			// spot and the lose redraw cannot land on one.
			_currentPoint = _mSpots[_ranI].copy();
			_mSpots.RemoveAt(_ranI);
			if (_loseSpots.Exists(delegate(WMPoint wP) {
				return wP.equals(_currentPoint);
			})) {
				var pT2 = _loseSpots.Find(delegate(WMPoint wP) {
					return wP.equals(_currentPoint);
				});
				_loseSpots.Remove(pT2);
			}
			_graffiti[_row].obj = this.addElement<AnimatedElement>(new AnimatedElement(new object[] {
				"asset",
				"061_graffiti_0" + _graffit,
				"x",
				_currentPoint.x,
				"y",
				_currentPoint.y,
				"scale",
				0.7f
			}));
			_graffiti[_row].obj.sortingLayerName = "Midground 3";
			// The hit box is 2×2 and centred on the piece.
			_graffiti[_row].hitRect = new WMRect(0f, 0f, 0f, 0f);
			_graffiti[_row].hitRect.width = 2f;
			_graffiti[_row].hitRect.height = 2f;
			_graffiti[_row].hitRect.centerX = this._graffiti[_row].obj.pos.x;
			_graffiti[_row].hitRect.centerY = this._graffiti[_row].obj.pos.y;
			_graffiti[_row].resistence = maxResistance;
			_graffiti[_row].cleaned = false;
			_graffit = World.random.Next(1, 6);
			_ranI = WMUtils.getRandom(0, _mSpots.Count - 1);
			_row++;
		}
		// The character starts frozen at x = −100.2; _onTransition moves it into place and starts
		// it.
		animation = new AnimatedElement(new object[] {
			"asset",
			"061_WipeGraffitti",
			"x",
			-100.2f,
			"y",
			2f
		});
		animation.sortingLayerName = "Midground 1";
		animation.speed = 0f;
		return;
	}
	public override void onUpdate(float dt) {
		RalnoTec.instance.setObject("object_game_info", new string[] {
			"game #061"
		});
		switch (_stateGame) {
		case Game.StateGame.Play:
			if (!_soundReady) {
				_soundTimer -= dt;
				// Looping rather than adding once keeps the timer positive after a long frame:
				// 0.51 − 0.6 = −0.09, plus 0.51 gives 0.42.
				while (_soundTimer <= 0f) {
					_soundReady = true;
					_soundTimer += _soundLimit;
				}
			}
			break;
		case Game.StateGame.Finished:
			_tweener.update(dt);
			if (_endTimer > 0f) {
				_endTimer -= dt;
				// The outer check stops endAnimComplete from being set again after the timer
				// passes zero.
				if (_endTimer <= 0f) {
					endAnimComplete = true;
				}
			}
			break;
		default:
			break;
		}
		base.onUpdate(dt);
		return;
	}
	public override bool onFinish(bool won) {
		_doTransition = true;
		return base.onFinish(won);
	}
	protected override void _onTransition(params object[] pParams) {
		var _won = Convert.ToBoolean(pParams[0]);
		_cloth.doDelete = true;
		if (_won) {
			_play("New Win", 0, 0f);
			animation.pos.x = -1.2f;
			animation.speed = 1f;
			_endTimer = 3.2f;
		}
		else {
			animation.pos.x = -(ConstantsApp.VIEW_W) + 3f;
			var _i = 0;
			while (_i < this._graffiti.Length) {
				var graffX = _graffiti[_i].obj.pos.x;
				var graffY = _graffiti[_i].obj.pos.y;
				if (!_graffiti[_i].cleaned) {
					// On a loss, each uncleaned piece lying from 5 units left to 1.7 units right
					// of the character moves to a random remaining lose spot. It is then redrawn
					// as the drawing animation, mirrored when it is left of the character.
					if (graffX >= animation.pos.x - 5f && graffX <= animation.pos.x + 1.7f) {
						var _ranI2 = WMUtils.getRandom(0, _loseSpots.Count - 1);
						graffX = _loseSpots[_ranI2].x;
						graffY = _loseSpots[_ranI2].y;
						_loseSpots.RemoveAt(_ranI2);
					}
					_graffiti[_i].obj.doDelete = true;
					_graffiti[_i].obj = this.addElement<AnimatedElement>(new AnimatedElement(new object[] {
						"asset",
						"061_WipeGraffitti",
						"x",
						graffX,
						"y",
						graffY,
						"scale",
						0.35f
					}));
					_graffiti[_i].obj.animate("Lose_04_drawing Idle");
					if (_graffiti[_i].obj.pos.x < animation.pos.x) {
						_graffiti[_i].obj.renderable.scaleX *= -1;
					}
					_graffiti[_i].obj.speed = 0.75f;
				}
				_i++;
			}
			_play("Lose_04", 0, 0f);
			animation.speed = 1f;
			_endTimer = 3f;
		}
		RalnoTec.instance.sound.playClip(_won ? "crowd_cheerv1" : "chrowdboosv1", 1f, true, false, false, 1f);
		base._onTransition(pParams);
		return;
	}
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE)) {
			return;
		}
		// Only a MOVE with the pointer held falls through to wiping. UP, a MOVE without a press,
		// or any other phase while held stops the cloth and returns. Other phases without a press
		// reach the branch below, which hides the cloth.
		if (pPhase.Equals(INPUT_PHASE.MOVE) && !pPointer.down || (pPhase.Equals(INPUT_PHASE.UP) || pPointer.down && !pPhase.Equals(INPUT_PHASE.MOVE))) {
			_cloth.speed = 0f;
			return;
		}
		_pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
		if (!pPointer.down) {
			_cloth.renderable.visible = false;
		}
		else {
			_cloth.speed = 1f;
			_cloth.renderable.visible = true;
			_cloth.pos.x = _pointer.x;
			_cloth.pos.y = _pointer.y;
			var _i = 0;
			while (_i < this._graffiti.Length) {
				if (_graffiti[_i].hitRect.containsWMPoint(_cloth.pos) && !_graffiti[_i].cleaned) {
					_graffiti[_i].resistence -= 1;
					// Alpha fades with the remaining resistance but keeps a 0.15 floor until the
					// piece is cleaned; with a maximum of 50, resistance 25 gives 0.65.
					_graffiti[_i].obj.renderable.alpha = (float)_graffiti[_i].resistence / maxResistance + 0.15f;
					if (_graffiti[_i].resistence <= 0) {
						_graffiti[_i].obj.renderable.alpha = 0f;
						_graffiti[_i].cleaned = true;
						numGraffiti -= 1;
					}
					// The squeak is throttled by _soundReady, which onUpdate restores every 0.51
					// seconds. The else branch plays it with last argument 1 instead of 0.4 when
					// the cloth is off this piece.
					if (_soundReady) {
						RalnoTec.instance.sound.playClip("spongebob_wumboware_glasssqueak1", 1f, true, false, false, 0.4f);
						_soundReady = false;
					}
				}
				else if (_soundReady) {
					RalnoTec.instance.sound.playClip("spongebob_wumboware_glasssqueak1", 1f, true, false, false, 1f);
					_soundReady = false;
				}
				_i++;
			}
		}
		// numGraffiti reaches zero only once every piece is cleaned; this sets the win flag and
		// finishes.
		if (numGraffiti <= 0) {
			RalnoTec.instance.setBool("bool_game_win", true);
			Finish();
		}
		return;
	}
	public override void onAnimationEvent() {
		switch (_clip) {
			case "Lose_04":
				RalnoTec.instance.sound.playClip("scream_fem02", 1f, true, false, false, 1f);
				_play("Lose_04_idle");
				break;
			default:
				break;
		}
	}
}

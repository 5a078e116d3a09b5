/*
 * A bonus bubble that can be tapped. While the game is in Play it drifts on two sine waves. A
 * mouse-down within 2.5 units of it starts its pop animation, sets score to the bonus and sends a
 * "+10" label upward. When the pop animation completes, _onBubblePopped moves the bubble far
 * off-screen, stops the label's tween and deletes the label. It also sets _complete, so later taps
 * are ignored.
 */
using UnityEngine;

public class Bonus : Game {
	private AnimatedElement e;
	
	private TextElement te;
	
	private int _bonusScore = 10;
	
	private SineMod _sineModX;
	
	private SineMod _sineModY;
	
	private bool _complete;
	
	public Bonus() : base() {
		return;
	}
	public override void onInit() {
		te = this.addElement<TextElement>(new TextElement(new object[] {
			"asset",
			"TikiIslandFont",
			"text",
			"+" + _bonusScore,
			"scale",
			1.5f
		}));
		te.renderable.visible = false;
		e = this.addElement<AnimatedElement>(new AnimatedElement(new object[] {
			"asset",
			"BonusBubble",
			"scale",
			0.5f
		}));
		// Speed 0 holds the Play clip on its first frame. The tap handler sets speed 1, which lets
		// the clip run to its end and fire the complete delegate.
		e.speed = 0f;
		e.animate("Play");
		e.sortingLayerName = "Foreground";
		e.addCompleteDelegate(_onBubblePopped);
		e.render();
		_sineModX = new SineMod();
		_sineModY = new SineMod();
		// Each call takes random values: an X amplitude factor below 0.05, a Y factor below 0.01,
		// and a start phase below 90°. X's second argument grows with difficulty, from 90° at 0 to
		// 270° at 1, in radians.
		_sineModX.doWave(0.05f * ((float)World.random.NextDouble()), 90 * Mathf.Deg2Rad + 180 * Mathf.Deg2Rad * _difficulty, 90 * Mathf.Deg2Rad * ((float)World.random.NextDouble()));
		_sineModY.doWave(0.01f * ((float)World.random.NextDouble()), 180 * Mathf.Deg2Rad, 90 * Mathf.Deg2Rad * ((float)World.random.NextDouble()));
		base.onInit();
		return;
	}
	public override void onUpdate(float dt) {
		switch (_stateGame) {
		case Game.StateGame.Play:
			e.pos.x = _sineModX.applyWave(e.pos.x, dt);
			e.pos.y = _sineModY.applyWave(e.pos.y, dt);
			e.render();
			break;
		default:
			break;
		}
		base.onUpdate(dt);
		return;
	}
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN) || _complete) {
			return;
		}
		var _p = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.originPos.x, pPointer.originPos.y, _rootTransform.position.z);
		var _r = new WMRect(e.pos.x - 2.5f, e.pos.y - 2.5f, 5f, 5f);
		if (_r.containsVector3(_p)) {
			RalnoTec.instance.sound.playClip("spongebob_wumboware_nosesqueak2", 1f, true, false, false, 1f);
			e.speed = 1f;
			te.pos.toPoint(e.pos);
			te.renderable.visible = true;
			World.tween.tween(te.renderable, 1.5f, WMTweener.tweenDict(new object[] {
				"y",
				-ConstantsApp.VIEW_H * 1.5f
			}), true, string.Empty, 0f, "def");
			score = _bonusScore;
		}
		return;
	}
	private void _onBubblePopped() {
		_complete = true;
		e.animator.StopPlayback();
		e.pos.to(-ConstantsApp.VIEW_W * 3, -ConstantsApp.VIEW_H * 3, 0f);
		World.tween.stop(te.renderable, "def");
		te.doDelete = true;
		return;
	}
}

/*
 * Cracks the screen in one of two modes set by _isTilt. In tilt mode, four rotated side cracks are
 * built under one hidden parent, taps are ignored, and all four appear together on the first frame
 * the accelerometer's x reads above zero. Otherwise each mouse-down adds a crack at the tapped
 * world point and plays a sound, unless the point falls inside a crack already placed.
 */
using UnityEngine;

public class CrackScreen : Game {
	private Element crack;
	
	private WMList<Element> cracks;
	
	public CrackScreen() : base() {
		return;
	}
	public override void onInit() {
		cracks = new WMList<Element>();
		if (_isTilt) {
			crack = this.addElement<Element>(new Element(new object[] {
				"id",
				"Cracks",
				"scale",
				0.5f
			}));
			crack.addElement<Element>(new Element(new object[] {
				"asset",
				"GlassCrackSIDE",
				"x",
				-ConstantsApp.VIEW_W * 1.5f,
				"y",
				-ConstantsApp.VIEW_H * 1.5f,
				"rotZ",
				220
			}));
			crack.addElement<Element>(new Element(new object[] {
				"asset",
				"GlassCrackSIDE",
				"x",
				ConstantsApp.VIEW_W * 1.5f,
				"y",
				-ConstantsApp.VIEW_H * 1.5f,
				"rotZ",
				320
			}));
			crack.addElement<Element>(new Element(new object[] {
				"asset",
				"GlassCrackSIDE",
				"x",
				-ConstantsApp.VIEW_W * 1.5f,
				"y",
				ConstantsApp.VIEW_H * 1.5f,
				"rotZ",
				175
			}));
			crack.addElement<Element>(new Element(new object[] {
				"asset",
				"GlassCrackSIDE",
				"x",
				ConstantsApp.VIEW_W * 1.5f,
				"y",
				ConstantsApp.VIEW_H * 1.5f,
				"rotZ",
				45
			}));
			crack.renderable.visible = false;
		}
		return;
	}
	public override void onUpdate(float dt) {
		// Returns early once the cracks are shown, so the accelerometer is read only until the
		// first positive x. In non-tilt mode crack is never created, and the _isTilt test keeps it
		// from being read.
		if (!_isTilt || crack.renderable.visible) {
			return;
		}
		if (Input.acceleration.x > 0f) {
			crack.renderable.visible = true;
		}
		return;
	}
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		if (_isTilt) {
			return;
		}
		if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN)) {
			return;
		}
		var _p = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.originPos.x, pPointer.originPos.y, _rootTransform.position.z);
		foreach (var e in cracks) {
			// Each rectangle is centred on its crack by offsetting half its size, so a tap
			// anywhere on an existing crack adds none.
			var _r = new WMRect(e.pos.x -(e.size.x * 0.5f), e.pos.y -(e.size.y * 0.5f), e.size.x, e.size.y);
			if (_r.containsVector3(_p)) {
				return;
			}
		}
		var _e = this.addElement<Element>(new Element(new object[] {
			"asset",
			"glasscrack_0001",
			"x",
			_p.x,
			"y",
			_p.y
		}));
		_e.render();
		cracks.Add(_e);
		RalnoTec.instance.sound.playClip("spongebob_wumboware_nosesqueak2", 1f, true, false, false, 1f);
		return;
	}
}

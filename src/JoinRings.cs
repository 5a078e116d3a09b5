/*
 * Runs a drag-and-drop round: markers laid out on a circle are dragged onto a central marker, and
 * the round is won once enough have been dropped there. onInit builds the elements, and onEvent
 * tracks one drag through press, move and release using the shared _grabbed, _origX/_origY and
 * _hitRect. onFinish hides the pieces and plays the result clip and sound, and onAnimationEvent
 * then counts the result-clip events before flagging the end animation complete.
 */
using System;

public class JoinRings : Game
{
	/// <summary>
	/// Drops still needed; it also sets how many markers onInit creates, and it is shown as items
	/// left.
	/// </summary>
	int _bubbles = 3;
    int loseLoop;

	Element[] _marks;
	UnityEngine.Vector3 _pointer;
	Element _bun;
	float _origX;
    float _origY;
	WMRect _hitRect;
	/// <summary>
	/// Index of the marker being dragged, or -1 when none is held.
	/// </summary>
	int _grabbed = -1;

	public JoinRings ():base()
	{

	}

	public override void dispose ()
	{

		base.dispose ();
		_marks = null;
		_bun = null;
		_hitRect = null;
	}
	
	public override void onInit ()
	{
		animation = new AnimatedElement (
			"asset", "CompleteAmulet",
			"scale", 0.5f
			);
		animation.sortingLayerName = "Background";
		
		_bun = addElement<Element> (new Element (
			"asset", "MiniGameMarker",
			"scale", 0.4f
			));
		_bun.sortingLayerName = "Midground 1";
		
		_marks = new Element[_bubbles];
		for (int i = 0; i < _marks.Length; i++) {
						
			_marks [i] = addElement<Element> (new Element (
				"asset", "MiniGameMarker",
				"scale", 0.3f
				));
			_marks [i].sortingLayerName = "Midground 1";
			
			// Spreads the markers evenly on a circle of radius 2: with three, i = 0, 1, 2 give (2,
			// 0), (-1, 1.73) and (-1, -1.73).
			_marks [i].pos.x = (float)(2.0f * Math.Cos (2.0f * Math.PI * i / _marks.Length));
			_marks [i].pos.y = (float)(2.0f * Math.Sin (2.0f * Math.PI * i / _marks.Length));
		}
		
		_hitRect = new WMRect (0f, 0f, 0f, 0f);
	}

	public override void onUpdate (float dt)
	{
		RalnoTec.instance.setObject ("object_game_info", new String[]{
			"game #041",
			"items left:" + _bubbles
			});
	
		base.onUpdate (dt);
	}

	public override bool onFinish (bool won)
	{
		_bun.doDelete = true;
		for (int i = 0; i < _marks.Length; i++) 
		{
			_marks[i].renderable.visible = false;
		}
		
		_play(won?"Win":"Lose");
		
		RalnoTec.instance.sound.playClip((won?"crowd_cheerv1":"chrowdboosv1"), 1.0f, true,false,false,1.0f);
		
		_onGameCompleted (won);
		
		return won;
	}

	public override void onEvent (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (!pInput.Equals (INPUT_TYPE.INPUT_MOUSE) || isFinished ()) {
			return;
		}
		
		_pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x,
			                                                              pPointer.currentPos.y,
			                                                              _rootTransform.position.z);
		
		// Release is handled first and returns, so the drag step below cannot pull the dropped
		// marker back to the pointer.
		if (pPhase.Equals (INPUT_PHASE.UP) && _grabbed > -1) {
			_hitRect.width=2;
			_hitRect.height=2;
			_hitRect.x = _bun.pos.x-_hitRect.width*0.5f;
			_hitRect.y = _bun.pos.y-_hitRect.height*0.5f;
			if (_hitRect.contains(_pointer.x,_pointer.y)) {
				_marks[_grabbed].pos.toPoint(_bun.pos);
				// A drop counts only if the marker did not start on the central marker, so moving
				// an already placed marker again is not counted twice.
				if (_origX != _bun.pos.x || _origY != _bun.pos.y) {
					_bubbles--;
				}
				if (_bubbles<=0) {
					RalnoTec.instance.setBool("bool_game_win", true);
					Finish();
				}
			}
			else {
				_marks[_grabbed].pos.x = _origX;
				_marks[_grabbed].pos.y = _origY;
			}
			_grabbed=-1;
			
			return;
		}
		
		// On press, a 0.5 by 1 box centred on each marker is tested in index order, and the first
		// marker hit is grabbed.
		if (pPhase.Equals (INPUT_PHASE.DOWN)) {
			_hitRect.width=0.5f;
			_hitRect.height=1;
			
			for(int i = 0;i<_marks.Length;i++) {
				_hitRect.x = _marks[i].pos.x-_hitRect.width*0.5f;
				_hitRect.y = _marks[i].pos.y-_hitRect.height*0.5f;
				if (_hitRect.containsVector3(_pointer)) {
					_grabbed = i;
					_origX = _marks[i].pos.x;
					_origY = _marks[i].pos.y;
					break;
				}
			}
		}
		
		
		if (pPointer.down && _grabbed > -1) {
			_marks[_grabbed].pos.to(_pointer.x, _pointer.y, 0f);
		}
	}

		public override void onAnimationEvent()
		{
			switch (this._clip)
			{
			case "Win":
			case "Lose":
				// The post-increment makes the check see 0, 1, 2 and then 3, so the end is flagged
				// on the fourth result-clip event.
				if (this.loseLoop++ > 2)
				{
					this.endAnimComplete = true;
				}
				break;
			}
		}
}

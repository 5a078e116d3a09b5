/*
 * Runs a drag-and-drop minigame. Five props are scattered in the upper part of the view, and one
 * of them, at a random index, is Pat's head. Pressing the pointer picks the first prop under it,
 * and the prop follows the pointer while it is held. Releasing over the fixed head rectangle wins
 * if the right prop was dropped; any other drop sends the prop back to where it was picked up.
 */
using UnityEngine;

public class MakePatSmart : Game
{
	private Vector3 _pointer;
	/// <summary>
	/// Index of the correct prop within _marks; chosen in onInit.
	/// </summary>
	private int headIndex=5;
	/// <summary>
	/// -1 means nothing is being dragged.
	/// </summary>
	private int _selected = -1;
	private Element[] _marks;
	
	private AnimatedElement _pat;
	
	//posiciones despues de soltar
	float _origX;
	float _origY;
	
	private WMRect _hitRect;
	private WMRect _headRect;
	
	public MakePatSmart(){}
	public override void dispose()
	{
		base.dispose();
		_hitRect = null;
		_headRect = null;
		_pat = null;
		_marks = null;
	}
	public override void onInit()
	{		
		addElement<Element>(new Element("asset","BG_MakePatSmart","z",1f));

        animation = new AnimatedElement("asset", "MakePatSmart_Spongebob", "scale", 0.5f, "x", -1.56f, "y", 1.59f);
		
		_pat = addElement<AnimatedElement>(new AnimatedElement("asset","MakePatSmart_Patrick","scale",0.5f, "x", 1.34f, "y", 1.68f));
		_pat.animate ("Pat_dumb_play");
		
		string[] hdTypes = new string[] {"prop_head_can", "prop_head_clam", "prop_head_rock"};
		
		
		_marks = new Element[5];
		
		// The correct head's slot is picked first, so exactly one of the five props is Pat's head.
		headIndex = World.random.Next (_marks.Length);
		for(int i =0; i < _marks.Length; i++)
		{			
			
			if (i==headIndex)
				_marks[i] = addElement<Element>(new Element("asset","prop_head_pat","scale",.5f));
			else
				_marks[i] = addElement<Element>(new Element("asset",hdTypes[Mathf.RoundToInt(WMUtils.getRandom(0, hdTypes.Length - 1))],"scale",.5f));
			
			_marks[i].sortingLayerName = "Midground 1";
			// x spans the middle 1.5 view widths; y falls between 1.7 and half the view height.
			_marks[i].pos.x = WMUtils.getRandom((-ConstantsApp.VIEW_W * .75f),(ConstantsApp.VIEW_W * .75f));
			_marks[i].pos.y = WMUtils.getRandom(1.7f,ConstantsApp.VIEW_H * .5f);
		}

        _hitRect = new WMRect(0, 0, 0, 0);
		// Drop zone for props, fixed in world units.
		_headRect = new WMRect(.28f,-1.55f,2f,2f);		
		
	}
	
	public override void onUpdate (float dt)
	{	
		RalnoTec.instance.setObject( "object_game_info", new string[]{"game #012","Head Inex: "+ headIndex} );		
		
		base.onUpdate (dt);
		
	}
	public override bool onFinish (bool won)
	{		
		_play(won ? "bob_win" : "bob_lose");
		if (won)
			_pat.animate("Pat_win");
		
		RalnoTec.instance.sound.playClip(won ? "crowd_cheerv1" : "chrowdboosv1");
		
		_onGameCompleted(won);		
		return won;		
	}
	
	public override void onEvent (INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// The isFinished check also keeps the code from reading the nulled slot after the correct
		// head is removed.
		if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || isFinished())
			return;
		// The pointer is projected to world space at the root's depth so it can be compared with
		// prop positions and the rectangles.
		_pointer = ViewManager.instance.worldCamera.screenToWorldPoint( pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
       	
		if (pPhase.Equals(INPUT_PHASE.UP) && _selected > -1)
		{	
			
			// The drop point is tested, not the prop position.
			if (_headRect.contains(_pointer.x,_pointer.y))
			{
				_pat.animate("Pat_item_place",0, 0);
				if (_selected == headIndex)
				{
					_marks[_selected].doDelete = true;
					_marks[_selected] = null;
					
					
					
					RalnoTec.instance.setBool("bool_game_win", true);
					Finish();
				}
				else
					_marks[_selected].pos.to(_origX, _origY, 0);
    
			}
			else
				_marks[_selected].pos.to(_origX, _origY, 0);
		     // Selection is cleared after any release, right or wrong.
		     _selected = -1;
		     return;
		}
		
		if (pPhase.Equals(INPUT_PHASE.DOWN))
		{
			
			// A 0.5 by 1 box is centered on each prop in turn; the first one that contains the
			// pointer is selected, so overlapping props resolve to the lower index.
			_hitRect.width = .5f;
			_hitRect.height = 1;
			
			for(int i =0; i < _marks.Length; i++)
			{
					_hitRect.x = _marks[i].pos.x - _hitRect.width * .5f;
				    _hitRect.y = _marks[i].pos.y - _hitRect.height *.5f;
					if(_hitRect.containsVector3(_pointer))
					{
						_selected = i;
						_origX = _marks[i].pos.x;
						_origY = _marks[i].pos.y;
	 					break;
					}
			}
		}	
		// This runs for a press or a move while held, and drags the selected prop with the
		// pointer.
		if (pPointer.down && _selected>-1)
			_marks[_selected].pos.to(_pointer.x,_pointer.y,0);	
	}
	public override void onAnimationEvent()
	{
		switch (_clip)
		{
		case "bob_win":
		case "bob_lose":
			// The game reports its end animation as done only after Bob's win or lose clip.
			endAnimComplete = true;
			break;
		}	
	}
}

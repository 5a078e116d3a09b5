/*
 * Runs a scrubbing game: thirty markers are laid out in a grid, and each one the pointer crosses
 * while pressed is hidden and counted off. onEvent tracks the press state in _drawing and does the
 * hit tests, onUpdate only publishes status, and clearing the last marker sets the win flag and
 * calls Finish.
 */
using UnityEngine;
using System;

public class CrossOffTasks : Game
{		
	private int _points = 30;
	
	private int loseLoop;
	
	private bool _drawing;
	
	private Element[] _marks;
	
	public CrossOffTasks() : base()
	{
		
	}

	public override void onInit()
	{
		this.animation = new AnimatedElement(new object[] {
			"asset", "CrossOffTasks",
			"scale", 0.5f
		});
		
		_marks = new Element[_points];
		
		for (int i = 0; i < _marks.Length; i++)
		{
			_marks[i] = this.addElement<Element>(new Element(new object[]{
				"asset","MiniGameMarker",
				"scale", 0.1f
			}));
			_marks[i].sortingLayerName = "Midground 1";
			// Three rows of ten: x runs from -2 to -0.2 in steps of 0.2, and integer division puts
			// y on row 0, 1 or 2. For example, i = 15 gives x = -1 and y = 1.
			_marks[i].pos.x = 2 * (i % 10) / 10f - 2f;
			_marks[i].pos.y = i / 10;
		}
	}
	
	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[] {
			"game #036",
			"drawing: "+_drawing,
			"to draw: "+_points
		});
		
		base.onUpdate(dt);
	}
		
	public override bool onFinish(bool won)
	{
		for (int i = 0; i < _marks.Length; i++)
		{
			_marks[i].renderable.visible = false;
		}
		
		_play(won ? "Win" : "Lose");
		
		RalnoTec.instance.sound.playClip("spongebob_wumboware_glassbreaking", 1, true, false, false, 1);
		
		this._onGameCompleted(won);
		return won;
	}
	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if(!pInput.Equals(INPUT_TYPE.INPUT_MOUSE)){
			return;
		}
		
		if(pPhase.Equals(INPUT_PHASE.MOVE))
		{
			if(this._drawing)
			{
				Vector3 _pointer = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);
				// Each marker's hit box is 0.5 wide and 1 tall, centred on the marker.
				WMRect rect = new WMRect(0f, 0f, 0f, 0f);
				rect.width = 0.5f;
				rect.height = 1f;
				
				for (int i = 0; i < _marks.Length; i++)
				{
					rect.x = this._marks[i].pos.x - rect.width * 0.5f;
					rect.y = this._marks[i].pos.y - rect.height * 0.5f;
					
					if(rect.containsVector3(_pointer))
					{
						this._marks[i].renderable.visible = false;

						// Moved below the view so later moves cannot hit it and count it again.
						this._marks[i].pos.y = -ConstantsApp.VIEW_H;
						
						if(--_points <= 0)
						{
							RalnoTec.instance.setBool("bool_game_win", true);
							Finish();
							return;
						}
						else
						{
							RalnoTec.instance.sound.playClip("Rubber_Stretchv2", 1, true, false, false, 1);
						}
					}
				}
			}
		}
		else{
			// Every phase other than MOVE lands here, and any phase except UP turns drawing on, so
			// a press starts it and a release stops it.
			_drawing = !pPhase.Equals(INPUT_PHASE.UP);
		}
	}
	
	public override void onAnimationEvent()
	{
		switch(_clip)
		{
		case "Win":
		case "Lose":
			// Ends on the fourth completion of either result clip.
			if(loseLoop++ > 2) { 
				endAnimComplete = true;
			}
			break;
		}
	}
}

/*
 * Runs a rub-to-win minigame. While the game is in Play, each pointer move with the button held
 * counts as a rub and fades the door element toward transparent. When the count reaches the
 * target, reveal tweens the door out, raises the win flag and finishes the game. onFinish starts
 * win or lose clips and sounds, and onAnimationEvent pairs clips (win_1/win_2, lose_1/lose_2,
 * erase_1/erase_2) into loops, setting endAnimComplete after a set number of cycles. A second path
 * works on a private copy of the door texture made by resetTexture: _handleInput clears pixels
 * under the pointer, and _checkScratch measures the cleared share. Both paths share _scratched and
 * reveal.
 */
using UnityEngine;

public class EraseDoor : Game 
{
	private int _movesToWin = 150;
	private int _movesMade = 150;
	/// <summary>
	/// Half the side of the square patch cleared per stamp, in texture pixels, so one stamp clears
	/// at most 90 by 90 pixels.
	/// </summary>
	private int _scratchRadius = 45;
	/// <summary>
	/// Step in line parameter t between stamps when filling the gap between two pointer samples.
	/// </summary>
	private float _scratchSlerp = 0.05f;
	/// <summary>
	/// Fraction of fully transparent pixels that _checkScratch requires before revealing.
	/// </summary>
	private float _scratchAmount = 0.8f;
	private int winLoop = 0;
	private int loseLoop = 0;
	
	private AnimatedElement _animationSB;
	private Element _scratchable;
	
	// used for scratching
	private bool _scratching;   // gets reset
	private bool _scratched = false; // persists
	private Texture2D _texture;
	private Texture2D _origTexture;
	private Vector2 _pivot;
	private BoxCollider _collider;
	private SpriteRenderer _spriteRendererErase;
	private Color _spriteColor;
	
	private WMPoint _texturePoint;
	private WMLine _textureLine;
	private WMTweener _tweener;
	
	public EraseDoor() 
	{
		_tweener = new WMTweener();
		_scratched = false;
		_texturePoint = new WMPoint(-1,0,0);
		_textureLine = new WMLine(0,0,0,0);
		// Scales the rub target inversely with game speed and truncates: 150 at timeScale 1.5
		// gives 100, and at 0.5 gives 300.
		_movesToWin = (int)(_movesToWin/Time.timeScale);
		_movesMade = 0;
	}
	
	public override void dispose()
	{
		// Helper objects are disposed before base.dispose, and references are cleared only after
		// it.
		_texturePoint.dispose();
		_textureLine.dispose();
		_tweener.dispose();
		base.dispose();
		_animationSB = null;
		_texturePoint = null;
		_textureLine = null;
		_tweener = null;
		_texture = null;
		_collider = null;
		_origTexture = null;
		_spriteRendererErase = null;
		_scratchable = null;
	}
	
	public override void onInit() 
	{
		base.onInit();
		
		animation = new AnimatedElement(new object[] 
		{
			"asset", "EraseDoor_Doodlebob", 
			"x", -2.3f, "y", 2.9f,
			"scale", 0.5f
		});
		animation.sortingLayerName = "Midground 1";
		
		//background
		Element background = this.addElement<Element>(new Element(new object[] 
		{
			"asset", "BG_metal_patchwork_doorway", 
			"scale", 0.5f,
			"z", 1
		}));
		background.sortingLayerName = "Background";
		
		_animationSB = this.addElement<AnimatedElement>(new AnimatedElement(new object[] 
		{
			"asset", "EraseDoor_Spongebob", 
			"x", 1.4f, "y", 2.1f,
			"scale", 0.5f
		}));
		_animationSB.sortingLayerName = "Background";
		
		_scratchable = this.addElement<Element>(new Element(new object[] 
		{
			"asset", "EraseDoor_Door", 
			"x", 0.925f, "y", -0.2f,
			"scale", 0.53f
		}));
		_scratchable.sortingLayerName = "Midground 2";
		
		// The collider and renderer come from the door element and are needed by _handleInput and
		// resetTexture.
		_collider = _scratchable.rootTransform.GetComponent<BoxCollider>();
		_spriteRendererErase = _scratchable.root.GetComponent<SpriteRenderer>();
		Sprite tempSprite = _spriteRendererErase.sprite;
		_origTexture = tempSprite.texture; // we use Instantiate on this to duplicate it.
		// Must follow the lines above, because resetTexture reads _spriteRendererErase and copies
		// _origTexture.
		resetTexture();
		
		_play("idle");
	}
	
	public override void onUpdate(float dt) 
	{
		// Publishes the rubs still needed, e.g. target 150 with 40 made shows 110.
		RalnoTec.instance.setObject("object_game_info", new string[] 
		{
			"game #024",
			"rubs to win: " + (_movesToWin - _movesMade)
		});
		
		// The tweener also advances in Finished, so the fade started by reveal keeps running after
		// Finish.
		switch(_stateGame)
		{
			case StateGame.Play:
			case StateGame.Finished:
				_tweener.update(dt);
			break;
		}
		
		base.onUpdate(dt);
	}
	
	public override bool onFinish(bool won) 
	{
		if(won)
		{
			_play("win_1");
			_animationSB.animate("butt");
			RalnoTec.instance.sound.playClip("Ripping_pantsv1", 1f, true, false, false, 1f);
			RalnoTec.instance.sound.playClip("spongebob_wumboware_wolfwhistle", 1f, true, false, false, 1f);
		}
		else
		{
			_play("lose_1");
			RalnoTec.instance.sound.playClip("bone_snap_small_03", 1f, true, false, false, 1f);
			RalnoTec.instance.sound.playClip("growlv1", 1f, true, false, false, 1f);
		}
		_onGameCompleted(won);
		return won;
	}
	
	public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if( pInput.Equals(INPUT_TYPE.INPUT_MOUSE) )
		{
			switch(_stateGame)
			{
				case StateGame.Play:
					if( pPhase.Equals( INPUT_PHASE.MOVE ) && pPointer.down)
					{
						_movesMade ++;
						// Alpha is the remaining share of rubs, e.g. 75 of 150 made gives 0.5,
						// clamped to 0..1.
						_scratchable.renderable.alpha = Mathf.Clamp01((float)(_movesToWin - _movesMade) / (float)(_movesToWin));
						// The flag makes the erase clip and looping sound start once per stroke,
						// not on every move.
						if(!_scratching)
						{
							_play("erase_1");
							_scratching = true;
							RalnoTec.instance.sound.playClip("pencil_erase_03", 1f, true, true, false, 1f);
						}
						if(_movesMade >= _movesToWin)
						{
							_scratched = true;
							reveal();
						}
					}
					else
					{
						// A negative x marks that no stroke is in progress, so the next stroke in
						// _handleInput starts without joining to the old point.
						_texturePoint.x = -1;
						_scratching = false;
						_play("idle");
						RalnoTec.instance.sound.stopClip("pencil_erase_03");
					}
					break;
			}
		}
	}
	
	public override void onAnimationEvent()
	{
		switch(_clip)
		{
			case "win_1":
				_play("win_2");
				// The comparison uses the value before the increment: the second end of win_1
				// triggers embarrassed, and the third (winLoop reaching 3) ends the animation.
				if(winLoop++ == 1)
				{
					_animationSB.animate("embarrassed");
				}
				else if(winLoop > 2)
				{
					endAnimComplete = true;
				}
				break;
			case "win_2":
				_play("win_1");
				break;
			case "lose_1":
				_play("lose_2");
				break;
			case "lose_2":
				_play("lose_1");
				// Compares the pre-increment value, so the end animation completes on the eighth
				// end of lose_2.
				if(loseLoop++ > 6)
				{
					endAnimComplete = true;
				}
				break;
			case "erase_1":
				_play("erase_2");
				break;
			case "erase_2":
				_play("erase_1");
				break;
		}
	}
	
	private bool _handleInput(WMPointer pPointer)
	{
		// Returns false only here; a pointer that misses the collider still returns true.
		if(_collider == null || _scratched) 
		{
			return false;
		}
		
		Ray ray = ConstantsApp.rayAtScreenPoint(pPointer.currentPos.x, pPointer.currentPos.y, 0);
		RaycastHit hit;
		if( _collider.Raycast( ray, out hit, float.PositiveInfinity) )
		{
			Vector2 localHitPoint = Vector2.zero;
			// Maps the world hit point to 0..1 within the collider's bounds on each axis.
			localHitPoint.x = ( hit.point.x - hit.collider.bounds.min.x ) / hit.collider.bounds.size.x;
			localHitPoint.y = ( hit.point.y - hit.collider.bounds.min.y ) / hit.collider.bounds.size.y;
			
			int textureX = (int) (localHitPoint.x * (float) _texture.width);
			// Flips y into texture rows, e.g. local y 0.25 on a 256-high texture gives row 192.
			int textureY = (int) ((_texture.height) - (localHitPoint.y * (float) _texture.height));
			int xMin = (int)Mathf.Max(textureX - _scratchRadius, 0);
			int yMin = (int)Mathf.Max(textureY - _scratchRadius, 0); 
			int xMax = (int)Mathf.Min(textureX + _scratchRadius, _texture.width);
			int yMax = (int)Mathf.Min(textureY + _scratchRadius, _texture.height);
			
			for (int x = xMin; x < xMax; x++)
			{
				if( x < 0 || x >= _texture.width)
				{
					continue;
				}
				
				for (int y = yMin; y < yMax; y++) 
				{
					if ( y < 0 || y >= _texture.height )
					{
						continue;
					}
					_texture.SetPixel(x, y, Color.clear);
				}
			}

			// First sample of a stroke stamps once and stores the point; later samples also fill
			// the segment back to the stored point.
			if(_texturePoint.x < 0)
			{
				_texturePoint.x = textureX;
				_texturePoint.y = textureY;
			}
			else
			{
				_textureLine.endToPoint(_texturePoint);
				_textureLine.originTo(textureX, textureY, 0);
				_texturePoint.x = textureX;
				_texturePoint.y = textureY;
				float i = 0;
				// Stamps along the segment at t = 0, 0.05, … while below 1, about twenty stamps,
				// so fast moves leave no gaps.
				while(i < 1)
				{
					WMPoint lerpPoint = _textureLine.getPointAtT(i);
					textureX = Mathf.RoundToInt(lerpPoint.x);
					textureY = Mathf.RoundToInt(lerpPoint.y);
					xMin = (int)Mathf.Max(textureX - _scratchRadius, 0);
					yMin = (int)Mathf.Max(textureY - _scratchRadius, 0); 
					xMax = (int)Mathf.Min(textureX + _scratchRadius, _texture.width);
					yMax = (int)Mathf.Min(textureY + _scratchRadius, _texture.height);
					for (int x = xMin; x < xMax; x++)
					{
						if( x < 0 || x >= _texture.width)
						{
							continue;
						}
						for (int y = yMin; y < yMax; y++) 
						{
							if ( y < 0 || y >= _texture.height )
							{
								continue;
							}
							_texture.SetPixel(x, y, Color.clear);
						}
					}
					// Each point returned by getPointAtT is disposed after use.
					lerpPoint.dispose();
					i += _scratchSlerp;
				}
			}
			// Uploads all SetPixel changes at once, after every stamp of this sample.
			_texture.Apply();
		}
		return true;
	}
	
	private void _checkScratch()
	{
		if(_scratched || _texture == null)
		{
			return;
		}
		
		int totalPoints = _texture.width * _texture.height;
		int clearedPoints = 0;
		for ( int x = 0; x < _texture.width; x++)
		{
			for (int y = 0; y < _texture.height; y++) 
			{
				Color c = _texture.GetPixel(x,y);
				// Only exactly zero alpha counts as cleared.
				if(c.a == 0)
				{
					clearedPoints ++;
				}
			}
		}
		// E.g. a 100 by 100 texture needs 8000 cleared pixels at 0.8.
		if(clearedPoints >= totalPoints * _scratchAmount)
		{
			_scratched = true;
			reveal();
		}
	}
	
	public void reveal()
	{
		// Guards on _scratched and isFinished make both reveal paths act once.
		if(!_scratched || isFinished()) 
		{
			return;
		}
		_tweener.tween(_scratchable.renderable, 0.2f, WMTweener.tweenDict("alpha", 0f), true);
		Debug.Log("FINISH");
		RalnoTec.instance.setBool("bool_game_win", true);
		this.Finish();
		RalnoTec.instance.sound.stopClip("pencil_erase_03");
	}
	
	public void resetTexture()
	{
		_scratchable.renderable.alpha = 1;
		
		Sprite tempSprite = _spriteRendererErase.sprite;
		
		// Instantiate copies the source texture, so erasing changes only this copy and
		// resetTexture can start over from the untouched source.
		_texture = Instantiate ( _origTexture ) as Texture2D;
        // Pivot is normalized to the rect's size; for a rect at the texture origin the center is
        // half the size, giving (0.5, 0.5).
        _pivot = new Vector2( tempSprite.rect.center.x / tempSprite.rect.width , tempSprite.rect.center.y / tempSprite.rect.height );
        _spriteRendererErase.sprite = Sprite.Create(_texture, tempSprite.rect, _pivot);
    }
}

/*
 * Runs a tilt game in which a cart marker tweens along nine marker nodes from left to right, while
 * the device's x acceleration sets the cart's rotation. onInit places the nodes and starts the
 * first tween. onUpdate moves to the next segment whenever the cart's x reaches the next node and
 * wins at the last node. It calls Finish without the win flag if the rotation leaves the band
 * allowed for the current segment. onFinish removes the markers and plays the result clip.
 * endAnimComplete then comes from a three-second timer or from clip events.
 */
using UnityEngine;

public class FistOfPain : Game
{
	private int _ticksToWin = 50;
	private int _winLoop = 0;

	private int _currentNode;
	private Element[] _nodes;
	private Element _cart;
	private WMTweener _tweener;
	private float _endTimer = 3;
	/// <summary>
	/// Degrees of slack added on each side of the two current nodes' rotations.
	/// </summary>
	private float _rotationCushion = 20;

	public FistOfPain()
	{
		_tweener = new WMTweener();
	}

	public override void dispose()
	{
		_tweener.dispose();
		base.dispose();

		if(_nodes != null)
		{
			for (int node = 0; node < _nodes.Length; node++)
			{
				_nodes[node] = null;
			}
		}
		_nodes = null;
		_cart = null;
		_tweener = null;
	}

	public override void onInit()
	{
		base.onInit();

		animation = new AnimatedElement("asset", "026_FistOfPain_static", "scale", 0.5f);
		animation.sortingLayerName = "Background";
		_play("Game");
		
		_cart = addElement(new Element("asset", "MiniGameMarker")) as Element;
		_nodes = new Element[] {
			addElement(new Element("asset", "MiniGameMarker", "scale", 0.5f, "x", -5.55f)),
			addElement(new Element("asset", "MiniGameMarker", "scale", 0.5f, "x", -3.92f)),
			addElement(new Element("asset", "MiniGameMarker", "scale", 0.5f, "x", -2.04f, "rotZ", -17.27f)),
			addElement(new Element("asset", "MiniGameMarker", "scale", 0.5f, "x", -1.16f, "y", -0.98f, "rotZ", -46.45f)),
			addElement(new Element("asset", "MiniGameMarker", "scale", 0.5f, "x", 0, "y", -1.79f, "rotZ", -26.23f)),
			addElement(new Element("asset", "MiniGameMarker", "scale", 0.5f, "x", 1.58f, "y", -1.9f, "rotZ", 3.619995f)),
			addElement(new Element("asset", "MiniGameMarker", "scale", 0.5f, "x", 2.95f, "y", -1.09f, "rotZ", 34.54001f)),
			addElement(new Element("asset", "MiniGameMarker", "scale", 0.5f, "x", 4.1f)),
			addElement(new Element("asset", "MiniGameMarker", "scale", 0.5f, "x", 5.64f)),
		};

		_cart.pos.toPoint(_nodes[_currentNode].pos);
		float length = _nodes[_currentNode + 1].pos.subtractPointCopy(_nodes[_currentNode].pos).length;
		// Duration is segment length / 2, so the cart moves at 2 units per second; the first
		// segment, 1.63 long, takes about 0.82 seconds.
		_tweener.tween(_cart.pos, length / 2, WMTweener.tweenDict("x", _nodes[_currentNode + 1].pos.x, "y", _nodes[_currentNode + 1].pos.y), true, "", 0f, "def");
	}

	public override void onUpdate(float dt)
	{
		RalnoTec.instance.setObject("object_game_info", new string[]{"game #026", "ticks to win: " + _ticksToWin});
		switch (_stateGame)
		{
			case StateGame.Play:
				_tweener.update(dt);
				if (_cart.pos.x >= _nodes[_currentNode + 1].pos.x)
				{
					_currentNode++;
					// Reaching the last node, index 8, wins.
					if (_currentNode == _nodes.Length - 1)
					{
						RalnoTec.instance.setBool("bool_game_win", true);
						Finish();
					}
					else
					{
						float length = _nodes[_currentNode + 1].pos.subtractPointCopy(_nodes[_currentNode].pos).length;
						_tweener.tween(_cart.pos, length / 2, WMTweener.tweenDict("x", _nodes[_currentNode + 1].pos.x, "y", _nodes[_currentNode + 1].pos.y), true, "", 0f, "def");
					}
				}
				else 
				{
					// Acceleration x times 180, so a reading of 0.5 gives 90 degrees.
					_cart.renderable.rotationZ = (Input.acceleration.x * 180);
					// For the segment from node 2 (-17.27) to node 3 (-46.45), with the 20-degree
					// cushion, the band runs from -66.45 to 2.73; outside it the game finishes
					// without the win flag.
					float lowRot = Mathf.Min(_nodes[_currentNode].renderable.rotationZ, _nodes[_currentNode + 1].renderable.rotationZ) - _rotationCushion;
					float highRot = Mathf.Max(_nodes[_currentNode].renderable.rotationZ, _nodes[_currentNode + 1].renderable.rotationZ) + _rotationCushion;
					if (_cart.renderable.rotationZ < lowRot || _cart.renderable.rotationZ > highRot)
						Finish();
				}
				break;
			case StateGame.Finished:
				_tweener.update(dt);

				if(_endTimer > 0)
				{
					_endTimer -= dt;
					if(_endTimer <= 0)
					{
						endAnimComplete = true;
					}
				}
				break;
		}

		base.onUpdate(dt);
	}

	/// <summary>
	/// Returns won without calling base.onFinish and reports through _onGameCompleted instead.
	/// </summary>
	public override bool onFinish(bool won)
	{
		_tweener.stopAllTweens();
		_cart.doDelete = true;
		_cart = null;
		for (int node = 0; node < _nodes.Length; node++)
		{
			_nodes[node].doDelete = true;
			_nodes[node] = null;
		}
		_play(won ? "Win" : "Lose");

		RalnoTec.instance.sound.playClip((won ? "crowd_cheerv1" : "chrowdboosv1"),1.0f, true, false, false, 1f);

		_onGameCompleted(won);
		return won;
	}

	public override void onAnimationEvent()
	{
		switch(_clip)
		{
			case "Win":
				// Post-increment: "Win" events 1 to 4 read 0 to 3, so the fifth event sets
				// endAnimComplete.
				if(_winLoop++ > 3)
					endAnimComplete = true;
			break;
			case "Cart Lose":
				endAnimComplete = true;
			break;
		}
	}
}

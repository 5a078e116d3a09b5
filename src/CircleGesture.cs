/*
 * Detects a circular mouse drag around a fixed center. A press arms tracking and a release disarms
 * it. Each move while armed measures the turn from the previous pointer offset to the current one,
 * signs it by the cross product and adds it to a running total. The method returns true once the
 * total's magnitude reaches the threshold, then zeroes the total. Any other input type, phase or
 * move is ignored and returns false.
 */
using UnityEngine;

public class CircleGesture
{
	WMPoint _center;
	float _minRadius;
	float _maxRadius;
	float _threshold;
	float _totalAngle;
	float _currentAngle;
	int direction;
	bool _bounded;
	WMPoint _last;
	WMPoint _curr;

	Vector3 _mouse;

	public CircleGesture(WMPoint center, float minRadius, int threshold = 320, float maxRadius = 100)
	{
		_center = center;
		_minRadius = minRadius;
		_maxRadius = maxRadius;
		_threshold = threshold;

		_curr = new WMPoint (0, 0, 0);
		_last = new WMPoint (0, 0, 0);
	}

	public float TotalAngle{ get{ return _totalAngle; } }
	public float CurrentAngle{ get{ return _currentAngle; } }
	public int Direction{ get{ return direction; } }

	public virtual void Dispose()
	{
		// This also disposes the center point the caller passed in, and all three points are then
		// null, so the gesture cannot be used again.
		_curr.dispose();
		_last.dispose();
		_center.dispose();
		
		_curr = null;
		_last = null;
		_center = null;
	}

	public bool isCircleGesture(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (pInput.Equals (INPUT_TYPE.INPUT_MOUSE)) 
		{
			_mouse = ViewManager.instance.worldCamera.screenToWorldPoint (pPointer.currentPos.x, pPointer.currentPos.y, 0);
		
			switch (pPhase)
			{
				case INPUT_PHASE.DOWN:
				{
					return _reset(true);
				}
			
				case INPUT_PHASE.UP:
				{
					return _reset();
				}
			
				case INPUT_PHASE.MOVE:
				{
					if (pPointer.down && _bounded)
					{
						_last.to(_curr.x, _curr.y, 0);
						_curr.to(_mouse.x - _center.x, _mouse.y - _center.y, 0);

						// Leaving the radius band disarms the gesture, not just the current sweep.
						// Tracking stays off until the next DOWN phase.
						if (_curr.length < _minRadius || _curr.length > _maxRadius)
						{
							return _reset();
						}
						
						direction = _last.cross (_curr) > 0 ? 1 : -1;

						_currentAngle = direction * _curr.getAngleBetween (_last);
						_totalAngle += _currentAngle;

						
						// For example, with the default threshold of 320, eight moves of 40 in the
						// same direction reach 320 and return true. A move in the other direction
						// subtracts from the total instead.
						if (Mathf.Abs(_totalAngle) >= _threshold)
						{
							_totalAngle = 0;
							return true;
						}
					}
					
					break;
				}
			}
		}
		
		return false;
	}
	
	private bool _reset(bool bound = false)
	{
		_totalAngle = 0;
		_bounded = bound;
		
		_curr.to(_mouse.x - _center.x, _mouse.y - _center.y, 0);
		_last.to(_mouse.x - _center.x, _mouse.y - _center.y, 0);
		
		return false;
	}
}

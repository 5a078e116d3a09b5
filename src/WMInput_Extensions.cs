/*
 * AxisTracker turns one named Unity axis into an on/off state by checking which side of zero its
 * raw value lies on. WMPointer follows a single press: begin anchors every point and line at the
 * origin, then move and end shift the current position, work out the step since the last call and
 * classify a swipe from the total offset. Each update call counts down a timer that periodically
 * re-anchors deltaLine at the current position, so deltaLine spans only recent motion.
 * WMInputException carries WMInput's registration errors.
 */
using UnityEngine;

/// <summary>
/// Tracks an input axis and whether it is pushed in the tracked direction.
/// </summary>
public class AxisTracker
{
    private string _axis;
    /// <summary>
    /// When true, only negative values count as active; when false, only positive values; an exact
    /// zero is never active.
    /// </summary>
    private bool _less;

    public AxisTracker(string pAxis, bool pLessThan)
    {
        _axis = pAxis;
        _less = pLessThan;
    }

    /// <summary>
    /// Shorthand for creating a new tracker.
    /// </summary>
    public static AxisTracker make(string pAxis, bool pLessThan)
    {
        return new AxisTracker(pAxis, pLessThan);
    }

    public string axis
    {
        get { return _axis; }
    }

    /// <summary>
    /// True when the raw axis value lies on the tracked side of zero.
    /// </summary>
    public bool isActive
    {
        get
        {
            // The raw value bypasses Unity's axis smoothing, so a press registers on the same
            // frame.
            if (_less && Input.GetAxisRaw(_axis) < 0f)
            {
                return true;
            }
            if (!_less && Input.GetAxisRaw(_axis) > 0f)
            {
                return true;
            }
            return false;
        }
    }

    public float getRawData
    {
        get { return Input.GetAxisRaw(_axis); }
    }
}

/// <summary>
/// A single pointer or touch. Tracks its positions, lines and swipe direction.
/// </summary>
public class WMPointer
{
    /// <summary>
    /// Offset needed on an axis, in the same units as the coordinates given to begin, move and end,
    /// before a press counts as a swipe.
    /// </summary>
    private const float _DELTA_ALLOWANCE = 125f;
    /// <summary>
    /// Seconds between moves of deltaLine's origin to the current position.
    /// </summary>
    private const float _DELTA_TIMEOUT = 0.2f;

    private WMPoint _origin;
    private WMPoint _last;
    private WMPoint _delta;
    private WMPoint _current;
    /// <summary>
    /// Scratch point shared by _testSwipe and viewportAtZ, so a point returned by viewportAtZ is
    /// overwritten by the next call to either.
    /// </summary>
    private WMPoint _workPoint;
    private WMLine _motionDelta;
    private WMLine _line;
    private WMLine _deltaLine;
    private INPUT_PHASE _phase;
    private POINTER_SWIPE _swipe;
    private float _timer;
    private bool _resetDeltaLine;
    private string _id;
    private int _index;
    private bool _consumed;
    private bool _down;

    public WMPointer(string pId, int pIndex)
    {
        _origin = new WMPoint(0f, 0f, 0f);
        _current = new WMPoint(0f, 0f, 0f);
        _last = new WMPoint(0f, 0f, 0f);
        _delta = new WMPoint(0f, 0f, 0f);
        _workPoint = new WMPoint(0f, 0f, 0f);
        _motionDelta = new WMLine(0f, 0f, 0f, 0f);
        _line = new WMLine(0f, 0f, 0f, 0f);
        _deltaLine = new WMLine(0f, 0f, 0f, 0f);
        // Starts true so the first read of deltaLine refreshes its end.
        _resetDeltaLine = true;
        _timer = _DELTA_TIMEOUT;
        _id = pId;
        _index = pIndex;
        _phase = INPUT_PHASE.UP;
        _swipe = POINTER_SWIPE.NONE;
        _consumed = false;
        _down = false;
    }

    /// <summary>
    /// After this every point and line field is null, so any later call on this pointer throws
    /// NullReferenceException.
    /// </summary>
    public void dispose()
    {
        _motionDelta.dispose();
        _motionDelta = null;
        _workPoint.dispose();
        _workPoint = null;
        _origin.dispose();
        _origin = null;
        _current.dispose();
        _current = null;
        _last.dispose();
        _last = null;
        _delta.dispose();
        _delta = null;
        _line.dispose();
        _line = null;
        _deltaLine.dispose();
        _deltaLine = null;
    }

    public INPUT_PHASE phase
    {
        get { return _phase; }
    }

    public WMPoint originPos
    {
        get { return _origin; }
    }

    public WMPoint currentPos
    {
        get { return _current; }
    }

    public WMPoint last
    {
        get { return _last; }
    }

    public WMPoint deltaPos
    {
        get { return _delta; }
    }

    public WMLine line
    {
        get { return _line; }
    }

    public POINTER_SWIPE swipe
    {
        get { return _swipe; }
    }

    public bool consumed
    {
        get { return _consumed; }
        set { _consumed = value; }
    }

    public bool down
    {
        get { return _down; }
    }

    public string id
    {
        get { return _id; }
    }

    public int index
    {
        get { return _index; }
        set { _index = value; }
    }

    public WMLine motionDelta
    {
        get { return _motionDelta; }
    }

    /// <summary>
    /// Line from the recent origin to the current position. The end is refreshed once per update.
    /// </summary>
    public WMLine deltaLine
    {
        get
        {
            // The end is refreshed at most once between update calls; _updateInfo also moves it
            // directly.
            if (!_resetDeltaLine)
            {
                return _deltaLine;
            }
            _deltaLine.endToPoint(_current);
            _resetDeltaLine = false;
            return _deltaLine;
        }
    }

    /// <summary>
    /// Returns the current position in world space of the UI camera at the given depth.
    /// </summary>
    public WMPoint viewportAtZ(float pZ)
    {
        return _workPoint.toVector3(ViewManager.instance.uiCamera.screenToWorldPoint(_current.x, _current.y, pZ));
    }

    public void begin(float pX, float pY)
    {
        _origin.to(pX, pY, 0f);
        // Resets current, last and all three lines to the origin, which leaves delta at zero and
        // the swipe at NONE.
        _current.toPoint(_origin);
        _last.toPoint(_origin);
        _delta.to(0f, 0f, 0f);
        _line.to(_origin, _current);
        _deltaLine.to(_origin, _current);
        _motionDelta.to(_origin, _current);
        _consumed = false;
        _down = true;
        _phase = INPUT_PHASE.DOWN;
        _swipe = POINTER_SWIPE.NONE;
    }

    public void move(float pX, float pY)
    {
        _updateInfo(pX, pY);
        _phase = INPUT_PHASE.MOVE;
        _testSwipe();
        _line.endToPoint(_current);
    }

    public void end(float pX, float pY)
    {
        // Phase becomes UP before the final position is applied; WMInput's update drops touch-list
        // pointers in this phase.
        _down = false;
        _phase = INPUT_PHASE.UP;
        _updateInfo(pX, pY);
        _testSwipe();
        _line.endToPoint(_current);
    }

    private void _testSwipe()
    {
        // The offset is origin minus current, so positive x means the pointer moved left, and
        // under WMInput's flipped y, positive y means it moved up. Example: origin (300,100),
        // current (100,150) gives (200,-50); 200 ≥ 125 and 50 < 125, so LEFT.
        _workPoint.to(_origin.x - _current.x, _origin.y - _current.y, 0f);
        if (Mathf.Abs(_workPoint.x) >= _DELTA_ALLOWANCE && Mathf.Abs(_workPoint.y) < _DELTA_ALLOWANCE)
        {
            if (_workPoint.x > 0f)
            {
                _swipe = POINTER_SWIPE.LEFT;
            }
            else
            {
                _swipe = POINTER_SWIPE.RIGHT;
            }
        }
        else if (Mathf.Abs(_workPoint.y) >= _DELTA_ALLOWANCE && Mathf.Abs(_workPoint.x) < _DELTA_ALLOWANCE)
        {
            if (_workPoint.y > 0f)
            {
                _swipe = POINTER_SWIPE.UP;
            }
            else
            {
                _swipe = POINTER_SWIPE.DOWN;
            }
        }
        else if (Mathf.Abs(_workPoint.x) >= _DELTA_ALLOWANCE || Mathf.Abs(_workPoint.y) >= _DELTA_ALLOWANCE)
        {
            // Reached only when both axes are at least 125, a diagonal such as (200,200).
            _swipe = POINTER_SWIPE.SWIPED;
        }
        else
        {
            _swipe = POINTER_SWIPE.NONE;
        }
    }

    private void _updateInfo(float pX, float pY)
    {
        // Last must take the old current before it is overwritten, or delta would always be zero.
        _last.toPoint(_current);
        _current.to(pX, pY, 0f);
        _delta.toPoint(_current);
        _delta.subtractPoint(_last);
        _deltaLine.endToPoint(_current);
        // P1 stays where begin put it (the origin); only the end follows the pointer.
        _motionDelta.to(_motionDelta.p1, _current);
    }

    public void update(float dt)
    {
        _resetDeltaLine = true;
        _timer -= dt;
        // Overshoot is discarded rather than carried over. With dt 0.15 the timer goes 0.2, 0.05,
        // -0.1, so the second update resets it to 0.2 and re-anchors.
        if (_timer < 0f)
        {
            _timer = _DELTA_TIMEOUT;
            _deltaLine.originToPoint(_current);
        }
    }
}

/// <summary>
/// Internal exception class for WMInput.
/// </summary>
class WMInputException : System.Exception
{
    public WMInputException(string pException) : base(pException)
    {
    }
}

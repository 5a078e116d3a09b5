/*
 * A countdown bar drawn as a framed strip at the top of the view, with three overlaid coloured
 * bars (blue, orange and red), one of which is shown through alpha. The constructor builds a
 * stretched back, two mirrored end caps and a stretched middle frame, then three bars made of a
 * left end, a stretched middle and a mirrored right end. setTimer stores the start time. Each
 * unpaused update counts it down, shrinks every bar's middle in proportion to the time left, and
 * steps the colour from blue to orange to red by ratio, clearing active at the end. Colour changes
 * either set alphas at once or fade them through the tweener this bar updates.
 */
using UnityEngine;


public class TimerBar : Element
{

    // vars
    private WMTweener _tweener;

    // elements

    private Element _red;
    private Element _orange;
    private Element _blue;

    private Element _redLeft;
    private Element _redRight;
    private Element _redMid;

    private Element _orangeLeft;
    private Element _orangeRight;
    private Element _orangeMid;

    private Element _blueLeft;
    private Element _blueRight;
    private Element _blueMid;

    private Element _overlayLeft;
    private Element _overlayRight;


    // dimentions
    private float _barEndWidth;    // width of left/right bar ends
    private float _barMidWidth;    // width of mid bar
    private float _barMaxScaleX;   // maximum scale of middle for full timer
    private float _barScaleX;      // scale of middle depending on time left

    // fake timer
    private float _startTime;          // the starting time in secinds
    private float _time;               // the seconds left   
    private TimerState _state;         // the state of the bar

    /// <summary>
    /// Fractions of the start time at which the colour steps down: at or below .66 blue becomes
    /// orange, and at or below .33 orange becomes red.
    /// </summary>
    private float _blueToOrange = .66f;
    private float _orangeToRed = .33f;

    private bool _active;
    public bool active
    {
        get
        {
            return _active;
        }
        set
        {
            _active = value;
            // Clearing active also sets done, while setting it true leaves done as it was.
            if (!_active)
                done = true;
        } 
    }

    private bool _done;
    public bool done { get { return _done; } set { _done = value; } }

    // native init
    public TimerBar(WMTweener pTweener, params object[] pParams)
        :base(pParams)
    {
        _root.layer = ELEMENT_LAYER.OVERLAY;

        _tweener = pTweener;

        Element backElement = null;
        backElement = addElement<Element>(new Element(
            "id", "back",
            "asset", "Back",
            "y", .15f,
            "z", .2f
            ));

        // Dividing by this element's own scaleX converts view units into local ones. The back is
        // stretched to 2 × VIEW_W, the span from -VIEW_W to VIEW_W.
        float backWidth = backElement.size.x * backElement.renderable.scaleX;
        float backRatioX = ConstantsApp.VIEW_W * 2 / renderable.scaleX / backWidth;
        backElement.renderable.scaleX = backRatioX;
        backElement.render();
 

        // overlay sides

        _overlayLeft = addElement<Element>(new Element(
                "id", "overlay_left",
                "asset", "Frame_EndCap"
            ));

        float overlayWidth = _overlayLeft.size.x * _overlayLeft.renderable.scaleX;
        float overlayHeight = _overlayLeft.size.y * _overlayLeft.renderable.scaleY;
        // The left cap's centre sits half its width inside the left edge at -VIEW_W.
        _overlayLeft.pos.x = -ConstantsApp.VIEW_W / renderable.scaleX + overlayWidth * .5f;
        // The whole bar is placed below VIEW_H by half the cap height, scaled by this element's
        // scaleY.
        pos.y = ConstantsApp.VIEW_H - overlayHeight * .5f * renderable.scaleY;

        _overlayRight = addElement<Element>(new Element(
                "id", "overlay_right",
                "asset", "Frame_EndCap"
            ));
        // Negating scaleX mirrors the right cap, which is then placed half its width inside
        // VIEW_W.
        _overlayRight.renderable.scaleX *= -1;
        _overlayRight.pos.x = ConstantsApp.VIEW_W / renderable.scaleX - overlayWidth * .5f;

        // overlay middle

        Element overlayMiddle = null;
        overlayMiddle = addElement<Element>(new Element(
            "id", "overlay_mid",
            "asset", "Frame_Middle"
            ));

        float overlayMidWidth = overlayMiddle.size.x * overlayMiddle.renderable.scaleX;
        // The middle frame is stretched to fill the full span minus the two caps.
        float overMidRatio = (ConstantsApp.VIEW_W * 2 / renderable.scaleX - overlayWidth * 2) / overlayMidWidth;
        overlayMiddle.renderable.scaleX = overMidRatio;
        overlayMiddle.render();


        // bars

        _red = addElement<Element>(new Element(
                "id", "red_bar",
                "y", .15f,
                "z", .1f
            ));

        _redLeft = _red.addElement<Element>(new Element(
                "id", "left",
                "asset", "Red_End"
            ));

        _redMid = _red.addElement<Element>(new Element(
                "id", "mid",
                "asset", "Red_Inside"
            ));

        _redRight = _red.addElement<Element>(new Element(
                "id", "right",
                "asset", "Red_End"
            ));

        _redRight.renderable.scaleX *= -1;


        // Sizes are measured once from the red pieces and reused for blue and orange, which share
        // the same layout.
        _barEndWidth = _redLeft.size.x * _redLeft.renderable.scaleX;
        _barMidWidth = _redMid.size.x * _redMid.renderable.scaleX;
        // The full-time middle scale is the span minus both bar ends and one overlay cap width,
        // divided by the unscaled middle width. Example: a span of 20, ends of 1, a cap of 2 and a
        // middle of 0.5 give (20 - 2 - 2) / 0.5 = 32.
        _barMaxScaleX = (ConstantsApp.VIEW_W * 2 / renderable.scaleX - _barEndWidth * 2 - overlayWidth) / _barMidWidth;

        // Each bar group starts half a bar end to the right of the left cap's centre. Inside it,
        // the middle begins at half an end width, and the right end sits after one end width plus
        // the stretched middle.
        _red.pos.x = _overlayLeft.pos.x + _barEndWidth * .5f;
        _redMid.pos.x = _barEndWidth * .5f;
        _redMid.renderable.scaleX = _barMaxScaleX;
        _redRight.pos.x = _barEndWidth + _barMidWidth * _barMaxScaleX;



        // Blue is built like red at the same y and z, so the three bars overlap and only alpha
        // decides which one shows.
        _blue = addElement<Element>(new Element(
                "id", "blue_bar",
                "y", .15f,
                "z", .1f
            ));

        _blueLeft = _blue.addElement<Element>(new Element(
                "id", "left",
                "asset", "Blue_End"
            ));

        _blueMid = _blue.addElement<Element>(new Element(
                "id", "mid",
                "asset", "Blue_Inside"
            ));

        _blueRight = _blue.addElement<Element>(new Element(
                "id", "right",
                "asset", "Blue_End"
            ));

        _blueRight.renderable.scaleX *= -1;

        _blue.pos.x = _overlayLeft.pos.x + _barEndWidth * .5f;
        _blueMid.pos.x = _barEndWidth * .5f;
        _blueMid.renderable.scaleX = _barMaxScaleX;
        _blueRight.pos.x = _barEndWidth + _barMidWidth * _barMaxScaleX;



        _orange = addElement<Element>(new Element(
                "id", "orange_bar",
                "y", .15f,
                "z", .1f
            ));

        _orangeLeft = _orange.addElement<Element>(new Element(
                "id", "left",
                "asset", "Orange_End"
            ));

        _orangeMid = _orange.addElement<Element>(new Element(
                "id", "mid",
                "asset", "Orange_Inside"
            ));

        _orangeRight = _orange.addElement<Element>(new Element(
                "id", "right",
                "asset", "Orange_End"
            ));

        _orangeRight.renderable.scaleX *= -1;

        _orange.pos.x = _overlayLeft.pos.x + _barEndWidth * .5f;
        _orangeMid.pos.x = _barEndWidth * .5f;
        _orangeMid.renderable.scaleX = _barMaxScaleX;
        _orangeRight.pos.x = _barEndWidth + _barMidWidth * _barMaxScaleX;


        // _state is set to Off first because _setState returns early when the state is unchanged.
        // This way Blue is applied and its alphas are set at once.
        _state = TimerState.Off;
        _setState(TimerState.Blue, true);
    }

    // native destory
    public override void dispose()
    {
        // Only this class's own references are cleared before base.dispose runs.
        _tweener = null;

        _red = null;
        _orange = null;
        _blue = null;

        _redLeft = null;
        _redRight = null;
        _redMid = null;

        _orangeLeft = null;
        _orangeRight = null;
        _orangeMid = null;

        _blueLeft = null;
        _blueRight = null;
        _blueMid = null;

        _overlayLeft = null;
        _overlayRight = null;

        base.dispose();
    }

    // native frame update
    public override void update(float dt)
    {
        // While paused, both the countdown and the fades stop, since the tweener update below is
        // skipped too.
        if (Main.isPaused)
            return;

        if (_active)
        {
            if (_time > 0)
            {
                // Time runs at Unity's Time.timeScale and is clamped at zero, so the ratios below
                // never go negative.
                _time -= dt * UnityEngine.Time.timeScale;
                if (_time < 0)
                    _time = 0;
            }
            
            _setTimerScale();
            _checkTimerState();
        }

        // This bar drives the tweener passed in, so fades started by _setState advance through
        // this call.
        _tweener.update(dt);
        base.update(dt);
    }

    // public

    public void setTimer(float pTime)
    {
        // Restarts at full length. The blue state is applied at once only when the state is not
        // already blue; if it is already blue, nothing changes.
        _startTime = pTime;
        _time = _startTime;
        _setTimerScale();
        _setState(TimerState.Blue, true);
    }

    // private

    // set the scale of the timer bar
    private void _setTimerScale()
    {
        // A start time of zero or less leaves the bars untouched, which avoids dividing by zero.
        if (_startTime <= 0)
            return;

        // Scale is proportional to the time left. With a maximum scale of 32 and 15 s left of 30,
        // it becomes 16, and the right ends move to barEndWidth + barMidWidth × 16.
        _barScaleX = _barMaxScaleX * _time / _startTime;
        _blueMid.renderable.scaleX = _orangeMid.renderable.scaleX = _redMid.renderable.scaleX = _barScaleX;
        _blueRight.pos.x = _orangeRight.pos.x = _redRight.pos.x = _barEndWidth + _barMidWidth * _barScaleX;
    }

    // checks the timer against state
    private void _checkTimerState()
    {
        // Each state checks only its next threshold, so at most one change happens per call. With
        // a 30 s timer, blue turns orange at 19.8 s left (ratio .66), orange turns red at 9.9 s
        // (.33), and red clears active at 0.03 s (.001). If the ratio has already dropped past
        // both thresholds, orange comes on one frame and red on the next.
        switch (_state)
        {
            case TimerState.Blue:
                if (_time / _startTime <= _blueToOrange)
                    _setState(TimerState.Orange);
                break;

            case TimerState.Orange:
                if (_time / _startTime <= _orangeToRed)
                    _setState(TimerState.Red);
                break;

            case TimerState.Red:
                if (_time / _startTime <= .001f)
                    active = false;
                break;
        }
    }

    // set the timer state
    private void _setState(TimerState pState, bool pInstant = false)
    {
        // A request for the current state is ignored, so an instant set of that state does
        // nothing.
        if (_state == pState)
            return;

        _state = pState;

        switch (_state)
        {
            case TimerState.Blue:
                // An instant change writes all nine alphas and renders at once; otherwise every
                // piece fades over 0.5 s.
                if (pInstant)
                {
                    _blueLeft.renderable.alpha = _blueMid.renderable.alpha = _blueRight.renderable.alpha = 1;
                    _redLeft.renderable.alpha = _redMid.renderable.alpha = _redRight.renderable.alpha = 0;
                    _orangeLeft.renderable.alpha = _orangeMid.renderable.alpha = _orangeRight.renderable.alpha = 0;
                    _forceRender();
                }
                else
                {
                    _tweener.tween(_blueLeft.renderable, .5f, WMTweener.tweenDict("alpha", 1f));
                    _tweener.tween(_blueRight.renderable, .5f, WMTweener.tweenDict("alpha", 1f));
                    _tweener.tween(_blueMid.renderable, .5f, WMTweener.tweenDict("alpha", 1f));

                    _tweener.tween(_redLeft.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                    _tweener.tween(_redRight.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                    _tweener.tween(_redMid.renderable, .5f, WMTweener.tweenDict("alpha", 0f));

                    _tweener.tween(_orangeLeft.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                    _tweener.tween(_orangeRight.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                    _tweener.tween(_orangeMid.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                }
                break;

            case TimerState.Orange:
                if (pInstant)
               {
                    _blueLeft.renderable.alpha = _blueMid.renderable.alpha = _blueRight.renderable.alpha = 0;
                    _redLeft.renderable.alpha = _redMid.renderable.alpha = _redRight.renderable.alpha = 0;
                    _orangeLeft.renderable.alpha = _orangeMid.renderable.alpha = _orangeRight.renderable.alpha = 1;
                    _forceRender();
                }
                else
                {
                    _tweener.tween(_blueLeft.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                    _tweener.tween(_blueRight.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                    _tweener.tween(_blueMid.renderable, .5f, WMTweener.tweenDict("alpha", 0f));

                    _tweener.tween(_redLeft.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                    _tweener.tween(_redRight.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                    _tweener.tween(_redMid.renderable, .5f, WMTweener.tweenDict("alpha", 0f));

                    _tweener.tween(_orangeLeft.renderable, .5f, WMTweener.tweenDict("alpha", 1f));
                    _tweener.tween(_orangeRight.renderable, .5f, WMTweener.tweenDict("alpha", 1f));
                    _tweener.tween(_orangeMid.renderable, .5f, WMTweener.tweenDict("alpha", 1f));
                }
                break;

            case TimerState.Red:
                if (pInstant)
                {
                    _blueLeft.renderable.alpha = _blueMid.renderable.alpha = _blueRight.renderable.alpha = 0;
                    _redLeft.renderable.alpha = _redMid.renderable.alpha = _redRight.renderable.alpha = 1;
                    _orangeLeft.renderable.alpha = _orangeMid.renderable.alpha = _orangeRight.renderable.alpha = 0;
                    _forceRender();
                }
                else
                {
                    _tweener.tween(_blueLeft.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                    _tweener.tween(_blueRight.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                    _tweener.tween(_blueMid.renderable, .5f, WMTweener.tweenDict("alpha", 0f));

                    _tweener.tween(_redLeft.renderable, .5f, WMTweener.tweenDict("alpha", 1f));
                    _tweener.tween(_redRight.renderable, .5f, WMTweener.tweenDict("alpha", 1f));
                    _tweener.tween(_redMid.renderable, .5f, WMTweener.tweenDict("alpha", 1f));

                    _tweener.tween(_orangeLeft.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                    _tweener.tween(_orangeRight.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                    _tweener.tween(_orangeMid.renderable, .5f, WMTweener.tweenDict("alpha", 0f));
                }
                break;
        }
    }

    // forcec a render of the timer elements
    private void _forceRender()
    {
        // Renders all nine bar pieces so that alpha values written directly take effect on them.
        _blueLeft.render();
        _blueRight.render();
        _blueMid.render();

        _redLeft.render();
        _redRight.render();
        _redMid.render();

        _orangeLeft.render();
        _orangeRight.render();
        _orangeMid.render();
    }
}

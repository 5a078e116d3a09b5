/*
 * Two sleeve types each wrap one child on a slide table: SleevePack holds a PackElement and
 * SleeveToken holds a Token. Each builds its child in the constructor, passes the child's click
 * events to a delegate from the caller, and runs a first position pass. While floating, update
 * bobs the child with two sine modulators. updatePositionFromSlide moves the sleeve to its current
 * slide offset, then _checkSlidePosition switches floating and visibility on or off as the slide
 * enters or leaves the range between -_distanceMax and _distanceMax. SleeveToken also has a zoom
 * toggle that tweens position and scale.
 */
using System;

public class SleevePack : Sleeve
{
    public SleevePack(WMTweener tweener, CardPackInfo cardInfo, WMEventDispatcher.EventDelegate eventDelegate, string eventId, Element parent, float origX = 0, float origY = 0, float origZ = 0, float origScaleX = 1, float origScaleY = 1, params object[] parameters)
        :base(tweener, parent, origX, origY, origZ, origScaleX, origScaleY, parameters)
    {
        // The pack is built with this sleeve as its parent and stored in _sleevable, which the
        // pack property casts back.
        _sleevable = new PackElement(tweener, this, cardInfo,
            new object[]{
                "asset", "CardPack",
                "id", "Pack",
                "dispatchData", WMUtils.paramsToStringObjectDictionary()
        
        });
        // Clicks reach the caller because its delegate is registered on the pack's own dispatcher,
        // under the event name written here.
        pack.dispatcher.addEventListener("solterexBtnClick", eventDelegate);
        addElement<PackElement>(pack);


        _ready = true;

        // The first pass snaps the sleeve to its slide position and runs the range check in init
        // mode, which sets _active from scratch.
        updatePositionFromSlide(true);
    }

    public PackElement pack
    {
        get
        {
            return _sleevable as PackElement;
        }
    }

    public override void update(float dt)
    {        
        if (_doFloat)
        {
            // The wave moves the child pack's position, not the sleeve's _pos, so the bobbing
            // offset stays apart from the slide position the sleeve tracks.
            pack.pos.x = _sineModX.applyWave(pack.pos.x, dt);
            pack.pos.y = _sineModY.applyWave(pack.pos.y, dt);
            render();
        }

        base.update(dt);
    }

    public override void updatePositionFromSlide(bool pInit = false)
    {
        // The delta moves _slidePoint to (_slide, _origY, _origZ). Adding the same delta to _pos
        // keeps any offset _pos already had. Example: _slidePoint.x 2, _slide 2.5 and _pos.x 2.1
        // give a delta of .5, so _slidePoint.x becomes 2.5 and _pos.x becomes 2.6.
        _deltaSlide.x = _slide - _slidePoint.x;
        _deltaSlide.y = _origY - _slidePoint.y;
        _deltaSlide.z = _origZ - _slidePoint.z;

        _slidePoint.addPoint(_deltaSlide);
        _pos.addPoint(_deltaSlide);

        _checkSlidePosition(pInit);
    }

    public override void startFloat(float pAmplitudeX = .001f, float pAmplitudeY = .001f, float pFrequencyX = (float)Math.PI, float pFrequencyY = (float)Math.PI)
    {
        _doFloat = true;
        // Each axis gets a random phase between 0 and 2π, so sleeves started together do not bob
        // in step.
        _sineModX.doWave(pAmplitudeX, pFrequencyX, WMUtils.getRandom(0, (float)(Math.PI * 2)));
        _sineModY.doWave(pAmplitudeY, pFrequencyY, WMUtils.getRandom(0, (float)(Math.PI * 2)));
    }


    public override bool handleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // The child gets the first chance at the input, and the base sleeve handles it only if the
        // child did not consume it.
        if (sleevable.handleInput(pInput, pPhase, pPointer))
            return true;
        return base.handleInput(pInput, pPhase, pPointer);
    }

    protected override void _checkSlidePosition(bool pInit)
    {
        // In init mode the state is set from the current slide whatever _active held before.
        // Visibility changes only when table.isFilled() is true, but floating starts either way.
        if (pInit)
        {
            if (_slide <= -_distanceMax || _slide >= _distanceMax)
            {
                _active = false;
                if (!table.isFilled())
                    return;
                _render.visible = false;
                stopFloat();
                return;
            }

            _active = true;
            startFloat(0.003f, 5f, 1.0995574f, 0.15f * 3.14159274f);
            if (!table.isFilled())
                return;

            _render.visible = true;
            return;
        }

        // After init only transitions act: leaving the range (at or beyond ±_distanceMax) and
        // re-entering it strictly inside. With _distanceMax 4, a slide going from 3.9 to 4.0
        // deactivates, and one going from 4.0 back to 3.9 reactivates.
        if (_active && (_slide <= -_distanceMax || _slide >= _distanceMax))
        {
            _active = false;
            if (!table.isFilled())
                return;

            _render.visible = false;
            stopFloat();
            // Snapping _pos to _slidePoint in x and y drops any offset it had, so the hidden
            // sleeve rests exactly on its slide position.
            _pos.x = _slidePoint.x;
            _pos.y = _slidePoint.y;
        }

        if (!_active && _slide > -_distanceMax && _slide < _distanceMax)
        {
            _active = true;
            if (!table.isFilled())
                return;

            _render.visible = true;
            startFloat(0.003f, 5f, 1.0995574f, 0.15f * 3.14159274f);
        }
    }
}

public class SleeveToken : Sleeve
{
    public SleeveToken(WMTweener tweener, GameInfo gameInfo, WMEventDispatcher.EventDelegate eventDelegate, Element parent, float origX = 0, float origY = 0, float origZ = 0, float origScaleX = 1, float origScaleY = 1, params object[] parameters)
        : base(tweener, parent, origX, origY, origZ, origScaleX, origScaleY, parameters)
    {
        // The token gets the game info through its parameter list and is parented to this sleeve.
        _sleevable = new Token(tweener, this,
            new object[]{
                "id", "Token",
				"dispatchData", WMUtils.paramsToStringObjectDictionary(),
				"gameInfo", gameInfo
        
        });
        token.dispatcher.addEventListener("solterexBtnClick", eventDelegate);
        addElement<Token>(token);


        _ready = true;

        updatePositionFromSlide(true);

        // This runs after the initial range check, so _doFloat is true afterwards even if that
        // check stopped floating. These amplitudes are the last ones passed to the modulators.
        startFloat(0.001f, 0.001f, 1.0995574f, 0.15f * 3.14159274f);
    }

    public Token token
    {
        get
        {
            return _sleevable as Token;
        }
    }

    public override void update(float dt)
    {
        if (_doFloat)
        {
            token.pos.x = _sineModX.applyWave(token.pos.x, dt);
            token.pos.y = _sineModY.applyWave(token.pos.y, dt);
            render();
        }

        base.update(dt);
    }

    public override void updatePositionFromSlide(bool pInit = false)
    {
        _deltaSlide.x = _slide - _slidePoint.x;
        _deltaSlide.y = _origY - _slidePoint.y;
        _deltaSlide.z = _origZ - _slidePoint.z;

        _slidePoint.addPoint(_deltaSlide);
        _pos.addPoint(_deltaSlide);

        _checkSlidePosition(pInit);
    }

    protected override void _onZoomComplete(params object[] pParams)
    {
        // Marks the end of a zoom tween; zoom clears this flag when it starts one.
        _zoomReady = true;
    }

    public override void startFloat(float pAmplitudeX = .001f, float pAmplitudeY = .001f, float pFrequencyX = (float)Math.PI, float pFrequencyY = (float)Math.PI)
    {
        _doFloat = true;
        _sineModX.doWave(pAmplitudeX, pFrequencyX, WMUtils.getRandom(0, (float)(Math.PI * 2)));
        _sineModY.doWave(pAmplitudeY, pFrequencyY, WMUtils.getRandom(0, (float)(Math.PI * 2)));
    }


    public override bool handleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (sleevable.handleInput(pInput, pPhase, pPointer))
            return true;
        return base.handleInput(pInput, pPhase, pPointer);
    }

    protected override void _checkSlidePosition(bool pInit)
    {
        if (pInit)
        {
            if (_slide <= -_distanceMax || _slide >= _distanceMax)
            {
                _active = false;
                if (!table.isFilled())
                    return;
                _render.visible = false;
                stopFloat();
                return;
            }

            _active = true;
            startFloat(0.003f, 5f, 1.0995574f, 0.15f * 3.14159274f);
            if (!table.isFilled())
                return;

            _render.visible = true;
            return;
        }

        if (_active && (_slide <= -_distanceMax || _slide >= _distanceMax))
        {
            _active = false;
            if (!table.isFilled())
                return;

            _render.visible = false;
            stopFloat();
            _pos.x = _slidePoint.x;
            _pos.y = _slidePoint.y;
        }

        if (!_active && _slide > -_distanceMax && _slide < _distanceMax)
        {
            _active = true;
            if (!table.isFilled())
                return;

            _render.visible = true;
            startFloat(0.003f, 5f, 1.0995574f, 0.15f * 3.14159274f);
        }
    }

    public override bool zoom(float x = 0, float y = 1, float z = 0)
    {
        // Each call toggles, zooming in when not zoomed and out otherwise, and returns the new
        // _zoomed value.
        _zoomReady = false;

        if (!_zoomed)
        {
            token.HideShadow();
            token.ShowGlow();

            _zoomed = true;

            float zoomScale = 1.5f;
            float zoomFactor = 1.5f;

            // Zooming in moves the sleeve over 0.2 s to the given x and y and one unit lower in z
            // than it is now, while scaling to 1.5 on both axes. Only the scale tween's completion
            // sets _zoomReady.
            _tweener.tween(_pos, 0.2f, WMTweener.tweenDict("x", x, "y", y, "z", _pos.z - 1));
            _tweener.tween(_render, 0.2f, WMTweener.tweenDict("scaleX", (float)zoomScale, "scaleY", (float)zoomFactor)).onComplete(_onZoomComplete);
        }
        else
        {
            token.ShowShadow();
            token.HideGlow();

            _zoomed = false;
            float newScaleX = _origScaleX;
            float newScaleY = _origScaleY;
            // Zooming out returns to the stored slide point and the original scale, so it undoes
            // the zoom-in whatever x and y were passed.
            _tweener.tween(_pos, 0.2f, WMTweener.tweenDict("x", _slidePoint.x, "y", _slidePoint.y, "z", _slidePoint.z));
            _tweener.tween(_render, 0.2f, WMTweener.tweenDict("scaleX", newScaleX, "scaleY", newScaleY)).onComplete(_onZoomComplete);
        }

        RalnoTec.instance.sound.playClip("swish10");

        return _zoomed;
    }
}

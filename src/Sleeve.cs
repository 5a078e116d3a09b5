/*
 * Places an element on a curved sliding table and moves it between its table pose and a zoomed
 * pose. The owner sets slide and calls updatePositionFromSlide, which bends the slide value onto a
 * curve, tilts the renderer, then calls _checkSlidePosition, a hook that does nothing here. zoom
 * tweens toward a given point and back to _slidePoint, and its completion starts a sine float
 * whose values subclasses apply. Input goes to the wrapped ISleeveElement.
 */
using UnityEngine;

public class Sleeve : Element
{
	/// <summary>
	/// The wrapped content; subclasses create it, and handleInput forwards input to it.
	/// </summary>
	protected ISleeveElement _sleevable;
	protected Element _parent;
	protected WMTweener _tweener;
	protected SineMod _sineModX;
	protected SineMod _sineModY;
	/// <summary>
	/// _slidePoint is the pose on the curve; _pos can differ from it while zoomed or floating, and
	/// _deltaSlide carries each step between the two.
	/// </summary>
	protected WMPoint _deltaSlide;
	protected WMPoint _slidePoint;
	protected SlideTable _table;
	protected float _origX;
	protected float _origY;
	protected float _origZ;
	protected float _origScaleX;
	protected float _origScaleY;
	protected bool _zoomed;
	protected bool _zoomReady;
	protected bool _active;
	protected bool _ready;
	/// <summary>
	/// Set by startFloat and cleared by stopFloat; this class never applies the wave itself.
	/// </summary>
	protected bool _doFloat;
	protected float _slide;
	protected int _deltaRotate;
	/// <summary>
	/// The curve fields start at 0 and are set through their properties; updatePositionFromSlide
	/// divides by _radius, so it needs a non-zero radius.
	/// </summary>
	protected float _distanceMin;
	protected float _distanceMax;
	protected float _radius;
	protected float _quarter;

	public Sleeve(WMTweener tweener, Element parent, float origX = 0, float origY = 0, float origZ = 0, float origScaleX = 1, float origScaleY = 1, params object[] parameters) : base(parameters)
	{
		_sineModX = new SineMod();
		_sineModY = new SineMod();

		_deltaSlide = new WMPoint(0.0f, 0.0f, 0.0f);
		_slidePoint = new WMPoint(0.0f, 0.0f, 0.0f);

		_zoomed = false;
		_zoomReady = true;
		_active = true;
		_ready = false;
		_deltaRotate = 0;

		_tweener = tweener;
		_parent = parent;
		// The orig setters also write _pos and _slidePoint, so any position given in parameters is
		// replaced; slide then starts at origX.
		this.origX = origX;
		this.origY = origY;
		this.origZ = origZ;
		this.origScaleX = origScaleX;
		this.origScaleY = origScaleY;
		this.slide = _pos.x;

		// _table stays null unless the parent is a SlideTable; subclasses check it before use.
		if ((_parent as SlideTable) != null)
		{
			_table = _parent as SlideTable;
		}
	}

	public virtual ISleeveElement sleevable
	{
		get
		{
			return _sleevable;
		}
	}

	public Element parent
	{
		get
		{
			return _parent;
		}
	}

	public SlideTable table
	{
		get
		{
			return _table;
		}
	}

	public float origX
	{
		get
		{
			return _origX;
		}
		set
		{
			_origX = _slidePoint.x = _pos.x = value;
		}
	}

	public float origY
	{
		get
		{
			return _origY;
		}
		set
		{
			_origY = _slidePoint.y = _pos.y = value;
		}
	}

	public float origZ
	{
		get
		{
			return _origZ;
		}
		set
		{
			_origZ = _slidePoint.z = _pos.z = value;
		}
	}

	public float origScaleX
	{
		get
		{
			return _origScaleX;
		}
		set
		{
			_origScaleX = _render.scaleX = value;
		}
	}

	public float origScaleY
	{
		get
		{
			return _origScaleY;
		}
		set
		{
			_origScaleY = _render.scaleY = value;
		}
	}

	public bool zoomed
	{
		get
		{
			return _zoomed;
		}
	}

	public bool zoomReady
	{
		get
		{
			return _zoomReady;
		}
	}

	public bool ready
	{
		get
		{
			return _ready;
		}
		set
		{
			_ready = value;
		}
	}

	public float slide
	{
		get
		{
			return _slide;
		}
		set
		{
			_slide = value;
		}
	}

	public float distanceMin
	{
		get
		{
			return _distanceMin;
		}
		set
		{
			_distanceMin = value;
		}
	}

	public float distanceMax
	{
		get
		{
			return _distanceMax;
		}
		set
		{
			_distanceMax = value;
		}
	}

	public float radius
	{
		get
		{
			return _radius;
		}
		set
		{
			_radius = value;
		}
	}

	public float quarter
	{
		get
		{
			return _quarter;
		}
		set
		{
			_quarter = value;
		}
	}

	public override void dispose()
	{
		_deltaSlide.dispose();
		_slidePoint.dispose();

		_sleevable = null;
		_parent = null;
		_tweener = null;

		_sineModX = null;
		_sineModY = null;
		_deltaSlide = null;
		_slidePoint = null;
		_table = null;

		base.dispose();
	}

	/// <summary>
	/// Zooming in tweens _pos to (x, y, z) and scale to at least 1, and clears rotationX. Zooming
	/// out tweens back to _slidePoint and the original scale. _zoomReady stays false until the
	/// scale tween finishes. Returns the new zoomed state.
	/// </summary>
	public virtual bool zoom(float x = 0.0f, float y = 0.0f, float z = -3)
	{
		_zoomReady = false;
		if (_zoomed == false)
		{
			_zoomed = true;
			_tweener.tween(_pos, 0.2f, WMTweener.tweenDict("x", x, "y", y, "z", z), true, "quad", 0.0f);
			_tweener.tween(_render, 0.2f, WMTweener.tweenDict("scaleX", Mathf.Max(1.0f, _origScaleX), "scaleY", Mathf.Max(1.0f, _origScaleY), "rotationX", 0), true).onComplete(_onZoomComplete);

			pos.z -= 2;
		}
		else
		{
			_zoomed = false;
			_tweener.tween(_pos, 0.1f, WMTweener.tweenDict("x", _slidePoint.x, "y", _slidePoint.y, "z", _slidePoint.z), true, "ease");
			float scaleX = _origScaleX;
			float scaleY = _origScaleY;
			_tweener.tween(_render, 0.2f, WMTweener.tweenDict("scaleX", scaleX, "scaleY", scaleY)).onComplete(_onZoomComplete);
		}

		RalnoTec.instance.sound.playClip("swish10", 1.0f, true, false, false, 1.0f);
		return _zoomed;
	}

	/// <summary>
	/// Runs after both zoom directions, so the element floats in either state.
	/// </summary>
	protected virtual void _onZoomComplete(params object[] pParams)
	{
		_zoomReady = true;
		startFloat(0.003f, 5, 1.0995574f, 0.47123894f);
	}

	/// <summary>
	/// Each axis gets a random starting phase in [0, 2π) so neighbouring sleeves do not sway in
	/// step.
	/// </summary>
	public virtual void startFloat(float pAmplitudeX = 0.003f, float pAmplitudeY = 5, float pFrequencyX = 1.0995574f, float pFrequencyY = 0.47123894f)
	{
		_doFloat = true;
		_sineModX.doWave(pAmplitudeX, pFrequencyX, WMUtils.getRandom(0, Mathf.PI * 2.0f));
		_sineModY.doWave(pAmplitudeY, pFrequencyY, WMUtils.getRandom(0, Mathf.PI * 2.0f));
	}

	public virtual void stopFloat()
	{
		_sineModX.stop();
		_sineModY.stop();

		_doFloat = false;
	}

	/// <summary>
	/// Same curve as the table slots but with a steeper lift: y rises by half of (radius −
	/// cos·radius) and z by all of it.
	/// </summary>
	public virtual void updatePositionFromSlide(bool pInit = false)
	{
		// Floor
		float theta = 0.0f;
		float deltaX = 0.0f;
		float deltaZ = 0.0f;
		if (_slide <= -_distanceMin && _slide > -_distanceMax)
		{
			theta = (-_slide - _distanceMin) / _radius;
			deltaX = -Mathf.Sin(theta) * _radius;
			deltaZ = Mathf.Cos(theta) * _radius;
			_deltaSlide.x = -_distanceMin + deltaX - _slidePoint.x;
			_deltaSlide.y = _origY + (_radius - deltaZ) * 0.5f - _slidePoint.y;
			_deltaSlide.z = _origZ + (_radius - deltaZ) - _slidePoint.z;
			theta *= -1.0f;
		}
		else if (_slide > -_distanceMin && _slide < _distanceMin)
		{
			_deltaSlide.x = _slide - _slidePoint.x;
			_deltaSlide.y = _origY - _slidePoint.y;
			_deltaSlide.z = _origZ - _slidePoint.z;
		}
		else if (_slide >= _distanceMin && _slide < _distanceMax)
		{
			theta = (_slide - _distanceMin) / _radius;
			deltaX = Mathf.Sin(theta) * _radius;
			deltaZ = Mathf.Cos(theta) * _radius;
			_deltaSlide.x = _distanceMin + deltaX - _slidePoint.x;
			_deltaSlide.y = _origY + (_radius - deltaZ) * 0.5f - _slidePoint.y;
			_deltaSlide.z = _origZ + (_radius - deltaZ) - _slidePoint.z;
		}

		// Sides
		else if (_slide <= -_distanceMin - _quarter)
		{
			_deltaSlide.x = -(_distanceMin + radius) - _slidePoint.x;
			_deltaSlide.y = _origY + _radius * 0.5f - _slidePoint.y;
			_deltaSlide.z = _origZ + _radius - ((_slide + (_distanceMin + radius)) * 0.015f) - _slidePoint.z;
		}
		else if (_slide >= _distanceMin + _quarter)
		{
			_deltaSlide.x = _distanceMin + radius - _slidePoint.x;
			_deltaSlide.y = _origY + _radius * 0.5f - _slidePoint.y;
			_deltaSlide.z = _origZ + _radius + ((_slide - (_distanceMin + radius)) * 0.015f) - _slidePoint.z;
		}

		// Tilt comes from _slidePoint.x before this step's delta is added: −20 at x = −VIEW_W, 0
		// at x 0, +20 at x = VIEW_W.
		renderable.rotationZ = (_slidePoint.x + ConstantsApp.VIEW_W) * 0.5f / (ConstantsApp.VIEW_W) * 40 - 20;
		// A zoomed element is kept level in z; otherwise rotationX and rotationY are zeroed.
		if (_zoomed == true)
		{
			renderable.rotationZ = 0;
		}
		else
		{
			renderable.rotationX = renderable.rotationY = 0;
		}

		_slidePoint.addPoint(_deltaSlide);

		_pos.addPoint(_deltaSlide);
		_checkSlidePosition(pInit);
	}

	/// <summary>
	/// Returns true only when a wrapped element exists and consumes the input.
	/// </summary>
	public virtual bool handleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (_sleevable != null && _sleevable.handleInput(pInput, pPhase, pPointer))
		{
			return true;
		}

		return false;
	}

	protected virtual void _checkSlidePosition(bool init)
	{
	}
}

using UnityEngine;

/// <summary>
/// Element that reacts to the pointer: over, out, down and return-up renders, and a click (down and
/// then up inside) that plays a sound and dispatches "solterexBtnClick" on its own dispatcher, with
/// the button under "button". The hit area is a custom box around its position when one is set, else
/// its sprites' bounds; with the button ray cast option on, a collider over it (such as a menu box's
/// click wall) takes the touch. Hidden, inactive or disabled buttons ignore input.
/// </summary>
public class ButtonBase : Element
{
	// Dispatched on the button's dispatcher when it is pressed.
	public const string DOWN = "solterexBtnDown";
	
	private const string _EVENT_CLICK = "solterexBtnClick";
	private const string _SOUND_CLICK = "SingleCardFlick";
	// Screens are parented under the object with this tag and drawn by the UI camera; the rest by the world camera.
	private const string _TAG_UI_CONTENT = "UIContent";
	
	protected	WMTweener				_tween;
	
	private		WMEventDispatcher		_dispatcher = new WMEventDispatcher();
	private		bool					_enabled = true;
	private		bool					_containsInput;
	private		bool					_pressed;
	private		bool					_over;
	
	private		bool					_hasCustomHit;
	private		float					_hitWidth, _hitHeight, _hitOffsetX, _hitOffsetY;
	
	private		Vector3					_scaleBase = Vector3.one;
	private		float					_upScaleX, _upScaleY;
	
	public ButtonBase( WMTweener pTween, params object[] pParams ) :
		base( pParams )
	{
		_tween = pTween;
		_upScaleX = _render.scaleX;
		_upScaleY = _render.scaleY;
	}
	
	public WMEventDispatcher dispatcher
	{
		get { return _dispatcher; }
	}
	
	/// <summary>
	/// Whether the pointer is over the hit area now (tested on read, so it holds for the current
	/// input event whichever listener runs first).
	/// </summary>
	public bool containsInput
	{
		get { return _isShown() && _hitTest( _pointerInWorld( RalnoTec.instance.input.pointer ) ); }
	}
	
	protected override void _addEventListeners()
	{
		base._addEventListeners();
		RalnoTec.instance.input.inputEvent += _onEventInput;
	}
	
	protected override void _removeEventListeners()
	{
		RalnoTec.instance.input.inputEvent -= _onEventInput;
		base._removeEventListeners();
	}
	
	public virtual void enable()
	{
		_enabled = true;
		_renderUp();
	}
	
	public virtual void disable()
	{
		_enabled = false;
		_pressed = false;
		_over = false;
		_renderDisabled();
	}
	
	/// <summary>
	/// The button's scale before any over or down effect: the renderable's scale is multiplied by it.
	/// </summary>
	public void setButtonScaleBase( float pX, float pY, float pZ = 1f )
	{
		_scaleBase = new Vector3( pX, pY, pZ );
		_render.dirty = true;
	}
	
	/// <summary>
	/// A hit box of pWidth by pHeight centred pOffsetX, pOffsetY (y up) from the button's position,
	/// all in the button's own units, so they scale with it.
	/// </summary>
	public void setCustomHitSize( float pWidth, float pHeight, float pOffsetX = 0f, float pOffsetY = 0f )
	{
		_hasCustomHit = true;
		_hitWidth = pWidth;
		_hitHeight = pHeight;
		_hitOffsetX = pOffsetX;
		_hitOffsetY = pOffsetY;
	}
	
	public override void applyRenderable()
	{
		bool dirty = _render.dirty;
		base.applyRenderable();
		
		if ( dirty ) _rootTransform.localScale = new Vector3( _render.scaleX * _scaleBase.x, _render.scaleY * _scaleBase.y, _render.scaleZ * _scaleBase.z );
	}
	
	/// <summary>
	/// Tests a point given as the code converts pointers, camera.screenToWorldPoint(pointer.currentPos):
	/// world x, with y growing downward.
	/// </summary>
	protected void _containTest( Vector3 pPoint, INPUT_TYPE pInput )
	{
		_containsInput = pInput.Equals( INPUT_TYPE.INPUT_MOUSE ) && _isShown() && _hitTest( new Vector3( pPoint.x, -pPoint.y, pPoint.z ) );
	}
	
	private void _onEventInput( INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer )
	{
		if ( pPointer == null || !pInput.Equals( INPUT_TYPE.INPUT_MOUSE ) ) return;
		
		if ( !_isShown() )
		{
			_containsInput = _pressed = _over = false;
			return;
		}
		
		bool wasIn = _containsInput;
		_containsInput = _hitTest( _pointerInWorld( pPointer ) );
		if ( !_enabled ) return;
		
		if ( pPhase.Equals( INPUT_PHASE.DOWN ) )
		{
			if ( !_containsInput ) return;
			
			_pressed = true;
			_renderDown();
			_dispatcher.dispatchEvent( WMEvent.EventWithKeysAndObjects( DOWN, "button", this ) );
		}
		else if ( pPhase.Equals( INPUT_PHASE.MOVE ) )
		{
			if ( _pressed )
			{
				// Sliding off a pressed button lets it go up; sliding back presses it again.
				if ( _containsInput && !wasIn ) _renderDown();
				else if ( !_containsInput && wasIn ) _renderOut();
			}
			else if ( _containsInput != _over )
			{
				_over = _containsInput;
				if ( _over ) _renderOver();
				else _renderOut();
			}
		}
		else if ( pPhase.Equals( INPUT_PHASE.UP ) )
		{
			bool click = _pressed && _containsInput;
			_pressed = _over = false;
			
			if ( click )
			{
				_renderReturnUp();
				_click();
			}
		}
	}
	
	protected virtual void _click()
	{
		_playSoundClick();
		_dispatcher.dispatchEvent( WMEvent.EventWithKeysAndObjects( _EVENT_CLICK, "button", this ) );
	}
	
	protected virtual void _playSoundClick()
	{
		_playClip( _SOUND_CLICK );
	}
	
	protected virtual void _renderUp()
	{
	}
	
	protected virtual void _renderOver()
	{
		_tweenScale( 1.05f, 0.15f, "quadOut" );
	}
	
	protected virtual void _renderOut()
	{
		_tweenScale( 1f, 0.5f, "elasticOut" );
	}
	
	protected virtual void _renderDown()
	{
		_tweenScale( 0.95f, 0.15f, "quadOut" );
	}
	
	protected virtual void _renderReturnUp()
	{
		_tweenScale( 1f, 0.15f, "quadOut" );
		_renderUp();
	}
	
	protected virtual void _renderDisabled()
	{
	}
	
	private void _tweenScale( float pFactor, float pDuration, string pEase )
	{
		if ( _tween != null && _render != null )
			_tween.tween( _render, pDuration, WMTweener.tweenDict( "scaleX", _upScaleX * pFactor, "scaleY", _upScaleY * pFactor ), true, pEase );
	}
	
	// False once disposed, and while this element or any parent is hidden or inactive.
	private bool _isShown()
	{
		return _root != null && _render != null && _render.visible && _root.activeInHierarchy;
	}
	
	// The pointer (screen pixels, y down) on the plane of the camera that draws this button.
	private Vector3 _pointerInWorld( WMPointer pPointer )
	{
		WMCamera camera = _camera();
		if ( camera == null || pPointer == null ) return new Vector3( float.NaN, float.NaN, 0f );
		
		return camera.camera.ScreenToWorldPoint( new Vector3( pPointer.currentPos.x, ConstantsApp.STAGE_HEIGHT - pPointer.currentPos.y, 0f ) );
	}
	
	private WMCamera _camera()
	{
		WMCamera camera = _isUnderUIContent() ? ViewManager.instance.uiCamera : ViewManager.instance.worldCamera;
		return camera ?? ViewManager.instance.uiCamera ?? ViewManager.instance.worldCamera;
	}
	
	private bool _isUnderUIContent()
	{
		for ( Transform t = _rootTransform; t != null; t = t.parent )
		{
			if ( t.gameObject.tag == _TAG_UI_CONTENT ) return true;
		}
		return false;
	}
	
	// pPoint is in world space (y up).
	private bool _hitTest( Vector3 pPoint )
	{
		return _inHitArea( pPoint ) && !( ConstantsDebug.CheckIfOptionDoButtonRaycast() && _isCovered( pPoint ) );
	}
	
	private bool _inHitArea( Vector3 pPoint )
	{
		if ( _hasCustomHit )
		{
			Vector3 scale = _rootTransform.lossyScale;
			Vector3 centre = _rootTransform.position;
			return Mathf.Abs( pPoint.x - (centre.x + _hitOffsetX * scale.x) ) <= Mathf.Abs( _hitWidth * scale.x ) * 0.5f
				&& Mathf.Abs( pPoint.y - (centre.y + _hitOffsetY * scale.y) ) <= Mathf.Abs( _hitHeight * scale.y ) * 0.5f;
		}
		
		foreach ( SpriteRenderer sr in _spriteRenderers )
		{
			if ( _boundsContain( sr.bounds, pPoint ) ) return true;
		}
		foreach ( tk2dSprite sprite in _tk2dSprites )
		{
			if ( _boundsContain( sprite.renderer.bounds, pPoint ) ) return true;
		}
		return false;
	}
	
	// Whether the ray from the camera through pPoint (on the camera's plane) meets a collider that is
	// neither part of the button nor holds it (such as the click wall of a menu box open over it): one of
	// a screen opened above the button's, or one of the button's own screen nearer the camera than it.
	private bool _isCovered( Vector3 pPoint )
	{
		WMCamera camera = _camera();
		if ( camera == null ) return false;
		
		Ray ray = new Ray( pPoint, camera.camera.transform.rotation * Vector3.forward );
		float depth = Vector3.Dot( _rootTransform.position - pPoint, ray.direction );
		int screen = _screenIndex( _rootTransform );
		foreach ( RaycastHit hit in Physics.RaycastAll( ray, float.PositiveInfinity ) )
		{
			Transform t = hit.collider.transform;
			if ( _holds( t, _rootTransform ) || _holds( _rootTransform, t ) ) continue;
			
			int above = _screenIndex( t ) - screen;
			if ( above > 0 || above == 0 && Vector3.Dot( hit.point - pPoint, ray.direction ) < depth ) return true;
		}
		return false;
	}
	
	// Whether pUpper is pTransform or one of its parents.
	private static bool _holds( Transform pUpper, Transform pTransform )
	{
		for ( ; pTransform != null; pTransform = pTransform.parent )
		{
			if ( pTransform == pUpper ) return true;
		}
		return false;
	}
	
	// The place, among the screens under the UI content (in the order they were opened), of the screen
	// pTransform is in; -1 outside them (the world, drawn beneath the screens).
	private static int _screenIndex( Transform pTransform )
	{
		for ( ; pTransform.parent != null; pTransform = pTransform.parent )
		{
			if ( pTransform.parent.gameObject.tag == _TAG_UI_CONTENT ) return pTransform.GetSiblingIndex();
		}
		return -1;
	}
	
	private bool _boundsContain( Bounds pBounds, Vector3 pPoint )
	{
		Vector3 min = pBounds.min, max = pBounds.max;
		return pPoint.x >= min.x && pPoint.x <= max.x && pPoint.y >= min.y && pPoint.y <= max.y;
	}
}

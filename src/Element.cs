/*
 * Wraps a Unity GameObject root together with a position, a velocity and Renderable state, and
 * builds a tree of child Elements whose GameObjects are parented under this root. The constructor
 * reads a key/value parameter list and passes it to _init, which loads or creates the root. _init
 * also caches the SpriteRenderer, tk2dSprite and tk2dTextMesh components found in the hierarchy,
 * and the color, sorting and layer setters later push their values to those components. Each
 * update walks the children in reverse, removing those flagged doDelete and rendering the rest.
 * render copies a changed pos into the Renderable, and applyRenderable writes the Renderable to
 * the transform only when it is dirty.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


public class Element
{
	/// <summary>
	/// When true, _playClip plays at volume zero; the isMuted setter also copies the value down to
	/// every child, recursively.
	/// </summary>
	protected 	bool 					_isMuted;
	protected	WMPoint					_pos;
	protected	WMPoint					_velocity;
	protected	Renderable				_render;
	
	protected	GameObject			    _root;
	protected	Transform				_rootTransform;
	protected	List<Element>			_children;
	
	/// <summary>
	/// Filled by _getAssetsInHierarchy, including components on inactive objects; the first entry
	/// of each array is treated as the element's main sprite.
	/// </summary>
	protected	SpriteRenderer[]	    _spriteRenderers;
	protected	tk2dSprite[]			_tk2dSprites;
	protected	tk2dTextMesh[]			_tk2dTextMeshes;

	/// <summary>
	/// When true, the parent's update, or an ElementManager's update, removes and disposes this
	/// element on its next pass.
	/// </summary>
	protected 	bool					_doDelete;
	protected	int						_depth;
	/// <summary>
	/// While true, only the sortingLayerName setter is blocked; sortingLayerID and sortingOrder
	/// still apply.
	/// </summary>
	protected	bool					_lockSortingLayer;

	/// <summary>
	/// Offsets are added to the rendered position in applyRenderable without changing pos.
	/// </summary>
	protected float _renderOffsetX;
	protected float _renderOffsetY;
	protected float _renderOffsetZ;
	
	protected Color _color = Color.white;
	protected Color _textColor = Color.white;
	
	/// <summary>
	/// Defaults are set before _init, so an overriding _init already sees _pos, _render and
	/// _children; subclass constructor bodies run only after both _init and _addEventListeners have
	/// returned.
	/// </summary>
	public Element( params object[] pParams )
	{
		_pos 						= new WMPoint(0,0,0);
		_velocity 					= new WMPoint(0,0,0);
		_render						= new Renderable();
		_children					= new List<Element>();
		
		_root 						= null;
		
		_doDelete					= false;

		_lockSortingLayer			= false;

		_depth						= 0;

		_renderOffsetX				= 0;
		_renderOffsetY				= 0;
		_renderOffsetZ				= 0;
		
		// _init reads keys such as asset, id, x, y, z, rotX, scale and color from the dictionary
		// built from pParams; keys that are absent leave the defaults above in place.
		_init( WMUtils.paramsToStringObjectDictionary( pParams ) );
		_addEventListeners();
	}
	
	public bool isMuted 
	{
		get { return _isMuted; }
		set 
		{ 
			_isMuted = value; 
			if(_children != null)
			{
				foreach(Element e in _children)
				{  
					e.isMuted = value;
				}
			}
		}
	}
	/// <summary>
	/// Main SpriteRenderer: the first one found in the hierarchy, or null when none was found.
	/// </summary>
	protected SpriteRenderer spriteRenderer
	{
		get
		{
			if ( (_spriteRenderers != null) && (_spriteRenderers.Length > 0) )
				return _spriteRenderers[0];
			else
				return null;
		}
	}
	protected tk2dSprite tk2dSprite
	{
		get
		{
			if ( (_tk2dSprites != null) && (_tk2dSprites.Length > 0) )
				return _tk2dSprites[0];
			else
				return null;
		}
	}
	public float renderOffsetX
	{
		get{ return _renderOffsetX; }
		// Marking the Renderable dirty makes the next applyRenderable move the transform, even
		// though pos is unchanged.
		set{ _renderOffsetX = value; _render.dirty = true; }
	}
	public float renderOffsetY
	{
		get{ return _renderOffsetY; }
		set{ _renderOffsetY = value; _render.dirty = true; }
	}
	public float renderOffsetZ
	{
		get{ return _renderOffsetZ; }
		set{ _renderOffsetZ = value; _render.dirty = true; }
	}
	
    protected virtual void _init( WMDictionary<string, object> pDict )
    {
		// With an asset key, the root comes from the shared asset manager; otherwise it is a new
		// empty GameObject named after the id key, or EmptyObject when there is none.
		if(pDict.ContainsKey("asset"))
		{
			_root = RalnoTec.instance.assets.getAsset( Convert.ToString( pDict["asset"] ) );
		}
		else
		{
        	_root = new GameObject((pDict.ContainsKey("id")) ? Convert.ToString( pDict["id"] ) : "EmptyObject");
		}
		
		_rootTransform = _root.transform;

		if ( pDict.ContainsKey("x") ) _pos.x = Convert.ToSingle( pDict["x"] );
		if ( pDict.ContainsKey("y") ) _pos.y = Convert.ToSingle( pDict["y"] );
		if ( pDict.ContainsKey("z") ) _pos.z = Convert.ToSingle( pDict["z"] );
		
		if ( pDict.ContainsKey("rotX") ) _render.rotationX = Convert.ToSingle( pDict["rotX"] );
		if ( pDict.ContainsKey("rotY") ) _render.rotationY = Convert.ToSingle( pDict["rotY"] );
		if ( pDict.ContainsKey("rotZ") ) _render.rotationZ = Convert.ToSingle( pDict["rotZ"] );
		
		// The scale key sets all three axes first, and the per-axis keys read afterwards override
		// it; for example, scale 2 with scaleY 3 gives (2, 3, 2).
		if ( pDict.ContainsKey("scale") )
		{
			_render.scaleZ = 
			_render.scaleY =
			_render.scaleX = Convert.ToSingle( pDict["scale"] );
		}

        if ( pDict.ContainsKey("scaleX") )  _render.scaleX = Convert.ToSingle( pDict["scaleX"] );
        if ( pDict.ContainsKey("scaleY") )	_render.scaleY = Convert.ToSingle( pDict["scaleY"] );
        if ( pDict.ContainsKey("scaleZ") )	_render.scaleZ = Convert.ToSingle( pDict["scaleZ"] );
		
		if (_root != null)
		{
			_getAssetsInHierarchy();
		}
		
		// Width and height are world bounds multiplied by the configured scale; when both a
		// SpriteRenderer and a tk2dSprite exist, the tk2dSprite values win because they are
		// written second.
		if (spriteRenderer != null)
		{
			_render.width = spriteRenderer.bounds.size.x * _render.scaleX;
			_render.height = spriteRenderer.bounds.size.y * _render.scaleY;
		}
		
		if ( tk2dSprite != null)
		{
			_render.width = tk2dSprite.GetBounds().size.x * _render.scaleX;
			_render.height = tk2dSprite.GetBounds().size.y * _render.scaleY;
			
			// The bounds above are measured before SetSprite runs, so width and height describe
			// the sprite shown before the switch.
			if ( pDict.ContainsKey("tk2dSprite") ) tk2dSprite.SetSprite( pDict["tk2dSprite"].ToString() );
		}
		// colorHexString takes priority over color; the color setter then replaces the alpha with
		// the renderable's alpha.
		if(pDict.ContainsKey("colorHexString"))
		{
			color = WMUtils.ConvertHexToColor( pDict["colorHexString"] as string );
		}else if(pDict.ContainsKey("color"))
		{
			color = (Color)pDict["color"];
		}
    }
	
	/// <summary>
	/// Listeners are removed first. Then children are disposed recursively, cached component
	/// references are dropped, and the root GameObject is destroyed last.
	/// </summary>
	public virtual void dispose()
	{
		_removeEventListeners();

        _pos.dispose();
        _velocity.dispose();
        _render.dispose();

        for (int i = 0; i < _children.Count; i++)
        {
            _children[i].dispose();
            _children[i] = null;
        }

        for( int i = 0; i < _spriteRenderers.Length; ++i )
        {
            _spriteRenderers[i] = null;
        }

        for (int i = 0; i < _tk2dSprites.Length; ++i)
        {
            _tk2dSprites[i] = null;
        }

        for (int i = 0; i < _tk2dTextMeshes.Length; ++i)
        {
            _tk2dTextMeshes[i] = null;
        }

        _spriteRenderers = null;
        _tk2dSprites = null;
        _tk2dTextMeshes = null;
		
		_pos 						= null;
		_velocity 					= null;
		_render						= null;
		_children					= null;
		
		_rootTransform				= null;

        _destroyRoot();
	}
	
	public WMPoint pos
	{
		get{ return _pos; }
		set{ _pos = value; }
	}

	public WMPoint velocity
	{
		get{ return _velocity; }
		set{ _velocity = value; }
	}
	
	public Renderable renderable
	{
		get{ return _render; }
	}

	public bool doDelete
	{
		get{ return _doDelete; }
		set{ _doDelete = value; }
	}

	public GameObject root
	{
		get{ return _root; }
	}
	
	public Transform rootTransform
	{
		get{ return _rootTransform; }
	}
    /// <summary>
    /// alpha lives in the Renderable and reaches sprite and text colors only when applyRenderable
    /// runs.
    /// </summary>
    public float alpha
    {
        set { _render.alpha = value; }
        get { return _render.alpha; }
    }

	/// <summary>
	/// Returns the bounds of the main SpriteRenderer, otherwise of the main tk2dSprite, otherwise a
	/// zero vector.
	/// </summary>
	public Vector3 size
	{
		get
		{
			if (spriteRenderer != null)
			{
				return spriteRenderer.bounds.size;
			}
			else if (tk2dSprite != null)
			{
				return tk2dSprite.GetBounds().size;
			}
			
			return new Vector3();
		}
	}
	
	public int depth
	{
		get{ return _depth; }
		set
		{
			_depth = value;
		}
	}
	
	public int Layer
	{
		get
		{
			if (_root == null)
			{
				return 0;
			}
			else
			{
				return _root.layer;
			}
		}
		// Writes the layer to the root and, recursively, to every descendant GameObject; it does
		// nothing before the root transform exists.
		set
		{
			if (_rootTransform != null)
			{
				_setLayerFor(_rootTransform, value);
			}
		}
	}
	
	private void _setLayerFor(Transform pTransform, int pLayer)
	{
		pTransform.gameObject.layer = pLayer;
		
		for (int i = 0; i < pTransform.childCount; i++)
		{
			Transform child = pTransform.GetChild(i);
			child.gameObject.layer = pLayer;
			_setLayerFor(child, pLayer);
		}
	}

	public virtual int sortingLayerID
	{
		get
		{
			// The getters report the main sprite only, checking the SpriteRenderer before the
			// tk2dSprite; the setters write every cached renderer and text mesh and recurse into
			// the children.
			if ( spriteRenderer != null )
				return spriteRenderer.sortingLayerID;
			else if ( tk2dSprite != null )
				return tk2dSprite.renderer.sortingLayerID;
			
			return 0;
		}
		
		set
		{
			foreach ( SpriteRenderer sr in this._spriteRenderers)
			{
				sr.sortingLayerID = value;
			}

			foreach ( tk2dTextMesh tm in this._tk2dTextMeshes)
			{
				tm.renderer.sortingLayerID = value;
			}

			foreach ( tk2dSprite tk2d in this._tk2dSprites)
			{
				tk2d.renderer.sortingLayerID = value;
			}
			
			for(int i = 0; i < _children.Count; i++)
			{
				_children[i].sortingLayerID = value;
			}
		}
	}

	public void lockSortingLayer()
	{
		_lockSortingLayer = true;
	}

	public void unlockSortingLayer()
	{
		_lockSortingLayer = false;
	}

	public virtual string sortingLayerName
	{
		get
		{
			if ( spriteRenderer != null )
			{
				return spriteRenderer.sortingLayerName;
			}
			else if ( tk2dSprite != null )
			{
				return tk2dSprite.renderer.sortingLayerName;
			}
			
			return string.Empty;
		}
		
		set
		{
			// The lock is checked at each level, so a locked child keeps its layer name even when
			// its parent's name is set.
			if ( _lockSortingLayer == false )
			{
				foreach ( SpriteRenderer sr in this._spriteRenderers)
				{
					sr.sortingLayerName = value;
				}

				foreach ( tk2dTextMesh tm in this._tk2dTextMeshes)
				{
					tm.renderer.sortingLayerName = value;
				}

				foreach ( tk2dSprite tk2d in this._tk2dSprites)
				{
					tk2d.renderer.sortingLayerName = value;
				}
				
				for(int i = 0; i < _children.Count; i++)
				{
					_children[i].sortingLayerName = value;
				}
			}
		}
	}

	public virtual int sortingOrder
	{
		get
		{
			if ( this.spriteRenderer != null )
				return spriteRenderer.sortingOrder;
			else if ( tk2dSprite != null )
				return tk2dSprite.SortingOrder;
			
			return 0;
		}
		
		set
		{
			foreach ( SpriteRenderer sr in this._spriteRenderers)
			{
				sr.sortingOrder = value;
			}

			foreach ( tk2dTextMesh tm in this._tk2dTextMeshes)
			{
				tm.SortingOrder = value;
			}

			foreach ( tk2dSprite tk2d in this._tk2dSprites)
			{
				tk2d.SortingOrder = value;
			}
			
			for(int i = 0; i < _children.Count; i++)
			{
				_children[i].sortingOrder = value;
			}
		}
	}
	
	/// <summary>
	/// Unlike sortingOrder, getRenderDepth and setRenderDepth touch only the main sprite, not text
	/// meshes or children; setRenderDepth returns the value read back, or 0 when there is no
	/// sprite.
	/// </summary>
	public int getRenderDepth()
	{
		if (spriteRenderer != null)
		{
			return spriteRenderer.sortingOrder;
		}
		else if (tk2dSprite != null)
		{
			return tk2dSprite.SortingOrder;
		}
		
		return 0;
	}
	
	public int setRenderDepth(int pDepth)
	{
		if (spriteRenderer != null)
		{
			spriteRenderer.sortingOrder = pDepth;
			return spriteRenderer.sortingOrder;
		}
		else if (tk2dSprite != null)
		{
			tk2dSprite.SortingOrder = pDepth;
			return tk2dSprite.SortingOrder;
		}
		
		return 0;
	}
    
    public virtual Color color
    {
        get { return _color; }
        set 
        {
            _color = value;
            // The Renderable's alpha overrides the alpha of the color passed in; for example, a
            // half-transparent color on an element whose alpha is 1 becomes opaque.
            _color.a = _render.alpha;
            foreach (SpriteRenderer s in _spriteRenderers)
            {
                s.color = _color;
            }

            foreach( tk2dSprite s in _tk2dSprites )
            {
                s.color = _color;
            }
        }
    }
	
	public Color textColor
	{
		get{ return _textColor; }
		set
		{
			_textColor = value;
			_textColor.a = _render.alpha;
			
			// textColor affects only the cached tk2dTextMeshes, never the sprites.
			foreach ( tk2dTextMesh tm in this._tk2dTextMeshes )
			{
				tm.color = _textColor;
			}
		}
	}

	protected virtual void _addEventListeners()
	{
		// Override in subclasses to subcribe to internal events
	}
	
	protected virtual void _removeEventListeners()
	{
		// Override in subclasses to unsubcribe to internal events
	}

	protected void _destroyRoot()
	{
		GameObject.Destroy(_root);
		_root = null;
	}
	
	/// <summary>
	/// The loop runs from the end so that _removeElementAtIndex can delete an entry without
	/// skipping the next child; each child updates and is then either disposed or rendered.
	/// </summary>
	public virtual void update( float dt )
	{
		for( int i = _children.Count-1; i >=0; i-- )
		{
			_children[i].update( dt );
			
			if ( _children[i].doDelete == true )
			{
				_removeElementAtIndex(i);
			}
			else
			{
				_children[i].render();
			}
		}
	}
	
	public virtual T addElement<T>( T pElement ) 
		where T : Element
    {
		// The child's GameObject is reparented under this root and takes the root's layer, applied
		// through its whole hierarchy.
		_children.Add( pElement );

        pElement.root.transform.parent = _root.transform;
		pElement.Layer = root.layer;
		
        return pElement;
    }	

    protected Element _removeElementAtIndex( int pIndex )
    {
        Element entity = _children[ pIndex ];
        _children.RemoveAt( pIndex );
        entity.dispose(); 
        return entity;
    }
	
	/// <summary>
	/// Only sets the flag; the children are removed and disposed during the next update.
	/// </summary>
	public void removeAllElements()
	{
		int i = _children.Count;
		
		while ( i-- > 0 )
		{
			_children[i].doDelete = true;
		}
	}
	
	/// <summary>
	/// Explicit Euler step: with velocity x of 2 and dt of 0.5, x rises by 1. update does not call
	/// this, so the caller decides when to integrate.
	/// </summary>
	public void updatePosFromVelocity( float dt )
	{
		_pos.x += _velocity.x * dt;
		_pos.y += _velocity.y * dt;
		_pos.z += _velocity.z * dt;
	}
    
	public virtual void render()
	{
		// pos is copied into the Renderable only when pos is flagged dirty, and the flag is then
		// cleared; the Renderable's own dirty flag decides whether applyRenderable does any work.
		if ( _pos.dirty == true )
		{
			_render.x = _pos.x;
			_render.y = _pos.y;
			_render.z = _pos.z;
			
			_pos.dirty = false;
		}
		
		applyRenderable();
	}
	
	public virtual void applyRenderable()
	{
		// The flag is cleared before the writes below; the color and textColor setters change only
		// fields and components, so they do not set it again.
		if ( _render.dirty != true ) return;

        // reset
        _render.dirty = false;
		
		// y is negated because pos uses the opposite y direction to Unity; for example, y of 10
		// with no offset gives localPosition.y of -10. Rotations are negated as well.
		_rootTransform.localPosition 	= new Vector3(_render.x+_renderOffsetX, -_render.y+_renderOffsetY, _render.z+_renderOffsetZ);
		_rootTransform.localRotation	= Quaternion.Euler( new Vector3(-_render.rotationX, -_render.rotationY, -_render.rotationZ) );
		_rootTransform.localScale		= new Vector3(_render.scaleX, _render.scaleY, _render.scaleZ);

        _color.a = _render.alpha;
        _textColor.a = _render.alpha;
        // Reassigning through the setters pushes the refreshed alpha to every cached sprite and
        // text mesh.
        color = _color;
        textColor = _textColor;

        // visible switches the whole root GameObject on or off.
        if ( _root != null ) _root.SetActive( _render.visible );
    }
	
	/// <summary>
	/// Renders the entire subtree, whereas update renders only direct children, whose own update
	/// then renders theirs.
	/// </summary>
	public void renderChildren()
	{
		for( int i = _children.Count-1; i >=0;  i-- )
		{
			_children[i].render();
			_children[i].renderChildren();
		}
	}
	
	public WMPoint globalPosition
	{
		// Flips Unity's world y back into the element's y direction.
		get{ return new WMPoint( _rootTransform.position.x, -_rootTransform.position.y, _rootTransform.position.z); }
	}
	
	public virtual void setActive( bool pActive )
	{
		if ( _root != null )
		{
			_root.SetActive(pActive);
			renderable.visible = pActive;
			
			// render runs only when the root is active in itself, so deactivating the element
			// skips it.
			if ( _root.activeSelf )
			{
				render();
			}
		}
	}
	
	protected void _getAssetsInHierarchy()
	{
		_findSpriteRenders();
		_findTK2DSprites();
		_findTK2DTextMeshes();
	}
	
	private void _findSpriteRenders()
	{
		// Passing true includes components on inactive GameObjects.
		_spriteRenderers = root.GetComponentsInChildren<SpriteRenderer>(true);
	}
	
	private void _findTK2DSprites()
	{
		_tk2dSprites = root.GetComponentsInChildren<tk2dSprite>(true);
	}
	
	private void _findTK2DTextMeshes()
	{
		_tk2dTextMeshes = root.GetComponentsInChildren<tk2dTextMesh>(true);
	}
	
	public void setOrigin(float pX, float pY)
	{
	}

	public void setTextureAsset(string pAsset)
	{
	}
	
	protected WMSoundClip _playClip( string pId, float pVol = 1, bool pStopOtherInstances = true, bool pLoop = false, bool pForce = false, float pPitch = 1 )
	{
		// Muting keeps the call but sets the volume to zero, so the sound manager still receives
		// the request.
		if( _isMuted )
			pVol = 0;
		
		return RalnoTec.instance.sound.playClip( pId, pVol, pStopOtherInstances, pLoop, pForce, pPitch );
	}
}

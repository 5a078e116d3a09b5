/*
 * Builds a plus-shaped group of five copies of one visual: a centre tile, plus one tile offset
 * each way on x and each way on y, spaced by the tile's size. Each update moves all five tiles by
 * this element's velocity. Any tile that drifts past one and a half tile sizes from the centre is
 * wrapped to the other side, so the tiles keep covering the area around the root while the group
 * scrolls. The base update then updates and renders the tiles as children.
 */
using UnityEngine;

public class RepeatElement : Element
{
    /// <summary>
    /// _bg1 is the centre tile; _bg2 and _bg3 sit at minus and plus the height on y, and _bg4 and
    /// _bg5 sit at plus and minus the width on x.
    /// </summary>
    private Element _bg1;
    private Element _bg2;
    private Element _bg3;
    private Element _bg4;
    private Element _bg5;

    private float _scroll;
    /// <summary>
    /// Tile spacing and wrap period, either measured from the rendered centre tile or taken from
    /// the view size.
    /// </summary>
    private float _width;
    private float _height;

    private Vector3 _scrollPos;
	protected Vector3 _direction = Vector3.zero;

    /// <summary>
    /// The root is named Repeated followed by the asset name, and each tile loads that asset with
    /// the same scaleX and scaleY values.
    /// </summary>
    public RepeatElement( string asset) : base(new object[]{ "id", "Repeated" + asset }) 
    {
        _bg1 = addElement(new Element(new object[]{ "asset", asset, "scaleX", 0.66748046875f, "scaleY", 0.37499999999999f }));

        // Rendering first applies the scale to the transform, so the renderer bounds measured
        // below include it.
        _bg1.render();

        // root.renderer is the Renderer on the asset's root GameObject, so that root must carry
        // one.
        _width = _bg1.root.renderer.bounds.size.x;
        _height = _bg1.root.renderer.bounds.size.y;

        _bg2 = addElement(new Element(new object[]{ "asset", asset, "y", -_height, "scaleX", 0.66748046875f, "scaleY", 0.37499999999999f }));
        _bg2.render();

        _bg3 = addElement(new Element(new object[]{ "asset", asset, "y", _height, "scaleX", 0.66748046875f, "scaleY", 0.37499999999999f }));
        _bg3.render();

        _bg4 = addElement(new Element(new object[]{ "asset", asset, "x", _width ,"scaleX", 0.66748046875f, "scaleY", 0.37499999999999f }));
        _bg4.render();

        _bg5 = addElement(new Element(new object[]{ "asset", asset, "x", -_width, "scaleX", 0.66748046875f, "scaleY", 0.37499999999999f }));
        _bg5.render();
    }

    /// <summary>
    /// Adopts e as the centre tile and spaces the other tiles by ConstantsApp.VIEW_W and VIEW_H
    /// rather than by measured bounds.
    /// </summary>
    public RepeatElement( Element e ) : 
        base( new object[]{ "id", "RepeatedElement" } )
    {
        _bg1 = addElement( e );
        _bg1.render();

        _width = ConstantsApp.VIEW_W;
        _height = ConstantsApp.VIEW_H;

        // Each copy is a new Element created with a parameter array holding e, then offset through
        // pos before render applies the position.
        _bg2 = addElement( new Element( new object[] { e } ));
        _bg2.pos.y = -_height;
        _bg2.render();

        _bg3 = addElement( new Element( new object[] { e } ));
        _bg3.pos.y = _height;
        _bg3.render();

        _bg4 = addElement( new Element( new object[] { e } ));
        _bg4.pos.x = _width;
        _bg4.render();

        _bg5 = addElement( new Element( new object[] { e } ));
        _bg5.pos.x = -_width;
        _bg5.render();
    }

    /// <summary>
    /// Only clears the tile references; base.dispose disposes the tiles themselves, since they are
    /// children.
    /// </summary>
    public override void dispose()
    {
        _bg1 = null;
        _bg2 = null;
        _bg3 = null;
        _bg4 = null;
        _bg5 = null;

        base.dispose(); 
    }

	public Vector3 direction
	{
		get { return _direction; }
		set
		{
			_direction = value;
            _render.dirty = true;
		}
	}
	
	public float scroll
	{
		get { return _scroll; }
		set
		{
			_scroll = value;
            _render.dirty = true;
		}
	}

    /// <summary>
    /// The tiles move rather than this element's pos, so the root stays fixed and the wrap limits
    /// are measured from it. Velocity is read directly each frame instead of going through
    /// updatePosFromVelocity.
    /// </summary>
    public override void update(float dt)
    {
        float tX = _velocity.x;
        float tY = _velocity.y;
        float tZ = _velocity.z;

        _bg1.pos.x += tX * dt;
        _bg2.pos.x += tX * dt;
        _bg3.pos.x += tX * dt;
        _bg4.pos.x += tX * dt;
        _bg5.pos.x += tX * dt;

        _bg1.pos.y += tY * dt;
        _bg2.pos.y += tY * dt;
        _bg3.pos.y += tY * dt;
        _bg4.pos.y += tY * dt;
        _bg5.pos.y += tY * dt;
        
        _bg1.pos.z += tZ * dt;
        _bg2.pos.z += tZ * dt;
        _bg3.pos.z += tZ * dt;
        _bg4.pos.z += tZ * dt;
        _bg5.pos.z += tZ * dt;
        
        // A tile past one and a half widths from the centre jumps three widths back; with width 10,
        // x = 15.5 becomes -14.5. Offsets keep the spacing so the gaps stay covered.
        if ( _bg1.pos.x > 1.5f * _width ) { _bg1.pos.x -= 3 * _width; }  else if ( _bg1.pos.x < -1.5f * _width ) { _bg1.pos.x += 3 * _width; }
        if ( _bg2.pos.x > 1.5f * _width ) { _bg2.pos.x -= 3 * _width; }  else if ( _bg2.pos.x < -1.5f * _width ) { _bg2.pos.x += 3 * _width; }
        if ( _bg3.pos.x > 1.5f * _width ) { _bg3.pos.x -= 3 * _width; }  else if ( _bg3.pos.x < -1.5f * _width ) { _bg3.pos.x += 3 * _width; }
        if ( _bg4.pos.x > 1.5f * _width ) { _bg4.pos.x -= 3 * _width; }  else if ( _bg4.pos.x < -1.5f * _width ) { _bg4.pos.x += 3 * _width; }
        if ( _bg5.pos.x > 1.5f * _width ) { _bg5.pos.x -= 3 * _width; }  else if ( _bg5.pos.x < -1.5f * _width ) { _bg5.pos.x += 3 * _width; }

        // The same wrap is applied on y; for example, with a height of 8, a tile at y -12.5 moves
        // to 11.5.
        if ( _bg1.pos.y > 1.5f * _height ) { _bg1.pos.y -= 3 * _height; } else if ( _bg1.pos.y < -1.5f * _height ) { _bg1.pos.y += 3 * _height; }
        if ( _bg2.pos.y > 1.5f * _height ) { _bg2.pos.y -= 3 * _height; } else if ( _bg2.pos.y < -1.5f * _height ) { _bg2.pos.y += 3 * _height; }
        if ( _bg3.pos.y > 1.5f * _height ) { _bg3.pos.y -= 3 * _height; } else if ( _bg3.pos.y < -1.5f * _height ) { _bg3.pos.y += 3 * _height; }
        if ( _bg4.pos.y > 1.5f * _height ) { _bg4.pos.y -= 3 * _height; } else if ( _bg4.pos.y < -1.5f * _height ) { _bg4.pos.y += 3 * _height; }
        if ( _bg5.pos.y > 1.5f * _height ) { _bg5.pos.y -= 3 * _height; } else if ( _bg5.pos.y < -1.5f * _height ) { _bg5.pos.y += 3 * _height; }

        // The base update runs each tile's update and then render, which pushes the moved
        // positions to the tiles' transforms.
        base.update(dt);
    }
}

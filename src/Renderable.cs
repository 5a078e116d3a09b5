/*
 * Stores an element's position, scale, size, rotation, alpha and visibility as named entries in
 * WMData. The _onMutate override sets dirty whenever any other entry changes, and
 * Element.applyRenderable then writes to the transform only after such a change.
 */
using UnityEngine;

public class Renderable : WMData
{
    
    //--------------------------------------
    // CONSTRUCTOR
    //--------------------------------------
    
    public Renderable()
		: base()
    {
        x			= 0;
        y			= 0;
        z			= 0;
        // Scale starts at 1 and alpha at 1, so a new element renders at its natural size and fully
        // opaque.
        scaleX		= 1;
        scaleY		= 1;
        scaleZ		= 1;
        width    	= 0;
        height		= 0;
        rotationX	= 0;
        rotationY	= 0;
        rotationZ	= 0;
        alpha		= 1;
        visible		= true;
		// dirty is set last and to true, so a new Renderable is applied on its first render.
		dirty		= true;
    }
	
	public float x
	{
		get{ return getFloat( "x" ); }
		set{ setFloat( "x", value ); }
	}
	
	public float y
	{
		get{ return getFloat( "y" ); }
		set{ setFloat( "y", value ); }
	}
	
	public float z
	{
		get{ return getFloat( "z" ); }
		set{ setFloat( "z", value ); }
	}
	
	public float scaleX
	{
		get{ return getFloat( "scaleX" ); }
		set{ setFloat( "scaleX", value ); }
	}
	
	public float scaleY
	{
		get{ return getFloat( "scaleY" ); }
		set{ setFloat( "scaleY", value ); }
	}
	
	public float scaleZ
	{
		get{ return getFloat( "scaleZ" ); }
		set{ setFloat( "scaleZ", value ); }
	}
	
	public float width
	{
		get{ return getFloat( "width" ); }
		set{ setFloat( "width", value ); }
	}
	
	public float height
	{
		get{ return getFloat( "height" ); }
		set{ setFloat( "height", value ); }
	}
	
	public float rotationX
	{
		get{ return getFloat( "rotationX" ); }
		set{ setFloat( "rotationX", value ); }
	}

	public float rotationY
	{
		get{ return getFloat( "rotationY" ); }
		set{ setFloat( "rotationY", value ); }
	}
	
	public float rotationZ
	{
		get{ return getFloat( "rotationZ" ); }
		set{ setFloat( "rotationZ", value ); }
	}
	
	public float alpha
	{
		get{ return getFloat( "alpha" ); }
		set{ setFloat( "alpha", value ); }
	}
	
	public bool visible
	{
		get{ return getBool( "visible" ); }
		set{ setBool( "visible", value ); }
	}
	
	public bool dirty
	{
		get{ return getBool( "dirty" ); }
		set{ setBool( "dirty", value ); }
	}
	
	/// <summary>
	/// Ignores changes to the dirty key itself, so clearing the flag does not set it again; a
	/// change to any other key, such as alpha, sets it.
	/// </summary>
	protected override void _onMutate(string pString)
	{
		if ( pString == "dirty" ) return;
		
		dirty = true;
	}
}

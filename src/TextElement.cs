using UnityEngine;

using System;

/// <summary>
/// Text drawn by the tk2dTextMesh of its font asset ("asset" names the font). Keys: "text",
/// "anchor" (TextAnchor), "lineSpacing", "wordWrap", plus everything Element reads ("scale" scales
/// the whole text).
/// </summary>
public class TextElement : Element
{
	private tk2dTextMesh _textMesh;
	
	public TextElement( params object[] pParams ) :
		base( pParams )
	{
	}
	
	protected override void _init( WMDictionary<string, object> pDict )
	{
		base._init( pDict );
		
		// A root without a text mesh (no font asset) gets one, so the text still has somewhere to go.
		if (_tk2dTextMeshes.Length == 0)
		{
			_root.AddComponent<tk2dTextMesh>();
			_getAssetsInHierarchy();
			textColor = _textColor;
		}
		_textMesh = _tk2dTextMeshes[0];
		
		if ( pDict.ContainsKey("text") ) setText( Convert.ToString( pDict["text"] ) );
		if ( pDict.ContainsKey("anchor") ) setAnchor( (TextAnchor)pDict["anchor"] );
		if ( pDict.ContainsKey("lineSpacing") ) setLineSpacing( Convert.ToSingle( pDict["lineSpacing"] ) );
		if ( pDict.ContainsKey("wordWrap") ) setWordWrapWidth( Convert.ToInt32( pDict["wordWrap"] ) );
	}
	
	public override void dispose()
	{
		_textMesh = null;
		base.dispose();
	}
	
	/// <summary>
	/// Setting a new colour tints the text; the render pass re-applying the same colour leaves the
	/// text colour alone, so a textColor set on its own is kept.
	/// </summary>
	public override Color color
	{
		get { return base.color; }
		set
		{
			bool changed = value.r != _color.r || value.g != _color.g || value.b != _color.b;
			base.color = value;
			if (changed) textColor = value;
		}
	}
	
	public void setText( string pText )
	{
		_textMesh.text = pText ?? string.Empty;
	}
	
	public string getText()
	{
		return _textMesh.text;
	}
	
	public void setAnchor( TextAnchor pAnchor )
	{
		_textMesh.anchor = pAnchor;
	}
	
	public void setWordWrapWidth( int pWidth )
	{
		_textMesh.wordWrapWidth = pWidth;
	}
	
	public void setLineSpacing( float pSpacing )
	{
		_textMesh.lineSpacing = pSpacing;
	}
	
	/// <summary>
	/// The measured size of the text times this element's scale.
	/// </summary>
	public Vector3 getSize()
	{
		Vector3 size = _textMesh.GetBounds().size;
		return new Vector3( size.x * _render.scaleX, size.y * _render.scaleY, size.z * _render.scaleZ );
	}
}

using UnityEngine;

using System;

/// <summary>
/// Loads assets by name: prefabs, sound clips, text resources and asset bundles. A prefab that is
/// missing (the art is not shipped) comes back as a blank placeholder carrying what the prefabs
/// carry: a sprite of one world unit, an Animator and an AnimationListener, or a tk2dTextMesh for a
/// font.
/// </summary>
public class WMAssetManager
{
	private WMManifest _manifest;

	public WMAssetManager()
	{
		_manifest = new WMManifest();
	}

	/// <summary>
	/// Returns a new instance of the asset named pName, placed in the scene.
	/// </summary>
	public GameObject getAsset( string pName )
	{
		string path = _getPath( pName );
		GameObject prefab = Resources.Load<GameObject>( path );
		GameObject asset = (prefab != null) ? (GameObject)UnityEngine.Object.Instantiate( prefab ) : new GameObject( pName );
		asset.name = pName;

		// A prefab file without any of these is as blank as a missing one.
		if ( asset.GetComponentInChildren<Renderer>() == null && asset.GetComponentInChildren<tk2dTextMesh>() == null && asset.GetComponentInChildren<Animator>() == null )
		{
			_fillPlaceholder( asset, path, _isFont( pName ) );
		}
		
		return asset;
	}

	public AudioClip loadClip( string pName )
	{
		// Voice clips are named for English ("_EN"); the current language picks its own clip.
		string name = pName.Replace( "_EN", "_" + LanguageManager.instance.getLanguage() );
		if ( _manifest.sound != null && _manifest.sound.ContainsKey( name ) ) name = _manifest.sound[name];
		
		return Resources.Load<AudioClip>( name );
	}

	/// <summary>
	/// The text of the TextAsset at pPath, or null when there is none.
	/// </summary>
	public string loadResourceText( string pPath )
	{
		TextAsset textAsset = Resources.Load<TextAsset>( pPath );
		return (textAsset != null) ? textAsset.text : null;
	}

	/// <summary>
	/// Asset bundles are not shipped, so the download completes at once with no content; the
	/// callback gets the bundle's name.
	/// </summary>
	public void loadBundle( string pName, WMBundleLoader.DownloadComplete pCallback, int pVersion )
	{
		if ( pCallback != null ) pCallback( new object[] { pName } );
	}

	private string _getPath( string pName )
	{
		if ( _manifest.paths != null && _manifest.paths.ContainsKey( pName ) ) return _manifest.paths[pName];
		return pName;
	}

	private bool _isFont( string pName )
	{
		if ( _manifest.fonts != null && _manifest.fonts.ContainsValue( pName ) ) return true;
		return pName.IndexOf( "Font", StringComparison.Ordinal ) >= 0;
	}

	private void _fillPlaceholder( GameObject pAsset, string pPath, bool pIsFont )
	{
		if ( pIsFont )
		{
			pAsset.AddComponent<tk2dTextMesh>();
		}
		else
		{
			pAsset.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>( pPath );
		}
		
		pAsset.AddComponent<Animator>();
		pAsset.AddComponent<AnimationListener>();
	}
}

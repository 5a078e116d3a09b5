using System;
using System.Collections.Generic;

// The WMManifest class holds several maps of file lookups. The purpose of these
// maps is to centralize alias based file lookups in the Engine, so that file lookup
// takes place in one spot.
public partial class WMManifest
{
    /// <summary>
    /// Keys compare case-sensitively, so aliases differing only in letter case are separate
    /// entries.
    /// </summary>
    private Dictionary<String, String> _paths;   // Holds various paths in the game.
    /// <summary>
    /// Each FONT value maps to at most one file.
    /// </summary>
    private Dictionary<FONT, String> _fonts;     // Holds the file used by the font id
    private Dictionary<String, String> _sounds;  // Holds the path for sounds to be played

	/// <summary>
	/// Maps are exposed by reference, so callers can edit them; they stay null unless set elsewhere
	/// in the class.
	/// </summary>
	public Dictionary<string, string> paths {
		get { return this._paths; }
	}
	
	public Dictionary<FONT, string> fonts {
		get { return this._fonts; }
	}

	public Dictionary<string, string> sound {
		get { return this._sounds; }
	}
}

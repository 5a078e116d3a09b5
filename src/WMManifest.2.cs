using System.Collections.Generic;
using UnityEngine;
public partial class WMManifest {
	
	/// <summary>
	/// Maps are exposed by reference, so callers can edit them; they stay null unless set elsewhere
	/// in the class.
	/// </summary>
	private Dictionary<string, string> _paths;
	private Dictionary<FONT, string> _fonts;
	private Dictionary<string, string> _sounds;
	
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

/*
 * Describes an all-star card as a playlist entry with asset and back strings; its reset and update
 * overrides return at once, so neither call changes it.
 */
using System;

[Serializable]
public class AllstarInfo : PlaylistInfo {

	public string back;
	public string asset;
		
	public AllstarInfo (string[] pGameClassNames, string pTitle, string pAsset, string pBack) :
		base(pGameClassNames, pTitle) {
		
		back = pBack;
		asset = pAsset;
	}

	#region implemented abstract members of PlaylistInfo


	public override void reset ()
	{
		// cannot replay Allstar Cards...ever
		return;
	}

	public override void update (string[] pGameClassNames)
	{
		// this method should never be called
		return;		
	}

	#endregion

}

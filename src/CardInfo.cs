/*
 * Defines the serializable base for collectible cards and the card-pack variant that the XML
 * importer builds. CardInfo fixes icon, title, fact, pack name and IAP flag at construction, while
 * unlocked and isGolden change at runtime. Setting unlocked on a GameInfo updates save-data
 * counters, marks the game pooled and may log a collection event.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

[Serializable]
public abstract class CardInfo {
	private string _icon;
	private string _title;
	private string _fact;

	private string _iapPackName;
	private int _unlocked;
	private bool _isGolden;
	private bool _isIAP;

	public bool isNew = true;

	public CardInfo(string pIcon, string pTitle, string pIapPackName = "", string pFact = "", bool pIAP = false) {
		_icon = pIcon;
		_title = pTitle;
		_iapPackName = pIapPackName;
		_fact = pFact;
		_isIAP = pIAP;
	}

	public bool isPlaylistInfo() {
		return this is PlaylistInfo;
	}

	public bool isGameInfo() {
		return this is GameInfo;
	}

	public int unlocked{
		get {return _unlocked;}
		// Side effects run only for a GameInfo set to 1 or more; each assignment of exactly 1
		// increments the IAP or non-IAP unlock counter, while larger values only re-pool and
		// re-log.
		set{
			_unlocked = value;
			if (_unlocked >= 1 && this is GameInfo) {		// all of these tests would take place here

				if (_unlocked == 1){ // new unlock
					if (_isIAP)
						SaveManager.instance.saveData.cardDatabase.numberOfUnlockedIAPGames++;
					else
						SaveManager.instance.saveData.cardDatabase.numberOfUnlockedNonIAPGames++;
				}
	
				(this as GameInfo).isPooled = true;

				if(this is GameInfo){
					GameInfo gi = this as GameInfo;
					// Games with the listed ids are not reported to DeltaDNA; every other GameInfo
					// is logged on each qualifying assignment.
					if(gi.id != 16 && gi.id != 11 && gi.id != 14 && gi.id != 58 && gi.id != 7 && gi.id != 28 && gi.id != 63){
						DeltaDNAManager.instance.logItemCollectedEvent(this);
					}
				}

			}
		}
	}

	public bool isGolden{
		get {return _isGolden;}
		set {_isGolden = value;}
	}

	public string icon {
		get { return _icon; }
	}

	public string title {
		get { return _title; }
	}

	public string fact {
		get { return _fact; }
	}

	public string iapPackName {
		get { return _iapPackName; }
	}

	public bool isIAP {
		get { return _isIAP; }
	}

}
[Serializable]
public class CardPackInfo : CardInfo {

	private int _id;
	private string _iapString;
	private string[] _gameClassNames;

	/// <summary>
	/// Passes pName as title and pFact as the base fact; the IAP pack name stays at its
	/// default.
	/// </summary>
	public CardPackInfo(int pId, string pIapString, string[] pGameClassNames, string pAsset, string pName, string pFact) : base(pAsset, pName, pFact: pFact){
		// isIAP stays false for a CardPackInfo because pIAP is not passed to the base; the pack's
		// IAP identifier is kept in iapString instead.
		_id = pId;
		_iapString = pIapString;
		_gameClassNames = pGameClassNames;
	}

	public int id{
		get {return _id;}
	}
	
	public string iapString{
		get {return _iapString;}
	}

	public string [] gameClassNames{
		get {return _gameClassNames;}
	}


}

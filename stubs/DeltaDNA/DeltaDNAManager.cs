// Stand-in for the project's DeltaDNA analytics manager (the analytics service the game logs to): not DeltaDNA's code; written for this project.
// Nothing is sent anywhere: each event is one log line "[analytics] <event> <values>".
using System.Collections.Generic;
using System.Globalization;
using Soomla.Store;
using UnityEngine;

public class DeltaDNAManager
{
	public enum UIName
	{
		Settings, Leaderboard, DailyBonus, Playlists, Iap, Collection, WumboziMachine, CollectionTabFortunes, CollectionTabAllstars,
		CollectionCard, Skip, PlaylistTabFortunes, PlaylistTabAllstars, Play, AllstarCard, AllstarPlay, PlaylistSave, PlaylistCard,
		PlaylistPlay, PlaylistEdit, PlaylistNew, PlaylistDelete
	}

	// A card given to the player: logged as <card id>x<amount>.
	public class Item
	{
		public string id;
		public int amount;

		public Item(CardInfo pCard, int pAmount) { id = cardId(pCard); amount = pAmount; }

		public override string ToString() { return id + "x" + amount; }
	}

	public class Reward
	{
		public string name;
		public Item[] items;

		public Reward(string pName, Item[] pItems) { name = pName; items = pItems; }

		public override string ToString()
		{
			string list = items == null ? "-" : string.Join(",", System.Array.ConvertAll(items, i => i == null ? "-" : i.ToString()));
			return string.IsNullOrEmpty(name) ? list : name + ":" + list;
		}
	}

	private static DeltaDNAManager _instance;
	public static DeltaDNAManager instance { get { if (_instance == null) _instance = new DeltaDNAManager(); return _instance; } }

	private bool _initialized;

	public void initialize()
	{
		if (_initialized) return;
		_initialized = true;
		_log("sessionStarted");
	}

	public void logItemCollectedEvent(CardInfo pCard) { _log("itemCollected", cardId(pCard)); }

	public void logFeatureUnlockedEvent(string pFeature, string pSource) { _log("featureUnlocked", pFeature, pSource); }

	public void logMissionAbandonedEventGame(string pReason) { _log("missionAbandoned", pReason); }

	public void logUIInteraction(UIName pName, float pTimeSpent, string pType) { _log("uiInteraction", pName, pTimeSpent, pType); }

	public void logAchievementEvent(string pName, int pThreshold, StoryState pStoryState = StoryState.None, Reward pReward = null)
	{
		_log("achievement", pName, pThreshold, pStoryState, pReward);
	}

	public void logTransactionEvent(PurchasableVirtualItem pItem, Dictionary<string, string> pExtra)
	{
		var values = new List<object> { pItem == null ? null : pItem.ItemId };
		if (pExtra != null) foreach (var kv in pExtra) values.Add(kv.Key + "=" + kv.Value);
		_log("transaction", values.ToArray());
	}

	public void logPlaylistEvent(string pAction, PlaylistInfo pPlaylist) { _log("playlist", pAction, cardId(pPlaylist)); }

	public void logMissionEventFTUE(string pAction, string pMission, string pMissionId) { _log("missionFTUE", pAction, pMission, pMissionId); }

	public void logMissionEventGame(string pAction, int pMissionId) { _log("missionGame", pAction, pMissionId); }

	// A game card is known by its class name, any other card by its title key.
	private static string cardId(CardInfo pCard)
	{
		if (pCard == null) return null;
		GameInfo game = pCard as GameInfo;
		return game != null ? game.name : pCard.title;
	}

	private static void _log(string pEvent, params object[] pValues)
	{
		string line = "[analytics] " + pEvent;
		foreach (object v in pValues)
			line += " " + (v == null ? "-" : v is float ? ((float)v).ToString("0.##", CultureInfo.InvariantCulture) : v.ToString());
		Debug.Log(line);
	}
}

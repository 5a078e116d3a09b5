/*
 * Holds the catalogue of games, playlists, all-star cards and card packs, each in a string-keyed
 * dictionary, and tracks how cards are awarded and unlocked. A reward starts at unlockRandomAward,
 * which chooses between an all-star and unlockRandomGame. unlockRandomGame reads the story state
 * from SaveManager to pick a scripted card, a golden upgrade or a random pool entry. The unlock
 * methods then raise each card's unlocked count, set its pooled or golden flags and feed the
 * counters. importXMLs must run first to fill the dictionaries and the IAP totals.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class CardDatabase
{
	/// <summary>
	/// Keyed by class name; getGameInfo(string), the class-name unlock overloads and the story
	/// order list all index it by that name.
	/// </summary>
	private WMSerializableDictionary<string, GameInfo> _games;
	private WMSerializableDictionary<string, PlaylistInfo> _playlists;
	private WMSerializableDictionary<string, AllstarInfo> _allstars;
	private WMSerializableDictionary<string, CardPackInfo> _cardpacks;
	public IList<GameInfo> newlyRewardedGames;

	// Story3 card unlock order and counter
	private string[] _story3Cards;
	/// <summary>
	/// Raised only on the random award path, and also for repeat copies of a game that is already
	/// owned.
	/// </summary>
	private int _numberOfAwardedCards;
	/// <summary>
	/// Raised only on a game's first unlock, when its unlocked value goes from 0 to 1.
	/// </summary>
	private int _numberOfNewlyUnlockedCards;
	private int _numberOfUnlockedIAPGames;
	private int _numberOfUnlockedNonIAPGames;
	private int _numberOfWonGames;
	/// <summary>
	/// Tallied from isIAP in importXMLs and also writable through its setter.
	/// </summary>
	private int _numberOfIAPGames;
	private int _numberOfNonIAPGames;
	/// <summary>
	/// Index of the next entry in _story3Cards, advanced once per scripted award so the listed
	/// order is followed across calls.
	/// </summary>
	private int _story3UnlockNum;

	#region Contructor
	public CardDatabase ()
	{
		_games = new WMSerializableDictionary<string, GameInfo> ();
		_playlists = new WMSerializableDictionary<string, PlaylistInfo> ();
		_allstars = new WMSerializableDictionary<string, AllstarInfo> ();
		_cardpacks = new WMSerializableDictionary<string, CardPackInfo> ();

		// Newly rewarded games
		newlyRewardedGames = new List<GameInfo> ();

		// Story 3 card unlock order
		_story3Cards = new string[] {
			"BrushTeeth",
			"FindPlankton",
			"FlipKrabbies",
			"EatIceCream",
			"StayOnRoad",
			"DontTouchJelly",
			"AddLove",
			"MakeItSnow",
			"DoScrub",
			"FeedGary",
			"SlamSquidsFace",
			"UseImagination",
			"WipeGraffiti",
			"PatsPantsDown",
			"AimCheeseNew",
			"DoTheSponge",
			"FixEyeballs",
			"RunFromWorm",
			"GrowHair",
			"DunkHunk",
			"ReelItIn"
		};
	}
	#endregion

	#region Properties
	public int numberOfGames { get { return _games.Values.Count;} }
	public int numberOfCardParks { get { return _cardpacks.Values.Count;} }
	public int numberOfAllstars { get{ return _allstars.Values.Count;} }
	/// <summary>
	/// Recomputed on every read by scanning all the all-stars.
	/// </summary>
	public int numberOfUnlockedAllstars { 
		get {
			return getUnlockedAllStars ().Count ();
		}
	}
	public int numberOfAwardedCards{ get {return _numberOfAwardedCards;} }
	public int numberOfIAPGames{ 
		get {return _numberOfIAPGames;}
		set { _numberOfIAPGames = value; }
	}
	public int numberOfNonIAPGames{ 
		get {return _numberOfNonIAPGames;}
		set { _numberOfNonIAPGames = value; }
	}
	public int numberOfUnlockedIAPGames { 
		get {return _numberOfUnlockedIAPGames;} 
		set {_numberOfUnlockedIAPGames = value;}
	}
	public int numberOfUnlockedNonIAPGames { 
		get {return _numberOfUnlockedNonIAPGames;} 
		set {_numberOfUnlockedNonIAPGames = value;}
	}
	public int numberOfWonGames { 
		get {return _numberOfWonGames;} 
		set {_numberOfWonGames = value;}
	}
	public int numberOfNewlyUnlockedCards { 
		get {return _numberOfNewlyUnlockedCards;} 
		set {_numberOfNewlyUnlockedCards = value;}
	}


	// All of the games unlocked
	public int numberOfUnlockedGames{ get { return getUnlockedGames ().Count (); } }

	// All of the games that have not been unlocked and not special (rainbows)
	public int numberOfLockedGames{ get { return getLockedGames ().Count (); } }

	// The locked non IAP games
	public int numberOfLockedNonIAPGames { get { return getLockedNonIAPGames ().Count (); } }

	// The golden games
	public int numberOfGoldenGames { get { return getGoldenGames ().Count (); } }

	// The non golden games
	public int numberOfNonGoldenGames { get { return getNonGoldenGames ().Count (); } }

	// Are all non IAP things unlocked
	public bool isEverythingNonIAPUnlocked { 
		// Needs exactly five unlocked all-stars and no remaining non-golden, non-IAP game.
		get { 
			return numberOfUnlockedAllstars == 5 && numberOfNonGoldenGames == 0;
		} 
	}
	#endregion

	/// <summary>
	/// The golden and non-golden filters both skip IAP games, so a game with isIAP set appears in
	/// neither list.
	/// </summary>
	public IList<GameInfo> getGoldenGames() {
		IList<GameInfo> tGames = new List<GameInfo>();

		foreach (GameInfo info in _games.Values) {
			if (info.isGolden && !info.isIAP)
				tGames.Add(info);
		}

		return tGames;
	}

	public IList<GameInfo> getNonGoldenGames() {
		IList<GameInfo> tGames = new List<GameInfo> ();

		foreach (GameInfo info in _games.Values) {
			if (!info.isGolden && !info.isIAP)
				tGames.Add(info);
		}

		return tGames;
	}

	public IList<GameInfo> getUnlockedGames ()
	{
		IList<GameInfo> tGames = new List<GameInfo> ();
		foreach (GameInfo info in _games.Values) {
			// With ConstantsDebug.debugEnabled every game counts as unlocked, which also changes
			// numberOfUnlockedGames and the fallback pool in unlockRandomGame.
			if (info.unlocked != 0 || ConstantsDebug.debugEnabled)
				tGames.Add (info);
		}

		return tGames;
	}

	public IList<GameInfo> getPooledGames ()
	{
		IList<GameInfo> tGames = new List<GameInfo> ();
		foreach (GameInfo info in _games.Values) {

			if (info.isPooled)
				tGames.Add (info);
		}

		return tGames;
	}

	/// <summary>
	/// The new and old lists split the pooled games by wasPlayed, so together they cover exactly
	/// the getPooledGames set.
	/// </summary>
	public IList<GameInfo> getPooledGamesNew ()
	{
		IList<GameInfo> tGames = new List<GameInfo> ();
		foreach (GameInfo info in _games.Values) {
			if (info.isPooled && !info.wasPlayed)
				tGames.Add (info);
		}
		
		return tGames;
	}
	
	public IList<GameInfo> getPooledGamesOld ()
	{
		IList<GameInfo> tGames = new List<GameInfo> ();
		foreach (GameInfo info in _games.Values) {
			if (info.isPooled && info.wasPlayed)
				tGames.Add (info);
		}
		
		return tGames;
	}

	public IList<AllstarInfo> getUnlockedAllStars ()
	{
		IList<AllstarInfo> tAllStars = new List<AllstarInfo> ();
		foreach (AllstarInfo info in _allstars.Values) {
			if (info.unlocked > 0)
				tAllStars.Add (info);
		}
		
		return tAllStars;
	}
	
	public IList<AllstarInfo> getLockedAllStars ()
	{
		IList<AllstarInfo> tAllStars = new List<AllstarInfo> ();
		foreach (AllstarInfo info in _allstars.Values) {
			if (info.unlocked == 0)
				tAllStars.Add (info);
		}
		
		return tAllStars;
	}

	public IList<GameInfo> getLockedGames ()
	{
		IList<GameInfo> tGames = new List<GameInfo> ();
		foreach (GameInfo info in _games.Values) {
			// Games flagged special are left out of the locked list, while getLockedNonIAPGames
			// applies no such filter.
			if (info.unlocked == 0 && !info.special)
				tGames.Add (info);
		}
		return tGames;
	}

	public IList<GameInfo> getLockedNonIAPGames ()
	{
		IList<GameInfo> tGames = new List<GameInfo> ();
		foreach (GameInfo info in _games.Values) {
			if (info.unlocked == 0 && !info.isIAP)
				tGames.Add (info);
		}
		
		return tGames;
	}

	public CardInfo unlockRandomAward ()
	{
		CardInfo info = null;
		// An all-star is awarded only when gameData's flag is set and some all-star is still
		// locked; otherwise the award falls back to a game.
		if (SaveManager.instance.saveData.gameData.areAllStarsUnlocked) {
			
			if (getLockedAllStars ().Count > 0) {

				Debug.Log ("ALLSTAR CARD");
				info = unlockRandomAllStar ();

			} else {

				info = unlockRandomGame ();

			}

		} else {

			info = unlockRandomGame ();

		}

		return info;
	}

	/// <summary>
	/// Unlock a game from the lock games pool at random
	/// </summary>
	/// <returns>The unlocked game's GameInfo data</returns>
	private GameInfo unlockRandomGame ()
	{
		// get all of the locked games
		IList<GameInfo> pool = null;

		// if there are any locked games
		if (numberOfLockedGames > 0)
			pool = getLockedGames ();
		else
			pool = getUnlockedGames();

		int rand = 0;
		string story3 = string.Empty;
		GameInfo info = null;
		
		// if story 2 or 3 is not complete
		if (SaveManager.instance.saveData.storyData.storyState.Equals (StoryState.Story2) || 
		    SaveManager.instance.saveData.storyData.storyState.Equals (StoryState.Story3A) ||
		    SaveManager.instance.saveData.storyData.storyState.Equals (StoryState.Story3B) ||
		    SaveManager.instance.saveData.storyData.storyState.Equals (StoryState.Story3C)) {

			// During Story2 and Story3A–C the pool is ignored and the next fixed entry of
			// _story3Cards is looked up in _games. For example, with _story3UnlockNum at 2 the
			// third listed card is awarded and the index moves to 3.
			story3 = _story3Cards[_story3UnlockNum];
			info = _games[story3];
			_story3UnlockNum ++;

			unlockGames (info);
			_numberOfAwardedCards++;

			return info;
			
			// EPISODE 5: PROGESSIVE PRICE DRESSING!
		} else if (SaveManager.instance.saveData.storyData.storyState.Equals (StoryState.Story5) && numberOfNonGoldenGames > 0) {
			// In Story5, while any non-golden, non-IAP game remains, a random one is made golden
			// through unlockGoldenGames, which neither pools the game nor sends a notification.
			pool = getNonGoldenGames ();
			rand = WMUtils.getRandom (0, pool.Count - 1);
			info = pool [rand];

			unlockGoldenGames (pool [rand]);
			_numberOfAwardedCards++;
			
			return info;
		} else {

			// Otherwise the pick comes from the earlier pool: locked games while any remain, and
			// after that an already unlocked game, which gains another copy.
			rand = WMUtils.getRandom (0, pool.Count - 1);
			info = pool [rand];

		}

		unlockGames (info);
		_numberOfAwardedCards++;

		return info;
	}

	/// <summary>
	/// Unlock an allstar from the locked allstars pool at random
	/// </summary>
	/// <returns>The unlocked allstar's AllstarInfo data</returns>
	private AllstarInfo unlockRandomAllStar ()
	{

		// The last entry of the locked list is taken, so the choice follows the dictionary's
		// enumeration order rather than chance.
		IList<AllstarInfo> pool = getLockedAllStars ();

		// this will return the 'fire allstar, afraid of the dark' as it is the first allstar unlocked
		AllstarInfo info = pool [pool.Count - 1];

		// The all-star is not pooled and no notification is sent; only its unlocked value and the
		// awarded counter change.
		info.unlocked++;
		_numberOfAwardedCards++;

		return info;
	}

	public void unlockAllStarCards (params string[] pInfos)
	{
		foreach(string title in pInfos)
		{
			// An unknown title throws inside getAllstarByTitle, and titles handled before it keep
			// their increment.
			AllstarInfo info = (AllstarInfo) getAllstarByTitle(title);
			info.unlocked++;
		}
	}

	/// <summary>
	/// Unlock the games by their classnames
	/// </summary>
	/// <param name="pClassNames">The class names to unlock, should be found in the database</param>
	/// <returns>GameInfo array of unlocked games</returns>
	public GameInfo[] unlockGames(params string[] pClassNames)
	{
		GameInfo[] infos = new GameInfo[pClassNames.Length];
		GameInfo game = null;
		for (int i = 0; i < pClassNames.Length; i++)
		{
			// An unknown class name throws here, and names earlier in the list stay unlocked.
			game = getGameInfo(pClassNames[i]);
			// unlocked works as a copy count: each call adds one, and only the step from 0 to 1
			// counts as newly unlocked, so a game going from 2 to 3 adds nothing there.
			game.unlocked++;
			game.isPooled = true;

			if (game.unlocked == 1)
				_numberOfNewlyUnlockedCards++;

			infos[i] = game;
		}

		// Exactly one name triggers the single-game notification; any other length, including an
		// empty call, triggers the plural one.
		if(pClassNames.Length == 1)
			SaveManager.instance.saveData.gameData.doNewGameNotification ();
		else
			SaveManager.instance.saveData.gameData.doNewGamesNotification ();

		return infos;
	}

	/// <summary>
	/// Unlock the specified GameInfo infos
	/// </summary>
	/// <param name="pInfos">The GameInfos to unlock</param>
	/// <returns>The GameInfos unlocked</returns>
	public GameInfo[] unlockGames(params GameInfo[] pInfos)
	{
		// Does the same as the class-name overload but takes the objects directly, so there is no
		// lookup to throw, and it returns the array it was given.
		foreach(GameInfo info in pInfos)
		{
			info.unlocked++;
			info.isPooled = true;

			if (info.unlocked == 1)
				_numberOfNewlyUnlockedCards++;
		}

		if(pInfos.Length == 1)
			SaveManager.instance.saveData.gameData.doNewGameNotification ();
		else
			SaveManager.instance.saveData.gameData.doNewGamesNotification ();

		return pInfos;
	}

	/// <summary>
	/// Marks each game golden and adds a copy but, unlike the class-name overload below, leaves
	/// isPooled untouched; neither overload sends a notification.
	/// </summary>
	public GameInfo[] unlockGoldenGames(params GameInfo[] pInfos)
	{
		foreach(GameInfo info in pInfos)
		{
			info.unlocked++;
			info.isGolden = true;

			if (info.unlocked == 1)
				_numberOfNewlyUnlockedCards++;
		}
		
		return pInfos;
	}

	/// <summary>
	/// Unlock the golden games.
	/// </summary>
	/// <returns>The GameInfo's that were unlocked</returns>
	/// <param name="pClassNames">The class names of the games to unlock.</param>
	public GameInfo[] unlockGoldenGames(params string[] pClassNames)
	{
		GameInfo[] infos = new GameInfo[pClassNames.Length];
		GameInfo game = null;
		for (int i = 0; i < pClassNames.Length; i++)
		{
			game = getGameInfo(pClassNames[i]);
			game.unlocked++;
			game.isGolden = true;
			game.isPooled = true;

			if (game.unlocked == 1)
				_numberOfNewlyUnlockedCards++;

			infos[i] = game;
		}

		return infos;
	}

	/// <summary>
	/// Adds the games to the playable games
	/// </summary>
	/// <param name="pClassNames">The class names to add to the playlist</param>
	public void poolGames(params string[] pClassNames)
	{
		// Pooling alone leaves unlocked unchanged, so a pooled game can still be reported as
		// locked.
		GameInfo info = null;
		foreach (string className in pClassNames)
		{
			info = getGameInfo(className);
			info.isPooled = true;
		}
	}
	
	public void poolGames(params GameInfo[] pInfos)
	{
		foreach (GameInfo info in pInfos)
			info.isPooled = true;
	}

	public IList<GameInfo> getAllGames() {
		return _games.Values.ToList ();
	}

	public Game getGame(GameInfo pInfo)
	{
		return pInfo.Create();
	}

	public GameInfo getGameInfo(int pId)
	{
		// Searches linearly on the id field, whereas the string overload is a direct dictionary
		// lookup by class name.
		foreach (GameInfo info in _games.Values) {
			int infoId = info.id;
			if (infoId.Equals(pId)) {
				return info;
			}
		}
		// Both single-game overloads throw, rather than return null, when nothing matches.
		throw new Exception ("game '" + pId + "' was not found");
	}


	public GameInfo getGameInfo(string pClassName)
	{
		if (!_games.ContainsKey(pClassName))
			throw new Exception("game '" + pClassName +"' was not found");
		
		return _games[pClassName];
	}
	
	public GameInfo[] getGameInfo(string[] pClassNames)
	{
		GameInfo[] infos = new GameInfo[pClassNames.Length];
		for(int i = 0; i < infos.Length; i++)
		{
			infos[i] = getGameInfo(pClassNames[i]);
		}
		return infos;
	}
	
	public PlaylistInfo getAllstarByTitle(string pTitle)
	{
		foreach (AllstarInfo info in _allstars.Values) {
			// Logs each title it checks, so a miss logs every entry before it throws.
			Debug.Log(info.title);
			if (info.title.Equals(pTitle)) {
				return info;
			}
		}
		throw new Exception("All Star card: '" + pTitle + "' was not found");
	}
	
	
	public IList<AllstarInfo> getAllStars()
	{
		Debug.Log("Loading "+_allstars.Count+" all stars.");
		return _allstars.Values.ToList ();
	}
	
	public IList<PlaylistInfo> getPlaylists()
	{
		Debug.Log("Loading "+_playlists.Count+" playlists.");
		return _playlists.Values.ToList ();
	}
	
	public bool setPlaylistScore(PlaylistInfo pInfo, int pScore)
	{
		// The score must be strictly greater: matching the current high score returns false and
		// leaves the score as it is.
		if (pScore > pInfo.highscore) {
			pInfo.highscore = pScore;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Updates a playlist with new game classnames
	/// </summary>
	/// <param name="pTitle">The playlist to find by its title</param>
	/// <param name="pGameClassNames">The class names to overwrite the playlist with (overwrites only unlocked games)</param>
	public void updatePlaylist(string pTitle, string[] pGameClassNames)
	{
		// Only the first playlist with that title is updated; an unknown title returns with no
		// effect.
		foreach (PlaylistInfo info in _playlists.Values) 
		{
			if(info.title.Equals(pTitle))
			{
				info.update(pGameClassNames);
				return;
			}
		}

	}

	/// <summary>
	/// Reset playlist information
	/// </summary>
	/// <param name="pi"> Playlist info object </param>
	public void resetPlaylist(PlaylistInfo pi) {
		pi.reset ();
	}

	public IList<CardPackInfo> getCardPacks()
	{
		return _cardpacks.Values.ToList ();
	}
	
	/// <summary>
	/// Returns null when no pack matches, while the id overload indexes _cardpacks by the id's text
	/// and needs that key to exist.
	/// </summary>
	public CardPackInfo getCardPack(string pIAPString)
	{
		foreach (CardPackInfo info in _cardpacks.Values) {
			if (info.iapString.Equals(pIAPString)) {
				return info;
			}
		}
		return null;
	}
	
	public CardPackInfo getCardPack(int pId)
	{
		return _cardpacks[pId.ToString()];
	}
	
	public void unlockCardPack(string pIAPString)
	{
		// Each game in the pack gains one copy, but isPooled and the newly-unlocked counter are
		// left alone; the pack's own value is set to 1, not incremented.
		foreach (CardPackInfo info in _cardpacks.Values) {
			if (info.iapString.Equals(pIAPString)) {
				// Only the first pack with a matching IAP string is unlocked, and no match does
				// nothing; an unknown class name in the pack throws part-way through.
				foreach (string classname in info.gameClassNames) {
					getGameInfo(classname).unlocked++;
				}
				info.unlocked = 1;
				return;
			}
		}
	}
	
	public IList<string> getUnlockedCardPacks()
	{
		IList<string> packs = new List<string> ();
		foreach (CardPackInfo info in _cardpacks.Values) {
			// Collects the icon strings of unlocked packs, not their IAP strings or ids.
			if (info.unlocked != 0)
				packs.Add (info.icon);
		}
		
		return packs;
	}
	
	public string getPackIAP (int pId)
	{
		return _cardpacks[pId.ToString()].iapString;
	}

	public bool areAllNonIAPGamesUnlocked() {
		// Compares two stored counters instead of scanning the games, so it is only as current as
		// the value last given to numberOfUnlockedNonIAPGames.
		return (_numberOfUnlockedNonIAPGames == _numberOfNonIAPGames);
	}

	public void importXMLs() {
		var tGameData = CardDatabaseXMLImporter.importGameXML ();
		var tAllstarData = CardDatabaseXMLImporter.importAllstarXML ();
		var tPlaylistData = CardDatabaseXMLImporter.importPlaylistXML ();
		var tCardpackData = CardDatabaseXMLImporter.importCardpackXML ();
		// Each compare step takes the dictionary by ref, so it can replace the field itself as
		// well as change entries in it.
		CardDatabaseXMLImporter.compareDataGames (tGameData, ref _games);
		CardDatabaseXMLImporter.compareDataAllstars (tAllstarData, ref _allstars);
		CardDatabaseXMLImporter.compareDataPlaylists (tPlaylistData, ref _playlists);
		CardDatabaseXMLImporter.compareDataCardpacks (tCardpackData, ref _cardpacks);

		// The totals are added to the current counter values, so they match the catalogue only
		// when both counters start at zero.
		foreach (GameInfo tGameInfo in _games.Values) {
			if (tGameInfo.isIAP) {
				_numberOfIAPGames++;
			} else {
				_numberOfNonIAPGames++;
			}
		}
	}
}

/*
 * Keeps the player's saved progress: the daily bonus cycle, high scores, one session per play
 * mode, visit and play counters, feature unlocks, mute flags and a queue of main-menu
 * notifications. logPlay counts plays against the story state read from the global save.
 * checkForUnlocks turns that state and those counts into unlocks, and each unlock queues
 * notifications and logs an event. getNotifications hands the queue over and empties it. For the
 * daily bonus, checkDaily refreshes availability and tier, useDaily claims it, and reset lets the
 * bonus outlive one reset in Wumbozi mode before clearing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameData
{
    /// <summary>
    /// Time of the last daily claim, compared with DateTime.Now in checkDaily and set by useDaily.
    /// </summary>
    private DateTime _lastUsedDaily;
    /// <summary>
    /// Raw availability flag; the public canUseDaily also requires the daily feature to be unlocked
    /// or debug to be on.
    /// </summary>
    private bool _canUseDaily;
    /// <summary>
    /// Toggled by _resetDaily so a claimed bonus survives the first reset after a claim and is
    /// cleared on the second.
    /// </summary>
    private bool _didUseDaily;
    /// <summary>
    /// Within this class it is only ever cleared, by checkDaily, when a new claim becomes
    /// available.
    /// </summary>
    public bool didSeeDaily;
    private float _dailyBonus;
    /// <summary>
    /// Tier that climbs None, Bronze, Silver, Gold with each claim; checkDaily drops it back to
    /// None after a gap of 47.5 hours or more.
    /// </summary>
    private DailyState _dailyState;
    private string _dailyAsset;
    private bool _firstTimePlay;
    private int _timesOpened;
    private List<HighScore> _highScores;

    /// <summary>
    /// Pending main-menu messages, appended by addNotification and drained by getNotifications.
    /// </summary>
    private List<NotificationData> _mainMenuNotifications;

    /// <summary>
    /// One session per play mode; the session property picks among them by _gameState.
    /// </summary>
    private SessionData _wumboziSession;
    private SessionData _playlistSession;
    private SessionData _allstarSession;
    private SessionData _debugSession;
    private GameState _gameState;

    private int _timesCollectionVisited;
    private int _timesPlaylistsVisited;
    private int _timesAllstarsVisited;
    private int _sessionsPlayed;

    /// <summary>
    /// Story3A, Story3B and Story3C all share _timesPlayedInStory3.
    /// </summary>
    private int _timesPlayedInStory1;
    private int _timesPlayedInStory2;
    private int _timesPlayedInStory3;
    private int _timesPlayedInStory4;
    private int _timesPlayedInStory5;

    /// <summary>
    /// The public getters return true while debug is on, and the unlock methods test those getters.
    /// In debug mode the unlock methods therefore return early and never set these flags or queue
    /// their notifications.
    /// </summary>
    private bool _isCollectionUnlocked;
    private bool _arePlaylistsUnlocked;
    private bool _areAllStarsUnlocked;
    private bool _isDailyUnlocked;

    private bool _isMusicMuted;
    private bool _isSfxMuted;

    public GameData()
    {
        // A DateTime built from MinValue's ticks equals MinValue. The first checkDaily therefore
        // sees a gap of millions of hours, marks the claim available and sets the tier to None.
        _lastUsedDaily = new DateTime(DateTime.MinValue.Ticks);
        _canUseDaily = true;
        _dailyAsset = "Dailycoin1_";

        _firstTimePlay = true;

        _mainMenuNotifications = new List<NotificationData>();

        // Seeds the table with three default entries, all stamped with the construction time.
        if (_highScores == null)
        {
            _highScores =
                new List<HighScore> {
                    new HighScore("SPB", 2500, 12, DateTime.Now),
                    new HighScore("PAT", 2000, 6, DateTime.Now),
                    new HighScore("SQW", 1500, 1, DateTime.Now)
                };
        }

        if (_wumboziSession == null)
            _wumboziSession = new SessionData();

        if (_playlistSession == null)
            _playlistSession = new SessionData();

        if (_allstarSession == null)
            _allstarSession = new SessionData();

        if (_debugSession == null)
            _debugSession = new SessionData();
    }

    public bool canUseDaily
    {
        get
        {
            // While daily is locked and debug is off, this returns false no matter what the cached
            // flag holds.
            if (!isDailyUnlocked && !ConstantsDebug.debugEnabled)
                return false;
            else
                return _canUseDaily;
        }
    }

    public float dailyBonus { get { return _dailyBonus; } }

    public DailyState dailyState { get { return _dailyState; } }

    public string dailyAsset { get { return _dailyAsset; } }

    public bool firstTimePlay { get { return _firstTimePlay; } }

    public int timesOpened { get { return _timesOpened; } }

    public List<HighScore> highScores { get { return _highScores; } }

    public SessionData session
    {
        get
        {
            switch (_gameState)
            {
                // Default is grouped with Debug, so any _gameState value not listed here gets the
                // debug session.
                default:
                case GameState.Debug:
                    return _debugSession;

                case GameState.Wumbozi:
                    return _wumboziSession;

                case GameState.Playlist:
                    return _playlistSession;

                case GameState.Allstar:
                    return _allstarSession;
            }
        }
    }

    public bool isGameStateWumbozi() { return _gameState.Equals(GameState.Wumbozi); }
    public bool isGameStatePlaylist() { return _gameState.Equals(GameState.Playlist); }
    public bool isGameStateAllstar() { return _gameState.Equals(GameState.Allstar); }
    public bool isGameStateDebug() { return _gameState.Equals(GameState.Debug); }

    public void doGameStateWumbozi() { _gameState = GameState.Wumbozi; }
    public void doGameStatePlaylist() { _gameState = GameState.Playlist; }
    public void doGameStateAllstar() { _gameState = GameState.Allstar; }
    public void doGameStateDebug() { _gameState = GameState.Debug; }

    public GameState gameState { get { return _gameState; } }

    public int timesCollectionVisited { get { return _timesCollectionVisited; } }
    public int timesPlaylistsVisited { get { return _timesPlaylistsVisited; } }
    public int timesAllstarsVisited { get { return _timesAllstarsVisited; } }
    public int sessionsPlayed { get { return _sessionsPlayed; } }

    public void visitCollection() { _timesCollectionVisited++; }
    public void visitPlaylists() { _timesPlaylistsVisited++; }
    public void visitAllstars() { _timesAllstarsVisited++; }
    public void trackSessionPlay() { _sessionsPlayed++; }

    public int timesPlayedInStory5 { get { return _timesPlayedInStory5; } }

    public void logOpen()
    {
        _timesOpened++;
    }

    public void logPlay()
    {
        if (_firstTimePlay) _firstTimePlay = false;

        // Reads the current story state from the global save, so SaveManager.instance must already
        // be loaded. States without a case count nothing.
        switch (SaveManager.instance.saveData.storyData.storyState)
        {
            case StoryState.Story1:
                _timesPlayedInStory1++;
                break;

            case StoryState.Story2:
                _timesPlayedInStory2++;
                break;

            // The three Story3 branches add to one counter. For example, 2 plays in Story3A and 1
            // in Story3B give 3, which meets the threshold checkForUnlocks uses for unlockDaily.
            case StoryState.Story3A:
                _timesPlayedInStory3++;
                break;
            case StoryState.Story3B:
                _timesPlayedInStory3++;
                break;
            case StoryState.Story3C:
                _timesPlayedInStory3++;
                break;

            case StoryState.Story4:
                _timesPlayedInStory4++;
                break;

            case StoryState.Story5:
                _timesPlayedInStory5++;
                break;
        }
    }

    public void clearPlays()
    {
        // Zeroes only the counter for the current story state; the Story3B and Story3C cases leave
        // the shared Story3 counter unchanged.
        switch (SaveManager.instance.saveData.storyData.storyState)
        {
            case StoryState.Story1:
                _timesPlayedInStory1 = 0;
                break;

            case StoryState.Story2:
                _timesPlayedInStory2 = 0;
                break;

            case StoryState.Story3A:
                _timesPlayedInStory3 = 0;
                break;

            case StoryState.Story3B:
                break;

            case StoryState.Story3C:
                break;

            case StoryState.Story4:
                _timesPlayedInStory4 = 0;
                break;

            case StoryState.Story5:
                _timesPlayedInStory5 = 0;
                break;
        }
    }

    public bool isMusicMuted { get { return _isMusicMuted; } set { _isMusicMuted = value; } }
    public bool isSfxMuted { get { return _isSfxMuted; } set { _isSfxMuted = value; } }

    public bool isCollectionUnlocked { get { return ConstantsDebug.debugEnabled ? true : _isCollectionUnlocked; } }
    public bool arePlaylistsUnlocked { get { return ConstantsDebug.debugEnabled ? true : _arePlaylistsUnlocked; } }
    public bool areAllStarsUnlocked { get { return ConstantsDebug.debugEnabled ? true : _areAllStarsUnlocked; } }
    public bool isDailyUnlocked { get { return ConstantsDebug.debugEnabled ? true : _isDailyUnlocked; } }

    public void checkDaily()
    {
        // Hours since the last claim; for example, a claim 30 hours ago gives 30.0.
        TimeSpan span = DateTime.Now - _lastUsedDaily;
        double dailyHours = span.TotalHours;

        Debug.Log("Daily hours: " + dailyHours);

        // Under 23.5 hours, the claim is blocked and the tier and asset stay untouched.
        if (dailyHours < 23.5)
        {
            _canUseDaily = false;
            return;
        }
        else if (dailyHours >= 23.5)
        {
            _canUseDaily = true;
            didSeeDaily = false;
        }

        // A gap of 47.5 hours or more counts as a missed day and drops the tier back to None. For
        // example, 50 hours resets a Silver tier, while 30 hours keeps it.
        if (dailyHours >= 47.5 || dailyHours < 0)
        {
            _dailyState = DailyState.None;
        }

        // Gold has no case here, so at Gold the asset prefix keeps its previous value.
        switch (dailyState)
        {
            case DailyState.None:
                _dailyAsset = "Dailycoin1_";
                break;

            case DailyState.Bronze:
                _dailyAsset = "Dailycoin2_";
                break;

            case DailyState.Silver:
                _dailyAsset = "Dailycoin3_";
                break;
        }
    }

    public void useDaily()
    {
        _canUseDaily = false;
        _didUseDaily = false;
        _lastUsedDaily = DateTime.Now;

        // Moves the tier up one step and picks the asset from the tier held before the step. Gold
        // has no case, so repeated claims at Gold stay at Gold.
        switch (dailyState)
        {
            case DailyState.None:
                _dailyState = DailyState.Bronze;
                _dailyAsset = "Dailycoin1_";
                break;

            case DailyState.Bronze:
                _dailyState = DailyState.Silver;
                _dailyAsset = "Dailycoin2_";
                break;

            case DailyState.Silver:
                _dailyState = DailyState.Gold;
                _dailyAsset = "Dailycoin3_";
                break;
        }

        // The bonus follows the tier after the step. For example, a claim from Silver moves to
        // Gold and gives 0.30, and later claims at Gold keep 0.30.
        switch (_dailyState)
        {
            case DailyState.None:
                _dailyBonus = 0.0f;
                break;

            case DailyState.Bronze:
                _dailyBonus = 0.10f;
                break;

            case DailyState.Silver:
                _dailyBonus = 0.20f;
                break;

            case DailyState.Gold:
                _dailyBonus = 0.30f;
                break;
        }
    }

    public void unlockCollection()
    {
        // Testing the getter makes repeat calls do nothing: the flag, the notification and the
        // event each happen once.
        if (!isCollectionUnlocked)
        {
            _isCollectionUnlocked = true;

            // The second argument is stored as the notification's width.
            addNotification(LanguageManager.instance.get("notification.unlockCollection"), 8.0f);

            DeltaDNAManager.instance.logFeatureUnlockedEvent("Collection Book", "menu");
        }
    }

    public void unlockPlayLists()
    {
        if (!arePlaylistsUnlocked)
        {
            _arePlaylistsUnlocked = true;

            addNotification(LanguageManager.instance.get("notification.unlockPlaylists"), 7.0f);

            DeltaDNAManager.instance.logFeatureUnlockedEvent("Playlists", "menu");
        }
    }

    /// <summary>
    /// Unlike the other unlocks, this queues no notification. If the tutorial is sitting at FTUE19,
    /// it advances the tutorial straight to Completed.
    /// </summary>
    public void unlockDaily()
    {
        if (!isDailyUnlocked)
        {
            _isDailyUnlocked = true;

            DeltaDNAManager.instance.logFeatureUnlockedEvent("Daily Bonus", "menu");

            var savedTutorialState = SaveManager.instance.saveData.tutorialData.tutorialState;
            if (savedTutorialState == TutorialState.FTUE19)
            {
                SaveManager.instance.saveData.tutorialData.advanceTutorialTo(TutorialState.Completed);
            }

        }
    }

    public void unlockAllStars()
    {
        if (!areAllStarsUnlocked)
        {
            _areAllStarsUnlocked = true;

            // The three messages are queued, and later returned, in this order.
            addNotification(LanguageManager.instance.get("notification.unlockAllstars1"), 7.0f);
            addNotification(LanguageManager.instance.get("notification.unlockAllstars2"), 7.0f);
            addNotification(LanguageManager.instance.get("notification.unlockAllstars3"), 7.0f);

            DeltaDNAManager.instance.logFeatureUnlockedEvent("Allstars", "menu");
        }
    }

    public void addNotification(string pText, float pWidth)
    {
        NotificationData data;

        data = new NotificationData();
        data.text = pText;
        data.width = pWidth;

        // Appends without checking for duplicates, so repeated calls queue repeated messages.
        _mainMenuNotifications.Add(data);
    }

    public NotificationData[] getNotifications()
    {
        // ToArray copies the list, so clearing it afterwards leaves the returned array intact. A
        // second call returns an empty array until something new is queued.
        var returnThis = _mainMenuNotifications.ToArray();

        clearNotifications();

        return returnThis;
    }

    public void clearNotifications()
    {
        _mainMenuNotifications.Clear();
    }

    public void doCardUnlockNotification()
    {
        var numCards = SaveManager.instance.saveData.cardDatabase.numberOfNewlyUnlockedCards;

        // While the collection is locked, the count is left in place, so the message waits for a
        // later call after the unlock.
        if (numCards > 0 && isCollectionUnlocked)
        {
            // A count of 1 uses the singular key; larger counts use the plural key, which takes
            // the count as an argument.
            if (numCards == 1)
            {
                SaveManager.instance.saveData.gameData.addNotification(LanguageManager.instance.get("notification.cardsAdded.1"), 6.5f);
            }
            else
            {
                SaveManager.instance.saveData.gameData.addNotification(LanguageManager.instance.get("notification.cardsAdded", numCards), 6.5f);
            }

            // Zeroing the count after queuing stops the same cards from being announced twice.
            SaveManager.instance.saveData.cardDatabase.numberOfNewlyUnlockedCards = 0;
        }
    }

    /// <summary>
    /// Calling this repeatedly is harmless because each unlock method returns early once its
    /// feature is unlocked.
    /// </summary>
    public void checkForUnlocks()
    {
        switch (SaveManager.instance.saveData.storyData.storyState)
        {
            case StoryState.Story1:
                break;

            // Story3A unlocks the collection and playlists at once. The daily unlock in any Story3
            // state waits for 3 shared Story3 plays.
            case StoryState.Story3A:
                unlockCollection();
                unlockPlayLists();

                if (_timesPlayedInStory3 >= 3)
                {
                    unlockDaily();
                }

                break;

            case StoryState.Story3B:
                if (_timesPlayedInStory3 >= 3)
                {
                    unlockDaily();
                }

                break;

            case StoryState.Story3C:
                if (_timesPlayedInStory3 >= 3)
                {
                    unlockDaily();
                }

                break;

            // Story2 and Story4 have no case, so they unlock nothing.
            case StoryState.Story5:
                unlockAllStars();
                break;
        }
    }

    public void reset()
    {
        // Resets whichever session the current game state selects; only Wumbozi mode also ages the
        // daily bonus.
        session.reset();

        if (isGameStateWumbozi())
        {
            _resetDaily();
        }
    }

    /// <summary>
    /// With a bonus active, the first call marks it used and the second clears it. For example,
    /// after a 0.10 claim the first Wumbozi reset keeps 0.10, and the next one sets it to 0.
    /// </summary>
    void _resetDaily()
    {
        if (_dailyBonus > 0.0f)
        {
            if (_didUseDaily)
            {
                _dailyBonus = 0.0f;
                _didUseDaily = false;
            }
            else
            {
                _didUseDaily = true;
            }
        }
    }

    public void doNewGamesNotification()
    {
        addNotification(LanguageManager.instance.get("notification.newGame"), 6.0f);
    }

    public void doNewGameNotification()
    {
        // Story5 queues nothing; every other story state queues the same single new-game message.
        switch (SaveManager.instance.saveData.storyData.storyState)
        {
            case StoryState.Story3A:
            case StoryState.Story3B:
            case StoryState.Story3C:
            case StoryState.Story4:
                addNotification(LanguageManager.instance.get("notification.newGame.1"), 6.0f);
                break;

            case StoryState.Story5:
                break;

            default:
                addNotification(LanguageManager.instance.get("notification.newGame.1"), 6.0f);
                break;
        }
    }
}

/*
 * Drives the story as a small state machine with two fields: the current state and a target state.
 * checkStory chooses a target from the story state, the session score, unlocked games, sessions
 * played and the failure flag, but only while no change is pending. doStory then applies the
 * target through setStoryState, which clears plays and runs each state's unlocks. Changes are
 * split this way because checkStory only records the next state, and nothing takes effect until
 * doStory is called. _forceToStory jumps to any state by replaying the earlier transitions in
 * order, so that their unlock side effects still run.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable]
public class StoryData
{
    private bool _forceWumboziAward;
    private int _gameStreak;
    private StoryState _storyState;
    private bool _failed;
    private bool _alreadyPlayed3B;
    /// <summary>
    /// The target starts at Story1 while the state starts at None, so a new instance already has a
    /// change pending, and the first doStory moves it to Story1.
    /// </summary>
    private StoryState _targetStoryState = StoryState.Story1;

    public StoryData()
    {
    }

    public StoryState storyState
    {
        get
        {
            return this._storyState;
        }
    }

    public int gameStreak
    {
        get
        {
            return this._gameStreak;
        }
        set
        {
            this._gameStreak = value;
            // Setting the streak to 0 while in Story4 clears the won flag on five named games.
            // After that a new run has to win all of them again.
            if(this._gameStreak == 0 && this.storyState.Equals(StoryState.Story4))
            {
                SaveManager.instance.saveData.cardDatabase.getGameInfo("ScareChild").wasWon = false;
                SaveManager.instance.saveData.cardDatabase.getGameInfo("GetTickler").wasWon = false;
                SaveManager.instance.saveData.cardDatabase.getGameInfo("RockBand").wasWon = false;
                SaveManager.instance.saveData.cardDatabase.getGameInfo("DefeatJShrimp").wasWon = false;
                SaveManager.instance.saveData.cardDatabase.getGameInfo("CompleteAmulet").wasWon = false;
            }
        }
    }

    public StoryState targetStoryState
    {
        get
        {
            return this._targetStoryState;
        }
    }

    public bool forceWumboziAward
    {
        get
        {
            return this._forceWumboziAward;
        }
        set
        {
            this._forceWumboziAward = value;
        }
    }

    public bool failed
    {
        get
        {
            return this._failed;
        }
        set
        {
            this._failed = value;
        }
    }

    /// <summary>
    /// Returns true only when a pending change was applied. In that case the unlock notification
    /// and the unlock check have already run.
    /// </summary>
    public bool doStory()
    {
        return this._progressStory();
    }

    /// <summary>
    /// A change is pending whenever the current state and the target differ. checkStory does
    /// nothing new until doStory settles that change.
    /// </summary>
    public bool isStoryReady()
    {
        return !this._storyState.Equals(this._targetStoryState);
    }

    /// <summary>
    /// Chooses the next target but does not apply it. The failure flag is cleared at the end even
    /// when no target was evaluated, so a failure counts only for the checkStory call that directly
    /// follows it.
    /// </summary>
    public void checkStory()
    {
        // Targets are chosen only in the Wumbozi game state and only when no change is already
        // pending. Otherwise checkStory only clears the failure flag.
        if(!this.isStoryReady() && SaveManager.instance.saveData.gameData.isGameStateWumbozi())
        {
            int nonIapGamesUnlocked = SaveManager.instance.saveData.cardDatabase.numberOfUnlockedNonIAPGames;
            int totalScore = SaveManager.instance.saveData.gameData.session.scoreTotal;
            switch(this._storyState)
            {
                case StoryState.None:
                    this._targetStoryState = StoryState.Story1;
                    break;
                case StoryState.Story1:
                    // Both score thresholds are compared with the session's running scoreTotal.
                    // For example, a total of 299 keeps Story1, and a total of 300 sets Story2 as
                    // the target.
                    if(totalScore >= 300)
                    {
                        this._targetStoryState = StoryState.Story2;
                    }
                    break;
                case StoryState.Story2:
                    if(totalScore >= 500)
                    {
                        this._targetStoryState = StoryState.Story3A;
                    }
                    break;
                case StoryState.Story3A:
                    // Story3B is offered at most once: _alreadyPlayed3B is set here and never
                    // cleared in this class. After that, a failure falls through to the later
                    // checks.
                    if(this.failed && !this._alreadyPlayed3B)
                    {
                        this._targetStoryState = StoryState.Story3B;
                        this._alreadyPlayed3B = true;
                    }
                    else if(SaveManager.instance.saveData.gameData.sessionsPlayed == 10)
                    {
                        // This test uses equality, so Story3C is chosen only when sessionsPlayed
                        // is exactly 10 at the moment of the check. Counts of 9 or 11 skip it.
                        this._targetStoryState = StoryState.Story3C;
                    }
                    else if(nonIapGamesUnlocked >= 30)
                    {
                        this._targetStoryState = StoryState.Story4;
                    }
                    
                    break;
                case StoryState.Story3B:
                    if(SaveManager.instance.saveData.gameData.sessionsPlayed == 10)
                    {
                        this._targetStoryState = StoryState.Story3C;
                    }
                    else if(nonIapGamesUnlocked >= 30)
                    {
                        this._targetStoryState = StoryState.Story4;
                    }
                    break;
                case StoryState.Story3C:
                    if(this.failed && !this._alreadyPlayed3B)
                    {
                        this._targetStoryState = StoryState.Story3B;
                        this._alreadyPlayed3B = true;
                    }
                    else if(nonIapGamesUnlocked >= 30)
                    {
                        this._targetStoryState = StoryState.Story4;
                    }
                    break;
                case StoryState.Story4:
                    // Story5 becomes the target when the game streak equals the number of games in
                    // the wumbozi allstar card. checkForForcedStoryPhase uses the same test.
                    int wumboziLength = SaveManager.instance.saveData.cardDatabase.getAllstarByTitle("allstar.wumbozi").gameClassNames.Length;
                    if(this._gameStreak == wumboziLength)
                    {
                        this._targetStoryState = StoryState.Story5;
                    }
                    break;
            }
        }
        this.failed = false;
    }

    private bool _progressStory()
    {
        if(this.isStoryReady())
        {
            this.setStoryState(this._targetStoryState);
            
            // Runs after the new state is set, so the notification and the unlock check both see
            // the new state and the unlocks that setStoryState has just made.
            SaveManager.instance.saveData.gameData.doCardUnlockNotification();
            SaveManager.instance.saveData.gameData.checkForUnlocks();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only Story4 has an effect: it adds a localized notification with 7f as its second argument.
    /// Every other state does nothing.
    /// </summary>
    public void checkStoryGoal()
    {
        switch(this._storyState)
        {
            case StoryState.None:
                break;
            case StoryState.Story1:
                break;
            case StoryState.Story2:
                break;
            case StoryState.Story3A:
            case StoryState.Story3B:
            case StoryState.Story3C:
                break;
            case StoryState.Story4:
                SaveManager.instance.saveData.gameData.addNotification(LanguageManager.instance.get("notification.Story4", null), 7f);
                break;
        }
    }

    /// <summary>
    /// Assigning the state a value it already has does nothing, so the play clearing and unlocks
    /// run only on a real change. The target is left alone. Callers that use this method directly,
    /// such as _forceToStory, set the target themselves.
    /// </summary>
    public void setStoryState(StoryState pState)
    {
        if(this._storyState != pState)
        {
            this._storyState = pState;
            // Plays are cleared on every state change, whatever the new state is.
            SaveManager.instance.saveData.gameData.clearPlays();
            switch(this._storyState)
            {
                case StoryState.Story1:
                    SaveManager.instance.saveData.cardDatabase.unlockGames(new string[] { "WakeSquidward", "DontFall", "FightSandy", "MakeAngel", "CollectJellyfish", "JumpHole", "BlowBubble", "ClimbInEar" });
                    break;
                case StoryState.Story4:
                    // Entering Story4 pools the wumbozi allstar's games. The Story5 streak test in
                    // checkStory and checkForForcedStoryPhase compares against that same list's
                    // length.
                    SaveManager.instance.saveData.cardDatabase.poolGames(SaveManager.instance.saveData.cardDatabase.getAllstarByTitle("allstar.wumbozi").gameClassNames);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Returns true only in Story4 when the game streak equals the wumbozi game count. Every other
    /// state gives false.
    /// </summary>
    public bool checkForForcedStoryPhase()
    {
        bool forceWum = false;
        int wumboziLength;
        switch (this._storyState)
        {
            case StoryState.Story4:
                
                wumboziLength = SaveManager.instance.saveData.cardDatabase.getAllstarByTitle("allstar.wumbozi").gameClassNames.Length;
                if(this._gameStreak == wumboziLength)
                {
                    forceWum = true;
                }
                else
                {
                    forceWum = false;
                }
                break;
            default:
                forceWum = false;
                break;
        }
        return forceWum;
    }

    public bool checkForSpecialAwardStoryPhase()
    {
        // Reads the state through the SaveManager singleton, not through this instance. It gives
        // true for Story1 or Story4.
        return ((SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story1)) || (SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story4)));
    }

    /// <summary>
    /// Scoring is skipped only while the forced Story4 phase is active and forceWumboziAward is
    /// still false.
    /// </summary>
    public bool checkIfSkipScoring()
    {
        if(!forceWumboziAward && checkForForcedStoryPhase())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets the state to the one before pState and the target to pState, so the next doStory makes
    /// the last step through _progressStory. For example, pState Story4 goes None to Story1 to
    /// Story2 to Story3A, runs the listed unlocks, and then leaves Story4 pending. Each step goes
    /// through setStoryState, so a call whose state matches the current one does nothing.
    /// </summary>
    public void _forceToStory(StoryState pState)
    {
        switch(pState)
        {
            case StoryState.Story1:
                // For Story1 the state is set back to None, so that Story1's own unlocks run when
                // doStory applies the pending target.
                this.setStoryState(StoryState.None);
                break;
            case StoryState.Story2:
                this.setStoryState(StoryState.Story1);
                SaveManager.instance.saveData.gameData.logPlay();
                break;
            case StoryState.Story3A:
            case StoryState.Story3B:
            case StoryState.Story3C:
                // Story3A, Story3B and Story3C all stop at Story2, with the requested variant left
                // pending.
                this.setStoryState(StoryState.Story1);
                this.setStoryState(StoryState.Story2);
                SaveManager.instance.saveData.gameData.unlockCollection();
                SaveManager.instance.saveData.gameData.unlockPlayLists();
                SaveManager.instance.saveData.gameData.logPlay();
                break;
            case StoryState.Story4:
                this.setStoryState(StoryState.Story1);
                this.setStoryState(StoryState.Story2);
                this.setStoryState(StoryState.Story3A);
                SaveManager.instance.saveData.gameData.unlockDaily();
                SaveManager.instance.saveData.gameData.unlockCollection();
                SaveManager.instance.saveData.gameData.unlockPlayLists();
                SaveManager.instance.saveData.gameData.logPlay();
                SaveManager.instance.saveData.cardDatabase.unlockGames(new string[]{"WakeSquidward", "DontFall", "FightSandy", "MakeAngel", "CollectJellyfish", "DontFall", "LaunchViking", "BlowBubble", "JumpHole", "BrushTeeth", "ClimbInEar", "StayOnRoad", "UseImagination", "PatsPantsDown", "MakeItSnow", "WipeGraffiti", "GrowHair", "FindPlankton", "EatIceCream", "ReelItIn", "RunFromWorm", "FeedGary", "FlipKrabbies", "DontTouchJelly", "FixEyeballs", "AimCheeseNew", "DoTheSponge", "DoScrub", "DunkHunk", "AddLove", "SlamSquidsFace", "ScareChild", "DefeatJShrimp", "GetTickler", "RockBand", "CompleteAmulet"});
                break;
            case StoryState.Story5:
                this.setStoryState(StoryState.Story1);
                this.setStoryState(StoryState.Story2);
                this.setStoryState(StoryState.Story3A);
                this.setStoryState(StoryState.Story4);
                SaveManager.instance.saveData.gameData.unlockDaily();
                SaveManager.instance.saveData.gameData.unlockCollection();
                SaveManager.instance.saveData.gameData.unlockPlayLists();
                SaveManager.instance.saveData.gameData.unlockAllStars();
                SaveManager.instance.saveData.gameData.logPlay();
                SaveManager.instance.saveData.cardDatabase.unlockGames(new string[]{"WakeSquidward", "DontFall", "FightSandy", "MakeAngel", "CollectJellyfish", "DontFall", "LaunchViking", "BlowBubble", "JumpHole", "BrushTeeth", "ClimbInEar", "StayOnRoad", "UseImagination", "PatsPantsDown", "MakeItSnow", "WipeGraffiti", "GrowHair", "FindPlankton", "EatIceCream", "ReelItIn", "RunFromWorm", "FeedGary", "FlipKrabbies", "DontTouchJelly", "FixEyeballs", "AimCheeseNew", "DoTheSponge", "DoScrub", "DunkHunk", "AddLove", "SlamSquidsFace", "ScareChild", "DefeatJShrimp", "GetTickler", "RockBand", "CompleteAmulet"});
                SaveManager.instance.saveData.cardDatabase.unlockAllStarCards(new string[]{"allstar.wumbozi"});
                break;
            case StoryState.UnlockEverything:
                this.setStoryState(StoryState.Story1);
                this.setStoryState(StoryState.Story2);
                this.setStoryState(StoryState.Story3A);
                this.setStoryState(StoryState.Story4);
                this.setStoryState(StoryState.Story5);
                SaveManager.instance.saveData.gameData.unlockDaily();
                SaveManager.instance.saveData.gameData.unlockCollection();
                SaveManager.instance.saveData.gameData.unlockPlayLists();
                SaveManager.instance.saveData.gameData.unlockAllStars();
                SaveManager.instance.saveData.gameData.logPlay();
                SaveManager.instance.saveData.cardDatabase.unlockGoldenGames(new string[]{"WakeSquidward", "DontFall", "FightSandy", "MakeAngel", "CollectJellyfish", "DontFall", "LaunchViking", "BlowBubble", "JumpHole", "BrushTeeth", "ClimbInEar", "StayOnRoad", "UseImagination", "PatsPantsDown", "MakeItSnow", "WipeGraffiti", "GrowHair", "FindPlankton", "EatIceCream", "ReelItIn", "RunFromWorm", "FeedGary", "FlipKrabbies", "DontTouchJelly", "FixEyeballs", "AimCheeseNew", "DoTheSponge", "DoScrub", "DunkHunk", "AddLove", "SlamSquidsFace", "ScareChild", "DefeatJShrimp", "GetTickler", "RockBand", "CompleteAmulet", "ActivateRing", "DontWakeSandy", "CleanIck", "MeetSandy", "TurnWorld", "DontOverpump", "DriveBoat", "StampPlates", "InflateBalloon", "DeployParachute", "PutPut", "HideMystery", "SprayGooGas", "PopBubbleWrap", "PutFixinsOn"});
                SaveManager.instance.saveData.cardDatabase.unlockAllStarCards(new string[]{"allstar.wumbozi", "allstar.krabs", "allstar.sandy", "allstar.squidward", "allstar.plankton"});
                break;
        }
        // UnlockEverything leaves the current state at Story5 and sets the target to match it, so
        // no change is pending afterwards.
        if(pState != StoryState.UnlockEverything)
        {
            this._targetStoryState = pState;
        }
        else
        {
            this._targetStoryState = this._storyState;
        }
    }
}

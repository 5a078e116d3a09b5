/*
 * Tracks one play session: lives, the progress meter, win and game streaks, difficulty, elapsed
 * time and a set of running scores. Callers set most values through plain properties, but the
 * scores are read-only outside and change only through setScore, resetGameScore and
 * resetAllScores. Each game is expected to be scored with setScore and then closed with
 * resetGameScore, so that the session score carries into the next game. reset starts a new
 * session, and the number of lives it grants depends on the global save state read through
 * SaveManager.instance.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable]
public class SessionData
{
    private float _meterScore;
    private int _meterNextLight;
    /// <summary>
    /// Starts at 3, the same count reset grants outside the one Story4 case.
    /// </summary>
    private int _lives = 3;
    private int _gameStreak;
    private int _winCount;
    private int _winStreak;
    /// <summary>
    /// The field name is spelled differently from its property, highestWinStreak, and reset and the
    /// getter use this spelling.
    /// </summary>
    private int _hightestWinStreak;
    private float _difficulty;
    private float _difficultyPhase;
    private float _streakMultiplier;
    private float _totalGameSeconds;
    private bool _lostLife;
    private int _scoreGame;
    private int _scoreDailyBonus;
    private int _scorePrevious;
    private int _scoreSession;
    private int _scoreTotal;
    private int _scoreStreakBonus;
    private int _scoreTotalStreakBonus;
    private int _scoreTotalDailyBonus;

    public SessionData()
    {
    }

    public float meterScore
    {
        get
        {
            return this._meterScore;
        }
        set
        {
            this._meterScore = value;
        }
    }

    public int meterNextLight
    {
        get
        {
            return this._meterNextLight;
        }
        set
        {
            this._meterNextLight = value;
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
        }
    }

    public int lives
    {
        get
        {
            return this._lives;
        }
        set
        {
            this._lives = value;
        }
    }

    public int winCount
    {
        get
        {
            return this._winCount;
        }
        set
        {
            this._winCount = value;
        }
    }

    public int winStreak
    {
        get
        {
            return this._winStreak;
        }
        set
        {
            this._winStreak = value;
        }
    }

    public int highestWinStreak
    {
        get
        {
            return this._hightestWinStreak;
        }
        set
        {
            this._hightestWinStreak = value;
        }
    }

    public float difficulty
    {
        get
        {
            return this._difficulty;
        }
        set
        {
            this._difficulty = value;
        }
    }

    public float difficultyPhase
    {
        get
        {
            return this._difficultyPhase;
        }
        set
        {
            this._difficultyPhase = value;
        }
    }

    public float streakMultiplier
    {
        get
        {
            return this._streakMultiplier;
        }
        set
        {
            this._streakMultiplier = value;
        }
    }

    public float totalGameSeconds
    {
        get
        {
            return this._totalGameSeconds;
        }
        set
        {
            this._totalGameSeconds = value;
        }
    }

    public bool lostLife
    {
        get
        {
            return this._lostLife;
        }
        set
        {
            this._lostLife = value;
        }
    }

    /// <summary>
    /// Restores every field to its starting value and clears all scores. Lives are the only value
    /// not simply zeroed, because they depend on the story state.
    /// </summary>
    public void reset()
    {
        // Only one case grants a single life: the game state is Wumbozi and the story is at
        // Story4. Every other case, including Wumbozi at any other story state, grants 3.
        if(SaveManager.instance.saveData.gameData.isGameStateWumbozi())
        {
            if(SaveManager.instance.saveData.storyData.storyState.Equals(StoryState.Story4))
            {
                this._lives = 1;
            }
            else
            {
                this._lives = 3;
            }
        }
        else
        {
            this._lives = 3;
        }
        this._meterScore = 0;
        this._meterNextLight = 0;
        this._gameStreak = 0;
        this._winCount = 0;
        this._winStreak = 0;
        this._hightestWinStreak = 0;
        this._difficulty = 0;
        this._difficultyPhase = 0;
        this._streakMultiplier = 0;
        this._totalGameSeconds = 0;
        this._lostLife = false;
        // Scores are cleared through resetAllScores, so any score field added later only has to be
        // reset in that one method.
        this.resetAllScores();
    }

    public int scoreGame
    {
        get
        {
            return this._scoreGame;
        }
    }

    public int scoreDailyBonus
    {
        get
        {
            return this._scoreDailyBonus;
        }
    }

    public int scorePrevious
    {
        get
        {
            return this._scorePrevious;
        }
    }

    public int scoreSession
    {
        get
        {
            return this._scoreSession;
        }
    }

    public int scoreStreakBonus
    {
        get
        {
            return this._scoreStreakBonus;
        }
        set
        {
            this._scoreStreakBonus = value;
        }
    }

    public int scoreTotal
    {
        get
        {
            return this._scoreTotal;
        }
    }

    public int scoreTotalStreakBonus
    {
        get
        {
            return this._scoreTotalStreakBonus;
        }
    }

    public int scoreTotalDailyBonus
    {
        get
        {
            return this._scoreTotalDailyBonus;
        }
    }

    /// <summary>
    /// Example: with _scorePrevious 100, _scoreStreakBonus 10 and a daily bonus factor of 0.5,
    /// setScore(45) gives _scoreDailyBonus floor(22.5) = 22, _scoreSession 100 + 45 + 10 = 155, and
    /// adds 45 + 22 + 10 = 77 to _scoreTotal. The totals are added to rather than replaced, so a
    /// second call with the same game score counts that game twice.
    /// </summary>
    public void setScore(int scoreGame)
    {
        this._scoreGame = scoreGame;
        // The daily bonus is rounded down, so a factor of 0 or a small game score gives a bonus of
        // 0.
        this._scoreDailyBonus = Mathf.FloorToInt((float)this._scoreGame * SaveManager.instance.saveData.gameData.dailyBonus);
        // The session score is rebuilt from _scorePrevious on each call and does not include the
        // daily bonus. _scoreTotal, on the next line, does include it.
        this._scoreSession = this._scorePrevious + this._scoreGame + this._scoreStreakBonus;
        this._scoreTotal = this._scoreTotal + (this._scoreGame + this._scoreDailyBonus + this._scoreStreakBonus);
        this._scoreTotalStreakBonus += this._scoreStreakBonus;
        this._scoreTotalDailyBonus += this._scoreDailyBonus;
    }

    /// <summary>
    /// Ends one game and starts the next. The current session score becomes the base for the next
    /// setScore, and only the per-game values are cleared, so the running totals keep growing.
    /// </summary>
    public void resetGameScore()
    {
        this._scorePrevious = this._scoreSession;
        this._scoreGame = 0;
        this._scoreDailyBonus = 0;
        this._scoreStreakBonus = 0;
    }

    /// <summary>
    /// Clears every score, including _scorePrevious and the running totals. reset calls it, and it
    /// can also be called on its own.
    /// </summary>
    public void resetAllScores()
    {
        this._scoreGame = 0;
        this._scoreDailyBonus = 0;
        this._scorePrevious = 0;
        this._scoreSession = 0;
        this._scoreStreakBonus = 0;
        this._scoreTotalStreakBonus = 0;
        this._scoreTotalDailyBonus = 0;
        this._scoreTotal = 0;
    }
}

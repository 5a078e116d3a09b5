/*
 * Holds a playlist card: an ordered list of game class names, a high score and a play count. reset
 * and update both clear the stats before replacing the list.
 */
using System;

[Serializable]
public class PlaylistInfo : CardInfo
{
    public int highscore;

    string[] _gameClassNames;

    int _timesPlayed;

    public PlaylistInfo(string[] pGameClassNames, string pTitle = null) : base(null, pTitle, string.Empty, string.Empty, false)
    {
        _gameClassNames = pGameClassNames;
    }

    public int timesPlayed { get { return _timesPlayed; } set { _timesPlayed = value; } }

    public string[] gameClassNames { get { return _gameClassNames; } }

    public virtual void reset()
    {
        _clear();

        _gameClassNames = new string[0];
    }

    public virtual void update(string[] pGameClassNames)
    {
        _clear();

        _gameClassNames = pGameClassNames;
    }

    /// <summary>
    /// Nulls each element of the held array in place before dropping it. An array passed to the
    /// constructor or to update is therefore wiped once the playlist is reset or updated again.
    /// </summary>
    private void _clear()
    {
        highscore = 0;
        timesPlayed = 0;

        if (_gameClassNames != null)
        {
            for (int i = 0; i < _gameClassNames.Length; i++)
                _gameClassNames[i] = null;
        }

        _gameClassNames = null;
    }
}

/*
 * An immutable serializable high-score entry: the name, score, streak and date are set once in the
 * constructor and exposed read-only.
 */
using System;

[Serializable]
public class HighScore
{
    string _name;

    int _score;

    int _streak;

    DateTime _date;

    public HighScore(string name, int score, int streak, DateTime date)
    {
        _name = name;
        _score = score;
        _streak = streak;
        _date = date;
    }

    public string name { get { return _name; } }

    public int score { get { return _score; } }

    public int streak { get { return _streak; } }

    public DateTime date { get { return _date; } }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple class for managing weighted lists, such as dynamic controls and things like spin outcomes.
/// </summary>
public class WMWeight
{
    /// <summary>
    /// Local non-conflicting general use session type.
    /// </summary>
    private const string _DEFAULT_SESSION = "def";
    private Dictionary<string, Dictionary<object, float>> _sessions;

    /// <summary>
    /// Constructor
    /// </summary>
    public WMWeight()
    {
        _sessions = new Dictionary<string, Dictionary<object, float>>();
    }

    /// <summary>
    /// Creates a new session using the ID provided. If no session exists, create it.
    /// If it does, clear it.
    /// </summary>
    public void startNewSession(string pId = _DEFAULT_SESSION)
    {
        if (_sessions.ContainsKey(pId))
        {
            _sessions[pId].Clear();
        }
        else
        {
            _sessions.Add(pId, new Dictionary<object, float>());
        }
    }

    /// <summary>
    /// Adds a new weight to the session. Be sure to increment or decrement your value
    /// according to your needs when retrieiving it from one of the function calls.
    /// </summary>
    public void addWeightToSession(object pObject, float pWeight, bool pClearSession = false, string pId = _DEFAULT_SESSION)
    {
        // A missing session is created on first add.
        if (pClearSession || !_sessions.ContainsKey(pId))
        {
            startNewSession(pId);
        }
        // Dictionary.Add throws if the same object is added twice to one session.
        _sessions[pId].Add(pObject, pWeight);
    }

    /// <summary>
    /// Returns how many objects are in the current session.
    /// </summary>
    public int getNumberOfObjectsInSession(string pId = _DEFAULT_SESSION)
    {
        if (!_sessions.ContainsKey(pId))
        {
            return 0;
        }
        return _sessions[pId].Count;
    }

    /// <summary>
    /// Grabs an object based on the weighted system.
    /// </summary>
    public object getRandomObjectFromSession(string pId = _DEFAULT_SESSION)
    {
        if (!_sessions.ContainsKey(pId))
        {
            Debug.Log("[WMWeight](getRandomObjectFromSession) No session named " + pId + " exists! Returning null.");
            return null;
        }

        float mCurChance = 0f;
        foreach (float itFloats in _sessions[pId].Values)
        {
            mCurChance += itFloats;
        }
        // Scales the total by a random fraction, e.g. weights 1 and 3 with 0.5 give 2, which
        // passes the first and lands in the second.
        mCurChance *= WMUtils.getRandom(0f, 1f);
        foreach (object itObjects in _sessions[pId].Keys)
        {
            // Returns the first object whose weight exceeds the remainder; with a draw of exactly
            // 1 or all-zero weights none may match and null is returned.
            if (mCurChance < _sessions[pId][itObjects])
            {
                return itObjects;
            }
            mCurChance -= _sessions[pId][itObjects];
        }
        Debug.Log("[WMWeight](getRandomObjectFromSession) Get object failed! We've got an error somewhere!");
        return null;
    }

    /// <summary>
    /// Ends a currently in progress session using the ID provided.
    /// </summary>
    public void endSession(string pId = _DEFAULT_SESSION)
    {
        if (!_sessions.ContainsKey(pId))
        {
            return;
        }
        _sessions.Remove(pId);
    }
}

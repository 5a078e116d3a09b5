/*
 * Describes one mini-game card: its id, game class name, mechanic, sound set and flags, along with
 * per-run fields. The wasWon setter pushes wins into the global save's streak and won-game count.
 * Create builds the playable game by finding a Game subclass whose type name equals the stored
 * name.
 */
using System;
using System.Reflection;

[Serializable]
public class GameInfo : CardInfo
{
    public int tokensCollected;

    public bool wasTokenCleaned;

    public bool isPooled;

    public bool wasPlayed;

    int _id = -1;

    string _name = string.Empty;

    MECHANIC _mechanic = MECHANIC.Drag_Down;

    bool _special;

    SoundSet _soundSet;

    bool _wasWon;

    /// <summary>
    /// The base receives keys built from the id. For example, id 7 gives "007_icon" and
    /// "game.7.title"; D3 pads to at least three digits, so 1234 gives "1234_icon".
    /// </summary>
    public GameInfo(int pId, string pName, MECHANIC pMechanic, string pFact, SoundSet pSoundSet = SoundSet.Frantic, bool pSpecial = false, bool pIAP = false, string pPackName = "") : base(pId.ToString("D3") + "_icon", "game." + pId + ".title", pPackName, pFact, pIAP)
    {
        _id = pId;
        _name = pName;
        _mechanic = pMechanic;

        _soundSet = pSoundSet;
        _special = pSpecial;
    }

    public bool special { get { return _special; } }

    public string mechanicString { get { return _mechanic.ToString(); } }

    public MECHANIC mechanic { get { return _mechanic; } }

    public SoundSet soundSet { get { return _soundSet; } }

    public string name { get { return _name; } }

    public int id { get { return _id; } }

    public bool wasWon
    {
        get
        {
            return _wasWon;
        }
        // Each set to true adds to the story streak, even if the game was already won. The
        // won-game count changes only on a real transition. For example, setting true twice adds 2
        // to the streak but 1 to the count.
        set
        {
            var oldVal = _wasWon;
            _wasWon = value;

            if (_wasWon)
                SaveManager.instance.saveData.storyData.gameStreak++;

            if (oldVal && !_wasWon)
                SaveManager.instance.saveData.cardDatabase.numberOfWonGames--;
            else if (!oldVal && _wasWon)
                SaveManager.instance.saveData.cardDatabase.numberOfWonGames++;
        }
    }

    /// <summary>
    /// Searches every type in the executing assembly and matches on the short type name only, so
    /// the first matching subclass wins. It needs a parameterless constructor and throws if no type
    /// matches.
    /// </summary>
    public Game Create()
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        Type[] typeArray = assembly.GetTypes();
        foreach (Type baseType in typeArray)
        {
            if (baseType.IsSubclassOf(typeof(Game)) && baseType.Name.Equals(_name))
            {
                return (Game)Activator.CreateInstance(baseType);
            }
        }

        throw new Exception("Game [" + _name + "] was not found!");
    }
}

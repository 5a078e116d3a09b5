/*
 * Describes a mod card and builds its game object. It finds, by reflection, the first Game
 * subclass whose short type name equals the stored class name, and throws if none exists.
 */
using System;
using System.Reflection;

[Serializable]
public class ModInfo : CardInfo
{
    string _modicon;

    string _class;

    /// <summary>
    /// a and n fill the same base slots that GameInfo fills with its icon name and title key; i is
    /// kept separately as modicon.
    /// </summary>
    public ModInfo(string c, string n, string i, string a) : base(a, n, string.Empty, string.Empty, false)
    {
        _class = c;
        _modicon = i;
    }

    public string modicon { get { return _modicon; } }

    public Game Create()
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        Type[] typeArray = assembly.GetTypes();
        foreach (Type baseType in typeArray)
        {
            if (baseType.IsSubclassOf(typeof(Game)) && baseType.Name.Equals(_class))
            {
                return (Game)Activator.CreateInstance(baseType);
            }
        }

        throw new Exception("Mod [" + _class + "] was not found!");
    }
}

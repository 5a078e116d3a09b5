/*
 * Keeps one shared pair of save data and version data, each stored in its own binary file under
 * the application's persistent data path. The saveData property loads on first read. load reads
 * the version file and then the save file through SaveTypesBinder, and falls back to reset when
 * either file is missing. reset starts fresh data, writes it, imports the card database from XML
 * and writes again, so the files already exist while the import runs. Every public method returns
 * null without touching disk while the save option is off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveManager
{
    private static SaveManager _instance;

    public static SaveManager instance
    {
        get
        {
            // Created on first access; later reads return the same object, so every caller shares
            // one copy of the data.
            if (_instance == null)
                _instance = new SaveManager();

            return _instance;
        }
    }

    VersionData _versionData;

    SaveData _saveData;

    public SaveManager()
    {

    }

    public SaveData saveData
    {
        get
        {
            // Stays null when the save option is off, because load then returns early, so this
            // property also returns null.
            if (_saveData == null)
                load();

            return _saveData;
        }
    }

    public SaveData load()
    {
        if (!ConstantsDebug.CheckIfOptionSaveFeature())
        {
            return null;
        }
           
        Debug.Log(Application.persistentDataPath);

        if (File.Exists(Application.persistentDataPath + "/saveInfo.dat") && File.Exists(Application.persistentDataPath + "/versionInfo.dat") && ConstantsDebug.CheckIfOptionSaveFeature())
        {
            var bFormatter = new BinaryFormatter();
            // Only reading needs the binder; the formatter in save writes without one.
            bFormatter.Binder = new SaveTypesBinder();

            var file = File.Open(Application.persistentDataPath + "/versionInfo.dat", FileMode.Open);

            _versionData = (VersionData)bFormatter.Deserialize(file);
            file.Close();

            file = File.Open(Application.persistentDataPath + "/saveInfo.dat", FileMode.Open);

            _saveData = (SaveData)bFormatter.Deserialize(file);
            file.Close();

            Debug.Log("Save: Loaded Save.");
        }
        else
        {
            Debug.Log("Save: Save file not found.");

            reset();
        }

        return _saveData;
    }

    public SaveData save()
    {
        if (!ConstantsDebug.CheckIfOptionSaveFeature())
        {
            return null;
        }
            

        // If either is missing, both are replaced, so a save with no prior load or reset writes
        // empty data over any files on disk.
        if (_saveData == null || _versionData == null)
        {
            _saveData = new SaveData();
            _versionData = new VersionData();
        }

        var bFormatter = new BinaryFormatter();

        var file = File.Create(Application.persistentDataPath + "/saveInfo.dat");

        bFormatter.Serialize(file, _saveData);
        file.Close();

        file = File.Create(Application.persistentDataPath + "/versionInfo.dat");

        bFormatter.Serialize(file, _versionData);
        file.Close();

        return _saveData;
    }

    public SaveData reset()
    {
        if (!ConstantsDebug.CheckIfOptionSaveFeature())
        {
            return null;
        }
            
        _saveData = new SaveData();
        _versionData = new VersionData();

        save();

        // Runs between the two saves, so if the import throws, both files still hold the fresh
        // empty data written just before.
        _saveData.cardDatabase.importXMLs();

        save();

        return _saveData;
    }

    /// <summary>
    /// The save files lie in a folder the user can write to, so a load builds only the save's own types and the
    /// system values and collections that hold them; a file naming any other type stops the load.
    /// </summary>
    class SaveTypesBinder : SerializationBinder
    {
        static readonly Type[] SYSTEM_TYPES = { typeof(string), typeof(List<>), typeof(KeyValuePair<,>),
            typeof(List<>).Assembly.GetType("System.Collections.Generic.GenericEqualityComparer`1") };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType gives null for a name it can't resolve, and _isSaveType rejects null.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (!_isSaveType(type))
                throw new SerializationException("Save: a save file may not hold " + typeName);
            return type;
        }

        static bool _isSaveType(Type pType)
        {
            if (pType == null) return false;
            if (pType.IsArray) return _isSaveType(pType.GetElementType());
            // For example, List<KeyValuePair<string,int>> passes because List<> and
            // KeyValuePair<,> are listed and int is primitive, while Dictionary<string,int> fails
            // because Dictionary<,> is not listed.
            Type definition = pType.IsGenericType ? pType.GetGenericTypeDefinition() : pType;
            bool known = definition.Assembly == typeof(SaveData).Assembly || definition.IsPrimitive || Array.IndexOf(SYSTEM_TYPES, definition) >= 0;
            // A non-generic type has no generic arguments, so All is true and only known decides.
            return known && pType.GetGenericArguments().All(_isSaveType);
        }
    }
}

using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveManager
{
    private static SaveManager _instance;

    public static SaveManager instance
    {
        get
        {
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

    /// <summary>
    /// Loads on first access. With the save feature off, load returns null and every access tries
    /// again.
    /// </summary>
    public SaveData saveData
    {
        get
        {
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

        // Both files must exist; if either is missing, reset overwrites both with a fresh save.
        if (File.Exists(Application.persistentDataPath + "/saveInfo.dat") && File.Exists(Application.persistentDataPath + "/versionInfo.dat") && ConstantsDebug.CheckIfOptionSaveFeature())
        {
            var bFormatter = new BinaryFormatter();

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
            

        // If either object is missing, both are replaced, which discards any existing save data.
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

    /// <summary>
    /// _saveData is assigned before importXMLs, so reads through saveData during the import return
    /// this object instead of calling load.
    /// </summary>
    public SaveData reset()
    {
        if (!ConstantsDebug.CheckIfOptionSaveFeature())
        {
            return null;
        }
            
        _saveData = new SaveData();
        _versionData = new VersionData();

        save();

        _saveData.cardDatabase.importXMLs();

        save();

        return _saveData;
    }
}

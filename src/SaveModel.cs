using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps progress and options in JSON files under Application.persistentDataPath: one file per
/// ISavableUser, named after its type ("LevelModel.json", "MultiplayerController.json"), and
/// "Options.json" for OptionsModel.
/// </summary>
public class SaveModel : Singleton<SaveModel>
{
    private const string OPTIONS_FILE = "Options";

    /// <summary>
    /// Start, not Awake, so the users have built their data in their own Awake first. A user with
    /// no file still gets an empty SaveDict: LevelModel only creates its co-op and variant tables
    /// when it loads.
    /// </summary>
    void Start()
    {
        foreach (ISavableUser user in GetUsers())
        {
            user.LoadSaveDictUser(ReadFile(user.GetType().Name));
        }
        if (OptionsModel.instance != null)
        {
            OptionsModel.instance.LoadSaveDictSystem(ReadFile(OPTIONS_FILE));
        }
    }

    /// <summary>
    /// True after a match (GameController), false after a name change (LevelSelectMenu). Every user
    /// is written either way, so no save can leave another user's data behind.
    /// </summary>
    public void Save(bool endOfGame)
    {
        foreach (ISavableUser user in GetUsers())
        {
            WriteFile(user.GetType().Name, user.GetSaveDictUser());
        }
    }

    public void SaveSystem()
    {
        if (OptionsModel.instance != null)
        {
            WriteFile(OPTIONS_FILE, OptionsModel.instance.GetSaveDictSystem());
        }
    }

    List<ISavableUser> GetUsers()
    {
        List<ISavableUser> users = new List<ISavableUser>();
        if (LevelModel.instance != null)
        {
            users.Add(LevelModel.instance);
        }
        if (MultiplayerController.instance != null)
        {
            users.Add(MultiplayerController.instance);
        }
        return users;
    }

    string GetPath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, fileName + ".json");
    }

    /// <summary>
    /// A missing or unreadable file gives an empty SaveDict, so the user keeps its defaults.
    /// </summary>
    SaveDict ReadFile(string fileName)
    {
        string path = GetPath(fileName);
        if (File.Exists(path))
        {
            try
            {
                return SaveDict.FromJson(File.ReadAllText(path));
            }
            catch (System.Exception e)
            {
                Debug.LogError("Could not read " + path + ": " + e.Message);
            }
        }
        return new SaveDict();
    }

    void WriteFile(string fileName, SaveDict saveDict)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(GetPath(fileName), saveDict.ToJson());
    }
}

using System.Collections.Generic;

/// <summary>
/// The players registered for a match, keyed by player index 0..n-1, the game mode, the last
/// winner, and the single-player name, which is saved.
/// </summary>
public class MultiplayerController : Singleton<MultiplayerController>, ISavableUser
{
    public class MultiplayerPlayerInfo
    {
        public string playerName;
        public ControllerID playerControllerID;

        public MultiplayerPlayerInfo(string playerName, ControllerID playerControllerID)
        {
            this.playerName = playerName;
            this.playerControllerID = playerControllerID;
        }
    }

    public Dictionary<int, MultiplayerPlayerInfo> registeredPlayers { get; private set; } = new Dictionary<int, MultiplayerPlayerInfo>();
    public bool isCooperativeMode { get; private set; }
    public MultiplayerPlayerInfo lastWinner { get; private set; }

    /// <summary>
    /// Used when a level is started with nobody registered; changed from level select.
    /// </summary>
    public string singlePlayerName = "Player";

    /// <summary>
    /// The new player takes the next index, and the player list on screen is refreshed.
    /// </summary>
    public void AddPlayer(string playerName, ControllerID controllerID)
    {
        registeredPlayers.Add(registeredPlayers.Count, new MultiplayerPlayerInfo(playerName, controllerID));
        if (MenuSystem.instance != null)
        {
            MenuSystem.instance.RefreshMultiplayerMenu();
        }
    }

    public int GetRegisteredPlayerCount()
    {
        return registeredPlayers.Count;
    }

    public bool DoesPlayerNameExist(string playerName)
    {
        foreach (MultiplayerPlayerInfo info in registeredPlayers.Values)
        {
            if (info.playerName == playerName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Null when no registered player uses that controller.
    /// </summary>
    public MultiplayerPlayerInfo GetPlayerInfoByControllerID(ControllerID controllerID)
    {
        foreach (MultiplayerPlayerInfo info in registeredPlayers.Values)
        {
            if (info.playerControllerID == controllerID)
            {
                return info;
            }
        }
        return null;
    }

    /// <summary>
    /// Forgets the registered players, and with them the last winner, who was one of them.
    /// </summary>
    public void ClearData()
    {
        registeredPlayers.Clear();
        lastWinner = null;
    }

    public void SetCooperativeMode(bool isCooperative)
    {
        isCooperativeMode = isCooperative;
    }

    /// <summary>
    /// The registered player of that name, or null if none has it.
    /// </summary>
    public void SetLastWinner(string playerName)
    {
        lastWinner = null;
        foreach (MultiplayerPlayerInfo info in registeredPlayers.Values)
        {
            if (info.playerName == playerName)
            {
                lastWinner = info;
                break;
            }
        }
    }

    #region ISavableUser
    public SaveDict GetSaveDictUser()
    {
        SaveDict saveDict = new SaveDict();
        saveDict.Add("SinglePlayerName", singlePlayerName);
        return saveDict;
    }

    public void LoadSaveDictUser(SaveDict saveDict)
    {
        singlePlayerName = saveDict.GetValueOrDefault("SinglePlayerName", singlePlayerName);
    }
    #endregion
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// The game's link to Steam: one leaderboard per level and mode, named like "Aqueduct" or
/// "AqueductCoop". Boards are found once and kept; requests made while a board is still being
/// found wait for it, in the order they were made.
/// </summary>
public class SteamModel : Singleton<SteamModel>
{
    /// <summary>
    /// False when Steam could not be started; the menus then hide the friends' scores.
    /// </summary>
    public bool initializedWithSteamInfo;

    private Dictionary<string, Leaderboard> leaderboards = new Dictionary<string, Leaderboard>();
    private Dictionary<string, List<Action<Leaderboard>>> waitingForLeaderboard = new Dictionary<string, List<Action<Leaderboard>>>();

    void Awake()
    {
        initializedWithSteamInfo = SteamAPI.Init();
        if (!initializedWithSteamInfo)
        {
            Debug.LogWarning("Steam is not running; leaderboards are off.");
        }
    }

    void Update()
    {
        // Steam answers only when its callbacks are pumped.
        if (initializedWithSteamInfo)
        {
            SteamAPI.RunCallbacks();
        }
    }

    void OnDestroy()
    {
        if (initializedWithSteamInfo)
        {
            SteamAPI.Shutdown();
            initializedWithSteamInfo = false;
        }
    }

    /// <summary>
    /// Steam keeps only the player's best score on each board.
    /// </summary>
    public void UploadScore(LevelNames level, bool coop, int score)
    {
        if (!initializedWithSteamInfo)
            return;

        WithLeaderboard(level, coop, (board) => {
            SteamLeaderboards.UploadScore(board, score);
        });
    }

    /// <summary>
    /// Fetches the friends' entries of that level and mode, best first, and hands them to the
    /// callback a few frames later. The player's own entry is marked isOnlineAndIsPlayer. Nothing
    /// is called back without Steam.
    /// </summary>
    public void EstablishLeaderboardCallback(LevelNames level, bool coop, Action<LevelNames, bool, List<LevelHighScore>> callback)
    {
        if (!initializedWithSteamInfo)
            return;

        WithLeaderboard(level, coop, (board) => {
            SteamLeaderboards.DownloadFriendsEntries(board, (entries) => {
                List<LevelHighScore> scores = new List<LevelHighScore>();
                foreach (LeaderboardEntry entry in entries)
                {
                    LevelHighScore score = new LevelHighScore(entry.userName, entry.score);
                    score.isOnlineAndIsPlayer = entry.userId == SteamUser.Id;
                    scores.Add(score);
                }
                callback(level, coop, scores);
            });
        });
    }

    private void WithLeaderboard(LevelNames level, bool coop, Action<Leaderboard> then)
    {
        string boardName = level.ToString() + (coop ? "Coop" : "");

        Leaderboard board;
        if (leaderboards.TryGetValue(boardName, out board))
        {
            then(board);
            return;
        }

        List<Action<Leaderboard>> waiting;
        if (waitingForLeaderboard.TryGetValue(boardName, out waiting))
        {
            waiting.Add(then);
            return;
        }

        waitingForLeaderboard.Add(boardName, new List<Action<Leaderboard>> { then });
        SteamLeaderboards.FindOrCreate(boardName, (found) => {
            leaderboards[boardName] = found;
            List<Action<Leaderboard>> requests = waitingForLeaderboard[boardName];
            waitingForLeaderboard.Remove(boardName);
            foreach (Action<Leaderboard> request in requests)
            {
                request(found);
            }
        });
    }
}

// Stand-in for Steam leaderboards (Steamworks): boards live in memory for the run; each request answers at the next RunCallbacks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public struct LeaderboardEntry
    {
        public ulong userId;
        public string userName;
        public int score;
    }

    public sealed class Leaderboard
    {
        internal readonly Dictionary<ulong, LeaderboardEntry> entries = new Dictionary<ulong, LeaderboardEntry>();
        internal Leaderboard() { }
    }

    // Each call returns false (and never answers) when Steam is not running.
    public static class SteamLeaderboards
    {
        static readonly Dictionary<string, Leaderboard> boards = new Dictionary<string, Leaderboard>();

        public static bool FindOrCreate(string name, Action<Leaderboard> onResult)
        {
            if (!boards.TryGetValue(name, out var board)) boards[name] = board = new Leaderboard();
            return SteamAPI.Post(() => onResult(board));
        }

        // Keeps the user's best score; the result says whether the board changed.
        public static bool UploadScore(Leaderboard board, int score, Action<bool> onResult = null)
        {
            if (!SteamAPI.IsRunning) return false;
            bool better = !board.entries.TryGetValue(SteamUser.Id, out var old) || score > old.score;
            if (better) board.entries[SteamUser.Id] = new LeaderboardEntry { userId = SteamUser.Id, userName = SteamUser.PersonaName, score = score };
            return SteamAPI.Post(() => onResult?.Invoke(better));
        }

        // The entries of the user and the user's friends (the stand-in user has none), best first.
        public static bool DownloadFriendsEntries(Leaderboard board, Action<List<LeaderboardEntry>> onResult)
        {
            var entries = board.entries.Values.OrderByDescending(e => e.score).ToList();
            return SteamAPI.Post(() => onResult(entries));
        }
    }
}

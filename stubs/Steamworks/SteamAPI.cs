// Stand-in for the Steam client API (Steamworks): always running, signed in; results of requests arrive through RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        static readonly List<Action> pending = new List<Action>();

        public static bool IsRunning { get; private set; }

        public static bool Init()
        {
            IsRunning = true;
            return true;
        }

        public static void Shutdown()
        {
            IsRunning = false;
            pending.Clear();
        }

        // Delivers the results of requests made before this call; results of requests made by them wait for the next one.
        public static void RunCallbacks()
        {
            var due = pending.ToArray();
            pending.Clear();
            foreach (var callback in due) callback();
        }

        internal static bool Post(Action callback)
        {
            if (!IsRunning) return false;
            pending.Add(callback);
            return true;
        }
    }

    public static class SteamUser
    {
        public static ulong Id => 76561190000000001UL;
        public static string PersonaName => "Player";
    }
}

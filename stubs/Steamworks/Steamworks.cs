// Stand-in for Steamworks.NET (namespace Steamworks) and its SteamManager helper script. No Steam
// client runs on these machines: the client counts as running only after a test or the host turns
// it on through the engine stand-in (SteamAPI.s_running). Achievements are kept in memory.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks {
    public enum EActivateGameOverlayToWebPageMode {
        k_EActivateGameOverlayToWebPageMode_Default,
    }

    public static class SteamAPI {
        /// <summary>Stand-in only: whether the pretend Steam client runs.</summary>
        internal static bool s_running;

        static SteamAPI() {
            Engine.Resetting += ResetState;
        }

        public static bool IsSteamRunning() {
            return s_running;
        }

        /// <summary>Stand-in only: client off, no achievements, no overlay pages.</summary>
        internal static void ResetState() {
            s_running = false;
            SteamUserStats.ResetState();
            SteamFriends.ResetState();
        }
    }

    public static class SteamUserStats {
        private static readonly Dictionary<string, bool> s_achievements = new Dictionary<string, bool>();
        private static int s_storeCount;

        /// <summary>Stand-in record: number of successful StoreStats calls.</summary>
        public static int StoreCount {
            get { return s_storeCount; }
        }

        /// <summary>Unlocks in memory; false (and nothing kept) while no client runs.</summary>
        public static bool SetAchievement(string pchName) {
            if (!SteamAPI.s_running) {
                return false;
            }

            s_achievements[pchName] = true;
            return true;
        }

        /// <summary>False while no client runs; any name counts as a known achievement.</summary>
        public static bool GetAchievement(string pchName, out bool pbAchieved) {
            pbAchieved = false;
            if (!SteamAPI.s_running) {
                return false;
            }

            s_achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool StoreStats() {
            if (!SteamAPI.s_running) {
                return false;
            }

            s_storeCount++;
            return true;
        }

        internal static void ResetState() {
            s_achievements.Clear();
            s_storeCount = 0;
        }
    }

    public static class SteamFriends {
        private static readonly List<string> s_openedWebPages = new List<string>();

        /// <summary>Stand-in record: the pages opened in the overlay, oldest first.</summary>
        public static IReadOnlyList<string> OpenedWebPages {
            get { return s_openedWebPages; }
        }

        public static void ActivateGameOverlayToWebPage(string pchURL, EActivateGameOverlayToWebPageMode eMode) {
            if (!SteamAPI.s_running) {
                return;
            }

            s_openedWebPages.Add(pchURL);
        }

        internal static void ResetState() {
            s_openedWebPages.Clear();
        }
    }
}

/// <summary>
/// The helper script shipped with Steamworks.NET that starts the Steam API. Initialized follows the
/// stand-in client: false unless a test or the host turned it on.
/// </summary>
public class SteamManager : MonoBehaviour {
    public static bool Initialized {
        get { return Steamworks.SteamAPI.s_running; }
    }
}

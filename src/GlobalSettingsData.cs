/*
 * Holds the current SettingsData; GameStateManager reads its gameSpeed when a run starts.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors {
    public class GlobalSettingsData : Singleton<GlobalSettingsData> {
        public SettingsData SettingsData { get; set; }
    } 
}

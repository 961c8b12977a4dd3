/*
 * Plain container of settings values, with no logic of its own: resolution, refresh rate and
 * screen mode, audio volumes, gameplay and display toggles, game speed and data opt-in.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class SettingsData
    {
        public int resolutionWidth;
        public int resolutionHeight;
        public int refreshRate;
        public bool fullscreen;
        public bool vsync;
        public float musicVolume;
        public float soundEffectsVolume;
        public bool plantWeaponsFirst;
        public bool manualAim;
        public bool arachnophobia;
        public bool mouseMovement;
        public bool showDamageNumbers;
        public float attackTransparency;
        public float gameSpeed;
        public bool dataOptIn;
    }
}

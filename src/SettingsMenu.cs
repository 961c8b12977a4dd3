/*
 * Loads the player's options from a settings file, shows them in the menu's sliders, toggles and
 * dropdowns, and applies and saves each change the widgets report. Start, or Init, which runs
 * Start early, reads every key with a computed default. It then builds the deduplicated resolution
 * list, copies the loaded values into the widgets, and applies game speed and volumes. Each Set
 * method changes the live system (audio, time scale, screen, analytics), stores the value in
 * m_settingsData and passes it to SaveField. SaveField writes that one key and republishes the
 * whole settings object to the GlobalSettingsData singleton. The key strings used when saving must
 * match those read in TryLoadSaveData.
 */
using MoreMountains.Tools;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using Unity;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class SettingsMenu : MonoBehaviour
    {
        [SerializeField] private Slider soundEffectsSlider = default;
        [SerializeField] private Slider musicSlider = default;
        [SerializeField] private TMP_Dropdown resolutionDropdown = default;
        [SerializeField] private Toggle fullscreenToggle = default;
        [SerializeField] private Toggle vsyncToggle = default;
        [SerializeField] private Toggle plantWeaponsFirstToggle = default;
        [SerializeField] private Toggle manualAimToggle = default;
        [SerializeField] private Toggle mouseMovementToggle = default;
        [SerializeField] private Toggle arachnophobiaToggle = default;
        [SerializeField] private Toggle damageNumbersToggle = default;
        [SerializeField] private TMP_Dropdown gameSpeedDropdown = default;
        [SerializeField] private Slider attackTransparencySlider = default;
        [SerializeField] private float defaultVolume = 0.5f;
        [SerializeField] private Toggle dataOptInToggle = default;
        /// <summary>
        /// Working copy of every option; TryLoadSaveData fills it, and each Set method updates it
        /// before saving.
        /// </summary>
        private SettingsData m_settingsData = new SettingsData();
        /// <summary>
        /// Guards Start, so calling Init before Unity's own Start, or Start after Init, loads and
        /// applies the settings only once.
        /// </summary>
        private bool m_didInit = false;
        /// <summary>
        /// After PrepareResolutions this list runs parallel to the resolution dropdown's options,
        /// so the dropdown index passed to SetResolution picks the matching entry.
        /// </summary>
        private List<Resolution> m_resolutions = new List<Resolution>();
        public const string SETTINGS_FILE_NAME = "settings.balls";

        private void Start()
        {
            if (m_didInit)
                return;

            m_didInit = true;

            // Data must be loaded before OnEnable copies it into the widgets. Unity's own OnEnable
            // runs before Start, when m_settingsData still holds a freshly constructed
            // SettingsData, so the explicit call below refreshes the widgets with the loaded
            // values.
            TryLoadSaveData();
            PrepareResolutions();
            OnEnable();
            // Selects the dropdown entry whose text is the saved speed plus "x"; for example 1.5
            // gives "1.5x" and 1 gives "1x". If no entry matches, neither the dropdown nor the
            // time scale is touched here. The loop does not stop at a match, so with repeated
            // labels the last one wins.
            for (int i = 0; i < gameSpeedDropdown.options.Count; ++i)
            {
                if (gameSpeedDropdown.options[i].text.Equals(m_settingsData.gameSpeed.ToString(CultureInfo.InvariantCulture) + "x"))
                {
                    gameSpeedDropdown.value = i;
                    SetGameSpeed(i);
                }
            }
            // Pushes the loaded volumes to the sound manager; this also writes them back through
            // SaveField.
            SetStartVolume();
        }

        /// <summary>
        /// Copies m_settingsData into the widgets each time the menu is enabled and reapplies
        /// vsync; fullscreen and resolution are only shown here, not applied.
        /// </summary>
        private void OnEnable()
        {
            QualitySettings.vSyncCount = m_settingsData.vsync ? 1 : 0;
            fullscreenToggle.isOn = m_settingsData.fullscreen;
            vsyncToggle.isOn = m_settingsData.vsync;
            musicSlider.value = m_settingsData.musicVolume;
            soundEffectsSlider.value = m_settingsData.soundEffectsVolume;
            plantWeaponsFirstToggle.isOn = m_settingsData.plantWeaponsFirst;
            manualAimToggle.isOn = m_settingsData.manualAim;
            mouseMovementToggle.isOn = m_settingsData.mouseMovement;
            arachnophobiaToggle.isOn = m_settingsData.arachnophobia;
            damageNumbersToggle.isOn = m_settingsData.showDamageNumbers;
            attackTransparencySlider.value = m_settingsData.attackTransparency;
            dataOptInToggle.isOn = m_settingsData.dataOptIn;
        }

        private void OnDisable()
        {
            // Passes the settings file name to ESHelper.StoreCachedFile whenever the menu is
            // disabled, after the per-key saves made while it was open.
            ESHelper.StoreCachedFile(SETTINGS_FILE_NAME);
        }

        /// <summary>
        /// Lets other code run the load-and-apply sequence before this object's Start; the
        /// m_didInit guard then turns the later Start into a no-op.
        /// </summary>
        public void Init()
        {
            Start();
        }

        private void SetStartVolume()
        {
            SetSoundEffectsVolume(m_settingsData.soundEffectsVolume);
            SetMusicVolume(m_settingsData.musicVolume);
        }

        public void SetSoundEffectsVolume(float a_volume)
        {
            MMSoundManager.Instance.SetVolumeSfx(a_volume);
            m_settingsData.soundEffectsVolume = a_volume;

            SaveField(m_settingsData.soundEffectsVolume, "soundEffectsVolume");
        }

        public void SetMusicVolume(float a_volume)
        {
            MMSoundManager.Instance.SetVolumeMusic(a_volume);
            m_settingsData.musicVolume = a_volume;

            SaveField(m_settingsData.musicVolume, "musicVolume");
        }

        public void SetPlantWeaponsFirst(bool a_plantWeaponsFirst)
        {
            m_settingsData.plantWeaponsFirst = a_plantWeaponsFirst;

            SaveField(m_settingsData.plantWeaponsFirst, "plantWeaponsFirst");
        }

        public void SetManualAim(bool a_manualAim)
        {
            m_settingsData.manualAim = a_manualAim;

            // Writes isOn only when it differs, so a call that came from this toggle leaves it
            // alone, while a call from other code brings the shown state in line.
            if (manualAimToggle.isOn != m_settingsData.manualAim)
                manualAimToggle.isOn = m_settingsData.manualAim;

            SaveField(m_settingsData.manualAim, "manualAim");
        }

        public void SetMouseMovement(bool a_mouseMovement)
        {
            m_settingsData.mouseMovement = a_mouseMovement;

            if (mouseMovementToggle.isOn != m_settingsData.mouseMovement)
                mouseMovementToggle.isOn = m_settingsData.mouseMovement;

            SaveField(m_settingsData.mouseMovement, "mouseMovement");
        }

        public void SetArachnophobia(bool a_arachnophobia)
        {
            m_settingsData.arachnophobia = a_arachnophobia;

            if (arachnophobiaToggle.isOn != m_settingsData.arachnophobia)
                arachnophobiaToggle.isOn = m_settingsData.arachnophobia;

            SaveField(m_settingsData.arachnophobia, "arachnophobia");
        }

        public void SetShowDamageNumbers(bool a_showDamageNumbers)
        {
            m_settingsData.showDamageNumbers = a_showDamageNumbers;

            if (damageNumbersToggle.isOn != m_settingsData.showDamageNumbers)
                damageNumbersToggle.isOn = m_settingsData.showDamageNumbers;

            SaveField(m_settingsData.showDamageNumbers, "showDamageNumbers");
        }

        public void SetGameSpeed(int a_entryIndex)
        {
            // a_entryIndex must be within the options, and the entry text must end in one suffix
            // character; for example "2x" becomes "2" and parses to 2. Text that does not parse
            // makes float.Parse throw.
            var speedText = gameSpeedDropdown.options[a_entryIndex].text;
            // Parsed with the invariant culture, so an entry like "1.5x" reads the same whatever
            // the system's decimal separator.
            m_settingsData.gameSpeed = float.Parse(speedText.Substring(0, speedText.Length - 1), CultureInfo.InvariantCulture);
            // The parsed speed sets GameStateManager's gameplay time scale directly.
            Singleton<GameStateManager>.Instance.GameplayTimeScale = m_settingsData.gameSpeed;

            SaveField(m_settingsData.gameSpeed, "gameSpeed");
        }

        public void SetAttackTransparency(float a_transparency)
        {
            m_settingsData.attackTransparency = a_transparency;

            SaveField(m_settingsData.attackTransparency, "attackTransparency");
        }

        public void SetDataOptIn(bool a_optIn)
        {
            m_settingsData.dataOptIn = a_optIn;

            // Starts or stops Unity Analytics data collection to match the choice, unlike
            // SetDataOptInNoAnalyticsUpdate.
            if (a_optIn)
                AnalyticsService.Instance.StartDataCollection();
            else
                AnalyticsService.Instance.StopDataCollection();

            SaveField(m_settingsData.dataOptIn, "dataOptIn");
        }

        /// <summary>
        /// Records and saves the opt-in flag without starting or stopping analytics collection.
        /// </summary>
        public void SetDataOptInNoAnalyticsUpdate(bool a_optIn)
        {
            m_settingsData.dataOptIn = a_optIn;

            SaveField(m_settingsData.dataOptIn, "dataOptIn");
        }

        public void SetQuality(int a_qualityIndex)
        {
            // Applies the quality level only; it is neither stored in m_settingsData nor saved.
            QualitySettings.SetQualityLevel(a_qualityIndex);
        }

        public void SetFullscreen(bool a_isFullscreen)
        {
            Screen.fullScreen = a_isFullscreen;
            m_settingsData.fullscreen = a_isFullscreen;
            // Resets any MMParallaxUI in the scene after the screen mode changes, as SetResolution
            // also does.
            ResetParallax();

            SaveField(m_settingsData.fullscreen, "fullscreen");
        }

        public void SetVsync(bool a_vsync)
        {
            // One vertical blank per frame when on, none when off; OnEnable uses the same mapping.
            QualitySettings.vSyncCount = a_vsync ? 1 : 0;
            m_settingsData.vsync = a_vsync;

            SaveField(m_settingsData.vsync, "vsync");
        }

        public void PrepareResolutions()
        {
            resolutionDropdown.ClearOptions();

            // Sort resolutions by width.
            m_resolutions = new List<Resolution>(Screen.resolutions);
            // Sorted by width only, so entries of equal width keep no guaranteed order; the dedupe
            // below does not depend on it because it searches all option strings.
            m_resolutions.Sort((Resolution res1, Resolution res2) => res1.width.CompareTo(res2.width));

            // Remove duplicates since we aren't showing refresh rate in the dropdown.
            List<string> options = new List<string>();
            for (int i = 0; i < m_resolutions.Count; i++)
            {
                Resolution resolution = m_resolutions[i];
                string option = GetResolutionString(resolution.width, resolution.height);
                // options and m_resolutions stay index-aligned for every entry before i, so
                // foundIndex also points at the earlier resolution with the same size.
                int foundIndex = options.IndexOf(option);

                if (foundIndex >= 0)
                {
                    // Keeps the higher refresh rate in the surviving slot. For example, 1920x1080
                    // at 60 Hz followed by 1920x1080 at 144 Hz leaves the 144 Hz entry at the
                    // first index and removes the later one.
                    if (m_resolutions[foundIndex].refreshRate <= resolution.refreshRate)
                        m_resolutions[foundIndex] = resolution;

                    m_resolutions.RemoveAt(i);
                    // Steps back so that the element RemoveAt shifted into slot i is examined
                    // next.
                    --i;
                    continue;
                }

                options.Add(option);
            }

            resolutionDropdown.AddOptions(options);

            // Set the dropdown value to the current resolution.
            resolutionDropdown.value = GetCurrentResolutionIndex();
            resolutionDropdown.RefreshShownValue();
        }

        /// <summary>
        /// a_resolutionIndex is a dropdown index into m_resolutions. The current fullscreen mode is
        /// kept, and the chosen refresh rate is saved, although Screen.SetResolution receives only
        /// width and height.
        /// </summary>
        public void SetResolution(int a_resolutionIndex)
        {
            Resolution resolution = m_resolutions[a_resolutionIndex];
            Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
            m_settingsData.resolutionWidth = resolution.width;
            m_settingsData.resolutionHeight = resolution.height;
            m_settingsData.refreshRate = resolution.refreshRate;
            ResetParallax();

            SaveField(m_settingsData.resolutionWidth, "resolutionWidth");
            SaveField(m_settingsData.resolutionHeight, "resolutionHeight");
            SaveField(m_settingsData.refreshRate, "refreshRate");
        }

        /// <summary>
        /// Returns the first entry whose size matches the current screen. With no match it falls
        /// back to the last entry, which is the widest; with an empty list it returns -1.
        /// </summary>
        private int GetCurrentResolutionIndex()
        {
            for (int i = 0; i < m_resolutions.Count; ++i)
            {
                if (m_resolutions[i].width != Screen.width)
                    continue;

                if (m_resolutions[i].height != Screen.height)
                    continue;

                return i;
            }

            return m_resolutions.Count - 1;
        }

        /// <summary>
        /// Appends a size at the monitor's current refresh rate to m_resolutions without adding a
        /// dropdown option for it.
        /// </summary>
        private Resolution AddResolution(int a_width, int a_height)
        {
            Resolution newResolution = new Resolution()
            {
                width = a_width,
                height = a_height,
                refreshRate = Screen.currentResolution.refreshRate
            };

            m_resolutions.Add(newResolution);

            return newResolution;
        }

        private string GetResolutionString(int a_width, int a_height)
        {
            return a_width + "x" + a_height;
        }

        /// <summary>
        /// Writes one key to the settings file, then assigns the whole m_settingsData to the
        /// GlobalSettingsData singleton so readers there see the latest values.
        /// </summary>
        private void SaveField<T>(T a_value, string a_keyName)
        {
            ESHelper.Save(a_keyName, a_value, SETTINGS_FILE_NAME);
            Singleton<GlobalSettingsData>.Instance.SettingsData = m_settingsData;
        }

        private void TryLoadSaveData()
        {
            // Each key below is loaded with the matching field of these defaults as its default
            // argument.
            LoadDefaultSettings(out SettingsData defaultSettings);

            // These key names must stay identical to the strings the Set methods pass to
            // SaveField.
            const string RES_WIDTH_KEY_NAME = "resolutionWidth";
            const string RES_HEIGHT_KEY_NAME = "resolutionHeight";
            const string REFRESH_RATE_KEY_NAME = "refreshRate";
            const string FULLSCREEN_KEY_NAME = "fullscreen";
            const string VSYNC_KEY_NAME = "vsync";
            const string MUSIC_VOL_KEY_NAME = "musicVolume";
            const string SFX_VOL_KEY_NAME = "soundEffectsVolume";
            const string WEAPONS_FIRST_KEY_NAME = "plantWeaponsFirst";
            const string MANUAL_AIM_KEY_NAME = "manualAim";
            const string MOUSE_MOVEMENT_KEY_NAME = "mouseMovement";
            const string ARACHNOPHOBIA_KEY_NAME = "arachnophobia";
            const string GAME_SPEED_KEY_NAME = "gameSpeed";
            const string ATTACK_TRANSPARENCY_KEY_NAME = "attackTransparency";
            const string SHOW_DAMAGE_NUMBERS = "showDamageNumbers";
            const string DATA_OPT_IN_KEY_NAME = "dataOptIn";

            m_settingsData.resolutionWidth = ESHelper.Load(RES_WIDTH_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.resolutionWidth);
            m_settingsData.resolutionHeight = ESHelper.Load(RES_HEIGHT_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.resolutionHeight);
            m_settingsData.refreshRate = ESHelper.Load(REFRESH_RATE_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.refreshRate);
            m_settingsData.fullscreen = ESHelper.Load(FULLSCREEN_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.fullscreen);
            m_settingsData.vsync = ESHelper.Load(VSYNC_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.vsync);
            m_settingsData.musicVolume = ESHelper.Load(MUSIC_VOL_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.musicVolume);
            m_settingsData.soundEffectsVolume = ESHelper.Load(SFX_VOL_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.soundEffectsVolume);
            m_settingsData.plantWeaponsFirst = ESHelper.Load(WEAPONS_FIRST_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.plantWeaponsFirst);
            m_settingsData.manualAim = ESHelper.Load(MANUAL_AIM_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.manualAim);
            m_settingsData.mouseMovement = ESHelper.Load(MOUSE_MOVEMENT_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.mouseMovement);
            m_settingsData.arachnophobia = ESHelper.Load(ARACHNOPHOBIA_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.arachnophobia);
            m_settingsData.gameSpeed = ESHelper.Load(GAME_SPEED_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.gameSpeed);
            m_settingsData.attackTransparency = ESHelper.Load(ATTACK_TRANSPARENCY_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.attackTransparency);
            m_settingsData.showDamageNumbers = ESHelper.Load(SHOW_DAMAGE_NUMBERS, SETTINGS_FILE_NAME, defaultSettings.showDamageNumbers);
            m_settingsData.dataOptIn = ESHelper.Load(DATA_OPT_IN_KEY_NAME, SETTINGS_FILE_NAME, defaultSettings.dataOptIn);
            // Publishes the loaded values to GlobalSettingsData even if no Set method runs
            // afterwards.
            Singleton<GlobalSettingsData>.Instance.SettingsData = m_settingsData;
        }

        private void LoadDefaultSettings(out SettingsData a_data)
        {
            a_data = new SettingsData();

            // Resolution and fullscreen defaults come from the current screen. The rest are fixed
            // values, with both volumes taken from defaultVolume.
            Resolution currentRes = Screen.currentResolution;

            a_data.resolutionWidth = currentRes.width;
            a_data.resolutionHeight = currentRes.height;
            a_data.refreshRate = currentRes.refreshRate;
            a_data.fullscreen = Screen.fullScreen;
            a_data.vsync = true;
            a_data.soundEffectsVolume = defaultVolume;
            a_data.musicVolume = defaultVolume;
            a_data.plantWeaponsFirst = true;
            a_data.manualAim = false;
            a_data.mouseMovement = true;
            a_data.arachnophobia = false;
            a_data.showDamageNumbers = true;
            a_data.gameSpeed = 1f;
            a_data.attackTransparency = 0f;
            a_data.dataOptIn = false;
        }

        private void ResetParallax()
        {
            // Finds one active MMParallaxUI in the scene and resets it; if there is none, nothing
            // happens.
            MMParallaxUI parallaxUI = FindObjectOfType<MMParallaxUI>();

            if (parallaxUI)
                parallaxUI.Reset();
        }
    }
}

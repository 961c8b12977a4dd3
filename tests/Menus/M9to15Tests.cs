/*
 * Builds menu scenes by hand and checks them across launches that share one save folder.
 * MenuTest's helpers create each screen's objects with Scene and Engine.SceneObject and wire their
 * serialized fields through Engine.Set. A test then calls Engine.Load so the objects wake, and
 * Engine.Step to advance the engine. Later launches come from Relaunch, which keeps the save
 * folder, so building the same screen again shows what the earlier launch stored. The tests cover
 * settings and language, the pause menu, the first-run tutorial, analytics consent, the old-save
 * progress gate, store links and the house entry timelines.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using Steamworks;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    /// <summary>Scene pieces shared by the menu tests (M9-M15).</summary>
    public abstract class MenuTest : GameTest {
        /// <summary>
        /// The order matters: M9 compares the restored toggles against an expected array in exactly
        /// this order, so adding or moving an entry means changing that array too.
        /// </summary>
        protected static readonly string[] s_toggles = { "fullscreenToggle", "vsyncToggle", "plantWeaponsFirstToggle", "manualAimToggle",
            "mouseMovementToggle", "arachnophobiaToggle", "damageNumbersToggle", "dataOptInToggle" };

        /// <summary>The settings screen with its controls; the speed dropdown lists 0.5x, 1x, 1.5x and 2x.</summary>
        protected static SettingsMenu Settings(Transform a_parent = null) {
            // Each slider and toggle is stored in the menu field of the same name, which is how
            // Shows and the M9 checks read them back through Engine.Get.
            SettingsMenu menu = Scene<SettingsMenu>("Settings", a_parent);
            foreach (string slider in new[] { "soundEffectsSlider", "musicSlider", "attackTransparencySlider" }) {
                Engine.Set(menu, slider, Scene<Slider>(slider, menu.transform));
            }
            foreach (string toggle in s_toggles) { Engine.Set(menu, toggle, Scene<Toggle>(toggle, menu.transform)); }
            Engine.Set(menu, "resolutionDropdown", Scene<TMP_Dropdown>("Resolution", menu.transform));
            TMP_Dropdown speed = Scene<TMP_Dropdown>("Speed", menu.transform);
            // Option indices map to speeds in order, so SetGameSpeed(2) picks 1.5x; M9 relies on
            // this for a Time.timeScale of 1.5 and a saved dropdown value of 2.
            speed.AddOptions(new List<string> { "0.5x", "1x", "1.5x", "2x" });
            Engine.Set(menu, "gameSpeedDropdown", speed);
            return menu;
        }

        protected static bool Shows(SettingsMenu a_menu, string a_toggle) { return Engine.Get<Toggle>(a_menu, a_toggle).isOn; }

        /// <summary>The pause menu: canvas with main page, settings page (hidden) and quit confirmation.</summary>
        protected static PauseMenu Pause() {
            PauseMenu pause = Scene<PauseMenu>("Pause");
            Transform canvas = Engine.SceneObject("Canvas", pause.transform).transform;
            Engine.Set(pause, "canvasRoot", canvas.gameObject);
            Engine.Set(pause, "mainRoot", Engine.SceneObject("Main", canvas));
            Engine.Set(pause, "quitConfirmationRoot", Engine.SceneObject("Quit", canvas));
            SettingsMenu settings = Settings(canvas);
            // Deactivated before Engine.Load, so the settings page wakes hidden inside the pause
            // canvas.
            settings.gameObject.SetActive(false);
            Engine.Set(pause, "settingsRoot", settings.gameObject);
            return pause;
        }

        protected static T Menu<T>() where T : MonoBehaviour {
            T menu = Scene<T>(typeof(T).Name);
            // The menu gets a FadeChildUI and is left inactive, so it stays hidden until something
            // opens it.
            menu.gameObject.AddComponent<FadeChildUI>();
            menu.gameObject.SetActive(false);
            return menu;
        }

        protected static TutorialMenu BuildTutorial(out GameObject a_root, out GameObject[] a_steps, out Button a_next, out Button a_previous) {
            TutorialMenu tutorial = Scene<TutorialMenu>();
            a_root = Engine.SceneObject("Root", tutorial.transform);
            // The root starts inactive; M11 expects the tutorial itself to show it on a first run
            // and to leave it hidden on a later launch.
            a_root.SetActive(false);
            a_steps = new[] { Engine.SceneObject("Step1", a_root.transform), Engine.SceneObject("Step2", a_root.transform), Engine.SceneObject("Step3", a_root.transform) };
            a_next = Scene<Button>("Next", a_root.transform);
            // Only Next gets a text child, because the tutorial swaps this label between Next and
            // Finish and M11 reads it back through GetComponentInChildren.
            Scene<TextMeshProUGUI>("Label", a_next.transform).text = "Next";
            a_previous = Scene<Button>("Previous", a_root.transform);
            Engine.Set(tutorial, "rootUI", a_root);
            Engine.Set(tutorial, "tutorialSteps", a_steps);
            Engine.Set(tutorial, "nextButton", a_next);
            return Engine.Set(tutorial, "previousButton", a_previous);
        }

        /// <summary>The main menu of one launch: persistent managers, its settings screen (an active object) and the consent popup.</summary>
        protected static AnalyticsConsentPopup AnalyticsLaunch(out SettingsMenu a_settings, bool a_settingsShown = true) {
            Engine.OpenScene(Constants.MAIN_MENU_SCENE_NAME);
            Tracker(Cheevo(Achievement.AnalyticsConsent));
            a_settings = Settings();
            // M12's first launch hides the settings, while its relaunch shows them so the restored
            // opt-in toggle can be checked.
            a_settings.gameObject.SetActive(a_settingsShown);
            AnalyticsConsentPopup popup = Scene<AnalyticsConsentPopup>("Consent");
            Engine.Set(popup, "optInToggle", Scene<Toggle>("OptIn", popup.transform));
            // The popup starts inactive, so its being active after a launch shows that the launch
            // opened it.
            popup.gameObject.SetActive(false);
            Engine.Set(Scene<UgsAnalytics>(), "consentPopup", popup);
            Engine.Load();
            Engine.Step();
            return popup;
        }

        /// <summary>The achievements the demo-check launches know; all but the first are earned in the demo.</summary>
        protected static readonly Achievement[] s_demoAchievements = { Achievement.FirstFullReleaseOpen, Achievement.FirstRunTutorial, Achievement.AnalyticsConsent, Achievement.Mine50Ore };

        protected static void DemoLaunch(out DemoProgressCheckMenu a_menu, out GameObject a_display, out CanvasGroup a_mainMenu) {
            // Every demo achievement is registered here, but which ones count as completed comes
            // from what earlier launches left in the save folder.
            Tracker(s_demoAchievements.Select(a => Cheevo(a)).ToArray());
            Scene<PersistentUpgrades>();
            a_mainMenu = Scene<CanvasGroup>("MainMenu");
            a_menu = Scene<DemoProgressCheckMenu>("DemoCheck");
            a_display = Engine.SceneObject("Display", a_menu.transform);
            Engine.Set(a_menu, "displayRoot", a_display);
            Engine.Set(a_menu, "canvasGroup", a_display.AddComponent<CanvasGroup>());
            Engine.Set(a_menu, "mainMenuCanvasGroup", a_mainMenu);
            Engine.Set(a_menu, "choiceConfirmationRoot", Engine.SceneObject("Confirm", a_menu.transform));
            Engine.Set(a_menu, "confirmationDisplay", Scene<TextMeshProUGUI>("ConfirmText", a_menu.transform));
            // Distinct confirmation strings let M13 tell which choice the confirmation text is
            // showing.
            Engine.Set(a_menu, "resetProgressConfirmationText", "Reset?");
            Engine.Set(a_menu, "keepProgressConfirmationText", "Keep?");
            Engine.Load();
            Engine.Step();
        }

        /// <summary>Goes from the given scene into the house and gives its door director; the game state manager is already up.</summary>
        protected static PlayableDirector EnterHouseFrom(string a_scene, out TimelineAsset a_front, out TimelineAsset a_garden) {
            // Loading the previous scene and stepping first makes it the scene the house is
            // entered from; M15 expects it to pick the door timeline.
            SceneManager.LoadScene(a_scene);
            Engine.Step();
            SceneManager.LoadScene(Constants.HOUSE_MENU_SCENE_NAME);
            Engine.Step();
            PlayerHouseTimelineDirector house = Scene<PlayerHouseTimelineDirector>();
            PlayableDirector director = house.gameObject.AddComponent<PlayableDirector>();
            a_front = ScriptableObject.CreateInstance<TimelineAsset>();
            a_garden = ScriptableObject.CreateInstance<TimelineAsset>();
            Engine.Set(house, "director", director);
            Engine.Set(house, "frontDoorEntry", a_front);
            Engine.Set(house, "gardenDoorEntry", a_garden);
            // The director and both timelines are wired before Engine.Load, so the house has them
            // when it wakes and starts playing.
            Engine.Load();
            Engine.Step();
            return director;
        }
    }

    public class M9to15Tests : MenuTest {
        [Fact]
        public void M9_SettingsAreAppliedSavedAndTheLanguageChosen() {
            // A system locale with a decimal comma.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            // With de-DE as the culture, reading back exactly 0.2, 0.3 and 0.4 after the relaunch
            // shows the stored numbers do not depend on the decimal separator.
            SettingsMenu menu = Settings();
            Engine.Load();
            Engine.Step();
            menu.SetMusicVolume(0.2f);
            menu.SetSoundEffectsVolume(0.3f);
            menu.SetGameSpeed(2);
            menu.SetManualAim(true);
            menu.SetMouseMovement(false);
            menu.SetShowDamageNumbers(false);
            menu.SetAttackTransparency(0.4f);
            menu.SetResolution(0);
            menu.SetFullscreen(false);
            menu.SetVsync(false);
            menu.SetArachnophobia(true);
            // Speed index 2 gives 1.5. The effects volume, windowed mode and vsync count of 0 all
            // apply at once, before any relaunch.
            Assert.Equal((1.5f, 0.3f, false, 0), (Time.timeScale, MMSoundManager.Instance.GetTrackVolume(MMSoundManagerTrack.Sfx, false), Screen.fullScreen, QualitySettings.vSyncCount));
            menu.gameObject.SetActive(false);

            // The second launch builds a fresh menu on the same save folder, so everything
            // asserted from here on has to come from what the first launch stored.
            Relaunch();
            menu = Settings();
            Engine.Load();
            Engine.Step();
            Assert.Equal(new[] { 0.2f, 0.3f, 0.4f }, new[] { "musicSlider", "soundEffectsSlider", "attackTransparencySlider" }.Select(n => Engine.Get<Slider>(menu, n).value));
            // plantWeaponsFirstToggle was never changed above, so its true comes from the stored
            // defaults. The others echo the first launch, and dataOptInToggle is still off.
            Assert.Equal(new[] { false, false, true, true, false, true, false, false }, System.Array.ConvertAll(s_toggles, t => Shows(menu, t)));
            SettingsData saved = Singleton<GlobalSettingsData>.Instance.SettingsData;
            // Resolution index 0 is expected to be saved as 1280 by 720, and the speed dropdown
            // comes back at index 2.
            Assert.Equal((1280, 720, 2), (saved.resolutionWidth, saved.resolutionHeight, Engine.Get<TMP_Dropdown>(menu, "gameSpeedDropdown").value));
            // The restored speed and music volume are applied when the menu wakes, not only shown
            // in its controls.
            Assert.Equal((1.5f, 0.2f, 0), (Time.timeScale, MMSoundManager.Instance.GetTrackVolume(MMSoundManagerTrack.Music, false), QualitySettings.vSyncCount));

            Locale english = ScriptableObject.CreateInstance<Locale>();
            Locale french = ScriptableObject.CreateInstance<Locale>();
            english.LocaleName = "English";
            french.LocaleName = "Français";
            LocalizationSettings.SelectedLocale = english;
            // The selector sits on a dropdown and wakes while no locale is available yet.
            LocaleSelector language = Scene<TMP_Dropdown>("Language").gameObject.AddComponent<LocaleSelector>();
            Engine.Load();
            Engine.Step();
            // The locales arrive after the selector woke, and the dropdown lists them in the order
            // added once the engine has stepped.
            LocalizationSettings.AvailableLocales.Locales.AddRange(new[] { english, french });
            Engine.Step();
            TMP_Dropdown dropdown = language.GetComponent<TMP_Dropdown>();
            Assert.Equal(new[] { "English", "Français" }, dropdown.options.ConvertAll(o => o.text));
            Assert.Equal(0, dropdown.value);
            // A locale change is not immediate: the selection stays English until the next step
            // and only then becomes French.
            language.SetLocale(1);
            Assert.Same(english, LocalizationSettings.SelectedLocale);
            Engine.Step();
            Assert.Same(french, LocalizationSettings.SelectedLocale);
            language.SetLocale(0);
            Engine.Step();
            Assert.Same(english, LocalizationSettings.SelectedLocale);
            NoErrors();
        }

        [Fact]
        public void M10_PauseMenuPausesResumesAndQuitsToTheMainMenu() {
            Engine.OpenScene(Constants.HOUSE_MENU_SCENE_NAME);
            PauseMenu pause = Pause();
            GameObject input = Scene<GameMenuInputHandler>().gameObject;
            CanvasGroup hud = Scene<CanvasGroup>("Hud");
            hud.gameObject.AddComponent<RemoveNavOnPause>();
            Animator transition = Scene<Animator>("Transition");
            Engine.Set(transition.gameObject.AddComponent<SceneTransitionPlayer>(), "transitionAnimator", transition);
            Scene<UnityEngine.EventSystems.EventSystem>();
            ShopPlayerInfoDisplay info = Scene<ShopPlayerInfoDisplay>("PlayerInfo");
            Engine.Set(info, "canvasRoot", Engine.SceneObject("InfoCanvas", info.transform));
            Engine.Set(info, "usePauseMenu", true);
            int infoCloses = 0;
            info.onClose.AddListener(() => infoCloses++);
            Engine.Load();
            Engine.Step();
            // Cycling the input handler runs its disable and enable hooks again, after every scene
            // object has woken.
            input.SetActive(false);
            input.SetActive(true);

            Engine.Press("Escape");
            Assert.True(pause.IsPaused);
            Assert.Equal(0f, Time.timeScale);
            // Pausing stops time and makes the HUD canvas group, which carries RemoveNavOnPause,
            // non-interactable; Back undoes both.
            Assert.False(hud.interactable);
            Engine.Press("Back");
            Assert.False(pause.IsPaused);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(hud.interactable);
            // The info input, in pause-menu mode, opens the pause menu and closes it again.
            Engine.Press("OpenInfoDisplay");
            Assert.True(info.IsOpen);
            Engine.Press("OpenInfoDisplay");
            Assert.False(pause.IsPaused);
            // The second press closes the info display together with the pause menu, and onClose
            // fires exactly once.
            Assert.Equal(1, infoCloses);

            Engine.Press("Escape");
            // Escape reopens the pause menu, so the quit confirmation and QuitGame run from the
            // paused state.
            pause.ShowQuitConfirmation();
            pause.QuitGame();
            Assert.Equal(1, Engine.TriggerCount(transition, "Start"));
            // The scene change waits for the transition; after 1.1 seconds of engine time the
            // active scene is the main menu.
            Engine.StepSeconds(1.1f);
            Assert.Equal(Constants.MAIN_MENU_SCENE_NAME, SceneManager.GetActiveScene().name);
            // A scene without a pause menu: escape and back do nothing.
            Scene<GameMenuInputHandler>();
            Engine.Load();
            // With no pause menu to act on, these presses are judged only by NoErrors: they must
            // log no error.
            Engine.Press("Escape");
            Engine.Press("Back");
            NoErrors();
        }

        [Fact]
        public void M11_FirstRunTutorialPagesThroughOnceAndResumes() {
            Engine.OpenScene(Constants.FIRST_LEVEL_SCENE_NAME);
            Tracker(Cheevo(Achievement.FirstRunTutorial));
            TutorialMenu tutorial = BuildTutorial(out GameObject root, out GameObject[] steps, out Button next, out Button previous);
            Engine.Load();
            Engine.Step();
            // On a first run the tutorial opens by itself at step one with Previous hidden, and
            // time stays stopped while it shows.
            Assert.True(root.activeSelf && steps[0].activeSelf && !previous.gameObject.activeSelf);
            Assert.Equal(0f, Time.timeScale);

            tutorial.ShowNextStep();
            tutorial.ShowNextStep();
            // Two Next presses reach the last of the three steps, where Previous is shown and Next
            // reads Finish.
            Assert.True(steps[2].activeSelf && !steps[1].activeSelf && previous.gameObject.activeSelf);
            Assert.Equal("Finish", next.GetComponentInChildren<TMP_Text>().text);
            tutorial.ShowPreviousStep();
            Assert.True(steps[1].activeSelf && !steps[2].activeSelf);
            Assert.Equal("Next", next.GetComponentInChildren<TMP_Text>().text);
            tutorial.ShowNextStep();
            // From step two, one Next reaches step three and the second acts as Finish, which
            // closes the root and restores time.
            tutorial.ShowNextStep();
            Assert.False(root.activeSelf);
            Assert.Equal(1f, Time.timeScale);

            // The second launch on the same save builds the same tutorial, which must now stay
            // closed with time running.
            Relaunch();
            Engine.OpenScene(Constants.FIRST_LEVEL_SCENE_NAME);
            Tracker(Cheevo(Achievement.FirstRunTutorial));
            BuildTutorial(out root, out _, out _, out _);
            Engine.Load();
            Engine.Step();
            Assert.False(root.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }

        [Fact]
        public void M12_ConsentPopupAsksOnceAndTheOptInStartsCollectionOnLaterLaunches() {
            // On the first launch, with settings hidden, the popup opens by itself and stops time
            // until it is answered.
            AnalyticsConsentPopup popup = AnalyticsLaunch(out _, false);
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Engine.Get<Toggle>(popup, "optInToggle").isOn = true;
            popup.ClosePopup();
            Engine.Step();
            // Comparing with null uses Unity's equality, which is true once the popup object has
            // been destroyed, here after the step that follows ClosePopup.
            Assert.True(popup == null);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(AnalyticsService.Instance.DataCollectionStarted);

            Relaunch();
            // On the later launch the popup stays closed, and collection starts from the stored
            // answer alone.
            popup = AnalyticsLaunch(out SettingsMenu settings);
            Assert.False(popup.gameObject.activeSelf);
            Assert.True(AnalyticsService.Instance.DataCollectionStarted);
            Assert.True(Shows(settings, "dataOptInToggle"));
            NoErrors();
        }

        [Fact]
        public void M13_OldSavesGateTheMainMenuUntilProgressIsResetAndTheChoiceStays() {
            AchievementTracker demo = Tracker(s_demoAchievements.Select(a => Cheevo(a)).ToArray());
            Engine.Load();
            // The slice skips index 0, so three achievements are completed; this matches the
            // TotalUnlocked of 3 after the relaunch.
            foreach (Achievement achievement in s_demoAchievements[1..]) { demo.CompleteAchievement(achievement); }
            Singleton<PersistentUpgrades>.Instance.ChangeCurrency(50);
            Relaunch();
            // A save holding that progress makes the next launch show the gate and block the main
            // menu, with the old progress still loaded.
            DemoLaunch(out DemoProgressCheckMenu menu, out GameObject display, out CanvasGroup mainMenu);
            Assert.True(display.activeSelf);
            Assert.False(mainMenu.interactable);
            Assert.Equal(50, Singleton<PersistentUpgrades>.Instance.Currency);
            Assert.Equal(3, Singleton<AchievementTracker>.Instance.TotalUnlocked);

            // ResetProgress opens the confirmation with the reset text; the progress is wiped once
            // ConfirmChoice runs.
            menu.ResetProgress();
            Assert.Equal("Reset?", Engine.Get<TMP_Text>(menu, "confirmationDisplay").text);
            Assert.True(Engine.Get<GameObject>(menu, "choiceConfirmationRoot").activeSelf);
            menu.ConfirmChoice();
            Assert.False(display.activeSelf);
            Assert.True(mainMenu.interactable);
            Assert.Equal(0, Singleton<PersistentUpgrades>.Instance.Currency);
            // After the reset the currency is 0 and one achievement stays unlocked, down from
            // three.
            Assert.Equal(1, Singleton<AchievementTracker>.Instance.TotalUnlocked);

            // The third launch keeps the choice: the gate stays hidden and the currency stays 0.
            Relaunch();
            DemoLaunch(out _, out display, out mainMenu);
            Assert.False(display.activeSelf);
            Assert.True(mainMenu.interactable);
            Assert.Equal(0, Singleton<PersistentUpgrades>.Instance.Currency);
            NoErrors();
        }

        [Fact]
        public void M14_StorePageOpensInTheSteamOverlayOrElseTheBrowser() {
            const string STORE = "https://store.steampowered.com/app/2479320/Pesticide_Not_Required/";
            // Without the Steam client running, every link, the store page included, goes to the
            // browser and is recorded in Application.openedUrls.
            OpenURL links = Scene<OpenURL>();
            Engine.Set(links, "url", "https://example.com/press");
            Engine.Load();
            links.OpenMainSteamPage();
            links.OpenMainDiscord();
            links.OpenPage();
            Assert.Equal(new[] { STORE, "https://discord.example/invite", "https://example.com/press" }, Application.openedUrls);
            Assert.Empty(SteamFriends.OpenedWebPages);

            // With the client running, the store page opens in the Steam overlay instead, and the
            // browser record stays at its three earlier links.
            Engine.SetSteamRunning(true);
            links.OpenMainSteamPage();
            Assert.Equal(new[] { STORE }, SteamFriends.OpenedWebPages);
            Assert.Equal(3, Application.openedUrls.Count);
        }

        [Fact]
        public void M15_EnteringTheHousePlaysTheDoorOfThePreviousScene() {
            // The manager is kept across scene loads with DontDestroyOnLoad, because
            // EnterHouseFrom expects it to be up already.
            Object.DontDestroyOnLoad(Scene<GameStateManager>().gameObject);
            Engine.Load();
            PlayableDirector director = EnterHouseFrom(Constants.GARDEN_SCENE_NAME, out _, out TimelineAsset garden);
            Assert.Same(garden, director.playableAsset);
            Assert.Equal(PlayState.Playing, director.state);
            // Coming from the first level picks the front-door timeline instead of the garden one.
            director = EnterHouseFrom(Constants.FIRST_LEVEL_SCENE_NAME, out TimelineAsset front, out _);
            Assert.Same(front, director.playableAsset);
            NoErrors();
        }
    }
}

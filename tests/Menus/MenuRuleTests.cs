/*
 * Checks menu rules by building only the scene parts each test needs, running Engine.Load and
 * Engine.Step, then driving the menus with direct calls or Engine.Press. Results are read from the
 * shared singletons, Time.timeScale and the menus' private fields through Engine.Get. Tests that
 * call Relaunch between phases check what carries over from one launch to the next. Most tests end
 * with NoErrors.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    public class MenuRuleTests : MenuTest {
        [Fact]
        public void MissingSettingsKeysFallBackToTheirDefaults() {
            // Only musicVolume and gameSpeed are written, so every other settings key is absent
            // from the file and has to come from a default.
            ESHelper.Save("musicVolume", 0.1f, SettingsMenu.SETTINGS_FILE_NAME);
            ESHelper.Save("gameSpeed", 3f, SettingsMenu.SETTINGS_FILE_NAME);
            ESHelper.StoreCachedFile(SettingsMenu.SETTINGS_FILE_NAME);
            Relaunch();
            // defaultVolume is set to 0.7 before Load. The checks below expect 0.7 for the missing
            // soundEffectsVolume and for the Sfx track, while musicVolume keeps the saved 0.1.
            SettingsMenu menu = Engine.Set(Settings(), "defaultVolume", 0.7f);
            Engine.Load();
            Engine.Step();

            SettingsData loaded = Singleton<GlobalSettingsData>.Instance.SettingsData;
            // Expected values: 0.1 from the file, 0.7 from defaultVolume, and 0, 1920 and 1080 for
            // the keys the file lacks.
            Assert.Equal((0.1f, 0.7f, 0f, 1920, 1080), (loaded.musicVolume, loaded.soundEffectsVolume, loaded.attackTransparency, loaded.resolutionWidth, loaded.resolutionHeight));
            // One bool per entry of s_toggles, in its order, from Shows on the loaded menu.
            Assert.Equal(new[] { true, true, true, false, true, false, true, false }, System.Array.ConvertAll(s_toggles, t => Shows(menu, t)));
            Assert.Equal(0.7f, MMSoundManager.Instance.GetTrackVolume(MMSoundManagerTrack.Sfx, false));
            // No "3x" entry: the dropdown and the time scale stay as they were.
            Assert.Equal(0, Engine.Get<TMP_Dropdown>(menu, "gameSpeedDropdown").value);
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }

        [Fact]
        public void ResolutionsAreListedByWidthOnceWithTheFastestRefreshAndTheCurrentOneChosen() {
            // 1920x1080 appears twice, at 144 and at 60. The dropdown should list three sizes
            // sorted by width, and the duplicate keeps the 144 refresh rate.
            Engine.SetScreenResolutions(
                new Resolution { width = 2560, height = 1440, refreshRate = 60 },
                new Resolution { width = 1920, height = 1080, refreshRate = 144 },
                new Resolution { width = 1280, height = 720, refreshRate = 60 },
                new Resolution { width = 1920, height = 1080, refreshRate = 60 });
            // The parallax is created before Load, so its ResetCount sees both SetResolution calls
            // below: two calls give 2.
            MMParallaxUI parallax = Scene<MMParallaxUI>();
            SettingsMenu menu = Settings();
            Engine.Load();
            Engine.Step();
            TMP_Dropdown dropdown = Engine.Get<TMP_Dropdown>(menu, "resolutionDropdown");
            Assert.Equal(new[] { "1280x720", "1920x1080", "2560x1440" }, dropdown.options.ConvertAll(o => o.text));
            // Index 1 is 1920x1080, the entry expected to be chosen for the current screen.
            Assert.Equal(1, dropdown.value);

            // SetResolution takes a dropdown index. Index 1 stores 144, the faster rate of the two
            // 1920x1080 modes. Index 0 switches the screen to 1280x720.
            menu.SetResolution(1);
            Assert.Equal(144, Singleton<GlobalSettingsData>.Instance.SettingsData.refreshRate);
            menu.SetResolution(0);
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            Assert.Equal(2, parallax.ResetCount);

            // 800x600 is not in the list, yet after PrepareResolutions the dropdown is expected at
            // index 2, the last entry (2560x1440).
            Screen.SetResolution(800, 600, true);
            menu.PrepareResolutions();
            Assert.Equal(2, dropdown.value);
        }

        [Fact]
        public void EscapeGoesToTheFirstOpenHousePanelInTurnThenToThePauseMenu() {
            // The house menu scene is opened first, so the map and compendium panels count as
            // house panels for Escape.
            Engine.OpenScene(Constants.HOUSE_MENU_SCENE_NAME);
            PauseMenu pause = Pause();
            Scene<GameMenuInputHandler>();
            MapSelectMenu map = Menu<MapSelectMenu>();
            CompendiumMenu compendium = Menu<CompendiumMenu>();
            Engine.Load();
            // The map opens before the compendium, and Escape is expected to close them in reverse
            // order.
            map.OpenMenu();
            compendium.OpenMenu();
            Engine.Step(30);

            // IsOpened turns false straight after the press. The compendium's active state is
            // checked only after another 30 steps.
            Engine.Press("Escape");
            Assert.False(compendium.IsOpened);
            Assert.True(map.IsOpened);
            Engine.Step(30);
            Assert.False(compendium.gameObject.activeSelf);
            Engine.Press("Escape");
            Assert.False(map.IsOpened);
            Assert.False(pause.IsPaused);
            // With no house panel left open, the third Escape pauses the game.
            Engine.Press("Escape");
            Assert.True(pause.IsPaused);
            NoErrors();
        }

        [Fact]
        public void BackClosesTheInnermostPauseLayerFirstAndResumesOnceSettingsHaveFaded() {
            PauseMenu pause = Pause();
            GameObject main = Engine.Get<GameObject>(pause, "mainRoot");
            GameObject settings = Engine.Get<GameObject>(pause, "settingsRoot");
            int exits = 0;
            // The listener counts settings exits and turns mainRoot back on. The exits count shows
            // that the first Back leaves settings exactly once.
            pause.onExitSettings.AddListener(() => { exits++; main.SetActive(true); });
            Scene<GameMenuInputHandler>();
            Engine.Load();
            Engine.Step();

            // The first Escape pauses and the quit confirmation is then shown. The second Escape
            // closes only that layer, and the game stays paused.
            Engine.Press("Escape");
            pause.ShowQuitConfirmation();
            Engine.Press("Escape");
            Assert.False(Engine.Get<GameObject>(pause, "quitConfirmationRoot").activeSelf);
            Assert.True(pause.IsPaused);

            // Settings are open with main hidden, so the first Back raises onExitSettings once
            // (exits becomes 1).
            main.SetActive(false);
            settings.SetActive(true);
            Engine.Press("Back");
            Assert.Equal(1, exits);
            // After the second Back, the game stays paused for five steps while settingsRoot is
            // active. One step after it is hidden, the game resumes with timeScale 1.
            Engine.Press("Back");
            Engine.Step(5);
            Assert.True(pause.IsPaused);
            settings.SetActive(false);
            Engine.Step();
            Assert.False(pause.IsPaused);
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }

        [Fact]
        public void TheTutorialWaitsForAGameplaySceneAndOpeningItAgainKeepsThePage() {
            Engine.OpenScene(Constants.HOUSE_MENU_SCENE_NAME);
            // The tracker holds FirstRunTutorial. In the house scene the tutorial root stays
            // hidden after load and the achievement stays incomplete.
            Tracker(Cheevo(Achievement.FirstRunTutorial));
            TutorialMenu tutorial = BuildTutorial(out GameObject root, out GameObject[] steps, out _, out _);
            Engine.Load();
            Engine.Step();
            Assert.False(root.activeSelf);
            Assert.False(Singleton<AchievementTracker>.Instance.IsComplete(Achievement.FirstRunTutorial));

            // Start, advance one page, then start again: the second StartTutorial keeps step 1
            // visible instead of going back to the first page.
            tutorial.StartTutorial();
            tutorial.ShowNextStep();
            tutorial.StartTutorial();
            Assert.True(steps[1].activeSelf);
            tutorial.EndTutorial();
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }

        [Fact]
        public void OptingOutAtThePopupIsSavedAndTheSettingsToggleSwitchesCollection() {
            // optInToggle is switched off before ClosePopup, so data collection never starts.
            AnalyticsConsentPopup popup = AnalyticsLaunch(out _);
            Engine.Get<Toggle>(popup, "optInToggle").isOn = false;
            popup.ClosePopup();
            Assert.False(AnalyticsService.Instance.DataCollectionStarted);

            // After the relaunch the popup stays hidden and collection stays off.
            // SetDataOptIn(true) then starts collection at once.
            Relaunch();
            popup = AnalyticsLaunch(out SettingsMenu settings);
            Assert.False(popup.gameObject.activeSelf);
            Assert.False(AnalyticsService.Instance.DataCollectionStarted);
            Assert.False(Shows(settings, "dataOptInToggle"));
            settings.SetDataOptIn(true);
            Assert.True(AnalyticsService.Instance.DataCollectionStarted);

            // The opt-in holds across another relaunch. Opting out stops collection and clears
            // dataOptIn in the settings data.
            Relaunch();
            AnalyticsLaunch(out settings);
            Assert.True(AnalyticsService.Instance.DataCollectionStarted);
            settings.SetDataOptIn(false);
            Assert.False(AnalyticsService.Instance.DataCollectionStarted);
            Assert.False(Singleton<GlobalSettingsData>.Instance.SettingsData.dataOptIn);
            NoErrors();
        }

        [Fact]
        public void KeepingOldProgressKeepsItAndCancelReturnsToTheChoice() {
            // Currency gained before the relaunch is the old progress the demo check is shown for.
            Singleton<PersistentUpgrades>.Instance.ChangeCurrency(50);
            Relaunch();
            DemoLaunch(out DemoProgressCheckMenu menu, out GameObject display, out CanvasGroup mainMenu);
            // ResetProgress followed by CancelConfirmation hides choiceConfirmationRoot and makes
            // the choice display's CanvasGroup interactable again, with nothing reset.
            menu.ResetProgress();
            menu.CancelConfirmation();
            Assert.False(Engine.Get<GameObject>(menu, "choiceConfirmationRoot").activeSelf);
            Assert.True(display.GetComponent<CanvasGroup>().interactable);
            // KeepProgress fills the confirmation text. ConfirmChoice then makes the main menu
            // interactable and leaves the 50 currency in place.
            menu.KeepProgress();
            Assert.Equal("Keep?", Engine.Get<TMP_Text>(menu, "confirmationDisplay").text);
            menu.ConfirmChoice();
            Assert.True(mainMenu.interactable);
            Assert.Equal(50, Singleton<PersistentUpgrades>.Instance.Currency);
            NoErrors();
        }

        [Fact]
        public void AFreshInstallIsNeverAskedAboutOldSaves() {
            // On a launch with no saved progress, the check display stays hidden and the main menu
            // takes input at once.
            DemoLaunch(out _, out GameObject display, out CanvasGroup mainMenu);
            Assert.False(display.activeSelf);
            Assert.True(mainMenu.interactable);
            // Currency earned during the first launch still does not bring up the prompt on the
            // relaunch below.
            Singleton<PersistentUpgrades>.Instance.ChangeCurrency(10);

            Relaunch();
            DemoLaunch(out _, out display, out mainMenu);
            Assert.False(display.activeSelf);
            Assert.True(mainMenu.interactable);
        }
    }
}

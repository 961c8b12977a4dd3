using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Elvinor.FrogeSurvivors.Host {
    /// <summary>
    /// The start: builds one run scene from the game's classes, as the scene and its prefabs hold them,
    /// and steps frames until the run is won, the player dies or the given number of days has passed.
    /// Where the game waits for the player it answers with a fixed rule, through the methods a button
    /// would call; it prints a line for each event the game raises and a closing summary.
    /// </summary>
    public static class Program {
        public const int DefaultDays = 2;
        public const int Seed = 12345;

        /// <summary>Optional argument: the number of in-game days to play (the run is won after them).</summary>
        public static int Main(string[] a_args) {
            int days = a_args.Length > 0 && int.TryParse(a_args[0], out int n) && n > 0 ? n : DefaultDays;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Reset();
            s_achievementsShown = 0;
            s_weaponPopupAnswered = false;
            s_fishCaughtAt.Clear();
            Engine.FrameTime = 1f / 30f;
            Engine.Seed(Seed);
            RunScene.Handles h = RunScene.Build(new RunScene.Options { Days = days });
            Subscribe(h);

            Console.WriteLine($"Run: {h.CharacterProps.character} on {h.Waves.MapName}, {days} days, saves in {Application.persistentDataPath}");
            float dayFrames = (h.TimeKeeper.DayLengthSeconds + 10f) / Engine.FrameTime;
            int maxFrames = (int)((days + 1) * dayFrames) + 600;
            int frame = 0;
            // The first frame runs the Starts, which hide the screens and menus.
            do {
                Engine.Step();
                Answer(h);
                frame++;
            } while (frame < maxFrames && !h.WinScreen.IsVisible && !h.DeathScreen.IsVisible);
            Summary(h, frame);
            // Quitting unloads the scene: each object's own OnDisable writes its save file.
            Engine.Quit();
            return 0;
        }

        private static void Print(string a_line) {
            Console.WriteLine($"[{Time.time,7:0.0}s] {a_line}");
        }

        /// <summary>One line for each event the game raises.</summary>
        private static void Subscribe(RunScene.Handles h) {
            TimeKeeper keeper = h.TimeKeeper;
            keeper.onNightStarted.AddListener(() => Print($"Night falls on day {keeper.CurrentDay}"));
            keeper.onNightEnded.AddListener(() => Print($"Night ends: {h.DayText.text} begins after the break, the shop opens"));
            keeper.onNewDayStart.AddListener(() => Print($"Day {keeper.CurrentDay} starts"));
            keeper.onLastDayEnded.AddListener(() => Print("The last day has ended"));
            keeper.onGameWon.AddListener(() => Print("The run is won"));
            h.Kills.onKillCounted += () => Print($"Enemy killed (kills: {h.Kills.NumKills})");
            int coins = 0;
            h.PlayerCurrency.onCurrencyAdded.AddListener(() => {
                Print($"Coins +{h.PlayerCurrency.Amount - coins} (total {h.PlayerCurrency.Amount})");
                coins = h.PlayerCurrency.Amount;
            });
            h.PlayerCurrency.onCurrencyRemoved.AddListener(() => {
                Print($"Coins spent: {coins - h.PlayerCurrency.Amount} (total {h.PlayerCurrency.Amount})");
                coins = h.PlayerCurrency.Amount;
            });
            h.PlayerExp.onPreLevelUp += a_level => Print($"Level up to {a_level}");
            h.Farm.onCropPlanted += a_plot => Print($"Planted {a_plot.PlantedSeed.seedName} in {a_plot.name}");
            h.Farm.onCropHarvest += a_plot => Print($"Harvested {a_plot.PlantedSeed.seedName} from {a_plot.name} (harvests: {h.Farm.NumCropsHarvested})");
            h.Farm.onWeaponHarvest += a_plot => Print($"Weapon harvested: {a_plot.PlantedSeed.weaponPrefab.WeaponType}");
            h.Fishing.onFishCaught += () => Print($"Fish caught (fish: {h.Fishing.NumFishCaught})");
            h.Mining.onOreMined += () => Print($"Ore mined (ore: {h.Mining.NumOresMined})");
            h.PlayerHealth.onAppleCollected += () => Print($"Apple eaten (health {h.PlayerHealth.CurrentHealth:0}/{h.PlayerHealth.MaxHealth:0})");
            h.PlayerHealth.onDie += () => Print("The player dies");
            h.Pets.onPetSpawn += a_pet => Print($"Pet joins: {a_pet.PetType}");
        }

        private static int s_achievementsShown;
        private static bool s_weaponPopupAnswered;
        private static readonly Dictionary<Fish, float> s_fishCaughtAt = new Dictionary<Fish, float>();
        private const float FishCaughtFeedbackSeconds = 0.5f;

        /// <summary>
        /// The fixed rule for what the game waits on: the first level-up option, the first option of a
        /// weapon level-up, buying the first seeds offered and closing the shop; and the end events of
        /// the feedbacks the game waits on (menu opened and closed, a caught fish's feedback).
        /// </summary>
        private static void Answer(RunScene.Handles h) {
            if (h.LevelUpMenu.IsOpened) {
                // The opening feedback unlocks the cards; the first card is chosen; the closing
                // feedback ends in CloseMenu.
                h.LevelUpMenu.SetButtonsInteractable(true);
                LevelUpRewardButton first = h.RewardButtons.First(b => b.gameObject.activeSelf);
                Print($"Level-up reward taken: {Engine.Get<TMP_Text>(first, "rewardTitle").text}");
                first.ChooseReward();
                h.LevelUpMenu.CloseMenu();
            }
            GameObject popup = Engine.Get<GameObject>(h.WeaponLevelUpPopup, "rootObject");
            if (popup.activeSelf && !s_weaponPopupAnswered) {
                s_weaponPopupAnswered = true;
                Print($"Weapon level up: {Engine.Get<TMP_Text>(h.WeaponLevelUpPopup, "weaponLevelDisplay").text}, option one taken");
                h.WeaponLevelUpPopup.SetButtonsInteractable(true);
                h.WeaponLevelUpPopup.SelectOptionOne();
                h.WeaponLevelUpPopup.FadeCanvasGroupAndClose();
            } else if (!popup.activeSelf) {
                s_weaponPopupAnswered = false;
            }
            if (Engine.Get<GameObject>(h.NewWeaponPopup, "rootObject").activeSelf) {
                Print($"New weapon: {Engine.Get<TMP_Text>(h.NewWeaponPopup, "weaponNameDisplay").text}");
                h.NewWeaponPopup.ClosePopup();
            }
            if (h.Shop.IsOpen) {
                Print($"Shop opened (times: {h.Shop.TimesOpened})");
                foreach (SeedBuyOption option in h.ExpSeedOptions) {
                    if (option.CanBuyAny() && option.TryBuy(1)) { Print($"Bought a {option.BoundSeed.seedName} seed"); }
                }
                h.Shop.CloseShop();
            }
            // A caught fish's feedback plays for a moment and ends in OnFeedbacksEnd.
            foreach (Fish fish in Fish.SpawnedFish.ToArray()) {
                if (!fish.IsFinishedFishing) { continue; }
                if (!s_fishCaughtAt.TryGetValue(fish, out float caughtAt)) { s_fishCaughtAt[fish] = Time.time; }
                else if (Time.time - caughtAt >= FishCaughtFeedbackSeconds) {
                    s_fishCaughtAt.Remove(fish);
                    fish.OnFeedbacksEnd();
                }
            }
            while (s_achievementsShown < h.RunAchievements.RunAchievements.Count) {
                Print($"Achievement: {h.RunAchievements.RunAchievements[s_achievementsShown++].condition}");
            }
            if (h.WinScreen.IsVisible) { Print("Win screen shown"); }
            if (h.DeathScreen.IsVisible) { Print("Death screen shown"); }
        }

        private static void Summary(RunScene.Handles h, int a_frames) {
            Console.WriteLine("---- Summary ----");
            string end = h.WinScreen.IsVisible ? "won" : h.DeathScreen.IsVisible ? "died" : "stopped";
            Console.WriteLine($"Run {end} after {a_frames} frames ({Time.time:0.0}s), days passed: {h.TimeKeeper.NumDaysPassed}");
            Console.WriteLine($"Level {h.PlayerExp.CurrentLevel}, health {h.PlayerHealth.CurrentHealth:0}/{h.PlayerHealth.MaxHealth:0}, coins {h.PlayerCurrency.Amount}");
            Console.WriteLine($"Kills {h.Kills.NumKills}, harvests {h.Farm.NumCropsHarvested}, fish {h.Fishing.NumFishCaught}, ore {h.Mining.NumOresMined}");
            Console.WriteLine($"Weapons {string.Join(", ", h.Weapons.ActiveWeapons.Select(w => $"{w.WeaponType} LV {w.CurrentLevel}"))}");
            Console.WriteLine($"Achievements this run {h.RunAchievements.RunAchievements.Count}, gems {h.PersistentUpgrades.Currency} ({h.RunGems.RunTotal} this run), shop opened {h.Shop.TimesOpened} times");
            Console.WriteLine($"Errors {Engine.Errors.Count}");
        }
    }
}

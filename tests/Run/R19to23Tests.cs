using System.IO;
using System.Linq;
using MoreMountains.Feedbacks;
using Steamworks;
using TMPro;
using UnityEngine;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    public class R19to23Tests : GameTest {
        // ---- scene parts ----

        private static AchievementInstance Cheevo(Achievement a_achievement, string a_condition = "", int a_gems = 0, bool a_hidden = false) {
            AchievementInstance instance = ScriptableObject.CreateInstance<AchievementInstance>();
            instance.achievement = a_achievement;
            instance.condition = a_condition;
            instance.metaCurrencyReward = a_gems;
            instance.isHiddenFromMenu = a_hidden;
            return instance;
        }

        /// <summary>The persistent tracker listing the given achievements and the hidden all-unlocked one.</summary>
        private static AchievementTracker Tracker(params AchievementInstance[] a_instances) {
            AchievementTracker tracker = Scene<AchievementTracker>();
            Engine.Set(tracker, "achievementInstances", a_instances.Append(Cheevo(Achievement.UnlockAllAchievements, a_hidden: true)).ToList());
            return tracker;
        }

        /// <summary>The in-run popup that shows unlocked achievements.</summary>
        private static (MMF_Player popup, TMP_Text body) Popup() {
            RunAchievementHolder holder = Scene<RunAchievementHolder>();
            MMF_Player popup = Scene<MMF_Player>("Popup", holder.transform);
            TMP_Text body = Scene<TextMeshProUGUI>("Body", holder.transform);
            Engine.Set(holder, "achievementUnlockedFeedbacks", popup);
            Engine.Set(holder, "achievementBodyDisplay", body);
            return (popup, body);
        }

        /// <summary>The player's body (layer and tag the triggers check) with its currency.</summary>
        private static GameObject Player(int a_coins = 0) {
            PlayerComponents components = Scene<PlayerComponents>("PlayerRoot");
            GameObject body = Engine.SceneObject("Player", components.transform);
            body.layer = LayerMask.NameToLayer("Player");
            body.tag = "Player";
            body.AddComponent<CircleCollider2D>();
            Engine.Set(body.AddComponent<PlayerRunCurrency>(), "currencyDisplay", Scene<TextMeshProUGUI>("Coins"));
            Engine.Set(components, "playerObject", body);
            if (a_coins > 0) { Engine.Set(body.GetComponent<PlayerRunCurrency>(), "<Amount>k__BackingField", a_coins); }
            return body;
        }

        /// <summary>A run of one short day: settings, clock, the (sleeping) movement and full health.</summary>
        private static TimeKeeper RunClock(float a_dayLength = 2f, int a_days = 1) {
            Scene<GlobalSettingsData>().SettingsData = new SettingsData { gameSpeed = 1f };
            TimeKeeper keeper = Scene<TimeKeeper>();
            Engine.Set(keeper, "timerDisplay", Scene<TextMeshProUGUI>("Timer"));
            Engine.Set(keeper, "dayDisplay", Scene<TextMeshProUGUI>("Day"));
            Engine.Set(keeper, "clockArmPivot", new GameObject("Clock").transform);
            Engine.Set(keeper, "dayLengthSeconds", a_dayLength);
            Engine.Set(keeper, "totalNumDays", a_days);
            GameObject asleep = Engine.SceneObject("Asleep");
            asleep.SetActive(false);
            Engine.SceneObject("Movement", asleep.transform).AddComponent<PlayerMovement>();
            Engine.Set(Engine.SceneObject("Health", asleep.transform).AddComponent<PlayerHealth>(), "m_currentHealth", 100f);
            return keeper;
        }

        private static DuckBehaviour Duck(Vector3 a_position) {
            DuckBehaviour duck = Scene<DuckBehaviour>("Duck");
            duck.transform.position = a_position;
            CircleCollider2D trigger = duck.gameObject.AddComponent<CircleCollider2D>();
            trigger.isTrigger = true;
            Engine.Set(duck, "triggerCollider", trigger);
            Engine.Set(duck, "spriteRenderer", duck.gameObject.AddComponent<SpriteRenderer>());
            Engine.Set(duck, "particleDuck", duck.gameObject.AddComponent<ParticleSystem>());
            Engine.Set(duck, "onScaredFeedbacks", Scene<MMF_Player>("Quack", duck.transform));
            return duck;
        }

        private static WoofSpawner Rosco(bool a_inRunShop) {
            GameObject woof = Engine.Prefab("Woof");
            Engine.SceneObject("Feedbacks", woof.transform).AddComponent<MMF_Player>();
            WoofSpawner spawner = Scene<WoofSpawner>("Rosco");
            Engine.Set(spawner, "woofPrefab", woof);
            Engine.Set(spawner, "isInRunShop", a_inRunShop);
            return spawner;
        }

        private static bool OnSteam(Achievement a_achievement) {
            SteamUserStats.GetAchievement(a_achievement.ToString(), out bool achieved);
            return achieved;
        }

        /// <summary>Unloads everything, as quitting does, and starts again on the same save folder.</summary>
        private void Reopen() {
            Engine.Reset();
            ResetStatics();
            Engine.SetDataPath(SaveFolder);
        }

        // ---- R20 achievements ----

        [Fact]
        public void R20_AchievementsAreEarnedOnceSavedPayGemsPopUpAndReachSteam() {
            (MMF_Player popup, TMP_Text body) = Popup();
            AchievementTracker tracker = Tracker(Cheevo(Achievement.PetRosco100, "Pet Rosco 100 times", 5), Cheevo(Achievement.Catch50Fish, "Catch 50 fish"), Cheevo(Achievement.HitlessRun));
            Engine.Load();
            Engine.Step();

            tracker.CompleteAchievement(Achievement.PetRosco100);
            Engine.Step();
            Assert.True(tracker.IsComplete(Achievement.PetRosco100));
            Assert.Equal(1, tracker.TotalUnlocked);
            Assert.Equal(5, PersistentUpgrades.Instance.Currency);
            Assert.Equal("Pet Rosco 100 times", body.text);
            Assert.Equal(1, popup.PlayCount);
            Assert.Equal(0, SteamUserStats.StoreCount);

            // Steam starts: the earlier unlock is pushed, a new one goes straight up.
            Engine.SetSteamRunning(true);
            Engine.Step();
            Assert.True(OnSteam(Achievement.PetRosco100));
            tracker.CompleteAchievement(Achievement.Catch50Fish);
            Assert.True(OnSteam(Achievement.Catch50Fish));
            Assert.Equal("Catch 50 fish", body.text);

            // The save is written once the debounce runs out, before any quit.
            Engine.StepSeconds(11.5f);
            Assert.True(File.Exists(Path.Combine(SaveFolder, AchievementTracker.SAVE_FILE_NAME)));
            Reopen();
            AchievementTracker loaded = Tracker(Cheevo(Achievement.PetRosco100), Cheevo(Achievement.Catch50Fish), Cheevo(Achievement.HitlessRun));
            Engine.Load();
            Assert.Equal(2, loaded.TotalUnlocked);
            Assert.True(loaded.IsComplete(Achievement.Catch50Fish));
            Assert.False(loaded.IsComplete(Achievement.HitlessRun));
            Assert.Equal(5, PersistentUpgrades.Instance.Currency);
            NoErrors();
        }

        [Fact]
        public void AnAchievementCompletedTwicePaysAndShowsOnceAndHiddenOnesDoNotPopUp() {
            (MMF_Player popup, TMP_Text body) = Popup();
            AchievementTracker tracker = Tracker(Cheevo(Achievement.Catch50Fish, "Catch 50 fish", 3), Cheevo(Achievement.HitlessRun, "No hits"), Cheevo(Achievement.PetRosco100, "Secret", 2, a_hidden: true));
            Engine.SetSteamRunning(true);
            Engine.Load();
            Engine.Step();

            tracker.CompleteAchievement(Achievement.Catch50Fish);
            tracker.CompleteAchievement(Achievement.Catch50Fish);
            Engine.Step(3);
            Assert.Equal(1, tracker.TotalUnlocked);
            Assert.Equal(3, PersistentUpgrades.Instance.Currency);
            Assert.Equal(1, popup.PlayCount);
            Assert.Equal(1, SteamUserStats.StoreCount);

            // Hidden: paid and sent to Steam, but no popup, and not needed for "all".
            tracker.CompleteAchievement(Achievement.PetRosco100);
            Engine.Step(3);
            Assert.Equal(5, PersistentUpgrades.Instance.Currency);
            Assert.Equal(1, popup.PlayCount);
            Assert.Equal("Catch 50 fish", body.text);
            Assert.True(OnSteam(Achievement.PetRosco100));
            Assert.False(tracker.IsComplete(Achievement.UnlockAllAchievements));
            tracker.CompleteAchievement(Achievement.HitlessRun);
            Assert.True(tracker.IsComplete(Achievement.UnlockAllAchievements));
            Assert.Equal(4, tracker.TotalUnlocked);
            NoErrors();
        }

        // ---- R22 ducks ----

        [Fact]
        public void R22_ScaringADuckLosesTheNoScaredDucksAchievement() {
            GameObject player = Player();
            AchievementTracker tracker = Tracker(Cheevo(Achievement.DontScareDucks, "Don't scare any ducks"));
            TimeKeeper keeper = RunClock();
            DuckBehaviour duck = Duck(new Vector3(5f, 0f, 0f));
            Engine.Load();
            Engine.Step();
            Assert.False(DuckBehaviour.WereAnyScared);

            player.transform.position = new Vector3(5f, 0.5f, 0f);
            Engine.Step();
            Assert.True(DuckBehaviour.WereAnyScared);
            Assert.False(duck.GetComponent<SpriteRenderer>().enabled);
            Assert.True(duck.GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(1, duck.GetComponentInChildren<MMF_Player>().PlayCount);

            Assert.True(Engine.StepUntil(() => keeper.IsPastLastDay, 600));
            Assert.False(tracker.IsComplete(Achievement.DontScareDucks));
            Engine.StepSeconds(7f);
            Assert.True(duck == null);
            NoErrors();
        }

        [Fact]
        public void DucksLeftAloneEarnTheAchievementOnlyOnAMapWithDucks() {
            Player();
            AchievementTracker tracker = Tracker(Cheevo(Achievement.DontScareDucks));
            TimeKeeper keeper = RunClock();
            Engine.Load();
            Assert.True(Engine.StepUntil(() => keeper.IsPastLastDay, 600));
            Assert.False(tracker.IsComplete(Achievement.DontScareDucks));

            Reopen();
            Player();
            tracker = Tracker(Cheevo(Achievement.DontScareDucks));
            keeper = RunClock();
            Duck(new Vector3(5f, 0f, 0f));
            // Something other than the player's body (an enemy) wanders through the duck.
            GameObject enemy = Engine.SceneObject("Enemy");
            enemy.layer = LayerMask.NameToLayer("Enemy");
            enemy.AddComponent<CircleCollider2D>();
            Engine.Load();
            Engine.Step();
            enemy.transform.position = new Vector3(5f, 0f, 0f);
            Assert.True(Engine.StepUntil(() => keeper.IsPastLastDay, 600));
            Assert.False(DuckBehaviour.WereAnyScared);
            Assert.True(tracker.IsComplete(Achievement.DontScareDucks));
            NoErrors();
        }

        // ---- R23 woofs ----

        [Fact]
        public void R23_TheHundredthWoofInTheShopEarnsAnAchievement() {
            WoofSpawner rosco = Rosco(true);
            AchievementTracker tracker = Tracker(Cheevo(Achievement.PetRosco100, "Pet Rosco 100 times"));
            Engine.Load();
            Engine.Step();

            rosco.SpawnWoof();
            Transform woof = rosco.transform.GetChild(0);
            Assert.Equal(1, woof.GetComponentInChildren<MMF_Player>().PlayCount);
            for (int i = 1; i < 99; i++) { rosco.SpawnWoof(); }
            Assert.False(tracker.IsComplete(Achievement.PetRosco100));
            rosco.SpawnWoof();
            Assert.True(tracker.IsComplete(Achievement.PetRosco100));
            Engine.StepSeconds(1.1f);
            Assert.Equal(0, rosco.transform.childCount);
            NoErrors();
        }

        [Fact]
        public void WoofsOutsideTheRunShopEarnNothing() {
            WoofSpawner rosco = Rosco(false);
            AchievementTracker tracker = Tracker(Cheevo(Achievement.PetRosco100));
            Engine.Load();
            for (int i = 0; i < 120; i++) { rosco.SpawnWoof(); }
            Assert.False(tracker.IsComplete(Achievement.PetRosco100));
        }
    }
}

/*
 * Checks the run shop, achievements, end-of-run analytics, ducks and Rosco's woofs. Private
 * builder helpers place only the parts each test needs and fill their private fields with
 * Engine.Set before Engine.Load. OpenShop adds coins after Load and walks the player in after the
 * first night, so every shop test starts with the shop open and clicks allowed. Tests then call
 * shop options, the tracker and the death screen directly, and read results through Engine.Get,
 * SteamUserStats, AnalyticsService and the singletons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elvinor.FrogeSurvivors.Host;
using MoreMountains.Feedbacks;
using Steamworks;
using TMPro;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    public class R19to23Tests : GameTest {
        // ---- scene parts ----

        /// <summary>The in-run popup that shows unlocked achievements.</summary>
        private static (MMF_Player popup, TMP_Text body) Popup() {
            RunAchievementHolder holder = Scene<RunAchievementHolder>();
            MMF_Player popup = Scene<MMF_Player>("Popup", holder.transform);
            TMP_Text body = Scene<TextMeshProUGUI>("Body", holder.transform);
            // The feedback player and body text are children of the holder, wired into its private
            // fields. The achievement tests read the popup's PlayCount and the body text from
            // them.
            Engine.Set(holder, "achievementUnlockedFeedbacks", popup);
            Engine.Set(holder, "achievementBodyDisplay", body);
            return (popup, body);
        }

        /// <summary>The player's body, with the layer and tag the triggers check.</summary>
        private static GameObject Player() {
            PlayerComponents components = Scene<PlayerComponents>("PlayerRoot");
            GameObject body = Engine.SceneObject("Player", components.transform);
            body.layer = LayerMask.NameToLayer("Player");
            body.tag = "Player";
            body.AddComponent<CircleCollider2D>();
            Engine.Set(components, "playerObject", body);
            return body;
        }

        /// <summary>A run of one short day: settings, clock, the (sleeping) movement and full health.</summary>
        private static TimeKeeper RunClock() {
            Scene<GlobalSettingsData>().SettingsData = new SettingsData { gameSpeed = 1f };
            TimeKeeper keeper = Scene<TimeKeeper>();
            Engine.Set(keeper, "timerDisplay", Scene<TextMeshProUGUI>("Timer"));
            Engine.Set(keeper, "dayDisplay", Scene<TextMeshProUGUI>("Day"));
            Engine.Set(keeper, "clockArmPivot", new GameObject("Clock").transform);
            // A single 2 s day keeps the duck tests' wait for IsPastLastDay short.
            Engine.Set(keeper, "dayLengthSeconds", 2f);
            Engine.Set(keeper, "totalNumDays", 1);
            // Movement and health are added under an inactive object, so they get no Awake or
            // Update calls while it stays inactive. SetHealthToFull is called on health directly.
            GameObject asleep = Engine.SceneObject("Asleep");
            asleep.SetActive(false);
            Engine.SceneObject("Movement", asleep.transform).AddComponent<PlayerMovement>();
            Engine.SceneObject("Health", asleep.transform).AddComponent<PlayerHealth>().SetHealthToFull();
            return keeper;
        }

        private static DuckBehaviour Duck(Vector3 a_position) {
            DuckBehaviour duck = Scene<DuckBehaviour>("Duck");
            duck.transform.position = a_position;
            // The duck's trigger collider is what the player's body enters in R22. The sprite,
            // particles and Quack feedback are the parts that test checks after a scare.
            CircleCollider2D trigger = duck.gameObject.AddComponent<CircleCollider2D>();
            trigger.isTrigger = true;
            Engine.Set(duck, "triggerCollider", trigger);
            Engine.Set(duck, "spriteRenderer", duck.gameObject.AddComponent<SpriteRenderer>());
            Engine.Set(duck, "particleDuck", duck.gameObject.AddComponent<ParticleSystem>());
            Engine.Set(duck, "onScaredFeedbacks", Scene<MMF_Player>("Quack", duck.transform));
            return duck;
        }

        private static WoofSpawner Rosco(bool a_inRunShop) {
            // The woof prefab carries an MMF_Player child. Spawned woofs end up as children of the
            // spawner, which is where R23 finds them.
            GameObject woof = Engine.Prefab("Woof");
            Engine.SceneObject("Feedbacks", woof.transform).AddComponent<MMF_Player>();
            WoofSpawner spawner = Scene<WoofSpawner>("Rosco");
            Engine.Set(spawner, "woofPrefab", woof);
            // Only woofs from a spawner with isInRunShop set count toward PetRosco100, as R23
            // shows.
            Engine.Set(spawner, "isInRunShop", a_inRunShop);
            return spawner;
        }

        private static bool OnSteam(Achievement a_achievement) {
            // Reads the achieved flag stored under the enum's name. The call's own return value is
            // ignored.
            SteamUserStats.GetAchievement(a_achievement.ToString(), out bool achieved);
            return achieved;
        }

        /// <summary>The run scene with the whole shop: the info panels, the pet, plot and reroll slots, a
        /// locked plot, two pets to offer and four exp seeds whose price rises by half a base a day.</summary>
        private class ShopScene {
            public RunScene.Handles Run;
            public RunShop Shop;
            public ExpSeedInfoDisplay ExpInfo;
            public PetBuyInfoDisplay PetInfo;
            public PlotBuyInfoDisplay PlotInfo;
            public RerollBuyInfoDisplay RerollInfo;
            public PetBuyOption Pet;
            public PlotBuyOption Plot;
            public RerollShopOption Reroll;
            public PlotSegment Segment;
            /// <summary>
            /// These read live from the run, so they follow purchases and rerolls. Exp and Weapon
            /// are the first slot of each seed type.
            /// </summary>
            public int Coins => Run.PlayerCurrency.Amount;
            public SeedBuyOption Exp => Run.ExpSeedOptions[0];
            public SeedBuyOption Weapon => Run.WeaponSeedOptions[0];
        }

        private ShopScene OpenShop(int a_coins = 2000) {
            // Five 4 s days with no enemies and no starting seeds.
            ShopScene s = new ShopScene { Run = RunScene.Build(new RunScene.Options { Days = 5, DayLengthSeconds = 4f, Enemies = 0, StartExpSeeds = 0, StartWeaponSeeds = 0 }) };
            s.Shop = s.Run.Shop;
            BuyableSeedsProps buyable = Engine.Get<BuyableSeedsProps>(s.Shop, "buyableSeedsSO");
            // Two seeds are added to the exp list. The loop then gives every exp seed a matching
            // name and seedName and a daily base cost multiplier of 1.5.
            buyable.expSeeds.Add(ScriptableObject.CreateInstance<Seed>());
            buyable.expSeeds.Add(ScriptableObject.CreateInstance<Seed>());
            for (int i = 0; i < buyable.expSeeds.Count; i++) {
                buyable.expSeeds[i].name = buyable.expSeeds[i].seedName = "Exp" + i;
                buyable.expSeeds[i].dailyBaseCostMultiplier = 1.5f;
            }

            Transform ui = Engine.Get<GameObject>(s.Shop, "rootShopUI").transform;
            ShopInfoBoxManager infoBox = Part<ShopInfoBoxManager>("InfoBox", ui);
            s.ExpInfo = Part<ExpSeedInfoDisplay>("ExpInfo", infoBox.transform);
            // The info box shows one panel; the others wait hidden, never woken, until first shown.
            Part<WeaponSeedInfoDisplay>("WeaponInfo", infoBox.transform).gameObject.SetActive(false);
            s.PlotInfo = Part<PlotBuyInfoDisplay>("PlotInfo", infoBox.transform);
            s.PetInfo = Part<PetBuyInfoDisplay>("PetInfo", infoBox.transform);
            s.RerollInfo = Part<RerollBuyInfoDisplay>("RerollInfo", infoBox.transform);
            foreach (Component panel in new Component[] { s.PlotInfo, s.PetInfo, s.RerollInfo }) { panel.gameObject.SetActive(false); }
            s.Pet = Part<PetBuyOption>("PetOption", ui);
            PetRewardOption reward = Part<PetRewardOption>("PetReward", s.Pet.transform);
            // Two pets of different types, each given a PetCollectLootState, are the ones
            // PetRewardOption can offer.
            PlayerPet retriever = PetPrefab("Golden Retriever", PetType.Collector), cat = PetPrefab("Cat", PetType.Combat);
            retriever.gameObject.AddComponent<PetCollectLootState>();
            cat.gameObject.AddComponent<PetCollectLootState>();
            Engine.Set(reward, "allPets", new[] { retriever, cat });
            Engine.Set(s.Pet, "petRewardOption", reward);
            Singleton<SelectedPetCosmeticsHolder>.Instance.SetSelectedPet(retriever);
            Singleton<SelectedPetCosmeticsHolder>.Instance.SetSelectedPet(cat);
            s.Plot = Part<PlotBuyOption>("PlotOption", ui);
            s.Reroll = Part<RerollShopOption>("RerollOption", ui);
            Engine.Get<TMP_Text>(s.Reroll, "costDisplay").text = "<sprite=0>";
            Engine.Set(s.Shop, "infoBoxManager", infoBox);
            Engine.Set(s.Shop, "petOption", s.Pet);
            Engine.Set(s.Shop, "playerInfoDisplay", Part<ShopPlayerInfoDisplay>("PlayerInfo", ui));

            s.Segment = Scene<PlotSegment>("PlotSegment");
            // The one locked segment is what a plot purchase reveals; R19 checks it with
            // activeSelf.
            Engine.Set(Scene<PlotUnlocker>(), "lockedSegments", new List<PlotSegment> { s.Segment });
            Scene<GameMenuInputHandler>();
            // Coins are added after Load, and only then does the walk-in open the first shop.
            Engine.Load();
            s.Run.PlayerCurrency.AddCurrency(a_coins);
            WalkInAfterTheNight(s.Run);
            return s;
        }

        /// <summary>The player waits away from the farm, fish and ore until the night ends, then walks through the door.</summary>
        private static void WalkInAfterTheNight(RunScene.Handles a_run) {
            Transform player = a_run.Player.PlayerTransform;
            // The player waits at (10, 10) until the entry trigger turns on. Moving to the origin
            // is then expected to open the shop in one step.
            player.position = new Vector3(10f, 10f, 0f);
            // 3000 steps is the most the test waits for the night to end.
            Assert.True(Engine.StepUntil(() => Engine.Get<PlayerEntryTrigger>(a_run.Shop, "entryTrigger").gameObject.activeSelf, 3000));
            player.position = Vector3.zero;
            Engine.Step();
            Assert.True(a_run.Shop.IsOpen);
            // Rewards ignore clicks made within a quarter second of appearing.
            Engine.StepSeconds(0.3f);
        }

        private static void NextShop(ShopScene a_scene) {
            // Each later shop is reached by closing this one and waiting out the next night.
            // TimesOpened counts every walk-in.
            a_scene.Shop.CloseShop();
            WalkInAfterTheNight(a_scene.Run);
        }

        /// <summary>A shop part under a parent, its empty UI references filled with blank parts.</summary>
        private static T Part<T>(string a_name, Transform a_parent) where T : Component {
            GameObject go = new GameObject(a_name);
            go.transform.SetParent(a_parent, false);
            T part = go.AddComponent<T>();
            RunScene.Blank(go);
            return part;
        }

        // ---- R19 the run shop ----

        [Fact]
        public void R19_TheRunShopOpensAfterANightAndSellsSeedsAPetAPlotAndRerolls() {
            ShopScene s = OpenShop();
            // The first walk-in opened the shop once, paused the game and played its feedback
            // once.
            Assert.Equal(1, s.Shop.TimesOpened);
            Assert.True(GameStateManager.Instance.IsPaused);
            Assert.Equal(1, Engine.Get<MMF_Player>(s.Shop, "shopOpenedFeedbacks").PlayCount);

            // Three exp seeds at their price go from the stock into the seed bag.
            Assert.Equal("10", Engine.Get<TMP_Text>(s.Exp, "costDisplay").text);
            Assert.Equal(10, s.Exp.AvailableQuantity);
            Seed bought = s.Exp.BoundSeed;
            s.Exp.OnSelect();
            // 3 × 10 = 30 coins: 2000 to 1970. Stock goes from 10 to 7, and the bag's selected
            // entry holds the same seed, amount 3.
            s.ExpInfo.TryBuy(3);
            Assert.Equal(1970, s.Coins);
            Assert.Equal("x 7", Engine.Get<TMP_Text>(s.ExpInfo, "quantityDisplay").text);
            InventoryEntry bag = s.Run.Seeds.GetComponent<SeedInventoryUI>().SelectedEntry;
            Assert.Same(bought, bag.seed);
            Assert.Equal(3, bag.amount);

            // A plot.
            s.Plot.OnSelect();
            // The plot costs 400 (1970 to 1570), raises the unlocked plots to 2 and shows the
            // locked segment.
            s.PlotInfo.TryBuy();
            Assert.Equal(1570, s.Coins);
            Assert.Equal(2, PlotUnlocker.Instance.NumPlotsUnlocked);
            Assert.True(s.Segment.gameObject.activeSelf);

            // The shop after the next night offers a pet, then a reroll offers other seeds.
            NextShop(s);
            Assert.Equal(2, s.Shop.TimesOpened);
            PetType type = s.Pet.PetReward.PetType;
            s.Pet.OnSelect();
            // The pet costs 350 (1570 to 1220), and its image is hidden afterwards.
            s.PetInfo.TryBuy();
            Assert.Equal(1220, s.Coins);
            Assert.Equal(1, PlayerPetManager.Instance.GetPetQuantity(type));
            Assert.False(Engine.Get<Image>(s.Pet, "petImage").gameObject.activeSelf);
            Seed[] shown = s.Run.ExpSeedOptions.Select(o => o.BoundSeed).ToArray();
            // The reroll costs 100 (1220 to 1120), after which the first exp slot holds a seed
            // that was not on show before.
            s.Reroll.TryBuy();
            Assert.Equal(1120, s.Coins);
            Assert.DoesNotContain(s.Exp.BoundSeed, shown);

            // Closing the shop unpauses the game.
            s.Shop.CloseShop();
            Assert.False(GameStateManager.Instance.IsPaused);
            Engine.Step();
            NoErrors();
        }

        [Fact]
        public void SeedsAskedBeyondTheStockOrTheBudgetBuyAsManyAsPossible() {
            // With 35 coins at 10 each, asking for 5 buys 3: coins go from 35 to 5 and stock from
            // 10 to 7.
            ShopScene s = OpenShop(35);
            MMF_Player failed = Engine.Get<MMF_Player>(s.Exp, "buyFailedFeedbacks");
            s.Exp.OnSelect();
            s.ExpInfo.TryBuy(5);
            Assert.Equal(5, s.Coins);
            Assert.Equal(7, s.Exp.AvailableQuantity);
            // A quantity of zero and a max buy with 5 coins both fail. Each plays
            // buyFailedFeedbacks once and leaves the stock unchanged.
            s.ExpInfo.TryBuy(0);
            s.ExpInfo.TryBuyMax();
            Assert.Equal(2, failed.PlayCount);
            Assert.Equal(7, s.Exp.AvailableQuantity);

            s.Run.PlayerCurrency.AddCurrency(1000);
            // With 1005 coins, asking for 50 buys only the 7 left, for 70, leaving 935.
            s.ExpInfo.TryBuy(50);
            Assert.Equal(935, s.Coins);
            Assert.Equal(0, s.Exp.AvailableQuantity);
            Assert.False(s.Exp.CanBuyAny());
            // An empty stock refuses a buy: coins stay the same and the failure feedback plays a
            // third time.
            s.ExpInfo.TryBuy(1);
            Assert.Equal(935, s.Coins);
            Assert.Equal(3, failed.PlayCount);
            NoErrors();
        }

        [Fact]
        public void PricesAndStockRiseEachDayAndPlotsPetsAndRerollsSellOnlyWhatIsAffordableAndLeft() {
            // With 60 coins the plot (400 in R19's first shop) is refused, so one plot stays
            // unlocked.
            ShopScene s = OpenShop(60);
            s.Plot.OnSelect();
            s.PlotInfo.TryBuy();
            Assert.Equal(1, PlotUnlocker.Instance.NumPlotsUnlocked);
            // The first reroll costs 50 (60 to 10). The second, now 75, fails and plays the
            // failure feedback once.
            s.Reroll.TryBuy();
            s.Reroll.TryBuy();
            Assert.Equal(10, s.Coins);
            Assert.Equal(75, s.Reroll.Cost);
            Assert.Equal(1, Engine.Get<MMF_Player>(s.Reroll, "buyFailedFeedbacks").PlayCount);
            Assert.False(Engine.Get<UIButtonJuice>(s.Pet, "buttonJuice").gameObject.activeSelf);

            // Day 3: the day's prices and stock, the unbought weapon seeds kept in the first slot
            // only (a second slot with a seed of its own is added); the last plot and the pet of
            // the day sell once.
            s.Run.PlayerCurrency.AddCurrency(2000);
            s.Shop.CloseShop();
            // The second weapon slot is a blank Part of seed type Weapon. It is wired in beside
            // the first before the walk-in, and a copy of the run's weapon seed is added to the
            // list.
            SeedBuyOption second = Part<SeedBuyOption>("WeaponSeed1", s.Weapon.transform.parent);
            Engine.Set(second, "seedType", SeedType.Weapon);
            Engine.Set(s.Shop, "weaponSeedBuyOptions", new[] { s.Weapon, second });
            Engine.Get<BuyableSeedsProps>(s.Shop, "buyableSeedsSO").weaponSeeds.Add(UnityEngine.Object.Instantiate(s.Run.WeaponSeed));
            WalkInAfterTheNight(s.Run);
            // Expected for this shop: exp price 15, exp stock 12, reroll 125, plot 450.
            Assert.Equal("15", Engine.Get<TMP_Text>(s.Exp, "costDisplay").text);
            Assert.Equal(12, s.Exp.AvailableQuantity);
            Assert.Equal(4, s.Weapon.AvailableQuantity);
            Assert.Equal(2, second.AvailableQuantity);
            Assert.Equal(125, s.Reroll.Cost);
            Assert.Equal(450, s.Plot.Cost);
            s.Plot.OnSelect();
            // The second plot purchase fails once the only locked segment is bought, and costRoot
            // is hidden.
            s.PlotInfo.TryBuy();
            s.PlotInfo.TryBuy();
            Assert.False(Engine.Get<GameObject>(s.Plot, "costRoot").activeSelf);
            s.Pet.OnSelect();
            s.PetInfo.TryBuy();
            s.PetInfo.TryBuy();
            // 10 + 2000 − 450 for the plot − 350 for the pet = 1210. Neither second TryBuy spent
            // anything.
            Assert.Equal(1210, s.Coins);
            Assert.Equal(1, PlayerPetManager.Instance.GetPetQuantity(s.Pet.PetReward.PetType));
            NoErrors();
        }

        [Fact]
        public void BackLeavesTheRerollPanelClosesASeedsBuyButtonsAndAHoverEndShowsTheLastSelectedPanel() {
            ShopScene s = OpenShop();
            EventSystem events = EventSystem.current;
            // The seed button is selected in the EventSystem first, so a later Back has a button
            // to return selection to.
            GameObject seedButton = s.Exp.GetComponent<UIButtonJuice>().gameObject;
            events.SetSelectedGameObject(seedButton);
            s.Exp.OnSelect();
            // Selecting the seed makes its buy buttons the active group, with a buy button
            // selected.
            ShopBuyButtonGroup group = ShopBuyButtonGroup.ActiveGroup;
            Assert.True(group.IsBuyButtonSelected());

            // With the reroll panel selected, Back leaves that panel. The seed's buy group stays
            // active and its first child stays visible.
            s.Reroll.OnSelect();
            Engine.Press("Back");
            Assert.Same(group, ShopBuyButtonGroup.ActiveGroup);
            Assert.True(group.transform.GetChild(0).gameObject.activeSelf);

            // With the seed selected, Back closes its buy buttons and clears the active group.
            // Selection goes back to the seed button, and the shop stays open.
            s.Exp.OnSelect();
            Engine.Press("Back");
            Assert.Same(seedButton, events.currentSelectedGameObject);
            Assert.Null(ShopBuyButtonGroup.ActiveGroup);
            Assert.False(group.transform.GetChild(0).gameObject.activeSelf);
            Assert.True(s.Shop.IsOpen);

            // A hover that ends brings back the panel selected last.
            Engine.Step();
            // Plot and then reroll are selected a step apart. A hover on the seed that ends is
            // expected to bring back the reroll panel, not the plot panel.
            s.Plot.OnSelect();
            Engine.Step();
            s.Reroll.OnSelect();
            s.Exp.OnHover();
            s.Exp.OnHoverEnd();
            Assert.True(s.RerollInfo.gameObject.activeSelf);
            Assert.False(s.PlotInfo.gameObject.activeSelf);
            NoErrors();
        }

        // ---- R20 achievements ----

        [Fact]
        public void R20_AchievementsAreEarnedOnceSavedPayGemsPopUpAndReachSteam() {
            (MMF_Player popup, TMP_Text body) = Popup();
            // PetRosco100 is defined with 5 as its third argument, the 5 gems the currency check
            // expects.
            AchievementTracker tracker = Tracker(Cheevo(Achievement.PetRosco100, "Pet Rosco 100 times", 5), Cheevo(Achievement.Catch50Fish, "Catch 50 fish"), Cheevo(Achievement.HitlessRun));
            Engine.Load();
            Engine.Step();

            // Before Steam runs, the unlock is recorded, paid, and shown in the popup, with
            // nothing stored to Steam.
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
            Relaunch();
            // After loading the two saved unlocks the currency is still 5, so a load pays nothing
            // more.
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
            // Catch50Fish is defined with 3 and the hidden PetRosco100 with 2, so both payouts
            // together make 5.
            AchievementTracker tracker = Tracker(Cheevo(Achievement.Catch50Fish, "Catch 50 fish", 3), Cheevo(Achievement.HitlessRun, "No hits"), Cheevo(Achievement.PetRosco100, "Secret", 2, a_hidden: true));
            Engine.SetSteamRunning(true);
            Engine.Load();
            Engine.Step();

            // Completing the same achievement twice gives one unlock, one payout, one popup and
            // one Steam store.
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
            // 3 + 2 = 5 gems. The popup count and body text are unchanged by the hidden unlock.
            Assert.Equal(5, PersistentUpgrades.Instance.Currency);
            Assert.Equal(1, popup.PlayCount);
            Assert.Equal("Catch 50 fish", body.text);
            Assert.True(OnSteam(Achievement.PetRosco100));
            // The hidden one does not count toward UnlockAllAchievements. Completing HitlessRun
            // does, and TotalUnlocked reaches 4 with UnlockAllAchievements included.
            Assert.False(tracker.IsComplete(Achievement.UnlockAllAchievements));
            tracker.CompleteAchievement(Achievement.HitlessRun);
            Assert.True(tracker.IsComplete(Achievement.UnlockAllAchievements));
            Assert.Equal(4, tracker.TotalUnlocked);
            NoErrors();
        }

        // ---- R21 end-of-run analytics ----

        private static RunScene.Handles QuietRun(int a_days = 2) {
            // The player is moved to (10, 10), the same waiting spot WalkInAfterTheNight uses.
            RunScene.Handles h = RunScene.Build(new RunScene.Options { Days = a_days, DayLengthSeconds = 4f, LastDayEndedDuration = 1f, Enemies = 0, StartExpSeeds = 0, StartWeaponSeeds = 0 });
            h.Player.PlayerTransform.position = new Vector3(10f, 10f, 0f);
            Engine.Step();
            return h;
        }

        private static IReadOnlyList<RecordedAnalyticsEvent> Sent =>
            AnalyticsService.Instance.CustomEvents;

        [Fact]
        public void R21_TheEndOfARunSendsOneAnalyticsEvent() {
            RunScene.Handles h = QuietRun();
            // Services are initialized and collection is started before the run ends. The next
            // test shows that starting collection alone sends nothing.
            UnityServices.InitializeAsync();
            AnalyticsService.Instance.StartDataCollection();
            WalkInAfterTheNight(h);
            h.Shop.CloseShop();
            h.PlayerCurrency.AddCurrency(123);
            // 1000 damage kills the player on day 2, after one shop visit and with 123 coins.
            h.PlayerHealth.TakeDamage(1000f);
            Engine.Step();

            Assert.True(h.DeathScreen.IsVisible);
            // Exactly one RunEnded event, carrying the run's result, map, day, character, coins,
            // shop count and weapon slots.
            var sent = Assert.Single(Sent);
            Assert.Equal("RunEnded", sent.Name);
            Assert.Equal("Died", sent.Data["RunResult"]);
            Assert.Equal("Summer I", sent.Data["Map"]);
            Assert.Equal(2, sent.Data["Day"]);
            Assert.Equal("Joe", sent.Data["Character"]);
            Assert.Equal(123, sent.Data["EndRunCurrency"]);
            Assert.Equal(1, sent.Data["NumShopOpened"]);
            Assert.StartsWith("TongueLash - Lv: ", (string)sent.Data["Weapon0"]);
            Assert.Equal("Not Equipt", sent.Data["Weapon4"]);

            // Once the player opts out, a run that ends sends nothing.
            AnalyticsService.Instance.StopDataCollection();
            // Continue and then QuitRun end the run again, but with collection stopped no second
            // event is sent.
            h.DeathScreen.Continue();
            h.DeathScreen.QuitRun();
            Assert.Single(Sent);
            NoErrors();
        }

        [Fact]
        public void RunEndsSendNothingBeforeInitializationThenQuitAndWon() {
            RunScene.Handles h = QuietRun(1);
            AnalyticsService.Instance.StartDataCollection();
            // Dying before InitializeAsync sends nothing, even though collection was started.
            h.PlayerHealth.TakeDamage(1000f);
            Engine.Step();
            Assert.True(h.DeathScreen.IsVisible);
            Assert.Empty(Sent);
            h.DeathScreen.Continue();

            // After initialization, quitting sends Quit. Continuing then lets the single day run
            // out into a win, which sends Won.
            UnityServices.InitializeAsync();
            h.DeathScreen.QuitRun();
            h.DeathScreen.Continue();
            Assert.True(Engine.StepUntil(() => h.WinScreen.IsVisible, 3000));
            Assert.Equal(new[] { "Quit", "Won" }, Sent.Select(e => e.Data["RunResult"]));
            Assert.All(Sent, e => Assert.Equal("RunEnded", e.Name));
            NoErrors();
        }

        // ---- R22 ducks ----

        [Fact]
        public void R22_ScaringADuckLosesTheNoScaredDucksAchievement() {
            // The body, the tracker, a one-day clock and a duck at (5, 0).
            GameObject player = Player();
            AchievementTracker tracker = Tracker(Cheevo(Achievement.DontScareDucks, "Don't scare any ducks"));
            TimeKeeper keeper = RunClock();
            DuckBehaviour duck = Duck(new Vector3(5f, 0f, 0f));
            Engine.Load();
            Engine.Step();
            Assert.False(DuckBehaviour.WereAnyScared);

            // Half a unit from the duck the body is inside its trigger. The duck counts as scared,
            // hides its sprite, plays its particles and plays its Quack feedback once.
            player.transform.position = new Vector3(5f, 0.5f, 0f);
            Engine.Step();
            Assert.True(DuckBehaviour.WereAnyScared);
            Assert.False(duck.GetComponent<SpriteRenderer>().enabled);
            Assert.True(duck.GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(1, duck.GetComponentInChildren<MMF_Player>().PlayCount);

            // At the end of the last day the achievement is withheld.
            Assert.True(Engine.StepUntil(() => keeper.IsPastLastDay, 600));
            Assert.False(tracker.IsComplete(Achievement.DontScareDucks));
            Engine.StepSeconds(7f);
            // UnityEngine.Object's == reports null once the object is destroyed, so this shows the
            // duck is gone 7 s later.
            Assert.True(duck == null);
            NoErrors();
        }

        [Fact]
        public void DucksLeftAloneEarnTheAchievementOnlyOnAMapWithDucks() {
            // The first launch has no duck, and the day ends without the achievement.
            Player();
            AchievementTracker tracker = Tracker(Cheevo(Achievement.DontScareDucks));
            TimeKeeper keeper = RunClock();
            Engine.Load();
            Assert.True(Engine.StepUntil(() => keeper.IsPastLastDay, 600));
            Assert.False(tracker.IsComplete(Achievement.DontScareDucks));

            Relaunch();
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
            // An Enemy-layer collider is moved onto the duck after Load. It scares nothing, and
            // the run ends with the achievement.
            enemy.transform.position = new Vector3(5f, 0f, 0f);
            Assert.True(Engine.StepUntil(() => keeper.IsPastLastDay, 600));
            Assert.False(DuckBehaviour.WereAnyScared);
            Assert.True(tracker.IsComplete(Achievement.DontScareDucks));
            NoErrors();
        }

        // ---- R23 woofs ----

        [Fact]
        public void R23_TheHundredthWoofInTheShopEarnsAnAchievement() {
            // Two spawners, one in the run shop and one outside it.
            WoofSpawner rosco = Rosco(true), houseRosco = Rosco(false);
            AchievementTracker tracker = Tracker(Cheevo(Achievement.PetRosco100, "Pet Rosco 100 times"));
            Engine.Load();
            Engine.Step();

            // The first shop woof is child 0 of its spawner and has played its feedback once.
            rosco.SpawnWoof();
            Transform woof = rosco.transform.GetChild(0);
            Assert.Equal(1, woof.GetComponentInChildren<MMF_Player>().PlayCount);
            // Woofs outside the run shop count for nothing.
            for (int i = 0; i < 100; i++) { houseRosco.SpawnWoof(); }
            // 98 more makes 99 shop woofs, one short. The woof after this loop is the 100th.
            for (int i = 1; i < 99; i++) { rosco.SpawnWoof(); }
            Assert.False(tracker.IsComplete(Achievement.PetRosco100));
            rosco.SpawnWoof();
            Assert.True(tracker.IsComplete(Achievement.PetRosco100));
            // 1.1 s later the shop spawner has no woof children left.
            Engine.StepSeconds(1.1f);
            Assert.Equal(0, rosco.transform.childCount);
            NoErrors();
        }
    }
}

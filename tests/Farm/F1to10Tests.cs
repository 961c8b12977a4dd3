/*
 * Builds one shared scene for the farm, fishing, mining and pet jobs and runs ten scenario tests
 * on it. FarmTest's constructor creates the run objects and wires their fields by name through Set
 * and Add. Each test then adds its own plots, spawn points, prefabs or pets and calls Run. It then
 * drives the scene with Engine steps, input presses and MovePlayer, and asserts on component state
 * and UI text. Every test ends with NoErrors.
 */
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    /// <summary>
    /// Builds the part of the run scene the farm, fishing, mining and pet jobs use: run managers, the
    /// player (radius 0.5 at the origin), the seed bag and its UI, the loot emitters with their pooled
    /// drop prefabs, the fishing and ore spawn roots. Tests add their own objects, then call Run.
    /// </summary>
    public abstract class FarmTest : GameTest {
        protected PlayerComponents Components;
        protected GameObject Player, Farm, FishSpots, OreSpots, PlotIndicator;
        protected SeedInventory Seeds;
        protected SeedInventoryUI SeedUI;
        protected PlayerWaterDisplay WaterDisplay;
        protected TimeKeeper Clock;
        protected FishingManager Fishing;
        protected MiningOreManager Mining;
        /// <summary>
        /// These entries come from the same list the CompendiumTracker receives, so a fish or ore
        /// prefab built with PerchEntry or StoneEntry refers to the tracker's own entry object.
        /// </summary>
        protected CompendiumEntryProps PerchEntry, StoneEntry;

        protected FarmTest() {
            // Game speed is set to 1. The selection holder gets an empty CharacterProps, so its
            // selected character is not null.
            Scene<GlobalSettingsData>().SettingsData = new SettingsData { gameSpeed = 1f };
            Set(Scene<CharacterSelectionHolder>(), "m_selectedCharacterProps", ScriptableObject.CreateInstance<CharacterProps>());
            BaseCharacterProps baseStats = ScriptableObject.CreateInstance<BaseCharacterProps>();
            // These are the starting stats the farm jobs read. WaterCapacity 2 is the can size
            // behind the "2 / 2" water display in F3. F3 also places its three plots one unit from
            // the player, inside the WateringRange of 1.
            baseStats.baseStats = new[] {
                new StatValuePair(StatType.MaxHealth, 100f), new StatValuePair(StatType.PickupRange, 1f),
                new StatValuePair(StatType.PlantingSpeed, 2f), new StatValuePair(StatType.WateringSpeed, 4f),
                new StatValuePair(StatType.WateringRange, 1f), new StatValuePair(StatType.WaterCapacity, 2f),
            };
            Set(Scene<PlayerStats>(), "baseStatData", baseStats);
            // One AchievementInstance is made per Achievement enum value and tagged with its id,
            // so the tracker holds an instance for every achievement.
            var achievements = new List<AchievementInstance>();
            foreach (Achievement id in System.Enum.GetValues(typeof(Achievement))) {
                achievements.Add(ScriptableObject.CreateInstance<AchievementInstance>());
                achievements[achievements.Count - 1].achievement = id;
            }
            Set(Scene<AchievementTracker>(), "achievementInstances", achievements);
            // One CompendiumEntryProps is made per entry id except None. Set returns the new
            // instance, so it can be built and added in one expression.
            var entries = new List<CompendiumEntryProps>();
            foreach (CompendiumEntry id in System.Enum.GetValues(typeof(CompendiumEntry))) {
                if (id != CompendiumEntry.None) { entries.Add(Set(ScriptableObject.CreateInstance<CompendiumEntryProps>(), "entryID", id)); }
            }
            PerchEntry = entries.Find(a_entry => a_entry.EntryID == CompendiumEntry.Perch);
            StoneEntry = entries.Find(a_entry => a_entry.EntryID == CompendiumEntry.Stone);
            Set(Scene<CompendiumTracker>(), "compendiumEntryList", entries);
            // The same TimeKeeper is kept as Clock, and F5 shortens its dayLengthSeconds before
            // Run.
            Clock = Set(Scene<TimeKeeper>(), "timerDisplay", Text(), "dayDisplay", Text(), "clockArmPivot", Engine.SceneObject("Clock").transform);
            // The movement object is switched off, and tests place the player directly with
            // MovePlayer instead.
            Scene<PlayerMovement>("Movement").gameObject.SetActive(false);

            // The player is a child of PlayerRoot, which also holds the Weapons child.
            // PlayerComponents gets both, and tests later reach the player's exp and currency
            // through Components.
            GameObject root = Engine.SceneObject("PlayerRoot");
            Player = Engine.SceneObject("Player", root.transform);
            Components = Set(Scene<PlayerComponents>(), "playerObject", Player, "weaponsRoot", Child(root, "Weapons"));
            Player.AddComponent<CircleCollider2D>();
            // A first level requirement of 1e6 is far above any exp these tests award. This way
            // the amounts checked on CurrentAmount, such as 3 in F4 or 20 in F6, are not disturbed
            // by a level-up.
            Add<PlayerExp>(Player, "levelUpAnimator", Child(Player, "LevelUp").AddComponent<Animator>(), "firstLevelRequirement", 1e6f);
            Add<PlayerRunCurrency>(Player, "currencyDisplay", Text());
            Add<PlayerHealth>(Player, "shieldSprite", Child(Player, "Shield").AddComponent<SpriteRenderer>());
            Player.AddComponent<PlayerWumbo>();
            // The water display gets its own text, icon and two feedback players. PlayerWatering
            // receives it, and F3 reads its amountDisplay text.
            WaterDisplay = Set(Scene<PlayerWaterDisplay>(), "amountDisplay", Text(), "iconImage", Scene<Image>(), "amountChangedFeedbacks", Feedbacks(), "emptyFeedbacks", Feedbacks());
            Add<PlayerWatering>(Player, "waterDisplay", WaterDisplay);
            Add<PlayerSeedPlanting>(Player, "selectedPlotIndicator", PlotIndicator = Engine.SceneObject("PlotIndicator"));
            Player.AddComponent<PlayerFishing>();
            Player.AddComponent<PlayerMining>();

            // The farm object carries both PlayerFarm and the FarmingPlotManager. Plots made by
            // Plot default to children of it, and tests subscribe to the manager's events.
            Farm = Scene<PlayerFarm>().gameObject;
            Farm.AddComponent<FarmingPlotManager>();
            GameObject ui = Engine.SceneObject("SeedUI");
            // There are three forward slots and two backward slots. F1 treats forward slot 0 as
            // the selected entry, forward slot 1 as the next one, and backward slot 0 as the one
            // before the selection.
            SeedUI = Add<SeedInventoryUI>(ui, "displayRoot", Child(ui, "Display"),
                "forwardSeedSlots", new[] { Slot(ui), Slot(ui), Slot(ui) }, "backwardSeedSlots", new[] { Slot(ui), Slot(ui) });
            Seeds = Add<SeedInventory>(Engine.SceneObject("Seeds"), "inventoryUI", SeedUI);

            // The exp drop prefab gets pooling, the renderers it needs and two value tiers
            // (thresholds 1 and 100). The emitter receives its ExpDrop component as the prefab.
            GameObject exp = Engine.Prefab("ExpDrop");
            exp.AddComponent<PoolableObject>();
            exp.AddComponent<SpriteRenderer>();
            exp.AddComponent<TrailRenderer>();
            Add<ExpDrop>(exp, "tiers", new[] { new SpriteValueColorTiers { tierThreshold = 1 }, new SpriteValueColorTiers { tierThreshold = 100 } });
            Add<ExpEmitter>(Engine.SceneObject("ExpEmitter"), "expPrefab", exp.GetComponent<ExpDrop>());
            // The coin drop prefab has a single tier at threshold 1. F7 and the combat pet test
            // count active coins through RunCurrencyDrop.ActiveDrops.
            GameObject coin = Engine.Prefab("CoinDrop");
            coin.AddComponent<PoolableObject>();
            coin.AddComponent<SpriteRenderer>();
            Add<RunCurrencyDrop>(coin, "tiers", new[] { new SpriteValueThresholdTiers { tierThreshold = 1 } });
            Add<RunCurrencyEmitter>(Engine.SceneObject("CoinEmitter"), "currencyPrefab", coin.GetComponent<RunCurrencyDrop>());

            // Each manager gets a spawn-point root, and SpawnPoint puts points under these roots.
            // F6 and F7 also make points under other roots and call SpawnFish and SpawnOre on them
            // directly.
            Fishing = Add<FishingManager>(Engine.SceneObject("Fishing"), "spawnPointsRoot", FishSpots = Engine.SceneObject("FishSpots"));
            Mining = Add<MiningOreManager>(Engine.SceneObject("Mining"), "spawnPointsRoot", OreSpots = Engine.SceneObject("OreSpots"));
        }

        /// <summary>Wakes the scene and runs its first frame (every Start).</summary>
        protected void Run() {
            // Every test configures fields and builds its objects before calling this, and asserts
            // only afterwards.
            Engine.Load();
            Engine.Step();
        }

        /// <summary>
        /// Sets the player's world position on the z = 0 plane. The distances the tests reason
        /// about are measured from here.
        /// </summary>
        protected void MovePlayer(float a_x, float a_y) { Player.transform.position = new Vector3(a_x, a_y, 0f); }

        /// <summary>
        /// Applies name/value pairs: even indices are field names and odd indices their values, set
        /// through Engine.Set in order. An odd-length array throws IndexOutOfRangeException at the
        /// last name, and a name that isn't a string throws InvalidCastException. The target is
        /// returned so calls can be nested, as in the constructor.
        /// </summary>
        protected static T Set<T>(T a_target, params object[] a_pairs) {
            for (int i = 0; i < a_pairs.Length; i += 2) { Engine.Set(a_target, (string)a_pairs[i], a_pairs[i + 1]); }
            return a_target;
        }

        /// <summary>
        /// Adds a component of type T to the object, then sets its fields with the same pair list
        /// Set takes.
        /// </summary>
        protected static T Add<T>(GameObject a_object, params object[] a_pairs) where T : Component {
            return Set(a_object.AddComponent<T>(), a_pairs);
        }

        /// <summary>
        /// SetParent with worldPositionStays false keeps the new child at its parent's local
        /// origin.
        /// </summary>
        protected static GameObject Child(GameObject a_parent, string a_name) {
            GameObject child = new GameObject(a_name);
            child.transform.SetParent(a_parent.transform, false);
            return child;
        }

        protected static TextMeshProUGUI Text() { return Scene<TextMeshProUGUI>("Text"); }
        protected static MMF_Player Feedbacks() { return Scene<MMF_Player>("Feedbacks"); }

        /// <summary>
        /// Reads the first TMP_Text under the slot. Slot gives each slot a single Count child, so
        /// this returns that count text.
        /// </summary>
        protected static string SlotText(Image a_slot) { return a_slot.GetComponentInChildren<TMP_Text>().text; }

        /// <summary>
        /// Builds an Image slot with one Count text child, in the shape SlotText expects.
        /// </summary>
        private static Image Slot(GameObject a_ui) {
            Image slot = Child(a_ui, "Slot").AddComponent<Image>();
            Child(slot.gameObject, "Count").AddComponent<TextMeshProUGUI>();
            return slot;
        }

        /// <summary>
        /// The defaults are 1 s growth, water every 10 s and the Exp type, with a crop yield of 3.
        /// F4 expects that yield as a 3 exp drop, and the rule tests expect 4.5 after a 0.5
        /// fertilizer. Each sprite is a distinct new object, so tests can tell seeds and growth
        /// stages apart with Assert.Same.
        /// </summary>
        protected static Seed NewSeed(string a_name, float a_growthTime = 1f, float a_waterFrequency = 10f, SeedType a_type = SeedType.Exp) {
            Seed seed = ScriptableObject.CreateInstance<Seed>();
            seed.name = a_name;
            seed.seedName = a_name;
            seed.seedType = a_type;
            seed.growthTime = a_growthTime;
            seed.waterFrequency = a_waterFrequency;
            seed.cropYield = 3f;
            seed.seedBagSprite = new Sprite();
            seed.growthStartSprite = new Sprite();
            seed.growthMidSprite = new Sprite();
            seed.growthFinishSprite = new Sprite();
            return seed;
        }

        /// <summary>
        /// Builds a pooled fish prefab with a FishingAnimation child. dropProbability is its weight
        /// in rarity picks, and FarmRuleTests passes 0 to show a zero weight is never chosen.
        /// baseYield 20 is the exp F6 expects per catch. Each feedback slot gets its own
        /// MMF_Player.
        /// </summary>
        protected Fish FishPrefab(CompendiumEntryProps a_entry, float a_yield = 20f, FishRarity a_rarity = FishRarity.Common, int a_weight = 100) {
            GameObject prefab = Engine.Prefab("Fish");
            prefab.AddComponent<PoolableObject>();
            GameObject fishing = Child(prefab, "FishingAnimation");
            fishing.AddComponent<SpriteRenderer>();
            fishing.AddComponent<Animator>();
            return Add<Fish>(prefab, "fishCompendiumData", a_entry, "rarity", a_rarity, "dropProbability", a_weight, "baseYield", a_yield,
                "fishingSpotAnimator", Child(prefab, "Spot").AddComponent<Animator>(), "fishingAnimation", fishing.AddComponent<FishingAnimation>(),
                "spawnFeedbacks", Feedbacks(), "fishingStartFeedbacks", Feedbacks(), "fishCaughtFeedbacks", Feedbacks());
        }

        /// <summary>
        /// Built like FishPrefab, with the prefab named after its rarity and a weight used in
        /// rarity picks.
        /// </summary>
        protected MiningOre OrePrefab(CompendiumEntryProps a_entry, OreRarity a_rarity = OreRarity.Common, int a_weight = 100) {
            GameObject prefab = Engine.Prefab("Ore" + a_rarity);
            prefab.AddComponent<PoolableObject>();
            GameObject mining = Child(prefab, "MiningAnimation");
            mining.AddComponent<SpriteRenderer>();
            mining.AddComponent<Animator>();
            return Add<MiningOre>(prefab, "oreCompendiumData", a_entry, "rarity", a_rarity, "dropProbability", a_weight,
                "miningAnimation", mining.AddComponent<MiningAnimation>(),
                "spawnFeedbacks", Feedbacks(), "miningStrikeFeedbacks", Feedbacks(), "oreBreakFeedbacks", Feedbacks());
        }

        /// <summary>
        /// Creates a T under the given root at a world position and adds a SpriteRenderer. Points
        /// under FishSpots or OreSpots fall under that manager's spawnPointsRoot.
        /// </summary>
        protected T SpawnPoint<T>(GameObject a_root, float a_x, float a_y) where T : Component {
            T point = Scene<T>("SpawnPoint", a_root.transform);
            point.gameObject.AddComponent<SpriteRenderer>();
            point.transform.position = new Vector3(a_x, a_y, 0f);
            return point;
        }

        /// <summary>A pet prefab with the given action state, acting with no cooldown; named as the default selection for its type.</summary>
        protected static PlayerPet PetPrefab<TAction>(PetType a_type, string a_name) where TAction : PlayerPetActionState {
            // The base overload takes the name first and the type second.
            PlayerPet pet = PetPrefab(a_name, a_type);
            Add<TAction>(pet.gameObject, "minCooldownDuration", 0f, "maxCooldownDuration", 0f);
            return Set(pet, "description", a_name + " pet");
        }

        /// <summary>
        /// The cosmetics holder gets the owned pets before the PlayerPetManager is created. Every
        /// test that uses this calls it before Run.
        /// </summary>
        protected void PetsOwned(params PlayerPet[] a_pets) {
            Set(Scene<SelectedPetCosmeticsHolder>(), "allPets", a_pets);
            Scene<PlayerPetManager>();
        }

        /// <summary>
        /// Plots default to children of the farm. F5 instead parents one under a locked segment and
        /// expects the plot manager to find it once that segment is bought.
        /// </summary>
        protected FarmingPlot Plot(float a_x, float a_y, Transform a_parent = null) {
            FarmingPlot plot = Scene<FarmingPlot>("Plot", a_parent ?? Farm.transform);
            Set(plot, "cropRenderer", plot.gameObject.AddComponent<SpriteRenderer>());
            plot.transform.position = new Vector3(a_x, a_y, 0f);
            return plot;
        }

        /// <summary>
        /// Each (seed, amount) pair becomes one InventoryEntry, in the given order, set as the
        /// bag's startSeeds. F1 and F2 show that the first pair starts selected.
        /// </summary>
        protected void StartSeeds(params (Seed seed, int amount)[] a_seeds) {
            var entries = new List<InventoryEntry>();
            foreach (var (seed, amount) in a_seeds) { entries.Add(new InventoryEntry(seed, amount)); }
            Set(Seeds, "startSeeds", entries);
        }
    }

    public class F1to10Tests : FarmTest {
        /// <summary>
        /// The array is read from the field on each access, so it reflects the slots the UI holds
        /// now.
        /// </summary>
        private Image[] ForwardSlots => Engine.Get<Image[]>(SeedUI, "forwardSeedSlots");

        [Fact]
        public void F1_SeedBagMergesEntriesAndScrollsTheSelection() {
            Seed carrot = NewSeed("Carrot"), potato = NewSeed("Potato"), beet = NewSeed("Beet");
            // The bag starts with carrot 2 and potato 1, with carrot selected.
            StartSeeds((carrot, 2), (potato, 1));
            Run();
            // A separate Seed asset also named Carrot merges into the existing carrot entry. 2 + 3
            // gives the "5" shown in slot 0, and slot 0 keeps the first carrot's sprite.
            Seeds.AddSeed(NewSeed("Carrot"), 3);
            // AddSeed is called with no amount. The test expects the ring carrot, beet, potato:
            // beet becomes the entry after the selected carrot, and potato the one before it.
            Seeds.AddSeed(beet);
            Image[] backward = Engine.Get<Image[]>(SeedUI, "backwardSeedSlots");
            Assert.Same(carrot.seedBagSprite, ForwardSlots[0].sprite);
            Assert.Equal("5", SlotText(ForwardSlots[0]));
            Assert.Same(potato.seedBagSprite, backward[0].sprite);
            Assert.Same(beet.seedBagSprite, ForwardSlots[1].sprite);

            // Scrolling forward selects beet, whose count of 1 now fills slot 0, and carrot
            // becomes the entry behind it.
            Engine.Press("ScrollSeedForwardDigital");
            Assert.Same(beet, SeedUI.SelectedEntry.seed);
            Assert.Equal("1", SlotText(ForwardSlots[0]));
            Assert.Same(carrot.seedBagSprite, backward[0].sprite);
            // An analog scroll with y = -1 moves the selection back to carrot and puts potato
            // behind it again.
            Engine.Press("ScrollSeedAnalog", new Vector2(0f, -1f));
            Assert.Same(carrot, SeedUI.SelectedEntry.seed);
            Assert.Same(potato.seedBagSprite, backward[0].sprite);
            NoErrors();
        }

        [Fact]
        public void F2_StandingByAnEmptyPlotPlantsTheSelectedSeed() {
            // A growth time of 100 s keeps either crop from maturing during the test.
            Seed carrot = NewSeed("Carrot", 100f), potato = NewSeed("Potato", 100f);
            StartSeeds((carrot, 2), (potato, 2));
            FarmingPlot plot = Plot(3f, 0f);
            FarmingPlot planted = null;
            Farm.GetComponent<FarmingPlotManager>().onCropPlanted += a_plot => planted = a_plot;
            Run();
            // Scrolling forward selects potato, and the test expects potato, not the first entry,
            // to be planted.
            Engine.Press("ScrollSeedForwardDigital");
            // With the player at the origin, the plot 3 units away stays empty after 10 frames.
            Engine.Step(10);
            Assert.False(plot.IsOccupied);

            // At 1 unit from the plot, the selected potato is planted within 10 frames. The
            // manager raises onCropPlanted for this plot, and potato's count drops from 2 to 1.
            MovePlayer(2f, 0f);
            Engine.Step(10);
            Assert.Same(potato, plot.PlantedSeed);
            Assert.Same(plot, planted);
            Assert.Equal("1", SlotText(ForwardSlots[0]));
            NoErrors();
        }

        [Fact]
        public void F3_WateringFromALimitedCanAndTheWellRefillsIt() {
            // All three plots sit one unit from the player, while the well sits 10 units away.
            FarmingPlot[] plots = { Plot(1f, 0f), Plot(0f, 1f), Plot(-1f, 0f) };
            MMF_Player wellFeedbacks = Feedbacks();
            Set(Scene<WaterWell>("Well"), "interactFeedbacks", wellFeedbacks).transform.position = new Vector3(10f, 0f, 0f);
            Run();
            TMP_Text amount = Engine.Get<TMP_Text>(WaterDisplay, "amountDisplay");
            Assert.Equal("2 / 2", amount.text);
            // Water every 1 s with 100 s growth, so all three plots turn thirsty long before any
            // matures.
            Seed thirsty = NewSeed("Carrot", 100f, 1f);
            foreach (FarmingPlot plot in plots) { plot.PlantSeed(thirsty); }

            // After 1.5 s all three plots have needed water. A can of 2 waters two of them,
            // leaving one thirsty and the display at a bold 0 / 2.
            Engine.StepSeconds(1.5f);
            Assert.Equal("<b>0 / 2</b>", amount.text);
            Assert.Single(plots, a_plot => a_plot.NeedsWater);

            // At 1 unit from the well, the can refills to 2 / 2 within 5 frames and the well's
            // interact feedback plays exactly once.
            MovePlayer(9f, 0f);
            Engine.Step(5);
            Assert.Equal("2 / 2", amount.text);
            Assert.Equal(1, wellFeedbacks.PlayCount);
            NoErrors();
        }

        [Fact]
        public void F4_WateredCropsGrowAndAreHarvestedIntoExp() {
            // The plot is 5 units away, beyond the pickup range of 1, so the harvest drop stays
            // uncollected until the player walks over.
            FarmingPlot plot = Plot(5f, 0f);
            SpriteRenderer crop = plot.GetComponent<SpriteRenderer>();
            Seed carrot = NewSeed("Carrot", 1f);
            Run();
            int harvests = 0;
            Farm.GetComponent<FarmingPlotManager>().onCropHarvest += a_plot => harvests++;
            plot.PlantSeed(carrot);
            // Halfway through a 1 s growth, the plot shows the mid-growth sprite.
            Engine.StepSeconds(0.5f);
            Assert.Same(carrot.growthMidSprite, crop.sprite);

            // By 1.1 s the crop has been harvested with no player action. The plot is empty with
            // its sprite cleared, one onCropHarvest was raised, and an exp drop carries the seed's
            // yield of 3.
            Engine.StepSeconds(0.6f);
            Assert.False(plot.IsOccupied);
            Assert.Null(crop.sprite);
            Assert.Equal(1, harvests);
            ExpDrop drop = Object.FindObjectOfType<ExpDrop>();
            Assert.Equal(3f, drop.ExpAmount);
            // Twenty frames with the player still 5 units away leave the exp uncollected.
            Engine.Step(20);
            Assert.Equal(0f, Components.PlayerExp.CurrentAmount);

            // On the drop, the player gains the 3 exp within a second and the drop is deactivated.
            // The next second checks that it is not counted twice.
            MovePlayer(5f, 0f);
            Engine.StepSeconds(1f);
            Assert.Equal(3f, Components.PlayerExp.CurrentAmount);
            Assert.False(drop.gameObject.activeSelf);
            Engine.StepSeconds(1f);
            Assert.Equal(3f, Components.PlayerExp.CurrentAmount);
            NoErrors();
        }

        [Fact]
        public void F5_BuyingAPlotUnlocksTheNextSegment() {
            // The new plot lives in the first of two locked segments, so it should only be found
            // once that segment is unlocked.
            PlotSegment[] segments = { Scene<PlotSegment>("Segment1"), Scene<PlotSegment>("Segment2") };
            FarmingPlot newPlot = Plot(4f, 0f, segments[0].transform);
            Set(Scene<PlotUnlocker>(), "lockedSegments", new List<PlotSegment>(segments));
            Scene<UnityEngine.EventSystems.EventSystem>();
            GameObject shop = Engine.SceneObject("Shop");
            shop.SetActive(false);
            GameObject button = Child(shop, "Buy");
            // The button gets a target graphic and the juice component that the shop button group
            // is given.
            Set(button.AddComponent<Button>(), "m_targetGraphic", button.AddComponent<Image>());
            UIButtonJuice juice = button.AddComponent<UIButtonJuice>();
            MMF_Player failed = Feedbacks();
            TMP_Text cost = Text();
            PlotBuyOption option = Add<PlotBuyOption>(Child(shop, "PlotOption"), "costDisplay", cost, "costRoot", Child(shop, "Cost"), "buttonJuice", juice,
                "buyButtonGroup", Add<ShopBuyButtonGroup>(shop, "buyButtons", new[] { juice }), "buyConfirmedFeedbacks", Feedbacks(), "buyFailedFeedbacks", failed);
            // The day length is 1 s, and the test steps 1.1 s, past one day, before giving
            // currency and opening the shop.
            Set(Clock, "dayLengthSeconds", 1f);
            Run();
            Engine.StepSeconds(1.1f);
            Components.PlayerRunCurrency.AddCurrency(500);
            shop.SetActive(true);
            Assert.Equal("400", cost.text);

            // Buying with 500 at a cost of 400 leaves 100. It unlocks the first segment, whose
            // plot the manager then finds at (4, 0), and brings the unlocked count to 2.
            Assert.True(option.TryBuy());
            Engine.Step();
            Assert.True(segments[0].gameObject.activeSelf);
            Assert.Same(newPlot, Farm.GetComponent<FarmingPlotManager>().GetClosestPlot(new Vector2(4f, 0f), a_plot => true));
            Assert.Equal(100, Components.PlayerRunCurrency.Amount);
            Assert.Equal(2, PlotUnlocker.Instance.NumPlotsUnlocked);
            // With 100 left the next purchase fails: its failed feedback plays once and the second
            // segment stays locked.
            Assert.False(option.TryBuy());
            Assert.Equal(1, failed.PlayCount);
            Assert.False(segments[1].gameObject.activeSelf);
            NoErrors();
        }

        [Fact]
        public void F6_FishingCatchesTheFishAtASpotAndDropsItsReward() {
            // The manager fills the spot under FishSpots at start. The spot under Pond2 is filled
            // only by the direct SpawnFish call below.
            FishingSpot spot = SpawnPoint<FishingSpot>(FishSpots, 3f, 0f), other = SpawnPoint<FishingSpot>(Engine.SceneObject("Pond2"), -3f, 0f);
            Fish perch = FishPrefab(PerchEntry);
            FishingManager fishing = Set(Fishing, "commonFish", new List<Fish> { perch }, "baseFishRarities", new List<Fish> { perch });
            int caught = 0;
            fishing.onFishCaught += () => caught++;
            Run();
            // FishingSpeed +0.5 shortens the catch. Standing 1.5 units from the fish, the catch is
            // expected between 1.9 s and 2.9 s; it completes the Perch entry and pays the fish's
            // 20 exp.
            PlayerStats.Instance.AddModifier(0.5f, StatType.FishingSpeed);
            Fish fish = Object.FindObjectOfType<Fish>();
            Assert.True(spot.IsOccupied);
            Assert.Equal(new Vector3(3f, 0f, 0f), fish.transform.position);

            MovePlayer(1.5f, 0f);
            Engine.StepSeconds(1.9f);
            Assert.Equal(0, fishing.NumFishCaught);
            Engine.StepSeconds(1f);
            Assert.Equal(1, fishing.NumFishCaught);
            Assert.Equal(1, caught);
            Assert.True(CompendiumTracker.Instance.IsComplete(CompendiumEntry.Perch));
            Assert.Equal(20f, Components.PlayerExp.CurrentAmount);
            // Ending the fish's feedbacks frees its spot.
            fish.OnFeedbacksEnd();
            Assert.False(spot.IsOccupied);
            // Spawning at the Pond2 spot brings the same fish object back active, while the first
            // spot stays free.
            other.SpawnFish(perch);
            Assert.True(fish.gameObject.activeSelf);
            Assert.False(spot.IsOccupied);
            NoErrors();
        }

        [Fact]
        public void F7_MiningBreaksTheOreAndDropsCoins() {
            // As in F6, only the point under OreSpots is filled at start.
            OreSpawnPoint point = SpawnPoint<OreSpawnPoint>(OreSpots, 3f, 0f), other = SpawnPoint<OreSpawnPoint>(Engine.SceneObject("Cave2"), -3f, 0f);
            MiningOre stone = OrePrefab(StoneEntry);
            MiningOreManager mining = Set(Mining, "commonOre", new List<MiningOre> { stone }, "baseOreRarities", new List<MiningOre> { stone });
            int mined = 0;
            mining.onOreMined += () => mined++;
            Run();
            // MiningSpeed +1, and at 1.5 units the ore is expected to break between 1.4 s and 1.6
            // s.
            PlayerStats.Instance.AddModifier(1f, StatType.MiningSpeed);
            MiningOre ore = Object.FindObjectOfType<MiningOre>();
            Assert.True(point.IsOccupied);

            MovePlayer(1.5f, 0f);
            Engine.StepSeconds(1.4f);
            Assert.Equal(0, mining.NumOresMined);
            Engine.StepSeconds(0.2f);
            Assert.Equal(1, mining.NumOresMined);
            Assert.Equal(1, mined);
            Assert.True(CompendiumTracker.Instance.IsComplete(CompendiumEntry.Stone));
            Assert.False(ore.gameObject.activeSelf);
            Assert.False(point.IsOccupied);
            // Breaking the stone deactivates the ore, frees its point and leaves five coin drops
            // active.
            Assert.Equal(5, RunCurrencyDrop.ActiveDrops.Count);
            other.SpawnOre(stone);
            Assert.True(ore.gameObject.activeSelf);
            Assert.False(point.IsOccupied);

            // Standing at (3, 0) collects all five coins within a second, for 300 currency in
            // total, and no drop stays active.
            MovePlayer(3f, 0f);
            Engine.StepSeconds(1f);
            Assert.Equal(300, Components.PlayerRunCurrency.Amount);
            Assert.Empty(RunCurrencyDrop.ActiveDrops);
            NoErrors();
        }

        [Fact]
        public void F8_APetCardGivesThePetItShowsInItsSelectedLooks() {
            // The owned Golden Retriever is the selected looks for the Collector type. The card's
            // own list offers a Labrador of that type, yet the card is expected to show the
            // retriever.
            PlayerPet dog = PetPrefab<PetCollectLootState>(PetType.Collector, "Golden Retriever");
            PetsOwned(dog);
            GameObject cards = Engine.SceneObject("LevelUpCards");
            cards.SetActive(false);
            GameObject card = Child(cards, "Card");
            PetRewardOption option = Add<PetRewardOption>(card, "petName", Text(), "petImage", card.AddComponent<Image>(),
                "allPets", new[] { PetPrefab<PetCollectLootState>(PetType.Collector, "Labrador") });
            PlayerPet announced = null;
            Run();
            PlayerPetManager.Instance.onPetSpawn += a_pet => announced = a_pet;
            cards.SetActive(true);
            Assert.Equal("Golden Retriever", Engine.Get<TMP_Text>(option, "petName").text);

            // This is a short wait after the cards appear; the rule tests show that a click at the
            // moment they appear is ignored.
            Engine.StepSeconds(0.3f);
            option.OnChosen();
            Assert.Same(dog, announced);
            Assert.Equal(1, PlayerPetManager.Instance.GetPetQuantity(PetType.Collector));
            PlayerPet pet = PlayerPetManager.Instance.GetComponentInChildren<PlayerPet>();
            Assert.Equal("Golden Retriever", pet.PetName);
            // The spawned pet is the retriever, placed 0.7 units from the player at the origin.
            Assert.Equal(0.7f, pet.transform.position.magnitude, 3);
            NoErrors();
        }

        [Fact]
        public void F9_PetsPlantWaterFastGrowFertilizeAndCollectOnTheirOwn() {
            // One owned pet per farm job plus a collector. The single carrot seed needs water
            // every second and takes 100 s to grow.
            PetsOwned(PetPrefab<PetPlantingState>(PetType.Planter, "Toucan"), PetPrefab<PetWateringState>(PetType.Waterer, "Elephant"),
                PetPrefab<PetFastGrowApplyingState>(PetType.FastGrowApplier, "Capybara"), PetPrefab<PetFertilizerApplyingState>(PetType.FertilizerApplier, "Cow"),
                PetPrefab<PetCollectLootState>(PetType.Collector, "Golden Retriever"));
            StartSeeds((NewSeed("Carrot", 100f, 1f), 1));
            FarmingPlot plot = Plot(-2f, 2f);
            // The player stands far from the plot at (-2, 2), so the planting, bonuses and
            // watering seen here come from the pets.
            MovePlayer(-10f, 0f);
            Run();
            foreach (PetType type in new[] { PetType.Planter, PetType.Waterer, PetType.FastGrowApplier, PetType.FertilizerApplier }) {
                PlayerPetManager.Instance.SpawnPet(type);
            }
            // Each StepUntil waits up to the given number of frames for the next stage: planted,
            // both pet bonuses applied, thirsty, then watered again.
            Assert.True(Engine.StepUntil(() => plot.IsOccupied, 600));
            Assert.True(Engine.StepUntil(() => plot.HasPetFastGrow && plot.HasPetFertilizer, 600));
            Assert.True(Engine.StepUntil(() => plot.NeedsWater, 600));
            Assert.True(Engine.StepUntil(() => !plot.NeedsWater, 600));

            // The collector is spawned last and must bring in all 10 currency emitted at (3, -3)
            // within 900 frames, with the player still far away.
            PlayerPetManager.Instance.SpawnPet(PetType.Collector);
            RunCurrencyEmitter.Instance.EmitLoot(new Vector2(3f, -3f), 10f);
            Assert.True(Engine.StepUntil(() => Components.PlayerRunCurrency.Amount == 10, 900));
            NoErrors();
        }

        [Fact]
        public void F10_GardenLightsFollowTheHourOfTheClock() {
            GardenTimeKeeper keeper = Scene<GardenTimeKeeper>();
            GameObject lights = Engine.SceneObject("Lights");
            Add<GardenLighting>(Engine.SceneObject("Lighting"), "lightingObject", lights);
            Run();
            // The hour is set directly on the keeper, and one Step lets the lighting react. Hour
            // 22 counts as night and turns the lights on.
            Engine.Set(keeper, "m_currentHour", 22);
            Engine.Step();
            Assert.True(keeper.IsNightTime);
            Assert.True(lights.activeSelf);
            // Hour 12 is day and switches the lights off. Hour 3 turns them on again, so night
            // wraps past midnight.
            Engine.Set(keeper, "m_currentHour", 12);
            Engine.Step();
            Assert.True(keeper.IsDayTime);
            Assert.False(lights.activeSelf);
            Engine.Set(keeper, "m_currentHour", 3);
            Engine.Step();
            Assert.True(lights.activeSelf);
            NoErrors();
        }
    }
}

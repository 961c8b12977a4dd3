/*
 * Builds the run scene in code: Build fills data assets with plain values, makes the prefabs, then
 * adds the managers, HUD and gameplay objects as scene roots in the scene file's order, wiring
 * their serialized fields by name through Set. Every prefab and scene root made through Prefab or
 * Root is recorded in the shared static s_roots list. Once everything is wired, Blank walks each
 * recorded root and gives every still-empty visual or UI reference a blank child holding the
 * expected component. Only after that does Engine.Load wake the objects and Engine.OpenScene open
 * the scene, and the live player and weapon manager are read from their singletons into the
 * returned Handles. Because s_roots is static, two Builds must not interleave.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors.Host {
    /// <summary>
    /// The run scene (Constants.FIRST_LEVEL_SCENE_NAME) as its scene file and prefabs hold it: the
    /// managers, the HUD and menus, the chosen character's prefab with its start weapon, the map's
    /// enemy waves, farm plots, a fishing spot, an ore spawn point, an apple tree and the run shop.
    /// Data assets get plain values and art is blank. Build only creates the objects, wakes them
    /// (Engine.Load) and opens the scene; the first Engine.Step runs the Starts, which hide the menus
    /// and screens (LevelUpMenu.IsOpened, WinScreen/DeathScreen.IsVisible read true until then).
    /// </summary>
    public static class RunScene {
        /// <summary>What the scene may be built with; the defaults make a short run.</summary>
        public class Options {
            /// <summary>TimeKeeper.totalNumDays: the run is won once this many days have passed.</summary>
            public int Days = 3;
            /// <summary>
            /// Passed to TimeKeeper as dayLengthSeconds; the pause between days is fixed at 2
            /// seconds in Build and is not taken from these options.
            /// </summary>
            public float DayLengthSeconds = 20f;
            /// <summary>
            /// Passed to TimeKeeper as lastDayEndedDuration.
            /// </summary>
            public float LastDayEndedDuration = 2f;
            /// <summary>Enemies of each day's wave: the initial amount and the maximum alive.</summary>
            public int Enemies = 6;
            /// <summary>Seconds into the first day before its wave starts; past the day's end it never starts.</summary>
            public float FirstWaveStartSeconds = 0f;
            /// <summary>Exp seeds and weapon seeds in the bag at the start.</summary>
            public int StartExpSeeds = 6;
            /// <summary>
            /// As with StartExpSeeds, a count of zero or less adds no bag entry for that kind. Exp
            /// seeds always go in as the first exp seed (Carrot), never Potato.
            /// </summary>
            public int StartWeaponSeeds = 2;
        }

        /// <summary>The important objects, prefabs and assets of the built scene.</summary>
        public class Handles {
            // managers
            public GameStateManager GameState;
            public GlobalSettingsData Settings;
            public PersistentUpgrades PersistentUpgrades;
            public AchievementTracker Achievements;
            public MapSelectionHolder MapSelection;
            public CustomStatChangeManager StatChanges;
            public CustomRewardHolder RewardHolder;
            public PlayerStats Stats;
            public ObjectPool Pool;
            public TimeKeeper TimeKeeper;
            public EnemySpawner EnemySpawner;
            public KillCounterTracker Kills;
            public ExpEmitter ExpEmitter;
            public RunCurrencyEmitter CurrencyEmitter;
            public WeaponDropEmitter WeaponDropEmitter;
            public RunMetaCurrencyTracker RunGems;
            public FarmingPlotManager Farm;
            /// <summary>
            /// Three plots, children of the FarmingPlotManager object, at (1,0), (-1,0) and (0,1).
            /// </summary>
            public FarmingPlot[] Plots;
            public SeedInventory Seeds;
            public FishingManager Fishing;
            public FishingSpot FishingSpot;
            public MiningOreManager Mining;
            public OreSpawnPoint OreSpawnPoint;
            public AppleSpawnManager Apples;
            public AppleSpawner AppleTree;
            public PlayerPetManager Pets;
            public RunAchievementHolder RunAchievements;
            // UI
            public LevelUpMenu LevelUpMenu;
            /// <summary>
            /// Always three, Reward0 to Reward2, children of the level-up menu's Canvas object and
            /// in that order.
            /// </summary>
            public LevelUpRewardButton[] RewardButtons;
            public WeaponLevelUpPopup WeaponLevelUpPopup;
            public NewWeaponPopup NewWeaponPopup;
            public OwnedWeaponsUI OwnedWeapons;
            public RunShop Shop;
            /// <summary>
            /// Two exp options (ExpSeed0, ExpSeed1) and one weapon option (WeaponSeed0), all under
            /// the shop's ShopUI object.
            /// </summary>
            public SeedBuyOption[] ExpSeedOptions;
            public SeedBuyOption[] WeaponSeedOptions;
            public DeathScreen DeathScreen;
            public WinScreen WinScreen;
            public TMP_Text TimerText;
            public TMP_Text DayText;
            public TMP_Text KillsText;
            // prefabs and assets
            public CharacterProps CharacterProps;
            public GameObject CharacterPrefab;
            public PlayerWeapon StartWeaponPrefab;
            public EnemyWavesProps Waves;
            public Enemy EnemyPrefab;
            /// <summary>
            /// Carrot at index 0 and Potato at index 1; only index 0 is put in the starting bag.
            /// </summary>
            public Seed[] ExpSeeds;
            public Seed WeaponSeed;
            public Fish FishPrefab;
            public MiningOre OrePrefab;
            public LevelUpRewardProps[] Rewards;
            // the live player (spawned when the scene wakes)
            public PlayerComponents Player;
            /// <summary>
            /// These three are read through Player on every access rather than stored, so they
            /// follow whatever Player holds.
            /// </summary>
            public PlayerHealth PlayerHealth => Player.PlayerHealth;
            public PlayerExp PlayerExp => Player.PlayerExp;
            public PlayerRunCurrency PlayerCurrency => Player.PlayerRunCurrency;
            /// <summary>
            /// The WeaponManager sits on the character prefab's Player child; this is the spawned
            /// instance's manager, read from its singleton after the scene opens.
            /// </summary>
            public WeaponManager Weapons;
        }

        /// <summary>
        /// A null argument uses a fresh Options with its defaults. The section order matters:
        /// assets and prefabs come first so managers can be wired to them. HUD objects that other
        /// parts reference (SeedBag, LevelUpMenu) are made before those parts. Blank runs before
        /// Engine.Load, so no component wakes with an empty art reference.
        /// </summary>
        public static Handles Build(Options a_options = null) {
            Options o = a_options ?? new Options();
            Handles h = new Handles();
            // s_roots collects every object Prefab and Root create during this build; clearing it
            // first means only this build's objects are blanked.
            s_roots.Clear();

            // ---- assets ----
            BaseCharacterProps baseStats = Asset<BaseCharacterProps>("BaseStats");
            // The values PlayerStats starts from. Any StatType not listed here has no entry in
            // baseStatData.
            baseStats.baseStats = new[] {
                Stat(StatType.MaxHealth, 100), Stat(StatType.HealthRegen, 2), Stat(StatType.MoveSpeed, 4),
                Stat(StatType.PickupRange, 2), Stat(StatType.PlantingSpeed, 1), Stat(StatType.WateringSpeed, 1),
                Stat(StatType.WateringRange, 1), Stat(StatType.WaterCapacity, 10),
            };
            List<AchievementInstance> achievements = new List<AchievementInstance>();
            // One achievement asset per Achievement enum value, named after the value and using
            // that name as its condition, each worth 5 meta currency. The list goes to
            // AchievementTracker further down.
            foreach (Achievement a in Enum.GetValues(typeof(Achievement))) {
                AchievementInstance instance = Asset<AchievementInstance>(a.ToString());
                instance.achievement = a;
                instance.condition = a.ToString();
                instance.unlockReward = string.Empty;
                instance.metaCurrencyReward = 5;
                achievements.Add(instance);
            }
            List<CompendiumEntryProps> entries = new List<CompendiumEntryProps>();
            // CompendiumEntry.None is skipped, so every other entry gets exactly one props asset.
            // FishPrefab and OrePrefab later look theirs up in this list by EntryID.
            foreach (CompendiumEntry e in Enum.GetValues(typeof(CompendiumEntry))) {
                if (e == CompendiumEntry.None) { continue; }
                // entryName and entryID are set by field name through Set, as they are serialized
                // fields rather than public ones.
                entries.Add(Set(Asset<CompendiumEntryProps>(e.ToString()), "entryName", e.ToString(), "entryID", e));
            }
            // The level-up rewards the menu draws from (allRewardSOs). Each makes one Add change
            // to one stat and has maxQuantity 3 (see Reward). For example, Big Heart adds 20 to
            // MaxHealth.
            h.Rewards = new[] {
                Reward("Quick Feet", LevelUpRewardRarity.Common, StatType.MoveSpeed, 0.1f),
                Reward("Sharp Tongue", LevelUpRewardRarity.Common, StatType.Damage, 0.2f),
                Reward("Big Heart", LevelUpRewardRarity.Uncommon, StatType.MaxHealth, 20f),
                Reward("Green Thumb", LevelUpRewardRarity.Rare, StatType.CropGrowthSpeed, 0.25f),
            };

            // ---- prefabs ----
            h.StartWeaponPrefab = WeaponPrefab();
            h.CharacterPrefab = CharacterPrefab(Character.Joe, h.StartWeaponPrefab);
            // The props asset and the prefab point at each other through characterPrefab, and both
            // are keyed to Character.Joe.
            h.CharacterProps = Asset<CharacterProps>(Character.Joe.ToString());
            h.CharacterProps.characterPrefab = h.CharacterPrefab;
            h.CharacterProps.character = Character.Joe;
            h.EnemyPrefab = EnemyPrefab();
            // One waves asset for the SummerI map, pointing at the run scene, holding one wave per
            // day from 1 through Days.
            h.Waves = Asset<EnemyWavesProps>("SummerI");
            Set(h.Waves, "mapType", MapType.SummerI, "sceneToLoad", Constants.FIRST_LEVEL_SCENE_NAME);
            // Only day 1's wave waits FirstWaveStartSeconds; later days use 0. minAmount is
            // Enemies / 2 by integer division, so 6 gives 3, 7 gives 3 and 1 gives 0. maxAmount
            // and initialAmount are Enemies, with 2 more every 3 seconds.
            for (int day = 1; day <= o.Days; day++) {
                h.Waves.SpawnWaves.Add(new SpawnWave {
                    enemyPrefab = h.EnemyPrefab.GetComponent<PoolableObject>(), spawnDay = day, initialAmount = o.Enemies,
                    spawnTimeAfterDayStart = day == 1 ? o.FirstWaveStartSeconds : 0f,
                    minAmount = o.Enemies / 2, maxAmount = o.Enemies, frequencySeconds = 3f, frequencyAmount = 2,
                    stopAtNightEnd = true, healthMultiplier = 1f, damageMultiplier = 1f, moveSpeedMultiplier = 1f,
                    currencyMultiplier = 1f,
                });
            }
            // Two exp seeds that differ only in yield, 100 and 150; both grow in 5 seconds and
            // cost 10 (see ExpSeed).
            h.ExpSeeds = new[] { ExpSeed("Carrot", 100f), ExpSeed("Potato", 150f) };
            // Growing this seed yields the start weapon prefab again. It takes 6 seconds, costs 30
            // and has baseShopQuantity 2.
            h.WeaponSeed = Asset<Seed>("TongueLashSeed");
            h.WeaponSeed.seedName = "Tongue Lash";
            h.WeaponSeed.seedType = SeedType.Weapon;
            h.WeaponSeed.growthTime = 6f;
            h.WeaponSeed.weaponPrefab = h.StartWeaponPrefab;
            h.WeaponSeed.baseCost = 30;
            h.WeaponSeed.baseShopQuantity = 2;
            // List.Find returns null when nothing matches. Perch and Stone are CompendiumEntry
            // values other than None, so both are in the list built above.
            h.FishPrefab = FishPrefab(entries.Find(e => e.EntryID == CompendiumEntry.Perch));
            h.OrePrefab = OrePrefab(entries.Find(e => e.EntryID == CompendiumEntry.Stone));

            // ---- managers, in the order the scene holds them ----
            h.GameState = Scene<GameStateManager>("GameStateManager");
            // Made in the scene before the settings values are assigned, so the values are in
            // place by the time anything wakes.
            h.Settings = Scene<GlobalSettingsData>("GlobalSettingsData");
            // The values SettingsMenu loads when nothing is saved yet.
            h.Settings.SettingsData = new SettingsData {
                resolutionWidth = Screen.currentResolution.width, resolutionHeight = Screen.currentResolution.height,
                refreshRate = Screen.currentResolution.refreshRate, fullscreen = Screen.fullScreen, vsync = true,
                musicVolume = 0.5f, soundEffectsVolume = 0.5f, plantWeaponsFirst = true, manualAim = false,
                mouseMovement = true, arachnophobia = false, showDamageNumbers = true, gameSpeed = 1f,
                attackTransparency = 0f, dataOptIn = false,
            };
            h.PersistentUpgrades = Scene<PersistentUpgrades>("PersistentUpgrades");
            // The tracker gets the per-enum achievement list built above, in enum order.
            h.Achievements = Set(Scene<AchievementTracker>("AchievementTracker"), "achievementInstances", achievements);
            Set(Scene<CompendiumTracker>("CompendiumTracker"), "compendiumEntryList", entries);
            // Both the character list and the selected character are set here, so the selection
            // already holds Joe when the scene wakes.
            Set(Scene<CharacterSelectionHolder>("CharacterSelectionHolder"),
                "allCharacters", new[] { h.CharacterProps }, "m_selectedCharacterProps", h.CharacterProps);
            h.MapSelection = Scene<MapSelectionHolder>("MapSelectionHolder");
            // MapWaves is assigned directly; it carries the per-day waves built above.
            h.MapSelection.MapWaves = h.Waves;
            Scene<SelectedPetCosmeticsHolder>("SelectedPetCosmeticsHolder");
            h.StatChanges = Scene<CustomStatChangeManager>("CustomStatChangeManager");
            h.RewardHolder = Scene<CustomRewardHolder>("CustomRewardHolder");
            // PlayerStats is the one place the base stat asset is handed to.
            h.Stats = Set(Scene<PlayerStats>("PlayerStats"), "baseStatData", baseStats);
            h.Pool = Scene<ObjectPool>("ObjectPool");
            Scene<EventSystem>("EventSystem");
            // The tag is set so that the camera is found as the main camera (Camera.main looks
            // objects up by this tag).
            Scene<Camera>("Main Camera").tag = "MainCamera";

            // ---- HUD ----
            GameObject hud = Root("HUD");
            h.TimerText = Node("Timer", hud).AddComponent<TextMeshProUGUI>();
            h.DayText = Node("Day", hud).AddComponent<TextMeshProUGUI>();
            // Wires the timer and day texts and the day counts. The between-days pause is fixed at
            // 2 seconds; the other values come from Options.
            h.TimeKeeper = Set(Node("TimeKeeper", hud).AddComponent<TimeKeeper>(),
                "timerDisplay", h.TimerText, "dayDisplay", h.DayText, "dayLengthSeconds", o.DayLengthSeconds,
                "betweenDaysLengthSeconds", 2f, "totalNumDays", o.Days,
                "lastDayEndedDuration", o.LastDayEndedDuration);
            h.OwnedWeapons = Node("OwnedWeapons", hud).AddComponent<OwnedWeaponsUI>();
            // Five cooldown slots, Slot0 to Slot4, parented under the OwnedWeapons object and
            // handed over in that order.
            WeaponCooldownUI[] slots = new WeaponCooldownUI[5];
            for (int i = 0; i < slots.Length; i++) { slots[i] = Node("Slot" + i, h.OwnedWeapons.gameObject).AddComponent<WeaponCooldownUI>(); }
            Set(h.OwnedWeapons, "allSlots", slots);
            h.Kills = Node("KillCounter", hud).AddComponent<KillCounterTracker>();
            h.KillsText = Node("KillCount", hud).AddComponent<TextMeshProUGUI>();
            // KillCounterDisplay goes on the same object as the kill count text and is given no
            // fields here.
            h.KillsText.gameObject.AddComponent<KillCounterDisplay>();
            h.RunAchievements = Node("RunAchievementHolder", hud).AddComponent<RunAchievementHolder>();
            // SeedBag reads h.ExpSeeds and h.WeaponSeed, so those assets must be set before this
            // call.
            h.Seeds = SeedBag(hud, h, o);
            // Also fills h.RewardButtons and reads h.Rewards, which is set at the top of Build.
            h.LevelUpMenu = LevelUpMenu(hud, h);
            h.WeaponLevelUpPopup = Node("WeaponLevelUpPopup", hud).AddComponent<WeaponLevelUpPopup>();
            // The popup gets a CanvasGroup on its own object; its visible content goes under the
            // child made next.
            h.WeaponLevelUpPopup.gameObject.AddComponent<CanvasGroup>();
            // The popup's content sits under an inactive PopupRoot child, so it starts hidden
            // while the popup component's own object stays active.
            GameObject popupRoot = Node("PopupRoot", h.WeaponLevelUpPopup.gameObject);
            popupRoot.SetActive(false);
            Set(h.WeaponLevelUpPopup, "rootObject", popupRoot);
            h.NewWeaponPopup = Node("NewWeaponPopup", hud).AddComponent<NewWeaponPopup>();
            // Same pattern as the weapon level-up popup: an inactive PopupRoot holds the content.
            GameObject newWeaponRoot = Node("PopupRoot", h.NewWeaponPopup.gameObject);
            newWeaponRoot.SetActive(false);
            Set(h.NewWeaponPopup, "rootObject", newWeaponRoot);
            // Each screen gets its own achievements display from a separate PostGameDisplay call.
            // Both displays are HUD children, not children of their screen.
            h.DeathScreen = Set(Node("DeathScreen", hud).AddComponent<DeathScreen>(), "cheevosDisplay", PostGameDisplay(hud));
            h.WinScreen = Set(Node("WinScreen", hud).AddComponent<WinScreen>(), "cheevosDisplay", PostGameDisplay(hud));
            // A plain scene root with no fields set here; its empty art references are filled by
            // Blank.
            Scene<SceneTransitionPlayer>("SceneTransition");

            // The character is spawned once the managers and the HUD are there and before the
            // gameplay objects that look the player up as they wake.
            Scene<PlayerSpawner>("PlayerSpawner");

            // ---- gameplay ----
            h.EnemySpawner = Set(Scene<EnemySpawner>("EnemySpawner"), "spawnDistance", new Vector2(8f, 5f),
                "despawnDistance", new Vector2(14f, 9f), "gameBoundary", new GameBoundary { minX = -20, maxX = 20, minY = -12, maxY = 12 });
            // Each emitter gets its own pooled drop prefab, made here and recorded in s_roots so
            // it is blanked too.
            h.ExpEmitter = Set(Scene<ExpEmitter>("ExpEmitter"), "expPrefab", ExpDropPrefab());
            h.CurrencyEmitter = Set(Scene<RunCurrencyEmitter>("RunCurrencyEmitter"), "currencyPrefab", CoinPrefab());
            h.WeaponDropEmitter = Set(Scene<WeaponDropEmitter>("WeaponDropEmitter"), "weaponDropPrefab", WeaponDropPrefab());
            Set(Scene<MetaCurrencyEmitter>("MetaCurrencyEmitter"), "currencyPrefab", GemPrefab());
            // RunGems and the daily dropper get no fields here.
            h.RunGems = Scene<RunMetaCurrencyTracker>("RunMetaCurrencyTracker");
            Scene<DailyMetaCurrencyDropper>("DailyMetaCurrencyDropper");
            Set(Scene<DamageNumberSpawner>("DamageNumberSpawner"), "damageNumberPrefab", DamageNumberPrefab());
            // The pet manager gets no fields here either; it is kept in the handles for direct
            // access.
            h.Pets = Scene<PlayerPetManager>("PlayerPetManager");

            // The plots are children of the manager's object, each one unit from the origin.
            h.Farm = Scene<FarmingPlotManager>("FarmingPlotManager");
            Vector2[] plotPositions = { new Vector2(1f, 0f), new Vector2(-1f, 0f), new Vector2(0f, 1f) };
            h.Plots = new FarmingPlot[plotPositions.Length];
            for (int i = 0; i < plotPositions.Length; i++) {
                h.Plots[i] = Node("Plot" + i, h.Farm.gameObject).AddComponent<FarmingPlot>();
                h.Plots[i].transform.position = plotPositions[i];
            }

            // The one fish prefab is the only common fish and the only entry in the base rarities,
            // and the spawn cooldown range is 2 to 4 seconds.
            h.Fishing = Set(Scene<FishingManager>("FishingManager"), "baseMinSpawnCooldown", 2f, "baseMaxSpawnCooldown", 4f,
                "commonFish", new List<Fish> { h.FishPrefab }, "baseFishRarities", new List<Fish> { h.FishPrefab });
            // spawnPointsRoot is a child object whose children are the spots; here there is one,
            // just below the origin.
            GameObject fishingSpots = Node("FishingSpots", h.Fishing.gameObject);
            Set(h.Fishing, "spawnPointsRoot", fishingSpots);
            GameObject spot = Node("FishingSpot", fishingSpots);
            // The spot's SpriteRenderer is added before FishingSpot, on the same object.
            spot.AddComponent<SpriteRenderer>();
            h.FishingSpot = spot.AddComponent<FishingSpot>();
            spot.transform.position = new Vector3(0f, -1.2f, 0f);

            // Mirrors the fishing setup: one ore prefab as the only common ore and the only base
            // rarity, with cooldowns of 2 to 4 seconds.
            h.Mining = Set(Scene<MiningOreManager>("MiningOreManager"), "baseMinSpawnCooldown", 2f, "baseMaxSpawnCooldown", 4f,
                "commonOre", new List<MiningOre> { h.OrePrefab }, "baseOreRarities", new List<MiningOre> { h.OrePrefab });
            GameObject orePoints = Node("OreSpawnPoints", h.Mining.gameObject);
            Set(h.Mining, "spawnPointsRoot", orePoints);
            // One spawn point, a child of OreSpawnPoints, at (1,-1).
            GameObject orePoint = Node("OreSpawnPoint", orePoints);
            orePoint.AddComponent<SpriteRenderer>();
            h.OreSpawnPoint = orePoint.AddComponent<OreSpawnPoint>();
            orePoint.transform.position = new Vector3(1f, -1f, 0f);

            // Apple cooldowns range from 3 to 6 seconds. The tree is its own scene root, not a
            // child of the manager.
            h.Apples = Set(Scene<AppleSpawnManager>("AppleSpawnManager"), "baseMinSpawnCooldown", 3f, "baseMaxSpawnCooldown", 6f);
            GameObject tree = Root("AppleTree");
            tree.transform.position = new Vector3(-1.5f, 2f, 0f);
            Transform applePoint = Node("ApplePoint", tree).transform;
            GameObject apple = Node("Apple", tree);
            apple.AddComponent<SpriteRenderer>();
            // The spawner gets one spawn point, the ApplePoint child, and the AppleDrop on the
            // tree's Apple child.
            h.AppleTree = Set(tree.AddComponent<AppleSpawner>(), "spawnPoints", new[] { applePoint }, "apple", apple.AddComponent<AppleDrop>());

            // Shop reads h.ExpSeeds and h.WeaponSeed and fills h.ExpSeedOptions and
            // h.WeaponSeedOptions.
            h.Shop = Shop(h);

            // Prefabs are in s_roots alongside scene roots, so they are blanked too. Children that
            // Blank adds sit under these same roots and need no entry of their own.
            foreach (GameObject root in s_roots) { Blank(root); }
            // Cleared again so the static list keeps no references to this build's objects.
            s_roots.Clear();

            // Blank has already run at this point, so every component wakes with its art
            // references filled.
            Engine.Load();
            Engine.OpenScene(Constants.FIRST_LEVEL_SCENE_NAME);
            // Read only after the scene opens, since the character is spawned when the scene
            // wakes.
            h.Player = Singleton<PlayerComponents>.Instance;
            h.Weapons = Singleton<WeaponManager>.Instance;
            return h;
        }

        // ---- the character prefab, its weapon and the other prefabs ----

        private static GameObject CharacterPrefab(Character a_character, PlayerWeapon a_startWeapon) {
            // The prefab root holds PlayerComponents. The gameplay parts live on its Player child,
            // while Hitboxes is a sibling of Player under the root.
            GameObject root = Prefab(a_character.ToString());
            PlayerComponents components = root.AddComponent<PlayerComponents>();
            GameObject player = Node("Player", root);
            // The Player child, not the root, gets the player layer and the Player tag.
            player.layer = Constants.playerLayer;
            player.tag = "Player";
            GameObject sprite = Node("Sprite", player);
            SpriteRenderer playerSprite = sprite.AddComponent<SpriteRenderer>();
            sprite.AddComponent<Animator>();
            player.AddComponent<Rigidbody2D>();
            // The body collider has radius 0.5 and sits on the same object as the Rigidbody2D.
            player.AddComponent<CircleCollider2D>().radius = 0.5f;
            GameObject shield = Node("Shield", player);
            SpriteRenderer shieldSprite = shield.AddComponent<SpriteRenderer>();
            // HitFlash on the shield flashes the shield's own sprite, not the player sprite.
            Set(shield.AddComponent<HitFlash>(), "spriteRenderer", shieldSprite);
            Set(player.AddComponent<PlayerHealth>(), "shieldSprite", shieldSprite, "shieldAnimator", shield.AddComponent<Animator>());
            Set(player.AddComponent<PlayerMovement>(), "spriteRenderer", playerSprite);
            // First level at 150 exp; expLevelIncreaseAddAmount is 100.
            PlayerExp exp = Set(player.AddComponent<PlayerExp>(), "firstLevelRequirement", 150f, "expLevelIncreaseAddAmount", 100f);
            player.AddComponent<PlayerRunCurrency>();
            PlayerWaterDisplay waterDisplay = Node("WaterDisplay", player).AddComponent<PlayerWaterDisplay>();
            // The water display is a child of Player and is handed to PlayerWatering.
            Set(player.AddComponent<PlayerWatering>(), "waterDisplay", waterDisplay);
            player.AddComponent<PlayerWumbo>();
            player.AddComponent<PlayerSeedPlanting>();
            player.AddComponent<PlayerFishing>();
            player.AddComponent<PlayerMining>();
            // The WeaponManager is given the same prefab that the weapon seed grows.
            Set(player.AddComponent<WeaponManager>(), "startWeaponPrefab", a_startWeapon);
            GameObject levelDisplay = Node("LevelDisplay", player);
            levelDisplay.AddComponent<TextMeshProUGUI>();
            // The level display reads the PlayerExp added above on the same Player object.
            Set(levelDisplay.AddComponent<LevelDisplay>(), "expReference", exp);
            GameObject weaponsRoot = Node("Weapons", player);
            GameObject hitboxesRoot = Node("Hitboxes", root);
            // PlayerComponents is pointed at the Player child, its sprite and the two roots; the
            // other player parts are reached through the Player object.
            Set(components, "playerObject", player, "playerSprite", playerSprite, "weaponsRoot", weaponsRoot, "hitboxesRoot", hitboxesRoot);
            return root;
        }

        /// <summary>A melee weapon whose one hitbox covers a ring around the player.</summary>
        private static PlayerWeapon WeaponPrefab() {
            // The weapon's PlayerWeapon sits on the prefab root; its hitbox is a child.
            GameObject root = Prefab("TongueLash");
            // Five level-up pairs, each offering +0.25 Damage or +0.2 AttackFrequency.
            WeaponLevelRewardsPairList levels = Asset<WeaponLevelRewardsPairList>("TongueLashLevels");
            for (int i = 0; i < 5; i++) {
                levels.m_rewardsList.Add(new WeaponLevelRewardsPair {
                    option1 = new WeaponLevelReward { statChanges = new List<StatValuePair> { new StatValuePair(StatType.Damage, 0.25f) } },
                    option2 = new WeaponLevelReward { statChanges = new List<StatValuePair> { new StatValuePair(StatType.AttackFrequency, 0.2f) } },
                });
            }
            // Base damage is 5 and base frequency is 1.5. The sprite is a fresh blank Sprite,
            // since Sprite is not a type Blank fills.
            PlayerWeapon weapon = Set(root.AddComponent<PlayerWeapon>(), "weaponType", WeaponType.TongueLash,
                "weaponSprite", new Sprite(), "levelUpRewardOptionsSO", levels, "baseDamage", 5f, "baseFrequency", 1.5f,
                "weaponDescription", "Lashes out at everything around.");
            GameObject hitbox = Node("Hitbox", root);
            hitbox.AddComponent<SpriteRenderer>();
            // A radius of 3 gives the ring around the player that the summary describes.
            hitbox.AddComponent<CircleCollider2D>().radius = 3f;
            hitbox.AddComponent<PlayerAttackHitbox>();
            return weapon;
        }

        private static Enemy EnemyPrefab() {
            // Everything sits on the root, which is on the enemy layer.
            GameObject root = Prefab("Beetle");
            root.layer = Constants.enemyLayer;
            SpriteRenderer sprite = root.AddComponent<SpriteRenderer>();
            root.AddComponent<Rigidbody2D>();
            root.AddComponent<CircleCollider2D>().radius = 0.4f;
            // Enemies start with 10 max health.
            Set(root.AddComponent<Health>(), "maxHealth", 10f);
            Set(root.AddComponent<HitFlash>(), "spriteRenderer", sprite);
            root.AddComponent<PoolableObject>();
            // The death effect is a separate prefab with its own PoolableObject, recorded in
            // s_roots so Blank reaches it.
            GameObject deathEffect = Prefab("EnemyDeathEffect");
            deathEffect.AddComponent<Animator>();
            // Each enemy moves at speed 2, deals 3 damage at most every 0.5 seconds and has
            // currencyDropAmount 10.
            return Set(root.AddComponent<Enemy>(), "moveSpeed", 2f, "damage", 3f, "attackCooldown", 0.5f,
                "currencyDropAmount", 10f, "spriteRenderer", sprite, "deathEffectPrefab", deathEffect.AddComponent<PoolableObject>());
        }

        private static ExpDrop ExpDropPrefab() {
            GameObject root = Prefab("ExpDrop");
            root.AddComponent<SpriteRenderer>();
            root.AddComponent<TrailRenderer>();
            root.AddComponent<PoolableObject>();
            // Two colour tiers with thresholds 1 and 50, white then green.
            return Set(root.AddComponent<ExpDrop>(), "tiers", new[] {
                new SpriteValueColorTiers { tierColor = Color.white, tierThreshold = 1 },
                new SpriteValueColorTiers { tierColor = Color.green, tierThreshold = 50 },
            });
        }

        private static RunCurrencyDrop CoinPrefab() {
            GameObject root = Prefab("Coin");
            root.AddComponent<SpriteRenderer>();
            root.AddComponent<PoolableObject>();
            // Two sprite tiers with thresholds 1 and 50, each with a fresh blank Sprite.
            return Set(root.AddComponent<RunCurrencyDrop>(), "tiers", new[] {
                new SpriteValueThresholdTiers { tierSprite = new Sprite(), tierThreshold = 1 },
                new SpriteValueThresholdTiers { tierSprite = new Sprite(), tierThreshold = 50 },
            });
        }

        private static MetaCurrencyDrop GemPrefab() {
            GameObject root = Prefab("Gem");
            root.AddComponent<SpriteRenderer>();
            root.AddComponent<PoolableObject>();
            // The gem drop gets no fields here; its empty art references are filled by Blank.
            return root.AddComponent<MetaCurrencyDrop>();
        }

        private static WeaponDrop WeaponDropPrefab() {
            GameObject root = Prefab("WeaponDrop");
            root.AddComponent<PoolableObject>();
            // The weapon renderer is added on the root and handed to WeaponDrop in the same call.
            return Set(root.AddComponent<WeaponDrop>(), "m_weaponRenderer", root.AddComponent<SpriteRenderer>());
        }

        private static PoolableObject DamageNumberPrefab() {
            GameObject root = Prefab("DamageNumber");
            root.AddComponent<TextMeshProUGUI>();
            PoolableObject poolable = root.AddComponent<PoolableObject>();
            // One threshold at 0 with scale 1, so every damage value maps to scale 1. There are
            // three crit colours.
            Set(root.AddComponent<DamageNumber>(), "damageThresholds", new[] { new DamageNumberThreshold { damageThreshold = 0, scale = 1f } },
                "critColors", new[] { Color.white, Color.yellow, Color.red });
            // The PoolableObject is returned, not the DamageNumber, because that is what
            // DamageNumberSpawner's damageNumberPrefab is given.
            return poolable;
        }

        private static Fish FishPrefab(CompendiumEntryProps a_entry) {
            GameObject root = Prefab("Perch");
            root.AddComponent<PoolableObject>();
            GameObject animation = Node("FishingAnimation", root);
            animation.AddComponent<SpriteRenderer>();
            animation.AddComponent<Animator>();
            // The Perch compendium entry comes in from Build. Yield is 200 and duration is 2; the
            // animation lives on a child object.
            return Set(root.AddComponent<Fish>(), "rarity", FishRarity.Common, "fishCompendiumData", a_entry,
                "baseYield", 200f, "baseDuration", 2f, "fishingAnimation", animation.AddComponent<FishingAnimation>());
        }

        private static MiningOre OrePrefab(CompendiumEntryProps a_entry) {
            GameObject root = Prefab("Stone");
            root.AddComponent<PoolableObject>();
            GameObject animation = Node("MiningAnimation", root);
            animation.AddComponent<SpriteRenderer>();
            animation.AddComponent<Animator>();
            // Same layout as the fish, with the Stone entry, yield 100 and duration 2.
            return Set(root.AddComponent<MiningOre>(), "rarity", OreRarity.Common, "oreCompendiumData", a_entry,
                "baseYield", 100f, "baseDuration", 2f, "miningAnimation", animation.AddComponent<MiningAnimation>());
        }

        // ---- UI parts ----

        private static SeedInventory SeedBag(GameObject a_hud, Handles h, Options o) {
            // The bag is a HUD child holding both the inventory UI and the inventory itself.
            GameObject bag = Node("SeedInventory", a_hud);
            SeedInventoryUI ui = bag.AddComponent<SeedInventoryUI>();
            // Three forward slots and two backward slots, each an Image with a Quantity text
            // child.
            Set(ui, "forwardSeedSlots", SeedSlots(bag, "Forward", 3), "backwardSeedSlots", SeedSlots(bag, "Backward", 2));
            List<InventoryEntry> start = new List<InventoryEntry>();
            // Only positive counts become entries, so a zero count leaves the bag without that
            // seed kind rather than holding an entry of 0.
            if (o.StartExpSeeds > 0) { start.Add(new InventoryEntry(h.ExpSeeds[0], o.StartExpSeeds)); }
            if (o.StartWeaponSeeds > 0) { start.Add(new InventoryEntry(h.WeaponSeed, o.StartWeaponSeeds)); }
            return Set(bag.AddComponent<SeedInventory>(), "startSeeds", start, "inventoryUI", ui);
        }

        /// <summary>
        /// Slots are named after a_name plus their index, such as Forward0 to Forward2, and
        /// returned in that order.
        /// </summary>
        private static Image[] SeedSlots(GameObject a_parent, string a_name, int a_count) {
            Image[] slots = new Image[a_count];
            for (int i = 0; i < a_count; i++) {
                slots[i] = Node(a_name + i, a_parent).AddComponent<Image>();
                Node("Quantity", slots[i].gameObject).AddComponent<TextMeshProUGUI>();
            }
            return slots;
        }

        private static LevelUpMenu LevelUpMenu(GameObject a_hud, Handles h) {
            // The buttons and reroll sit under a Canvas child, which is handed over as
            // canvasObject.
            LevelUpMenu menu = Node("LevelUpMenu", a_hud).AddComponent<LevelUpMenu>();
            GameObject canvas = Node("Canvas", menu.gameObject);
            h.RewardButtons = new LevelUpRewardButton[3];
            for (int i = 0; i < h.RewardButtons.Length; i++) { h.RewardButtons[i] = Node("Reward" + i, canvas).AddComponent<LevelUpRewardButton>(); }
            Button reroll = Node("Reroll", canvas).AddComponent<Button>();
            Node("Label", reroll.gameObject).AddComponent<TextMeshProUGUI>();
            // The reward buttons array is stored in h before it is handed to the menu, so the
            // handles and the menu share the same array.
            return Set(menu, "canvasObject", canvas, "rewardButtons", h.RewardButtons, "allRewardSOs", h.Rewards, "rerollButton", reroll);
        }

        private static PostGameAchievementsDisplay PostGameDisplay(GameObject a_hud) {
            // Every call makes its own AchievementButton prefab, recorded in s_roots, used as that
            // display's button prefab.
            GameObject button = Prefab("AchievementButton");
            AchievementDisplayButton display = button.AddComponent<AchievementDisplayButton>();
            PostGameAchievementsDisplay cheevos = Node("PostGameAchievements", a_hud).AddComponent<PostGameAchievementsDisplay>();
            // Buttons are placed under DisplayRoot/Buttons; the CanvasGroup goes on the display's
            // own object.
            GameObject displayRoot = Node("DisplayRoot", cheevos.gameObject);
            return Set(cheevos, "buttonPrefab", display, "parentCanvasGroup", cheevos.gameObject.AddComponent<CanvasGroup>(),
                "displayRoot", displayRoot, "buttonParent", Node("Buttons", displayRoot).transform);
        }

        private static RunShop Shop(Handles h) {
            // The shop root stands at (0,3). Its Entry child is moved back to the origin below.
            GameObject shopObject = Root("RunShop");
            shopObject.transform.position = new Vector3(0f, 3f, 0f);
            GameObject entry = Node("Entry", shopObject);
            // The door the player walks through: it covers the player's start, so the shop opens as
            // soon as its entry is enabled after a night.
            entry.transform.position = Vector3.zero;
            // A trigger with the default box size; PlayerEntryTrigger is added on the same object
            // when the shop is wired.
            entry.AddComponent<BoxCollider2D>().isTrigger = true;
            GameObject ui = Node("ShopUI", shopObject);
            // The buyable list holds both exp seeds and the one weapon seed.
            BuyableSeedsProps buyable = Asset<BuyableSeedsProps>("BuyableSeeds");
            buyable.expSeeds.AddRange(h.ExpSeeds);
            buyable.weaponSeeds.Add(h.WeaponSeed);
            h.ExpSeedOptions = new[] { SeedOption(ui, "ExpSeed0", SeedType.Exp), SeedOption(ui, "ExpSeed1", SeedType.Exp) };
            h.WeaponSeedOptions = new[] { SeedOption(ui, "WeaponSeed0", SeedType.Weapon) };
            GameObject indicator = Node("AvailableIndicator", ui);
            // The indicator gets a RectTransform before ShopAvailableIndicator is added.
            indicator.AddComponent<RectTransform>();
            // The shop root's own SpriteRenderer is the one given to the indicator.
            return Set(shopObject.AddComponent<RunShop>(), "entryTrigger", entry.AddComponent<PlayerEntryTrigger>(),
                "rootShopUI", ui, "buyableSeedsSO", buyable, "expSeedBuyOptions", h.ExpSeedOptions,
                "weaponSeedBuyOptions", h.WeaponSeedOptions, "shopSpriteForIndicator", shopObject.AddComponent<SpriteRenderer>(),
                "availableIndicator", indicator.AddComponent<ShopAvailableIndicator>());
        }

        private static SeedBuyOption SeedOption(GameObject a_parent, string a_name, SeedType a_type) {
            // Each option has a Button and juice on itself, three bag images under Bags, and a
            // BuyButtons child.
            GameObject option = Node(a_name, a_parent);
            option.AddComponent<Button>();
            option.AddComponent<UIButtonJuice>();
            GameObject bags = Node("Bags", option);
            for (int i = 0; i < 3; i++) { Node("Bag" + i, bags).AddComponent<Image>(); }
            return Set(option.AddComponent<SeedBuyOption>(), "seedType", a_type, "buyButtonGroup", BuyButtons(Node("BuyButtons", option)), "bgBagsRoot", bags);
        }

        /// <summary>A shop option's buy buttons: buy one and buy the most.</summary>
        private static ShopBuyButtonGroup BuyButtons(GameObject a_object) {
            return Set(a_object.AddComponent<ShopBuyButtonGroup>(), "buyButtons", new[] { Juice(Node("Buy1", a_object)), Juice(Node("BuyMax", a_object)) });
        }

        /// <summary>
        /// The Button is added before UIButtonJuice, on the same object.
        /// </summary>
        private static UIButtonJuice Juice(GameObject a_object) {
            a_object.AddComponent<Button>();
            return a_object.AddComponent<UIButtonJuice>();
        }

        // ---- assets ----

        private static StatValuePair Stat(StatType a_type, float a_value) { return new StatValuePair(a_type, a_value); }

        /// <summary>
        /// Each reward is one Add change to one stat, with maxQuantity 3. For example, Quick Feet
        /// adds 0.1 to MoveSpeed.
        /// </summary>
        private static LevelUpRewardProps Reward(string a_title, LevelUpRewardRarity a_rarity, StatType a_stat, float a_value) {
            LevelUpRewardProps reward = Asset<LevelUpRewardProps>(a_title);
            reward.displayTitle = a_title;
            reward.rarity = a_rarity;
            reward.maxQuantity = 3;
            reward.reward = new LevelUpReward();
            reward.reward.statChanges.Add(new CustomStatOption { statChangeType = StatChangeType.Add, statToChange = a_stat, statValue = a_value });
            return reward;
        }

        /// <summary>
        /// Every exp seed grows in 5 seconds and costs 10; only the name and yield vary.
        /// </summary>
        private static Seed ExpSeed(string a_name, float a_yield) {
            Seed seed = Asset<Seed>(a_name);
            seed.seedName = a_name;
            seed.seedType = SeedType.Exp;
            seed.growthTime = 5f;
            seed.cropYield = a_yield;
            seed.baseCost = 10;
            return seed;
        }

        // ---- building helpers ----

        private static readonly List<GameObject> s_roots = new List<GameObject>();

        /// <summary>
        /// The asset is created in memory, not loaded from disk; its name is only for telling
        /// instances apart.
        /// </summary>
        private static T Asset<T>(string a_name) where T : ScriptableObject {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = a_name;
            return asset;
        }

        /// <summary>
        /// Made through Engine.Prefab and recorded so Build can blank it before the scene wakes.
        /// </summary>
        private static GameObject Prefab(string a_name) {
            GameObject prefab = Engine.Prefab(a_name);
            s_roots.Add(prefab);
            return prefab;
        }

        /// <summary>
        /// Made through Engine.SceneObject and recorded like prefabs.
        /// </summary>
        private static GameObject Root(string a_name) {
            GameObject go = Engine.SceneObject(a_name);
            s_roots.Add(go);
            return go;
        }

        /// <summary>
        /// Every manager made this way sits alone on its own scene root.
        /// </summary>
        private static T Scene<T>(string a_name) where T : Component {
            return Root(a_name).AddComponent<T>();
        }

        /// <summary>A child object; it wakes with its root (a scene object made by SceneObject or a prefab).</summary>
        private static GameObject Node(string a_name, GameObject a_parent) {
            // With worldPositionStays false, the new child keeps its default local transform, so
            // it sits exactly at its parent's position.
            GameObject go = new GameObject(a_name);
            go.transform.SetParent(a_parent.transform, false);
            return go;
        }

        /// <summary>Sets serialized fields by name, as the scene file holds them.</summary>
        private static T Set<T>(T a_target, params object[] a_fieldsAndValues) {
            // Reads pairs of name and value. Set(x, "a", 1, "b", 2) makes two Engine.Set calls. An
            // odd-length list throws on the last name, and a non-string name throws on the cast.
            for (int i = 0; i < a_fieldsAndValues.Length; i += 2) { Engine.Set(a_target, (string)a_fieldsAndValues[i], a_fieldsAndValues[i + 1]); }
            return a_target;
        }

        /// <summary>
        /// Matched by exact type through Array.IndexOf. A field typed as an unlisted subclass, or
        /// as an array or list of these, is never filled.
        /// </summary>
        private static readonly Type[] s_blankTypes = {
            typeof(GameObject), typeof(Transform), typeof(SpriteRenderer), typeof(TrailRenderer), typeof(LineRenderer),
            typeof(ParticleSystem), typeof(Animator), typeof(CanvasGroup), typeof(Image), typeof(TMP_Text),
            typeof(TextMeshProUGUI), typeof(Graphic), typeof(Button), typeof(Selectable), typeof(MMF_Player), typeof(MMFeedbacks),
            typeof(UIButtonJuice), typeof(ShopBuyButtonGroup),
        };

        /// <summary>
        /// Blank art: every visual or UI reference left empty (a renderer, a text, an image, a button,
        /// an animator, a feedback player, a UI root) gets a blank child object holding one, as the
        /// prefab or scene would hold it; a shop option's buy buttons get the two buttons.
        /// </summary>
        public static void Blank(GameObject a_root) {
            // The true argument includes inactive objects, so the content under the inactive popup
            // roots is blanked too.
            Queue<Component> queue = new Queue<Component>(a_root.GetComponentsInChildren<Component>(true));
            while (queue.Count > 0) {
                Component c = queue.Dequeue();
                // Transform fields on a Transform are skipped; only other components' references
                // are filled.
                if (c is Transform) { continue; }
                // Walks from the concrete type up to Component. DeclaredOnly lists each field
                // once, under the class that declares it, which also reaches private fields of
                // base classes.
                for (Type type = c.GetType(); type != null && type != typeof(Component); type = type.BaseType) {
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        // Only fields Unity serializes (public, or marked SerializeField) and of a
                        // listed type are considered.
                        if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || Array.IndexOf(s_blankTypes, f.FieldType) < 0) { continue; }
                        // Uses Unity's null comparison, so a destroyed object counts as empty just
                        // as an unassigned one does.
                        if (f.GetValue(c) is UnityEngine.Object existing && existing != null) { continue; }
                        // The child is named after the field and placed under the component's
                        // object.
                        GameObject child = Node(f.Name, c.gameObject);
                        object value = child;
                        // Transform fields get the child's transform. Button groups get Buy1 and
                        // BuyMax, and juice fields get a Button with juice.
                        if (f.FieldType == typeof(Transform)) { value = child.transform; }
                        else if (f.FieldType == typeof(ShopBuyButtonGroup)) { value = BuyButtons(child); }
                        else if (f.FieldType == typeof(UIButtonJuice)) { value = Juice(child); }
                        else if (f.FieldType != typeof(GameObject)) {
                            // Abstract or base types map to concrete ones: TMP_Text to
                            // TextMeshProUGUI, Graphic to Image, Selectable to Button, MMFeedbacks
                            // to MMF_Player. Any other listed type is added as itself, so a field
                            // of type Image called icon gets an icon child holding an Image.
                            Type add = f.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI)
                                : f.FieldType == typeof(Graphic) ? typeof(Image)
                                : f.FieldType == typeof(Selectable) ? typeof(Button)
                                : f.FieldType == typeof(MMFeedbacks) ? typeof(MMF_Player) : f.FieldType;
                            value = child.AddComponent(add);
                        }
                        // Everything under the new child is queued too, so the new components' own
                        // empty references are filled in turn.
                        foreach (Component added in child.GetComponentsInChildren<Component>(true)) { queue.Enqueue(added); }
                        // Filling the field with the new child means a second visit to the same
                        // component skips it, since the field is no longer empty.
                        f.SetValue(c, value);
                    }
                }
            }
        }
    }
}

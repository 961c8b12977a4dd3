/*
 * Checks game rules on the FarmTest scene: zero weights in rarity picks, the range buffer on
 * fishing and mining, reuse of pooled ore and paused return timers, and thirsty crops with pet
 * crop bonuses. It also covers pet card choices, a combat pet fight and weapon crops. Each test
 * builds its objects, calls Run, advances time with Engine steps and asserts on the resulting
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    public class FarmRuleTests : FarmTest {

        [Fact]
        public void WeightedRarityPicksNeverTakeAZeroWeight() {
            // Four ore points and four fishing spots are placed 3 units apart and 10 units above
            // or below the player, so the player works none of them.
            for (int i = 0; i < 4; i++) { SpawnPoint<OreSpawnPoint>(OreSpots, i * 3f, 10f); SpawnPoint<FishingSpot>(FishSpots, i * 3f, -10f); }
            MiningOre commonBase = OrePrefab(StoneEntry, OreRarity.Common, 0), rareBase = OrePrefab(StoneEntry, OreRarity.Rare, 100);
            MiningOre rareUnweighted = OrePrefab(PerchEntry, OreRarity.Rare, 0), rareWeighted = OrePrefab(StoneEntry, OreRarity.Rare, 100);
            // A 0.1 s spawn cooldown lets every point fill within the 1 s stepped below. The
            // Common base rarity weighs 0 and Rare weighs 100, so every pick must be Rare. Within
            // the rare list the Perch-tagged ore weighs 0, so every live ore must be the Stone
            // one.
            Set(Mining, "baseMinSpawnCooldown", 0.1f, "baseMaxSpawnCooldown", 0.1f, "baseOreRarities", new List<MiningOre> { commonBase, rareBase },
                "commonOre", new List<MiningOre> { commonBase }, "rareOre", new List<MiningOre> { rareUnweighted, rareWeighted });
            Fish commonFish = FishPrefab(PerchEntry, 20f, FishRarity.Common, 0), legendary = FishPrefab(StoneEntry, 20f, FishRarity.Legendary, 100);
            // Fish follow the same pattern: Common weighs 0 and Legendary 100, so all four fish
            // must be Legendary.
            Set(Fishing, "baseMinSpawnCooldown", 0.1f, "baseMaxSpawnCooldown", 0.1f, "baseFishRarities", new List<Fish> { commonFish, legendary },
                "commonFish", new List<Fish> { commonFish }, "legendaryFish", new List<Fish> { legendary });
            Run();
            Engine.StepSeconds(1f);

            Assert.Equal(4, MiningOre.LiveOres.Count);
            Assert.All(MiningOre.LiveOres, a_ore => Assert.Equal(CompendiumEntry.Stone, a_ore.EntryData.EntryID));
            Assert.All(MiningOre.LiveOres, a_ore => Assert.Equal(OreRarity.Rare, a_ore.Rarity));
            Assert.Equal(4, Fish.SpawnedFish.Count);
            Assert.All(Fish.SpawnedFish, a_fish => Assert.Equal(FishRarity.Legendary, a_fish.Rarity));
            NoErrors();
        }

        [Fact]
        public void WalkingAwayCancelsFishingAndMiningButTheBufferKeepsThemGoing() {
            SpawnPoint<FishingSpot>(FishSpots, 3f, 0f);
            SpawnPoint<OreSpawnPoint>(OreSpots, 3f, 10f);
            Fish perch = FishPrefab(PerchEntry);
            MiningOre stone = OrePrefab(StoneEntry);
            Set(Fishing, "commonFish", new List<Fish> { perch }, "baseFishRarities", new List<Fish> { perch });
            Set(Mining, "commonOre", new List<MiningOre> { stone }, "baseOreRarities", new List<MiningOre> { stone });
            Run();
            GameObject fishing = Object.FindObjectOfType<Fish>().GetComponentInChildren<FishingAnimation>(true).gameObject;

            // Fishing starts at 1.5 units from the fish at (3, 0). Moving to 1.1 puts the player
            // 1.9 away, which the buffer should tolerate, so the catch still lands within 3.1 s.
            MovePlayer(1.5f, 0f);
            Engine.Step();
            Assert.True(fishing.activeSelf);
            MovePlayer(1.1f, 0f);
            Engine.StepSeconds(3.1f);
            Assert.Equal(1, Fishing.NumFishCaught);

            // Mining starts at 1.5 units from the ore at (3, 10), then the player steps back to 3
            // units. After 4 s nothing is mined and the mining animation is off. On return, a full
            // 3.1 s is needed to mine the ore.
            MovePlayer(1.5f, 10f);
            Engine.StepSeconds(1f);
            MovePlayer(0f, 10f);
            Engine.StepSeconds(4f);
            Assert.Equal(0, Mining.NumOresMined);
            Assert.False(Object.FindObjectOfType<MiningOre>().GetComponentInChildren<MiningAnimation>(true).gameObject.activeSelf);
            MovePlayer(1.5f, 10f);
            Engine.StepSeconds(3.1f);
            Assert.Equal(1, Mining.NumOresMined);
            NoErrors();
        }

        [Fact]
        public void MinedOreReturnsToThePoolIsHandedOutAgainAndDestroyAllPoolsClearsIt() {
            // The point is 1.5 units from the player, so its ore is mined by 3.1 s. Moving to (-5,
            // 0) keeps the respawned ore out of reach.
            OreSpawnPoint point = SpawnPoint<OreSpawnPoint>(OreSpots, 1.5f, 0f);
            MiningOre stone = OrePrefab(StoneEntry);
            Set(Mining, "commonOre", new List<MiningOre> { stone }, "baseOreRarities", new List<MiningOre> { stone });
            Run();
            MiningOre ore = Object.FindObjectOfType<MiningOre>();
            int reused = 0;
            ore.GetComponent<PoolableObject>().onReuse += () => reused++;
            Engine.StepSeconds(3.1f);
            Assert.False(ore.gameObject.activeSelf);
            MovePlayer(-5f, 0f);
            // The respawn reuses the same pooled object: it is active again, onReuse was raised
            // once, and only one MiningOre exists, inactive ones included.
            Assert.True(Engine.StepUntil(() => point.IsOccupied, 700));
            Assert.True(ore.gameObject.activeSelf);
            Assert.Equal(1, reused);
            Assert.Single(Object.FindObjectsOfType<MiningOre>(true));

            // A 1 s delayed return does not count down while the game is paused. Two seconds later
            // the ore is still active, and it is returned 1.1 s after play resumes.
            GameStateManager.Instance.PauseGame();
            ore.GetComponent<PoolableObject>().ReturnToPool(1f, true);
            Engine.StepSeconds(2f);
            Assert.True(ore.gameObject.activeSelf);
            GameStateManager.Instance.PlayGame();
            Engine.StepSeconds(1.1f);
            Assert.False(ore.gameObject.activeSelf);

            // After DestroyAllPools the pooled ore is gone, and the next spawn makes a new object.
            ObjectPool.Instance.DestroyAllPools();
            Engine.Step();
            Assert.True(ore == null);
            Assert.True(Engine.StepUntil(() => point.IsOccupied, 700));
            Assert.NotSame(ore, Object.FindObjectOfType<MiningOre>());
            NoErrors();
        }

        [Fact]
        public void ThirstyCropsStopGrowingAndPetBonusesSpeedAndFertilize() {
            // The plot is 10 units away, so the player neither waters nor harvests it until moved
            // there.
            FarmingPlot plot = Plot(10f, 0f);
            Run();
            // With 2 s growth and water every 0.5 s, the crop turns thirsty after 0.5 s and stops
            // growing. At 1.5 s growth is therefore near 0.5 / 2 = 0.25.
            plot.PlantSeed(NewSeed("Carrot", 2f, 0.5f));
            Engine.StepSeconds(1.5f);
            Assert.True(plot.NeedsWater);
            Assert.InRange(plot.GrowthPercent, 0.24f, 0.27f);
            // After watering and a fast grow of 1, 0.25 s adds about another 0.25, twice the plain
            // 0.125, for about 0.5 in all.
            plot.WaterCrop();
            plot.ApplyPetFastGrow(1f);
            Engine.StepSeconds(0.25f);
            Assert.InRange(plot.GrowthPercent, 0.49f, 0.52f);

            // Fertilizer 0.5 raises the yield of 3 to 4.5. After MatureInstantly, the harvest with
            // the player on the plot clears both pet bonuses and pays 4.5 exp.
            plot.ApplyPetFertilizer(0.5f);
            plot.MatureInstantly();
            MovePlayer(10f, 0f);
            Engine.StepSeconds(1f);
            Assert.False(plot.IsOccupied);
            Assert.False(plot.HasPetFastGrow || plot.HasPetFertilizer);
            Assert.Equal(4.5f, Components.PlayerExp.CurrentAmount, 3);
            NoErrors();
        }

        [Fact]
        public void PetCardsOfferATypeNoOtherCardShowsAndIgnoreAClickAsTheyAppear() {
            PlayerPet dog = PetPrefab<PetCollectLootState>(PetType.Collector, "Golden Retriever"), toucan = PetPrefab<PetPlantingState>(PetType.Planter, "Toucan");
            // The toucan is owned with drop weight 0.
            PetsOwned(dog, Set(toucan, "dropWeight", 0));
            GameObject cards = Engine.SceneObject("LevelUpCards");
            cards.SetActive(false);
            PetRewardOption Card() {
                GameObject card = Child(cards, "Card");
                return Add<PetRewardOption>(card, "petImage", card.AddComponent<Image>(), "allPets", new[] { dog, toucan });
            }
            // Both cards share one pet list. The first shows the retriever and the second the
            // toucan, a type no other card shows, despite its weight of 0.
            PetRewardOption first = Card(), second = Card();
            Run();
            cards.SetActive(true);
            Assert.Same(dog, first.LinkedPet);
            Assert.Same(toucan, second.LinkedPet);
            // Choosing the first card at the moment the cards appear spawns no pet.
            first.OnChosen();
            Assert.Null(PlayerPetManager.Instance.GetComponentInChildren<PlayerPet>());
            NoErrors();
        }

        [Fact]
        public void ACombatPetWalksToTheNearestEnemyAndHitsItUntilItDies() {
            PlayerPet cat = PetPrefab<PetAttackState>(PetType.Combat, "Cat");
            GameObject hitbox = Child(cat.gameObject, "Hitbox");
            // A trigger hitbox 0.3 units in front of the cat, with a stopping distance of 1.
            hitbox.transform.localPosition = new Vector3(0.3f, 0f, 0f);
            hitbox.AddComponent<CircleCollider2D>().isTrigger = true;
            Set(cat.GetComponent<PetAttackState>(), "stoppingDistance", 1f,
                "attackHitbox", Add<PlayerPetAttackHitbox>(hitbox, "spriteRenderer", hitbox.AddComponent<SpriteRenderer>()));
            PetsOwned(cat);
            GameObject beetle = Engine.Prefab("Beetle"), death = Engine.Prefab("DeathEffect");
            beetle.layer = Constants.enemyLayer;
            beetle.AddComponent<Rigidbody2D>();
            beetle.AddComponent<CircleCollider2D>().radius = 0.4f;
            // The beetle stands still on the enemy layer with 10 health, and its death effect is a
            // pooled prefab.
            Add<Health>(beetle, "maxHealth", 10f);
            Add<HitFlash>(beetle, "spriteRenderer", beetle.AddComponent<SpriteRenderer>());
            death.AddComponent<Animator>();
            Add<Enemy>(beetle, "moveSpeed", 0f, "spriteRenderer", beetle.GetComponent<SpriteRenderer>(), "deathEffectPrefab", death.AddComponent<PoolableObject>());
            EnemyWavesProps waves = ScriptableObject.CreateInstance<EnemyWavesProps>();
            // One beetle spawns on day 1 with every multiplier at 1, 3 units out, inside a 40 by
            // 40 boundary.
            waves.SpawnWaves.Add(new SpawnWave { enemyPrefab = beetle.AddComponent<PoolableObject>(), spawnDay = 1, initialAmount = 1, maxAmount = 1,
                stopAtNightEnd = true, healthMultiplier = 1f, damageMultiplier = 1f, moveSpeedMultiplier = 1f, currencyMultiplier = 1f });
            Scene<MapSelectionHolder>().MapWaves = waves;
            Set(Scene<EnemySpawner>(), "spawnDistance", new Vector2(3f, 3f), "despawnDistance", new Vector2(20f, 20f),
                "gameBoundary", new GameBoundary { minX = -20, maxX = 20, minY = -20, maxY = 20 }, "onEnemyDie", Feedbacks());
            Scene<DamageNumberSpawner>();
            KillCounterTracker kills = Scene<KillCounterTracker>();
            Run();
            PlayerPetManager.Instance.SpawnPet(PetType.Combat);
            Assert.True(Engine.StepUntil(() => Object.FindObjectOfType<Enemy>() != null, 10));
            Health health = Object.FindObjectOfType<Enemy>().GetComponent<Health>();

            // The first hit takes health from 10 to 5, so the second hit kills. The kill counter
            // then reaches 1, the beetle is deactivated and coins drop.
            Assert.True(Engine.StepUntil(() => health.CurrentHealth < 10f, 600));
            Assert.Equal(5f, health.CurrentHealth);
            Assert.True(Engine.StepUntil(() => kills.NumKills == 1, 900));
            Assert.False(health.gameObject.activeSelf);
            Assert.NotEmpty(RunCurrencyDrop.ActiveDrops);
            NoErrors();
        }

        [Fact]
        public void AWeaponCropIsHarvestedIntoANewWeapon() {
            // A weapon prefab named after its type, with a new blank sprite.
            PlayerWeapon Weapon(WeaponType a_type) {
                return Add<PlayerWeapon>(Engine.Prefab(a_type.ToString()), "weaponType", a_type, "weaponSprite", new Sprite());
            }
            // A cooldown slot whose root, fill and weapon sprite are all one Image.
            WeaponCooldownUI Slot() {
                WeaponCooldownUI slot = Scene<WeaponCooldownUI>("WeaponSlot");
                slot.root = slot.gameObject.AddComponent<Image>();
                slot.cooldownFill = slot.weaponSprite = slot.root;
                slot.weaponLevelDisplay = Text();
                return slot;
            }
            Set(Scene<OwnedWeaponsUI>(), "allSlots", new[] { Slot(), Slot() });
            TMP_Text weaponName = Text();
            GameObject popup = Engine.SceneObject("Popup");
            Set(Scene<NewWeaponPopup>(), "rootObject", popup, "weaponNameDisplay", weaponName, "weaponImageDisplay", Scene<Image>());
            // The run starts with a TongueLash, and the two slots above hold it and the harvested
            // Katana.
            Set(Scene<WeaponManager>(), "startWeaponPrefab", Weapon(WeaponType.TongueLash));
            GameObject drop = Engine.Prefab("WeaponDrop");
            drop.AddComponent<PoolableObject>();
            Add<WeaponDrop>(drop, "m_weaponRenderer", drop.AddComponent<SpriteRenderer>());
            Add<WeaponDropEmitter>(Engine.SceneObject("WeaponEmitter"), "weaponDropPrefab", drop.GetComponent<WeaponDrop>());
            FarmingPlot plot = Plot(3f, 0f);
            // A weapon-type seed that grows in 1 s and carries the Katana prefab. Watering every
            // 10 s keeps it from turning thirsty in the 2 s stepped.
            Seed katana = NewSeed("Katana", 1f, 10f, SeedType.Weapon);
            katana.weaponPrefab = Weapon(WeaponType.Katana);
            int weaponHarvests = 0;
            Farm.GetComponent<FarmingPlotManager>().onWeaponHarvest += a_plot => weaponHarvests++;
            Run();
            plot.PlantSeed(katana);
            // After 2 s the crop is harvested as a weapon. This gives one onWeaponHarvest, a
            // Katana among the active weapons, the popup shown with its name, and no exp paid.
            Engine.StepSeconds(2f);

            Assert.Equal(1, weaponHarvests);
            Assert.Contains(WeaponManager.Instance.ActiveWeapons, a_weapon => a_weapon.WeaponType == WeaponType.Katana);
            Assert.True(popup.activeSelf);
            Assert.Equal("Katana", weaponName.text);
            Assert.Equal(0f, Components.PlayerExp.CurrentAmount);
            NoErrors();
        }
    }
}

/*
 * Xunit cases that build a run scene through RunScene.Build, drive it frame by frame with
 * Engine.Step, StepUntil and StepSeconds, and assert on the objects exposed by RunScene.Handles.
 * The static helpers at the top are shared by every case: Run builds and starts the scene,
 * TakeFirstCard answers an open level-up menu, and RewardPrefab, Take and Pick build a custom
 * reward card and click it on the first reward button. Each case ends with NoErrors. Several
 * assertions read static state that outlives a single scene, such as the ActiveDrops lists,
 * Singleton instances and the upgrade save file.
 */
using System.Linq;
using Elvinor.FrogeSurvivors.Host;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    /// <summary>
    /// Scene, PetPrefab and NoErrors are not declared here, so they come from the GameTest base.
    /// </summary>
    public class R10to18Tests : GameTest {
        /// <summary>The run scene with no seeds, fish, ore or apples, after its first frame.</summary>
        internal static RunScene.Handles Run(int a_enemies = 0, int a_days = 2, float a_dayLength = 20f) {
            // A fixed frame time makes the frame budgets given to StepUntil deterministic, e.g.
            // 120 frames at 1/30 s cover four seconds of game time.
            Engine.FrameTime = 1f / 30f;
            RunScene.Handles h = RunScene.Build(new RunScene.Options {
                Days = a_days, DayLengthSeconds = a_dayLength, Enemies = a_enemies, StartExpSeeds = 0, StartWeaponSeeds = 0,
            });
            // Random fish, ore and apples are switched off so nothing changes stats or health on
            // its own; R16 turns apples back on.
            h.Fishing.enabled = false;
            h.Mining.enabled = false;
            h.Apples.enabled = false;
            // Running one frame before returning lets the scene finish setting itself up before a
            // case pokes at the handles.
            Engine.Step();
            return h;
        }

        /// <summary>
        /// One unit to the player's right, so emitted loot and spawned objects land next to the
        /// player.
        /// </summary>
        internal static Vector2 Near(RunScene.Handles h) { return h.Player.PlayerPosition2D + new Vector2(1f, 0f); }

        /// <summary>Answers the open level-up menu: unlocks the cards, takes the first and closes.</summary>
        internal static string TakeFirstCard(RunScene.Handles h) {
            // SetButtonsInteractable runs before choosing so the click is not blocked by a locked
            // card.
            h.LevelUpMenu.SetButtonsInteractable(true);
            // First throws if no reward button is active, so this must only be called while the
            // menu shows at least one card.
            LevelUpRewardButton card = h.RewardButtons.First(b => b.gameObject.activeSelf);
            card.ChooseReward();
            h.LevelUpMenu.CloseMenu();
            // The title is read from the card's private rewardTitle field, after the choice and
            // close, as the value of the card that was taken.
            return Engine.Get<TMP_Text>(card, "rewardTitle").text;
        }

        /// <summary>
        /// Thin wrapper over Engine.Get that reads a private Unity object field by name; Object
        /// here is UnityEngine.Object.
        /// </summary>
        internal static T Field<T>(Component a_owner, string a_field) where T : Object { return Engine.Get<T>(a_owner, a_field); }

        /// <summary>A reward prefab with its fields set, as the reward asset references it.</summary>
        private static T RewardPrefab<T>(params object[] a_fields) where T : CustomLevelReward {
            // The prefab is named after the reward type, and rewardText is set to the same name,
            // which is why R12 sees the type names as the card's stat-change lines.
            T reward = Engine.Prefab(typeof(T).Name).AddComponent<T>();
            Engine.Set(reward, "rewardText", typeof(T).Name);
            // Arguments are read as name/value pairs, e.g. ("stat", StatType.MoveSpeed,
            // "statAmount", 0.3f) sets two fields; an odd count makes the last name index past the
            // end and throws.
            for (int i = 0; i < a_fields.Length; i += 2) { Engine.Set(reward, (string)a_fields[i], a_fields[i + 1]); }
            return reward;
        }

        /// <summary>A level-up card holding these custom rewards, clicked; the spawned rewards start on the next frame.</summary>
        private static LevelUpRewardInstance Take(RunScene.Handles h, params CustomLevelReward[] a_rewards) {
            // The props are built in code rather than loaded, with room for three picks of the
            // card.
            LevelUpRewardProps props = ScriptableObject.CreateInstance<LevelUpRewardProps>();
            props.displayTitle = "Custom";
            props.maxQuantity = 3;
            props.reward = new LevelUpReward();
            props.reward.customRewardPrefabs.AddRange(a_rewards);
            // The instance is returned so a case can pick the same card again, which counts as a
            // further tier rather than a new card.
            LevelUpRewardInstance instance = new LevelUpRewardInstance(props);
            Pick(h, instance);
            return instance;
        }

        private static void Pick(RunScene.Handles h, LevelUpRewardInstance a_instance) {
            // Always uses the first reward button, binding the card to it before the click.
            h.RewardButtons[0].BindReward(a_instance);
            h.RewardButtons[0].ChooseReward();
            // One frame lets the reward objects spawned by the click run their start-up before the
            // case checks their effects.
            Engine.Step();
        }

        [Fact]
        public void R10_ExpDropsArePickedUpAndLevelThePlayerUp() {
            RunScene.Handles h = Run();
            // With ExpGain at +0.5, every 50 exp becomes 75, so 150 emitted exp is worth 225.
            h.Stats.AddModifier(0.5f, StatType.ExpGain);
            TMP_Text level = h.Player.GetComponentInChildren<LevelDisplay>().GetComponent<TMP_Text>();

            // Three drops of 50, each worth 75: two fill the first level, the third arrives while
            // the level-up waits and is kept in reserve.
            h.ExpEmitter.EmitLoot(Near(h), 150f);
            // The drops are gathered right after emission, while all three are still active, so
            // their deactivation can be checked after the pickup.
            ExpDrop[] drops = Object.FindObjectsOfType<ExpDrop>();
            Assert.Equal(3, drops.Length);
            Assert.True(Engine.StepUntil(() => h.LevelUpMenu.IsOpened, 120));
            Assert.Equal(2, h.PlayerExp.CurrentLevel);
            Assert.Equal("LV 2", level.text);
            Assert.True(h.GameState.IsPaused);
            // After reaching level 2 the next requirement is 250.
            Assert.Equal(250f, h.PlayerExp.CurrentLevelRequirement);
            // Collected drops are deactivated rather than destroyed.
            Assert.All(drops, d => Assert.False(d.gameObject.activeSelf));

            TakeFirstCard(h);
            // Two frames give the closed menu time to hand the reserved exp back to the player.
            Engine.Step(2);
            // The reserve is scaled by ExpGain once, 50 -> 75.
            Assert.Equal(75f, h.PlayerExp.CurrentAmount);
            Assert.False(h.GameState.IsPaused);
            NoErrors();
        }

        [Fact]
        public void R11_ChooseALevelUpRewardOrReroll() {
            RunScene.Handles h = Run();
            h.PlayerExp.AddExp(150f);
            Assert.True(Engine.StepUntil(() => h.LevelUpMenu.IsOpened, 60));
            // The reroll label lives on a TMP_Text child of the menu's private rerollButton.
            TMP_Text reroll = Field<Button>(h.LevelUpMenu, "rerollButton").GetComponentInChildren<TMP_Text>();
            // Local function that lists the titles of the active cards only, so hidden buttons do
            // not count.
            string[] Titles() => h.RewardButtons.Where(b => b.gameObject.activeSelf).Select(b => Field<TMP_Text>(b, "rewardTitle").text).ToArray();
            string[] first = Titles();
            Assert.Equal(3, first.Distinct().Count());
            // The player starts with two rerolls, and the count is shown in brackets.
            Assert.Equal("Reroll (2)", reroll.text);

            // The reroll feedback ends in Repopulate: only the one reward not yet drawn is left.
            h.LevelUpMenu.Reroll();
            // Repopulate is called directly in place of waiting for the feedback to finish.
            h.LevelUpMenu.Repopulate();
            Assert.Equal("Reroll (1)", reroll.text);
            string[] second = Titles();
            Assert.Single(second);
            Assert.DoesNotContain(second[0], first);
            LevelUpRewardButton card = h.RewardButtons[0];
            // A card that has never been taken shows zero out of its maximum quantity.
            Assert.Equal("0 / 3", Field<TMP_Text>(card, "quantityDisplay").text);

            // Single throws unless exactly one reward in the pool carries that title, so titles
            // must be unique.
            LevelUpRewardProps taken = h.Rewards.Single(r => r.displayTitle == second[0]);
            CustomStatOption change = taken.reward.statChanges[0];
            // Each stat-change line on a card ends with a newline, even when it is the only one.
            Assert.Equal(change.GetStatChangeLine() + "\n", Field<TMP_Text>(card, "statChangesDisplay").text);
            float before = h.Stats.GetStatModifier(change.statToChange);
            TakeFirstCard(h);
            // The taken card adds its statValue to the stat's modifier, compared to four decimal
            // places.
            Assert.Equal(before + change.statValue, h.Stats.GetStatModifier(change.statToChange), 4);
            Assert.False(h.LevelUpMenu.IsOpened);
            Assert.False(h.GameState.IsPaused);

            // The list of taken rewards, opened a second time, shows the reward once.
            GameObject entry = Engine.Prefab("TakenReward");
            // Local helper that adds a named, empty child to the tooltip prefab.
            GameObject Part(string a_name) { GameObject part = new GameObject(a_name); part.transform.SetParent(entry.transform); return part; }
            GameObject count = Part("Count");
            count.AddComponent<TextMeshProUGUI>();
            // Engine.Set returns the component it was given, so setting a field and keeping a
            // reference happen in one expression.
            LevelRewardTooltipInfo info = Engine.Set(entry.AddComponent<LevelRewardTooltipInfo>(), "quantityDisplayRoot", count);
            Engine.Set(info, "rewardButton", Part("Card").AddComponent<LevelUpRewardButton>());
            RunScene.Blank(entry);
            GameObject list = new GameObject("TakenRewards");
            // The populator's prefab field is set while the list is inactive, so the first
            // activation already has something to build from.
            list.SetActive(false);
            Engine.Set(list.AddComponent<LevelRewardTooltipPopulator>(), "rewardTooltipPrefab", info);
            // The list is shown, hidden and shown again; a single entry afterwards means the
            // second opening did not add a duplicate.
            list.SetActive(true);
            list.SetActive(false);
            list.SetActive(true);
            Engine.Step();
            Assert.Single(list.GetComponentsInChildren<LevelRewardTooltipInfo>());
            NoErrors();
        }

        [Fact]
        public void R12_RewardsWithABehaviourOfTheirOwnTakeEffect() {
            RunScene.Handles h = Run();
            // Each reward gives 10 exp per tier, on planting and on watering respectively.
            LevelUpRewardInstance card = Take(h, RewardPrefab<ExpOnPlantReward>("expPerRewardTier", 10f), RewardPrefab<ExpOnWaterReward>("expPerRewardTier", 10f));
            Assert.Equal("ExpOnPlantReward\nExpOnWaterReward\n", Field<TMP_Text>(h.RewardButtons[0], "statChangesDisplay").text);
            // The second pick spawns nothing new; it adds a tier of 10 to each reward: 20 exp on planting, 20 on watering.
            Pick(h, card);
            // One child per reward prefab, two in all, even after the second pick.
            Assert.Equal(2, h.RewardHolder.transform.childCount);
            h.Plots[0].PlantSeed(h.ExpSeeds[0], true);
            h.Plots[0].WaterCrop(true);
            // One second is left for both rewards to react to the plant and water events.
            Engine.StepSeconds(1f);
            // Two tiers of 10 each on planting plus the same on watering gives 20 + 20 = 40.
            Assert.Equal(40f, h.PlayerExp.CurrentAmount);
            NoErrors();
        }

        [Fact]
        public void PlotRewardsLastWhileTheCropGrowsACatchMaturesItAndHarvestBoostsWearOff() {
            RunScene.Handles h = Run();
            // Three rewards on one card: +0.1 Damage per occupied plot, crops mature on a catch or
            // ore, and +0.2 MoveSpeed for one second after a harvest.
            Take(h, RewardPrefab<BoostStatPerPlotOccupiedReward>("statChangePerPlotOccupied", Option(StatChangeType.Add, StatType.Damage, 0.1f)),
                RewardPrefab<CropMatureOnFishOrMineReward>(), RewardPrefab<TempStatChangeOnHarvest>("stat", StatType.MoveSpeed, "statAmount", 0.2f, "statDuration", 1f));
            FarmingPlot plot = h.Plots[0];
            plot.PlantSeed(h.ExpSeeds[0], true);
            // One occupied plot gives exactly one step of +0.1 Damage.
            Assert.Equal(0.1f, h.Stats.GetStatModifier(StatType.Damage), 4);

            h.Fishing.FishCaught(h.FishPrefab);
            // After one frame the catch has matured the crop and it has been harvested, so the
            // plot is free, the Damage bonus is gone and the harvest boost is on.
            Engine.Step();
            Assert.False(plot.IsOccupied);
            Assert.Equal(0f, h.Stats.GetStatModifier(StatType.Damage), 4);
            Assert.Equal(0.2f, h.Stats.GetStatModifier(StatType.MoveSpeed), 4);
            // 1.2 seconds is past the one-second boost with some margin, so it has worn off.
            Engine.StepSeconds(1.2f);
            Assert.Equal(0f, h.Stats.GetStatModifier(StatType.MoveSpeed), 4);
            NoErrors();
        }

        [Fact]
        public void DayAndNightStatsSwapAtDuskAndDawnShieldsComeEachMorningAndMissingHealthAddsAStat() {
            RunScene.Handles h = Run(a_dayLength: 2f);
            // Day length is two seconds, so dusk and the next dawn both fall inside the frame
            // budgets below.
            Take(h, RewardPrefab<AddShieldReward>(), RewardPrefab<DayOnlyStatChange>("stat", StatType.MoveSpeed, "statAmount", 0.3f),
                RewardPrefab<NightOnlyStatChange>("stat", StatType.Damage, "statAmount", 0.4f),
                RewardPrefab<StatChangePerMissingHealth>("stat", StatType.CropYield, "amountPerMissingPercent", 0.01f));
            SpriteRenderer shield = Field<SpriteRenderer>(h.PlayerHealth, "shieldSprite");
            // The shield is given at once during the day.
            Assert.True(shield.enabled);
            Assert.Equal(0.3f, h.Stats.GetStatModifier(StatType.MoveSpeed), 4);
            Assert.Equal(0f, h.Stats.GetStatModifier(StatType.Damage), 4);
            h.PlayerHealth.TakeDamage(30f);
            // The shield absorbs the whole 30 damage, so health stays full.
            Assert.Equal(100f, h.PlayerHealth.CurrentHealth);

            // At dusk the day-only MoveSpeed bonus is removed, the night-only Damage bonus
            // applied, and the shield is gone.
            Assert.True(Engine.StepUntil(() => h.TimeKeeper.IsNightTime, 60));
            Assert.Equal(0f, h.Stats.GetStatModifier(StatType.MoveSpeed), 4);
            Assert.Equal(0.4f, h.Stats.GetStatModifier(StatType.Damage), 4);
            Assert.False(shield.enabled);
            Engine.StepSeconds(0.2f);
            h.PlayerHealth.TakeDamage(40f);
            // Missing health is a fraction of the 100 maximum; with 0.01 per missing percent the
            // CropYield bonus equals that fraction, e.g. 60 health is 40 percent missing, 40 ×
            // 0.01 = 0.4.
            float missing = 1f - h.PlayerHealth.CurrentHealth / 100f;
            Assert.Equal(missing, h.Stats.GetStatModifier(StatType.CropYield), 4);
            // Proves the 40 damage really landed, so the equality above is not just zero against
            // zero.
            Assert.True(missing > 0.35f);

            // At the next dawn the shield returns and the day and night stats swap back.
            Assert.True(Engine.StepUntil(() => h.TimeKeeper.CurrentDay == 2, 60));
            Assert.True(shield.enabled);
            Assert.Equal(0.3f, h.Stats.GetStatModifier(StatType.MoveSpeed), 4);
            Assert.Equal(0f, h.Stats.GetStatModifier(StatType.Damage), 4);
            NoErrors();
        }

        [Fact]
        public void PetRewardsBringOneOfEachPetAndAnExtraPetForEachWholeChance() {
            RunScene.Handles h = Run();
            // Every PetType gets a prefab that can collect loot and is registered as the selected
            // pet, so GainEachPetReward has one prefab per type to spawn.
            foreach (PetType type in System.Enum.GetValues(typeof(PetType))) {
                PlayerPet prefab = PetPrefab(type.ToString(), type);
                prefab.gameObject.AddComponent<PetCollectLootState>();
                Singleton<SelectedPetCosmeticsHolder>.Instance.SetSelectedPet(prefab);
            }
            // A chance of 1 per tier is a whole chance, so every later pet brings one extra.
            Take(h, RewardPrefab<GainEachPetReward>(), RewardPrefab<AdditionalPetChanceReward>("chancePerTier", 1f));
            foreach (PetType type in System.Enum.GetValues(typeof(PetType))) { Assert.Equal(1, h.Pets.GetPetQuantity(type)); }

            // A pet bought in the shop brings a second one with it.
            h.Pets.SpawnPet(PetType.Waterer);
            // One Waterer from GainEachPetReward, the bought one and its extra make three.
            Assert.Equal(3, h.Pets.GetPetQuantity(PetType.Waterer));
            Assert.Equal(8, h.Pets.GetComponentsInChildren<PlayerPet>().Length);
            // A few frames let the spawned pets run, so errors in their behaviour show up in
            // NoErrors.
            Engine.Step(5);
            NoErrors();
        }

        private static CustomStatOption Option(StatChangeType a_type, StatType a_stat, float a_value) {
            return new CustomStatOption { statChangeType = a_type, statToChange = a_stat, statValue = a_value };
        }

        [Fact]
        public void R13_StartingStatsFromCharacterAndUpgradesAndTheStatsDisplay() {
            PersistentStatUpgrade upgrade = ScriptableObject.CreateInstance<PersistentStatUpgrade>();
            // The Damage upgrade is worth +0.05 per level, and the save file holds level 2 under
            // the stat number followed by "add", giving +0.10.
            upgrade.statData = Option(StatChangeType.Add, StatType.Damage, 0.05f);
            ESHelper.Save((int)StatType.Damage + "add", 2, PersistentUpgrades.SAVE_FILE_NAME);
            CharacterProps character = ScriptableObject.CreateInstance<CharacterProps>();
            // The character brings an Effectiveness change and an Add change to MoveSpeed, plus a
            // per-level Rerolls change.
            character.characterStats = new[] {
                Option(StatChangeType.Effectiveness, StatType.MoveSpeed, 0.5f), Option(StatChangeType.Add, StatType.MoveSpeed, 0.1f),
                Option(StatChangeType.PerLevel, StatType.Rerolls, 1f),
            };
            BaseCharacterProps baseStats = ScriptableObject.CreateInstance<BaseCharacterProps>();
            baseStats.baseStats = new[] { new StatValuePair(StatType.MaxHealth, 100f) };
            // The scene objects are created and wired before Engine.Load, and the stats display is
            // kept inactive so its text is built only once it is shown after loading.
            Scene<GameStateManager>();
            Engine.Set(Scene<PersistentUpgrades>(), "upgradeProps", new[] { upgrade });
            Engine.Set(Scene<CharacterSelectionHolder>(), "m_selectedCharacterProps", character);
            Scene<CustomStatChangeManager>();
            PlayerStats stats = Engine.Set(Scene<PlayerStats>(), "baseStatData", baseStats);
            StatsDisplay display = Scene<StatsDisplay>();
            TMP_Text text = Scene<TextMeshProUGUI>("StatsText", display.transform);
            Engine.Set(display, "display", text);
            Engine.Set(display, "rootObject", display.gameObject);
            display.gameObject.SetActive(false);
            Engine.Load();

            // Effectiveness is applied after the character's own change, so it only scales later ones.
            display.gameObject.SetActive(true);
            // The character's own +0.1 MoveSpeed shows unscaled as +10%.
            Assert.Contains("Move Speed<line-height=0>\n<align=right><color=#00B000>+10%</color>", text.text);
            // Two upgrade levels of +0.05 Damage give +10%.
            Assert.Contains("Damage<line-height=0>\n<align=right><color=#00B000>+10%</color>", text.text);
            Assert.Contains("Max Health<line-height=0>\n<align=right><color=#000000>100</color>", text.text);
            Assert.Contains("Rerolls<line-height=0>\n<align=right><color=#00B000>3</color>", text.text);
            // A later Add of 0.1 is scaled by the 0.5 Effectiveness: 0.1 + 0.1 × 1.5 = 0.25.
            Option(StatChangeType.Add, StatType.MoveSpeed, 0.1f).ApplyStatChange();
            Assert.Equal(0.25f, stats.GetStatModifier(StatType.MoveSpeed), 4);
            NoErrors();
        }

        [Fact]
        public void StatsGrowOnLevelUpHarvestOreFishDayStartAndApple() {
            RunScene.Handles h = Run(a_dayLength: 8f);
            // Each option only registers a trigger; nothing applies until its event fires, as the
            // next assertion checks.
            Option(StatChangeType.PerLevel, StatType.Damage, 0.1f).ApplyStatChange();
            Option(StatChangeType.OnCropHarvest, StatType.CropYield, 0.1f).ApplyStatChange();
            Option(StatChangeType.OnWeaponHarvest, StatType.AttackSize, 0.1f).ApplyStatChange();
            Option(StatChangeType.OnOreMined, StatType.MiningYield, 0.1f).ApplyStatChange();
            Option(StatChangeType.OnFishCaught, StatType.FishingYield, 0.1f).ApplyStatChange();
            Option(StatChangeType.OnDayStart, StatType.MoveSpeed, 0.1f).ApplyStatChange();
            Option(StatChangeType.OnApplePickup, StatType.AppleHealing, 0.1f).ApplyStatChange();
            Assert.Equal(0f, h.Stats.GetStatModifier(StatType.CropYield));

            h.Plots[0].PlantSeed(h.ExpSeeds[0], true);
            h.Plots[1].PlantSeed(h.WeaponSeed, true);
            // The damage keeps the player below full health, so the spawned apple can be picked
            // up.
            h.PlayerHealth.TakeDamage(30f);
            h.AppleTree.SpawnApple();
            // With 8-second days, 300 frames (ten seconds) is enough to reach the second dawn, and
            // the crops and apple resolve on the way.
            Assert.True(Engine.StepUntil(() => h.TimeKeeper.CurrentDay == 2, 300));
            // The catch and the ore are added after the day turns, each firing its trigger once.
            h.Fishing.FishCaught(h.FishPrefab);
            h.Mining.OreMined(h.OrePrefab);

            // A weapon harvest is a crop harvest too.
            Assert.Equal(0.2f, h.Stats.GetStatModifier(StatType.CropYield), 4);
            Assert.Equal(0.1f, h.Stats.GetStatModifier(StatType.AttackSize), 4);
            Assert.Equal(0.1f, h.Stats.GetStatModifier(StatType.AppleHealing), 4);
            Assert.Equal(0.1f, h.Stats.GetStatModifier(StatType.MoveSpeed), 4);
            Assert.Equal(0.1f, h.Stats.GetStatModifier(StatType.FishingYield), 4);
            Assert.Equal(0.1f, h.Stats.GetStatModifier(StatType.MiningYield), 4);
            // No level has been gained yet, so the per-level Damage change has not applied.
            Assert.Equal(0f, h.Stats.GetStatModifier(StatType.Damage));

            // The shop opens after the new day starts and is closed before the exp is added.
            Assert.True(Engine.StepUntil(() => h.Shop.IsOpen, 30));
            h.Shop.CloseShop();
            h.PlayerExp.AddExp(150f);
            Assert.True(Engine.StepUntil(() => h.LevelUpMenu.IsOpened, 60));
            // The level-up from 150 exp fires the per-level change once.
            Assert.Equal(0.1f, h.Stats.GetStatModifier(StatType.Damage), 4);
            NoErrors();
        }

        [Fact]
        public void R14_CoinsAreCollectedAndShown() {
            RunScene.Handles h = Run(a_enemies: 2);
            // CoinGain +0.5 turns each 10 coins into 15, and the larger pickup range pulls in the
            // coin from one unit away.
            h.Stats.AddModifier(0.5f, StatType.CoinGain);
            h.Stats.AddModifier(1f, StatType.PickupRange);
            TMP_Text coins = Field<TMP_Text>(h.PlayerCurrency, "currencyDisplay");
            Assert.Equal("0", coins.text);

            // A coin in pickup range flies in, pays once and goes back to the pool.
            h.CurrencyEmitter.EmitLoot(Near(h), 10f);
            RunCurrencyDrop drop = Object.FindObjectOfType<RunCurrencyDrop>();
            Assert.True(Engine.StepUntil(() => drop.IsBeingCollected, 12));
            Assert.True(Engine.StepUntil(() => !drop.gameObject.activeSelf, 30));
            // The 10-coin drop pays 10 × 1.5 = 15 once.
            Assert.Equal(15, h.PlayerCurrency.Amount);
            // The coin ends its flight within 0.45 units of the player.
            Assert.True(((Vector2)drop.transform.position - h.Player.PlayerPosition2D).magnitude < 0.45f);

            // The two beetles of the day walk into the weapon and drop 10 coins each.
            Assert.True(Engine.StepUntil(() => h.Kills.NumKills == 2 && RunCurrencyDrop.ActiveDrops.Count == 0, 600));
            // 15 from the first coin plus 2 × 10 × 1.5 from the beetles gives 45, and the display
            // shows the same.
            Assert.Equal(45, h.PlayerCurrency.Amount);
            Assert.Equal("45", coins.text);
            NoErrors();
        }

        [Fact]
        public void R15_TheBossChestAndTheDailyGems() {
            // The chest prefab is built before the scene so the pool can take it; its canvas holds
            // the fade group and the open feedback.
            GameObject chestPrefab = Engine.Prefab("Chest");
            chestPrefab.AddComponent<PoolableObject>();
            GameObject canvas = new GameObject("Canvas");
            canvas.transform.SetParent(chestPrefab.transform);
            ChestDrop chest = chestPrefab.AddComponent<ChestDrop>();
            Engine.Set(chest, "canvasRoot", canvas);
            Engine.Set(chest, "canvasGroup", canvas.AddComponent<CanvasGroup>());
            Engine.Set(chest, "chestOpenFeedbacks", canvas.AddComponent<MMF_Player>());
            RunScene.Handles h = Run(a_dayLength: 4f);

            // The boss dies next to the player and leaves its chest.
            chest = h.Pool.GetObject(chestPrefab.GetComponent<PoolableObject>(), Near(h), true).GetComponent<ChestDrop>();
            Engine.Step();
            canvas = Field<GameObject>(chest, "canvasRoot");
            Assert.True(canvas.activeSelf);
            Assert.True(h.GameState.IsPaused);
            // Spawning the chest gives 120 gems at once, split over three gem drops, and scatters
            // twelve coin drops.
            Assert.Equal(120, h.PersistentUpgrades.Currency);
            Assert.Equal(120, Singleton<RunMetaCurrencyTracker>.Instance.RunTotal);
            Assert.Equal(3, MetaCurrencyDrop.ActiveDrops.Count);
            Assert.Equal(12, RunCurrencyDrop.ActiveDrops.Count);
            MMF_Player open = Field<MMF_Player>(chest, "chestOpenFeedbacks");
            // The lock must be shaken three times; the open feedback plays only on the third.
            chest.ShakeLock();
            chest.ShakeLock();
            Assert.Equal(0, open.PlayCount);
            chest.ShakeLock();
            Assert.Equal(1, open.PlayCount);
            // After the fade and one second the chest is back in the pool and the game is
            // unpaused.
            chest.FadeCanvasGroupAndClose();
            Engine.StepSeconds(1f);
            Assert.False(chest.gameObject.activeSelf);
            Assert.False(h.GameState.IsPaused);

            // Twelve coins of 500 / 12 = 41.67, rounded to 42 each, are picked up.
            Assert.True(Engine.StepUntil(() => RunCurrencyDrop.ActiveDrops.Count == 0, 60));
            Assert.Equal(504, h.PlayerCurrency.Amount);

            // At dawn the daily gems come: 20 on the first.
            Assert.True(Engine.StepUntil(() => h.TimeKeeper.CurrentDay == 2, 150));
            // The first daily 20 gems bring both totals from 120 to 140.
            Assert.Equal(140, h.PersistentUpgrades.Currency);
            Assert.Equal(140, Singleton<RunMetaCurrencyTracker>.Instance.RunTotal);
            // Storing the cached file writes the total under "currency", where a fresh load finds
            // it.
            PersistentUpgrades.StoreCachedFile();
            Assert.Equal(140, ESHelper.Load("currency", PersistentUpgrades.SAVE_FILE_NAME, 0));

            // The next boss's chest is the same one from the pool, its panel shown again.
            Assert.Same(chest, h.Pool.GetObject(chestPrefab.GetComponent<PoolableObject>(), Near(h), true).GetComponent<ChestDrop>());
            Engine.Step();
            // Alpha is back at 1 after the earlier fade, so the panel is visible again.
            Assert.Equal(1f, Field<CanvasGroup>(chest, "canvasGroup").alpha);
            NoErrors();
        }

        [Fact]
        public void R16_ApplesGrowOnTreesAndHeal() {
            RunScene.Handles h = Run();
            h.Apples.enabled = true;
            // AppleHealing +0.5 scales the heal from the apple.
            h.Stats.AddModifier(0.5f, StatType.AppleHealing);
            AppleDrop apple = Field<AppleDrop>(h.AppleTree, "apple");
            int eaten = 0;
            float healed = 0f;
            // The two handlers count eaten apples and keep the last heal amount.
            h.PlayerHealth.onAppleCollected += () => eaten++;
            h.PlayerHealth.onHealthAdded += a_amount => healed = a_amount;

            // The apple falls into reach but stays on the ground while the player has full health.
            Assert.True(Engine.StepUntil(() => apple.gameObject.activeSelf, 200));
            // Two more seconds on the ground show the apple is not eaten while health is full.
            Engine.StepSeconds(2f);
            Assert.True(apple.gameObject.activeSelf);
            Assert.Equal(0, eaten);

            h.PlayerHealth.TakeDamage(50f);
            Assert.True(Engine.StepUntil(() => eaten == 1, 60));
            // The heal amount is reported as 30, and the apple is then deactivated.
            Assert.Equal(30f, healed);
            Assert.False(apple.gameObject.activeSelf);
            // 50 damage leaves 50 health, and 30 healed gives 80; the range allows up to 81.
            Assert.InRange(h.PlayerHealth.CurrentHealth, 80f, 81f);
            NoErrors();
        }

        [Fact]
        public void R17_WeaponDropsGiveANewWeaponOrWeaponLevels() {
            // The katana prefab is built by hand: a child hitbox with a one-unit circle collider
            // and a sprite, and the weapon type and sprite set on it.
            GameObject katana = Engine.Prefab("Katana");
            GameObject hitbox = new GameObject("Hitbox");
            hitbox.transform.SetParent(katana.transform);
            hitbox.AddComponent<SpriteRenderer>();
            hitbox.AddComponent<CircleCollider2D>().radius = 1f;
            hitbox.AddComponent<PlayerAttackHitbox>();
            PlayerWeapon katanaPrefab = katana.AddComponent<PlayerWeapon>();
            Engine.Set(katanaPrefab, "weaponType", WeaponType.Katana);
            Engine.Set(katanaPrefab, "weaponSprite", new Sprite());
            // One enemy that cannot move and has 500 health, so it neither reaches the player nor
            // dies early.
            RunScene.Handles h = RunTest.Start(a_enemies: 1, a_enemySpeed: 0f, a_enemyHealth: 500f);
            NewWeaponPopup popup = h.NewWeaponPopup;
            GameObject root = Field<GameObject>(popup, "rootObject");

            // The start weapon comes without a popup; the new one is picked up away from the spawn point.
            Assert.False(root.activeSelf);
            // Walking right for 1.5 seconds and then stopping moves the player away from the spawn
            // point before the drop.
            Engine.Hold("Move", new Vector2(1f, 0f));
            Engine.StepSeconds(1.5f);
            Engine.Hold("Move", Vector2.zero);
            h.WeaponDropEmitter.EmitLoot(katanaPrefab, Near(h));
            Assert.True(Engine.StepUntil(() => root.activeSelf, 90));
            Assert.Equal(2, h.Weapons.NumWeapons);
            Assert.Equal("Katana", Field<TMP_Text>(popup, "weaponNameDisplay").text);
            // The popup shows the same sprite the prefab was given.
            Assert.Same(katanaPrefab.WeaponSprite, Field<Image>(popup, "weaponImageDisplay").sprite);
            Assert.True(h.GameState.IsPaused);
            // Closing the popup unpauses the game.
            popup.ClosePopup();
            Assert.False(h.GameState.IsPaused);
            PlayerWeapon newKatana = h.Weapons.GetWeapon(WeaponType.Katana);
            // An enemy half a unit away sits inside the katana's one-unit hitbox, so damage must
            // be dealt within two seconds.
            RunTest.EnemyAt(h.Player.PlayerPosition2D + new Vector2(0.5f, 0f));
            Assert.True(Engine.StepUntil(() => newKatana.TotalDamage > 0f, 60));

            // Two drops of the owned start weapon raise it to level 1 and offer two options.
            PlayerWeapon lash = h.Weapons.GetWeapon(WeaponType.TongueLash);
            WeaponLevelUpPopup levelUp = h.WeaponLevelUpPopup;
            GameObject levelRoot = Field<GameObject>(levelUp, "rootObject");
            // Two drops of the owned weapon raise its level instead of adding a weapon.
            h.WeaponDropEmitter.EmitLoot(h.StartWeaponPrefab, Near(h));
            h.WeaponDropEmitter.EmitLoot(h.StartWeaponPrefab, Near(h));
            Assert.True(Engine.StepUntil(() => levelRoot.activeSelf, 60));
            Assert.Equal(2, h.Weapons.NumWeapons);
            Assert.Equal("LV 1", Field<TMP_Text>(levelUp, "weaponLevelDisplay").text);
            Assert.Equal("Tongue Lash", Field<TMP_Text>(levelUp, "weaponNameDisplay").text);
            // The second option's text is a green +20% followed by the stat name and a newline.
            Assert.Equal("<color=#00B000>+20%</color> Attack Frequency\n", Field<TMP_Text>(levelUp, "option2Display").text);
            Assert.True(h.GameState.IsPaused);
            // Choosing option two adds 0.2 to frequency and leaves damage untouched.
            levelUp.SelectOptionTwo();
            levelUp.FadeCanvasGroupAndClose();
            Engine.StepSeconds(1f);
            Assert.False(levelRoot.activeSelf);
            Assert.False(h.GameState.IsPaused);
            Assert.Equal(0.2f, lash.CurrentFrequencyMod, 4);
            Assert.Equal(0f, lash.CurrentDamageMod, 4);

            // The next level-up, three drops later, shows the popup again, not faded out.
            for (int i = 0; i < 3; i++) { h.WeaponDropEmitter.EmitLoot(h.StartWeaponPrefab, Near(h)); }
            Assert.True(Engine.StepUntil(() => levelRoot.activeSelf, 60));
            // The canvas group is back at full alpha after the previous fade-out.
            Assert.Equal(1f, levelUp.GetComponent<CanvasGroup>().alpha);
            NoErrors();
        }

        [Fact]
        public void R18_OnTheLastDayThePlayerTurnsHugeAndCrushesWhatItTouches() {
            // One two-second day, so the run passes its last day within three seconds.
            RunScene.Handles h = Run(a_days: 1, a_dayLength: 2f);
            PlayerWumbo wumbo = h.Player.Wumbo;
            Assert.True(Engine.StepUntil(() => h.TimeKeeper.IsPastLastDay, 90));
            // One more frame lets the huge mode start after the last day ends.
            Engine.Step();
            Assert.True(wumbo.IsWumbo);
            Assert.Equal(1, Field<MMF_Player>(wumbo, "wumboStartFeedbacks").PlayCount);
            // Huge mode adds 4 to the flat pickup radius, so a point 5.5 units away is in range.
            Assert.Equal(4f, h.Player.FlatPickupRadiusIncrease);
            Assert.True(h.Player.IsWithinPickupRange(h.Player.PlayerPosition2D + new Vector2(5.5f, 0f)));
            // Adding the owned start weapon again leaves the count at 1.
            h.Weapons.AddWeapon(h.StartWeaponPrefab.gameObject);
            Assert.Equal(1, h.Weapons.NumWeapons);

            // The beetle has a trigger collider and 500 health and starts six units away, out of
            // reach.
            GameObject beetle = new GameObject("Beetle");
            beetle.transform.position = new Vector3(6f, 0f, 0f);
            beetle.AddComponent<CircleCollider2D>().isTrigger = true;
            Health health = Engine.Set(beetle.AddComponent<Health>(), "maxHealth", 500f);
            Engine.Step();
            // A frame at six units away does no damage.
            Assert.True(health.IsAlive);
            // Moved onto the player, it dies in one frame despite 500 health.
            beetle.transform.position = h.Player.PlayerPosition3D;
            Engine.Step();
            Assert.False(health.IsAlive);
            // The kill is shown with a damage number of 999999.
            Assert.Contains(Object.FindObjectsOfType<DamageNumber>(), d => d.GetComponent<TMP_Text>().text == "999999");
            NoErrors();
        }
    }
}

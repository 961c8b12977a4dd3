/*
 * Checks level-ups, reward draws, stat modifiers, coin handling and loot splitting in a run from
 * R10to18Tests.Run. The tests call the run's own objects and step the engine where the level-up
 * menu or drops need frames. Level-ups are cleared with R10to18Tests.TakeFirstCard, whose result
 * is used as the taken reward's title. Comments next to the checks work through the expected
 * numbers.
 */
using System.Linq;
using Elvinor.FrogeSurvivors.Host;
using TMPro;
using UnityEngine;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    public class ProgressRuleTests : GameTest {
        private static RunScene.Handles Run() { return R10to18Tests.Run(); }

        [Fact]
        public void LevelRequirementsGrowWithThresholdsAndOverflowCarriesThroughAChain() {
            RunScene.Handles h = Run();
            Engine.Set(h.PlayerExp, "levelExpThresholds", new[] { new ExpThresholdIncrease { levelThreshold = 3, expIncrease = 200f } });
            // 760 exp: level 2 needs 150 (610 over), level 3 needs 250 (360 over), level 4 would
            // need 350 + the threshold's 200.
            h.PlayerExp.AddExp(760f);
            // Each level opens the menu once, and taking the first card lets the chain go on with
            // the leftover exp.
            for (int level = 2; level <= 3; level++) {
                Assert.True(Engine.StepUntil(() => h.LevelUpMenu.IsOpened, 60));
                Assert.Equal(level, h.PlayerExp.CurrentLevel);
                R10to18Tests.TakeFirstCard(h);
            }
            // With 360 left against a requirement of 550, no third menu opens in 40 steps.
            Engine.Step(40);
            Assert.False(h.LevelUpMenu.IsOpened);
            Assert.Equal(3, h.PlayerExp.CurrentLevel);
            Assert.Equal(360f, h.PlayerExp.CurrentAmount);
            Assert.Equal(550f, h.PlayerExp.CurrentLevelRequirement);
            NoErrors();
        }

        [Fact]
        public void RewardDrawsAreWeightedByRarityNeverRepeatAndDropMaxedRewards() {
            RunScene.Handles h = Run();
            // Rewards[0] acts as the common and Rewards[3] as the rare. The rare is first in the
            // pool, so index 1 counts commons.
            LevelUpRewardInstance common = new LevelUpRewardInstance(h.Rewards[0]);
            LevelUpRewardInstance rare = new LevelUpRewardInstance(h.Rewards[3]);
            var pool = new System.Collections.Generic.List<LevelUpRewardInstance> { rare, common };
            int commons = Enumerable.Range(0, 3000).Count(_ => h.LevelUpMenu.GetRandomWeightedRewardIndex(pool) == 1);
            // 100 against 50: two commons for each rare.
            Assert.InRange(commons, 1850, 2150);
            // After one selection the common's display probability is expected to read 300.
            common.OnSelected();
            Assert.Equal(300f, common.DisplayProbability);

            // Four rewards on three cards: each card differs; a reward taken to its maximum
            // (3 picks) is no longer offered.
            var taken = h.Rewards.ToDictionary(r => r.displayTitle, r => 0);
            // 12 picks is 4 rewards × 3 picks each, so after the loop every reward is at its
            // maximum.
            for (int pick = 0; pick < 12; pick++) {
                // Adds exactly the exp still missing for this level, so each pass brings one
                // level-up.
                h.PlayerExp.AddExp(h.PlayerExp.CurrentLevelRequirement - h.PlayerExp.CurrentAmount);
                Assert.True(Engine.StepUntil(() => h.LevelUpMenu.IsOpened, 60));
                string[] titles = h.RewardButtons.Where(b => b.gameObject.activeSelf).Select(b => Engine.Get<TMP_Text>(b, "rewardTitle").text).ToArray();
                Assert.Equal(titles.Length, titles.Distinct().Count());
                // A menu shows 3 cards, or fewer once fewer than 3 rewards are below their
                // maximum.
                Assert.Equal(System.Math.Min(3, taken.Count(t => t.Value < 3)), titles.Length);
                Assert.All(titles, t => Assert.True(taken[t] < 3));
                taken[R10to18Tests.TakeFirstCard(h)]++;
            }
            Assert.All(taken.Values, n => Assert.Equal(3, n));
            NoErrors();
        }

        [Fact]
        public void StatChangesScaleByEffectivenessClampToLimitsAndSpreadOnlyWhatApplied() {
            RunScene.Handles h = Run();
            CustomStatChangeManager changes = h.StatChanges;
            // With effectiveness +0.5, a +0.2 ProjectileSpeed counts as 0.2 × 1.5 = 0.3. For
            // Knockback, 0.2 × (1 − 3) would be −0.4, but the stat reads 0.
            changes.GetStatChanger(StatChangeType.Effectiveness).AddModifier(0.5f, StatType.ProjectileSpeed);
            changes.GetStatChanger(StatChangeType.Effectiveness).AddModifier(-3f, StatType.Knockback);
            h.Stats.AddModifier(0.2f, StatType.ProjectileSpeed);
            h.Stats.AddModifier(0.2f, StatType.Knockback);
            Assert.Equal(0.3f, h.Stats.GetStatModifier(StatType.ProjectileSpeed), 4);
            Assert.Equal(0f, h.Stats.GetStatModifier(StatType.Knockback));

            // Percentage stats stop at 999.99; absolute ones do not.
            h.Stats.AddModifier(5000f, StatType.CritChance);
            h.Stats.AddModifier(5000f, StatType.Piercing);
            Assert.Equal(999.99f, h.Stats.GetStatModifier(StatType.CritChance));
            Assert.Equal(5000f, h.Stats.GetStatModifier(StatType.Piercing));

            // Damage follows Crit Damage at half its rate, only for the part the limit let through.
            changes.GetStatChanger(StatChangeType.WithOtherStat).AddModifier(0.5f, StatType.Damage, StatType.CritDamage);
            // 999 CritDamage carries 999 × 0.5 = 499.5 into Damage. The next +10 lets only 0.99
            // through the 999.99 limit, so Damage rises by just 0.495, to 499.995.
            h.Stats.AddModifier(999f, StatType.CritDamage);
            Assert.Equal(499.5f, h.Stats.GetStatModifier(StatType.Damage), 2);
            h.Stats.AddModifier(10f, StatType.CritDamage);
            Assert.Equal(499.995f, h.Stats.GetStatModifier(StatType.Damage), 2);

            // A negative percentage divides, 10 / (1 + 0.5), and a positive one multiplies, 10 ×
            // 1.5. The inverse forms give 2 / (1 + 1) and 2 × (1 + 1).
            Assert.Equal(10f / 1.5f, PlayerStats.GetPercentageStatResult(10f, -0.5f), 4);
            Assert.Equal(15f, PlayerStats.GetPercentageStatResult(10f, 0.5f), 4);
            Assert.Equal(1f, PlayerStats.GetPercentageStatInverseResult(2f, 1f), 4);
            Assert.Equal(4f, PlayerStats.GetPercentageStatInverseResult(2f, -1f), 4);
            NoErrors();
        }

        [Fact]
        public void CoinsRoundAfterTheGainAndRefuseBadAmounts() {
            RunScene.Handles h = Run();
            h.Stats.AddModifier(0.5f, StatType.CoinGain);
            // 3 coins with +50% gain is 4.5, credited as 4.
            Assert.True(h.PlayerCurrency.AddCurrency(3));
            Assert.Equal(4, h.PlayerCurrency.Amount);
            // Zero is refused, and so are spending more than the 4 held and spending a negative
            // amount. Spending exactly 4 succeeds and the display reads 0.
            Assert.False(h.PlayerCurrency.AddCurrency(0));
            Assert.False(h.PlayerCurrency.SpendCurrency(5));
            Assert.False(h.PlayerCurrency.SpendCurrency(-1));
            Assert.True(h.PlayerCurrency.SpendCurrency(4));
            Assert.Equal("0", Engine.Get<TMP_Text>(h.PlayerCurrency, "currencyDisplay").text);
        }

        [Fact]
        public void LootIsSplitIntoDropsOfTheLargestTierAndCoinsMergeAtTheCap() {
            RunScene.Handles h = Run();
            Vector2 far = new Vector2(15f, 0f);
            // 120 exp splits into the largest tiers first: 50, 50 and 20.
            h.ExpEmitter.EmitLoot(far, 120f);
            Assert.Equal(new[] { 20f, 50f, 50f }, Object.FindObjectsOfType<ExpDrop>().Select(d => d.ExpAmount).OrderBy(a => a));
            // 100.05 adds two drops of 50, five in all, and the 0.05 left over makes no drop.
            h.ExpEmitter.EmitLoot(far, 100.05f);
            Assert.Equal(5, Object.FindObjectsOfType<ExpDrop>().Length);

            // Gems: the map multiplier counts for the drops, the gem gain only for what is credited.
            Engine.Set(h.Waves, "metaCurrencyMultiplier", 2f);
            h.Stats.AddModifier(0.5f, StatType.GemGain);
            MetaCurrencyEmitter.Instance.EmitLoot(far, 100f);
            // 100 gems × the map's 2 fall as five drops of 40 (200). The gem gain applies only to
            // what is credited: 200 × 1.5 = 300.
            Assert.Equal(300, h.PersistentUpgrades.Currency);
            Assert.Equal(new[] { 40, 40, 40, 40, 40 }, MetaCurrencyDrop.ActiveDrops.Select(d => d.CurrencyValue));

            // At 500 coins on the ground a new one adds its value to one of them.
            for (int i = 0; i < 500; i++) { h.CurrencyEmitter.EmitLoot(far, 1f); }
            // The 501st coin, worth 7, keeps the count at 500 and adds its value to a coin already
            // down: 500 + 7 = 507.
            h.CurrencyEmitter.EmitLoot(far, 7f);
            Assert.Equal(500, RunCurrencyDrop.ActiveDrops.Count);
            Assert.Equal(507, RunCurrencyDrop.ActiveDrops.Sum(d => d.CurrencyValue));
            // Coins collected at once at the cap fly in on the drop that took their value.
            h.CurrencyEmitter.EmitLoot(far, 3f, true);
            Engine.StepSeconds(1f);
            Assert.Equal(499, RunCurrencyDrop.ActiveDrops.Count);
            Assert.Equal(510, RunCurrencyDrop.ActiveDrops.Sum(d => d.CurrencyValue) + h.PlayerCurrency.Amount);
            NoErrors();
        }
    }
}

/*
 * Checks how hits, resistance, max health, crits, wave multipliers and loot behave in live runs
 * started by RunTest.Start. Enemies are absent or held still. The tests call health, stat, kill
 * and spawn methods directly and step the engine where immunity windows, automatic hits or drops
 * need time. Player builds the enemy-free run the health tests share, and comments beside the
 * asserts trace the expected numbers.
 */
using System.Collections.Generic;
using System.Linq;
using Elvinor.FrogeSurvivors.Host;
using TMPro;
using UnityEngine;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    public class CombatRuleTests : GameTest {
        /// <summary>A run with no enemies and no regen, so only the test's hits change the player's health.</summary>
        private static PlayerHealth Player(out RunScene.Handles h) {
            h = RunTest.Start(a_enemies: 0);
            h.Stats.AddModifier(-2f, StatType.HealthRegen);
            return h.PlayerHealth;
        }

        [Fact]
        public void PlayerHitsHaveAnImmunityWindowAndAShieldHitLengthensIt() {
            PlayerHealth health = Player(out _);
            List<float> damaged = new List<float>();
            health.onDamaged += damaged.Add;

            // The second hit in the same frame and a third two steps later both fall inside the
            // immunity window, so only the first counts: 100 to 90.
            health.TakeDamage(10f);
            health.TakeDamage(10f);
            Engine.Step(2);
            health.TakeDamage(10f);
            Assert.Equal(90f, health.CurrentHealth);
            // By 0.1 s the window has ended, and the fourth hit lands: 90 to 80.
            Engine.StepSeconds(0.1f);
            health.TakeDamage(10f);
            Assert.Equal(80f, health.CurrentHealth);

            // One point of shield takes the next hit whole. onDamaged reports 0 and health stays
            // at 80.
            health.AddShieldHealth(1);
            Engine.StepSeconds(0.15f);
            health.TakeDamage(10f);
            Assert.Equal(80f, health.CurrentHealth);
            // 1 s after the shield hit the window is still open, so this hit is ignored outright
            // and raises no event. 0.15 s more ends it.
            Engine.StepSeconds(1f);
            health.TakeDamage(10f);
            Assert.Equal(80f, health.CurrentHealth);
            Engine.StepSeconds(0.15f);
            health.TakeDamage(10f);
            Assert.Equal(70f, health.CurrentHealth);
            // The event list holds only hits that counted: the two that landed, 0 for the one the
            // shield took, and the last. Ignored hits add nothing.
            Assert.Equal(new[] { 10f, 10f, 0f, 10f }, damaged);
        }

        [Fact]
        public void ResistanceLowHealthAndTheDamageFloorChangeWhatAHitTakes() {
            PlayerHealth health = Player(out RunScene.Handles h);
            h.Stats.AddModifier(1f, StatType.Resistance);

            health.TakeDamage(20f);
            Assert.Equal(90f, health.CurrentHealth); // +100% resistance halves a hit
            h.Stats.AddModifier(-2f, StatType.Resistance);
            // Each 0.15 s step clears the immunity window before the next hit, so every hit here
            // is judged on resistance and health alone.
            Engine.StepSeconds(0.15f);
            health.TakeDamage(10f);
            Assert.Equal(70f, health.CurrentHealth); // -100% doubles it
            // Net resistance is back to 0, so from here only the low-health rule and the minimum
            // change a hit.
            h.Stats.AddModifier(1f, StatType.Resistance);
            Engine.StepSeconds(0.15f);
            health.TakeDamage(50f);
            Assert.Equal(20f, health.CurrentHealth); // ends at 20%: above the low-health line
            Engine.StepSeconds(0.15f);
            health.TakeDamage(20f);
            Assert.Equal(10f, health.CurrentHealth); // would end at 0%: halved
            Engine.StepSeconds(0.15f);
            health.TakeDamage(0.5f);
            Assert.Equal(9f, health.CurrentHealth); // never less than one
            Assert.True(health.TookAnyDamage);
        }

        [Fact]
        public void RaisingMaxHealthHealsByTheGainLoweringItClampsAnd200EarnsAnAchievement() {
            PlayerHealth health = Player(out RunScene.Handles h);
            // 50 damage leaves 50 of 100. Then +20 max health also raises current health by the
            // same 20, to 70 of 120.
            health.TakeDamage(50f);
            h.Stats.AddModifier(20f, StatType.MaxHealth);
            Assert.Equal((120f, 70f), (health.MaxHealth, health.CurrentHealth));
            // -80 brings max health to 40, and current health (70) is clamped down to 40.
            h.Stats.AddModifier(-80f, StatType.MaxHealth);
            Assert.Equal(40f, health.CurrentHealth);
            Assert.False(h.Achievements.IsComplete(Achievement.Reach200MaxHealth));
            // +160 takes max health to 200, which completes Reach200MaxHealth. The check just
            // before shows that 40 did not.
            h.Stats.AddModifier(160f, StatType.MaxHealth);
            Assert.True(h.Achievements.IsComplete(Achievement.Reach200MaxHealth));
        }

        [Fact]
        public void CritsStackPerWholeChanceAndCritDamageScalesOnlyTheBonus() {
            // A still enemy with 100000 health survives every hit, so each NextHit call reads a
            // fresh hit on the same target.
            RunScene.Handles h = RunTest.Start(a_enemies: 1, a_enemySpeed: 0f, a_enemyHealth: 100000f);
            Enemy enemy = RunTest.EnemyAt(new Vector2(1.5f, 0f));
            List<float> hits = new List<float>();
            enemy.GetComponent<Health>().onDamaged += hits.Add;
            // Steps up to 60 frames until onDamaged adds a new entry, fails if none comes, and
            // returns the newest hit.
            float NextHit() {
                int count = hits.Count;
                Assert.True(Engine.StepUntil(() => hits.Count > count, 60));
                return hits.Last();
            }
            string NumberShown() {
                return Object.FindObjectsOfType<DamageNumber>().Select(n => n.GetComponent<TMP_Text>()).Last().text;
            }

            // With no crit chance the base hit is 5.
            Assert.Equal(5f, NextHit());
            // +1 CritChance is one whole chance, so every hit crits once.
            h.Stats.AddModifier(1f, StatType.CritChance);
            Assert.Equal(7.5f, NextHit()); // one crit: 1.5 times
            // The number shown for a 7.5 hit drops the fraction and reads 7.
            Assert.Equal("7", NumberShown());
            h.Stats.AddModifier(1f, StatType.CritChance);
            Assert.Equal(10f, NextHit()); // two crits add their bonuses: 1 + 2 × 0.5
            h.Stats.AddModifier(1f, StatType.CritDamage);
            Assert.Equal(15f, NextHit()); // +100% crit damage doubles the bonus only: 1 + 2 × 1
            Assert.False(h.Achievements.IsComplete(Achievement.HitTripleCrit));
            h.Stats.AddModifier(1f, StatType.CritChance);
            // Three whole chances give 1 + 3 × 1, so the hit is 20, and a triple crit completes
            // HitTripleCrit.
            Assert.Equal(20f, NextHit());
            Assert.True(h.Achievements.IsComplete(Achievement.HitTripleCrit));

            // Numbers are turned off and the test waits until the existing ones are gone, so the
            // next hit can show that no new number appears.
            h.Settings.SettingsData.showDamageNumbers = false;
            Engine.StepUntil(() => Object.FindObjectsOfType<DamageNumber>().Length == 0, 120);
            NextHit();
            Assert.Empty(Object.FindObjectsOfType<DamageNumber>());
            NoErrors();
        }

        [Fact]
        public void TheMapsMultipliersRoundAWavesCountsButABossKeepsItsCount() {
            SpawnWave wave = new SpawnWave { initialAmount = 5, minAmount = 3, maxAmount = 5, frequencyAmount = 1, healthMultiplier = 1f };
            // With 1.5 the counts become 7.5, 4.5, 7.5 and 1.5, expected as 8, 4, 8 and 2, which
            // matches halves rounded to the even number. The second argument, 2, doubles the
            // health multiplier.
            wave.ApplyGlobalMultipliers(1.5f, 2f, 1f, 1f, 1f);
            Assert.Equal((8, 4, 8, 2, 2f), (wave.initialAmount, wave.minAmount, wave.maxAmount, wave.frequencyAmount, wave.healthMultiplier));
            // A boss keeps its count of 1 under a 3× count multiplier, while its health multiplier
            // still doubles.
            SpawnWave boss = new SpawnWave { bossSpawn = true, initialAmount = 1, maxAmount = 1, healthMultiplier = 1f };
            boss.ApplyGlobalMultipliers(3f, 2f, 1f, 1f, 1f);
            Assert.Equal((1, 1, 2f), (boss.initialAmount, boss.maxAmount, boss.healthMultiplier));
        }

        [Fact]
        public void ABossDropsItsRewardInsteadOfCoins() {
            // A Chest prefab with a PoolableObject is set as the enemy prefab's reward, and isBoss
            // is set before the run starts.
            PoolableObject chest = Engine.Prefab("Chest").AddComponent<PoolableObject>();
            RunScene.Handles h = RunTest.Start(a_enemies: 1, a_enemySpeed: 0f, a_beforeStart: s => {
                Engine.Set(s.EnemyPrefab, "isBoss", true);
                Engine.Set(s.EnemyPrefab, "rewardPrefab", chest);
            });
            // The boss is placed at (6, 6), so the reward's position can be checked against it.
            Enemy boss = RunTest.EnemyAt(new Vector2(6f, 6f));
            RunTest.Kill(boss);
            // A boss kill leaves no coin drops, only one Chest at the boss position, and it counts
            // as one kill.
            Assert.Empty(RunCurrencyDrop.ActiveDrops);
            Transform reward = Object.FindObjectsOfType<PoolableObject>().Single(p => p.name.StartsWith("Chest")).transform;
            Assert.Equal(new Vector3(6f, 6f, 0f), reward.position);
            Assert.True(h.Achievements.IsComplete(Achievement.KillBossWithin5s));
            Assert.Equal(1, h.Kills.NumKills);
            NoErrors();
        }

        [Fact]
        public void LootFollowsTheRewardTypeAndTheLootYieldStat() {
            RunScene.Handles run = RunTest.Start(a_enemies: 2, a_enemySpeed: 0f);
            // With +1 EnemyLootYield, the one coin drop from the first kill is worth 20.
            run.Stats.AddModifier(1f, StatType.EnemyLootYield);
            RunTest.Kill(RunTest.Alive()[0]);
            Assert.Equal(20, Assert.Single(RunCurrencyDrop.ActiveDrops).CurrencyValue);
            // Once EnemyReward is Exp, the second kill adds exp worth 20 in total and no new coin
            // drop.
            run.EnemySpawner.EnemyReward = DropType.Exp;
            RunTest.Kill(RunTest.Alive()[0]);
            Assert.Single(RunCurrencyDrop.ActiveDrops);
            Assert.Equal(20f, Object.FindObjectsOfType<ExpDrop>().Sum(e => e.ExpAmount), 3);
            NoErrors();
        }
    }
}

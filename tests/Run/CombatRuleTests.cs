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

            health.TakeDamage(10f);
            health.TakeDamage(10f);
            Engine.Step(2);
            health.TakeDamage(10f);
            Assert.Equal(90f, health.CurrentHealth);
            Engine.StepSeconds(0.1f);
            health.TakeDamage(10f);
            Assert.Equal(80f, health.CurrentHealth);

            health.AddShieldHealth(1);
            Engine.StepSeconds(0.15f);
            health.TakeDamage(10f);
            Assert.Equal(80f, health.CurrentHealth);
            Engine.StepSeconds(1f);
            health.TakeDamage(10f);
            Assert.Equal(80f, health.CurrentHealth);
            Engine.StepSeconds(0.15f);
            health.TakeDamage(10f);
            Assert.Equal(70f, health.CurrentHealth);
            Assert.Equal(new[] { 10f, 10f, 0f, 10f }, damaged);
        }

        [Fact]
        public void ResistanceLowHealthAndTheDamageFloorChangeWhatAHitTakes() {
            PlayerHealth health = Player(out RunScene.Handles h);
            h.Stats.AddModifier(1f, StatType.Resistance);

            health.TakeDamage(20f);
            Assert.Equal(90f, health.CurrentHealth); // +100% resistance halves a hit
            h.Stats.AddModifier(-2f, StatType.Resistance);
            Engine.StepSeconds(0.15f);
            health.TakeDamage(10f);
            Assert.Equal(70f, health.CurrentHealth); // -100% doubles it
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
        public void RegenFallsOffAsTheStatGrowsAndMaxHealthChangesHealOrClamp() {
            PlayerHealth health = Player(out RunScene.Handles h);
            health.TakeDamage(50f);
            h.Stats.AddModifier(5f, StatType.HealthRegen);
            Engine.StepSeconds(2f);
            // Regen 5 with the factor 5 heals 5 / (5 + 5) a second.
            Assert.Equal(51f, health.CurrentHealth, 3);
            h.Stats.AddModifier(10f, StatType.HealthRegen);
            Engine.StepSeconds(1f);
            Assert.Equal(51.75f, health.CurrentHealth, 3);

            h.Stats.AddModifier(20f, StatType.MaxHealth);
            Assert.Equal(120f, health.MaxHealth);
            Assert.Equal(71.75f, health.CurrentHealth, 3);
            h.Stats.AddModifier(-80f, StatType.MaxHealth);
            Assert.Equal(40f, health.CurrentHealth);
            Assert.False(h.Achievements.IsComplete(Achievement.Reach200MaxHealth));
            h.Stats.AddModifier(160f, StatType.MaxHealth);
            Assert.Equal(200f, health.MaxHealth);
            Assert.True(h.Achievements.IsComplete(Achievement.Reach200MaxHealth));
        }

        [Fact]
        public void CritsStackPerWholeChanceAndCritDamageScalesOnlyTheBonus() {
            RunScene.Handles h = RunTest.Start(a_enemies: 1, a_enemySpeed: 0f, a_enemyHealth: 100000f);
            Enemy enemy = RunTest.EnemyAt(new Vector2(1.5f, 0f));
            List<float> hits = new List<float>();
            enemy.GetComponent<Health>().onDamaged += hits.Add;
            float NextHit() {
                int count = hits.Count;
                Assert.True(Engine.StepUntil(() => hits.Count > count, 60));
                return hits.Last();
            }
            string NumberShown() {
                return Object.FindObjectsOfType<DamageNumber>().Select(n => n.GetComponent<TMP_Text>()).Last().text;
            }

            Assert.Equal(5f, NextHit());
            h.Stats.AddModifier(1f, StatType.CritChance);
            Assert.Equal(7.5f, NextHit()); // one crit: 1.5 times
            Assert.Equal("7", NumberShown());
            h.Stats.AddModifier(1f, StatType.CritChance);
            Assert.Equal(10f, NextHit()); // two crits add their bonuses: 1 + 2 × 0.5
            h.Stats.AddModifier(1f, StatType.CritDamage);
            Assert.Equal(15f, NextHit()); // +100% crit damage doubles the bonus only: 1 + 2 × 1
            Assert.False(h.Achievements.IsComplete(Achievement.HitTripleCrit));
            h.Stats.AddModifier(1f, StatType.CritChance);
            Assert.Equal(20f, NextHit());
            Assert.True(h.Achievements.IsComplete(Achievement.HitTripleCrit));

            h.Settings.SettingsData.showDamageNumbers = false;
            Engine.StepUntil(() => Object.FindObjectsOfType<DamageNumber>().Length == 0, 120);
            NextHit();
            Assert.Empty(Object.FindObjectsOfType<DamageNumber>());
            NoErrors();
        }

        [Fact]
        public void WavesKeepBetweenMinAndMaxScaledByTheEnemySpawnsStat() {
            RunTest.Start(a_enemies: 6, a_enemySpeed: 0f, a_beforeStart: h => h.Stats.AddModifier(1f, StatType.EnemySpawns));
            Engine.Step(3);
            Enemy[] wave = RunTest.Alive();
            Assert.Equal(12, wave.Length); // +100% spawns doubles the initial amount and the maximum

            foreach (Enemy enemy in wave.Take(9)) { RunTest.Kill(enemy); }
            Engine.Step();
            Assert.Equal(6, RunTest.Alive().Length); // and the minimum
            // Top-ups of two follow, up to the maximum; after the first they come twice as often.
            Assert.True(Engine.StepUntil(() => RunTest.Alive().Length == 8, 120));
            float first = Time.time;
            Assert.True(Engine.StepUntil(() => RunTest.Alive().Length == 10, 120));
            Assert.Equal(1.5f, Time.time - first, 1);

            SpawnWave map = new SpawnWave { initialAmount = 5, minAmount = 3, maxAmount = 5, frequencyAmount = 1, healthMultiplier = 1f };
            map.ApplyGlobalMultipliers(1.5f, 2f, 1f, 1f, 1f);
            Assert.Equal((8, 4, 8, 2, 2f), (map.initialAmount, map.minAmount, map.maxAmount, map.frequencyAmount, map.healthMultiplier));
            SpawnWave boss = new SpawnWave { bossSpawn = true, initialAmount = 1, maxAmount = 1, healthMultiplier = 1f };
            boss.ApplyGlobalMultipliers(3f, 2f, 1f, 1f, 1f);
            Assert.Equal((1, 1, 2f), (boss.initialAmount, boss.maxAmount, boss.healthMultiplier));
            NoErrors();
        }

        [Fact]
        public void ABossDropsItsRewardInsteadOfCoins() {
            PoolableObject chest = Engine.Prefab("Chest").AddComponent<PoolableObject>();
            RunScene.Handles h = RunTest.Start(a_enemies: 1, a_enemySpeed: 0f, a_beforeStart: s => {
                Engine.Set(s.EnemyPrefab, "isBoss", true);
                Engine.Set(s.EnemyPrefab, "rewardPrefab", chest);
            });
            Enemy boss = RunTest.EnemyAt(new Vector2(6f, 6f));
            RunTest.Kill(boss);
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
            run.Stats.AddModifier(1f, StatType.EnemyLootYield);
            RunTest.Kill(RunTest.Alive()[0]);
            Assert.Equal(20, Assert.Single(RunCurrencyDrop.ActiveDrops).CurrencyValue);
            run.EnemySpawner.EnemyReward = DropType.Exp;
            RunTest.Kill(RunTest.Alive()[0]);
            Assert.Single(RunCurrencyDrop.ActiveDrops);
            Assert.Equal(20f, Object.FindObjectsOfType<ExpDrop>().Sum(e => e.ExpAmount), 3);
            NoErrors();
        }

        [Fact]
        public void NothingMovesOrHitsWhilePausedUntilEveryPauseLayerIsLifted() {
            RunScene.Handles h = RunTest.Start(a_enemies: 1, a_enemySpeed: 0f, a_enemyHealth: 100000f);
            h.Stats.AddModifier(-2f, StatType.HealthRegen);
            Enemy enemy = RunTest.EnemyAt(new Vector2(0.8f, 0f));
            Health enemyHealth = enemy.GetComponent<Health>();
            h.GameState.PauseGame();
            h.GameState.PauseGame(); // a second menu over the first

            Engine.Hold("Move", new Vector2(0f, 1f));
            Engine.StepSeconds(1f);
            h.GameState.PlayGame();
            Engine.StepSeconds(1f);
            Assert.Equal(Vector2.zero, h.Player.PlayerPosition2D);
            Assert.Equal(100f, h.PlayerHealth.CurrentHealth);
            Assert.Equal(enemyHealth.MaxHealth, enemyHealth.CurrentHealth);

            h.GameState.PlayGame();
            Engine.StepSeconds(1f);
            Assert.True(h.Player.PlayerPosition2D.y > 3f);
            Assert.True(h.PlayerHealth.CurrentHealth < 100f);
            Assert.True(enemyHealth.CurrentHealth < enemyHealth.MaxHealth);
        }
    }
}

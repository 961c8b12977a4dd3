/*
 * Tests the run scene's main loop: day and night timing, the player's spawn, movement and aim,
 * enemy waves, combat, loot, and the win and death screens. Each test calls RunTest.Start, which
 * builds the scene, moves the fishing spot, ore point and apple tree out of reach, and writes
 * enemy prefab fields. It then runs the optional callback and steps one frame, so that callback is
 * the one place to change settings or listeners before the run begins. Tests then drive frames
 * with Engine.Step, StepSeconds and StepUntil, read private fields by name through Engine.Get, and
 * end with NoErrors.
 */
using System;
using System.Linq;
using Elvinor.FrogeSurvivors.Host;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    /// <summary>The run scene for the run's jobs, with the chances of exp and healing out of the player's reach.</summary>
    internal static class RunTest {
        /// <summary>
        /// Builds the run scene with an empty seed bag and the fishing spot, ore point and apple tree
        /// away from the player, lets a test set the enemy prefab, and runs the first frame.
        /// </summary>
        public static RunScene.Handles Start(int a_days = 2, float a_dayLength = 20f, int a_enemies = 6,
                float a_enemySpeed = 2f, float a_enemyHealth = 10f, float a_enemyDamage = 3f, Action<RunScene.Handles> a_beforeStart = null, float a_firstWaveStart = 0f) {
            // A fixed step of 1/30 s. Half a second at 4 units a second is 2 units, and losing
            // about one frame (0.13 units) gives the 1.8 to 2.05 ranges used below.
            Engine.FrameTime = 1f / 30f;
            RunScene.Handles h = RunScene.Build(new RunScene.Options {
                Days = a_days, DayLengthSeconds = a_dayLength, Enemies = a_enemies, LastDayEndedDuration = 1f, FirstWaveStartSeconds = a_firstWaveStart,
                StartExpSeeds = 0, StartWeaponSeeds = 0,
            });
            // Each of the three goes to a different corner, 40 units out on both axes, far beyond
            // the 8 by 5 spawn rectangle and the few units the tests move the player.
            h.FishingSpot.transform.position = new Vector3(-40f, -40f, 0f);
            h.OreSpawnPoint.transform.position = new Vector3(40f, -40f, 0f);
            h.AppleTree.transform.position = new Vector3(-40f, 40f, 0f);
            // These fields are set on the prefab before the first Engine.Step, so enemies spawned
            // from it carry these values.
            Engine.Set(h.EnemyPrefab, "moveSpeed", a_enemySpeed);
            Engine.Set(h.EnemyPrefab, "damage", a_enemyDamage);
            Engine.Set(h.EnemyPrefab.GetComponent<Health>(), "maxHealth", a_enemyHealth);
            // Runs after the prefab edits and before the first frame. R1 relies on this order to
            // hear onRunBegin, and R5 relies on it to have its spawn modifier in place when the
            // first wave is queued.
            a_beforeStart?.Invoke(h);
            Engine.Step();
            return h;
        }

        /// <summary>
        /// FindObjectsOfType skips inactive objects, so killed enemies, which R8 shows are
        /// deactivated, drop out of this count.
        /// </summary>
        public static Enemy[] Alive() { return UnityEngine.Object.FindObjectsOfType<Enemy>(); }

        /// <summary>The first enemy of the day's wave, placed where the test wants it.</summary>
        public static Enemy EnemyAt(Vector2 a_position) {
            // Index 0 needs at least one live enemy. With a_enemies set to 1 it is the only one.
            Enemy enemy = Alive()[0];
            enemy.transform.position = a_position;
            return enemy;
        }

        /// <summary>
        /// 1e9 damage is far above any max health set here, including 100000, so one call kills.
        /// </summary>
        public static void Kill(Enemy a_enemy) { a_enemy.GetComponent<Health>().TakeDamage(1e9f); }
    }

    public class R2to9Tests : GameTest {
        [Fact]
        public void R2_DaysAndNightsPassAndTheLastDayEndsInAWin() {
            // With no enemies nothing damages the player, which fits the HitlessRun achievement
            // expected below.
            RunScene.Handles h = RunTest.Start(a_days: 2, a_dayLength: 6f, a_enemies: 0);
            int nights = 0, nightEnds = 0, days = 0, lastDay = 0;
            h.TimeKeeper.onNightStarted.AddListener(() => nights++);
            h.TimeKeeper.onNightEnded.AddListener(() => nightEnds++);
            h.TimeKeeper.onNewDayStart.AddListener(() => days++);
            h.TimeKeeper.onLastDayEnded.AddListener(() => lastDay++);

            // 3.1 s into a 6 s day the clock is already at night, and the timer shows whole
            // seconds as 00:03.
            Engine.StepSeconds(3.1f);
            Assert.True(h.TimeKeeper.IsNightTime);
            Assert.Equal("00:03", h.TimerText.text);
            // The second argument caps how long to step, and the shop opening marks the start of
            // day 2.
            Engine.StepUntil(() => h.Shop.IsOpen, 200);
            Assert.Equal("Day 2", h.DayText.text);
            Assert.True(h.TimeKeeper.IsDayTime);
            h.Shop.CloseShop();

            Assert.True(Engine.StepUntil(() => h.WinScreen.IsVisible, 600));
            // Two nights but only one night end: the counts show the second night's end is
            // reported as the last day ending instead.
            Assert.Equal((2, 1, 1, 1), (nights, nightEnds, days, lastDay));
            Assert.True(h.GameState.IsPaused);
            // With two days, one weapon, no kills and no damage these five are won, while
            // MaxWinJoe and the low-health win stay incomplete.
            foreach (Achievement won in new[] { Achievement.WinSummer1, Achievement.WinJoe, Achievement.HitlessRun,
                    Achievement.Win1Weapon, Achievement.WinWithoutFirstWaveKill }) {
                Assert.True(h.Achievements.IsComplete(won), won.ToString());
            }
            Assert.False(h.Achievements.IsComplete(Achievement.MaxWinJoe));
            Assert.False(h.Achievements.IsComplete(Achievement.WinUnder10PercentHealth));
            Assert.True(Engine.Get<PostGameAchievementsDisplay>(h.WinScreen, "cheevosDisplay").IsOpened);

            h.WinScreen.Continue();
            // The extra 0.1 s past a second gives the scene change to the house menu time to
            // finish.
            Engine.StepSeconds(1.1f);
            Assert.Equal(Constants.HOUSE_MENU_SCENE_NAME, SceneManager.GetActiveScene().name);
            NoErrors();
        }

        [Fact]
        public void R3_TheChosenCharacterSpawnsWithItsStartWeapon() {
            RunScene.Handles h = RunTest.Start(a_enemies: 0);

            Assert.NotNull(h.Player);
            // The player is a new instance, not the prefab object itself, and it spawns at the
            // origin.
            Assert.NotSame(h.CharacterPrefab, h.Player.gameObject);
            Assert.Equal(Vector2.zero, h.Player.PlayerPosition2D);
            PlayerWeapon weapon = Assert.Single(h.Weapons.ActiveWeapons);
            Assert.Equal(WeaponType.TongueLash, weapon.WeaponType);
            Assert.Same(h.Player.WeaponsRoot.transform, weapon.transform.parent);
            // Only the start weapon is owned, so slot 0 is shown with its sprite and slot 1 stays
            // hidden.
            WeaponCooldownUI[] slots = Engine.Get<WeaponCooldownUI[]>(h.OwnedWeapons, "allSlots");
            Assert.True(slots[0].root.gameObject.activeSelf);
            Assert.Same(h.StartWeaponPrefab.WeaponSprite, slots[0].weaponSprite.sprite);
            Assert.False(slots[1].root.gameObject.activeSelf);
            NoErrors();
        }

        [Fact]
        public void R4_TheMoveActionMovesAndTurnsThePlayer() {
            RunScene.Handles h = RunTest.Start(a_enemies: 0);
            PlayerMovement movement = h.Player.PlayerObject.GetComponent<PlayerMovement>();
            SpriteRenderer sprite = h.Player.PlayerSprite;

            // Holding right gives a look direction of exactly Vector3.right and an unflipped
            // sprite.
            Engine.Hold("Move", new Vector2(1f, 0f));
            Engine.StepSeconds(0.5f);
            // MoveSpeed 4 units a second; the velocity moves the player from the next frame on.
            Assert.InRange(h.Player.PlayerPosition2D.x, 1.8f, 2.05f);
            Assert.Equal(Vector3.right, movement.LookDirection);
            Assert.False(sprite.flipX);
            Assert.True(sprite.GetComponent<Animator>().GetBool("isMoving"));

            // Input (-1, 1) gives a 135 degree angle and a flipped sprite for facing left. The
            // speed stays 4, not 4 × √2 ≈ 5.66, so diagonal input is normalised.
            Engine.Hold("Move", new Vector2(-1f, 1f));
            Engine.Step();
            Assert.Equal(135f, movement.LookAngle, 3);
            Assert.True(sprite.flipX);
            Assert.Equal(4f, h.Player.PlayerObject.GetComponent<Rigidbody2D>().velocity.magnitude, 3);

            Engine.Hold("Move", Vector2.zero);
            // Two frames let the stop take hold before the position is sampled, and five more must
            // not move it.
            Engine.Step(2);
            Vector2 stopped = h.Player.PlayerPosition2D;
            Engine.Step(5);
            Assert.Equal(stopped, h.Player.PlayerPosition2D);
            Assert.False(sprite.GetComponent<Animator>().GetBool("isMoving"));
            NoErrors();
        }

        [Fact]
        public void AMouseDragMovesThePlayerAndManualAimTurnsItByStickOrCursor() {
            // Camera.main is needed below to turn a world point into the cursor's screen position.
            Scene<Camera>("Main Camera");
            RunScene.Handles h = RunTest.Start(a_enemies: 0);
            PlayerMovement movement = h.Player.PlayerObject.GetComponent<PlayerMovement>();

            // The press places the joystick; dragging 100 px up moves the player up at full speed.
            Engine.SetMouse(new Vector3(500f, 300f, 0f), true);
            Engine.Step();
            Engine.SetMouse(new Vector3(500f, 400f, 0f), true);
            Engine.StepSeconds(0.5f);
            Assert.InRange(h.Player.PlayerPosition2D.y, 1.8f, 2.05f);
            Assert.Equal(Vector3.up, movement.LookDirection);
            // The third argument releases the press. After three frames the position must hold
            // steady.
            Engine.SetMouse(new Vector3(500f, 400f, 0f), false, true);
            Engine.Step(3);
            Vector2 stopped = h.Player.PlayerPosition2D;
            Engine.Step(3);
            Assert.Equal(stopped, h.Player.PlayerPosition2D);

            // With manual aim the aim stick turns the player, and a moved cursor turns it towards the cursor.
            h.Settings.SettingsData.manualAim = true;
            Engine.Hold("Aim", new Vector2(0f, -1f));
            Engine.Step();
            Assert.Equal(Vector3.down, movement.LookDirection);
            Engine.Hold("Aim", Vector2.zero);
            // The cursor goes 3 world units right of the stopped player, so the look direction
            // should become exactly right.
            Vector3 right = Camera.main.WorldToScreenPoint((Vector3)stopped + Vector3.right * 3f);
            Engine.SetMouse(right);
            Engine.Step();
            Assert.Equal(Vector3.right, movement.LookDirection);
            NoErrors();
        }

        [Fact]
        public void R5_EnemyWavesSpawnOverTheDayAndAreClearedAtNightEnd() {
            // +200% enemy spawns triples the wave's initial amount (6), minimum (3) and maximum (6).
            RunScene.Handles h = RunTest.Start(a_dayLength: 8f, a_enemies: 6, a_enemySpeed: 0f, a_beforeStart: s => s.Stats.AddModifier(2f, StatType.EnemySpawns));
            // The first frame queues the day's wave; at most three spawn a frame.
            Assert.Equal(3, RunTest.Alive().Length);
            Engine.Step(5);
            Enemy[] wave = RunTest.Alive();
            // From the first 3, three a frame over five more frames gives 3 + 15 = 18, the tripled
            // maximum.
            Assert.Equal(18, wave.Length);
            // Out of sight: on or beyond the edge of the spawn rectangle (8 by 5) around the player.
            Assert.All(wave, e => Assert.True(Mathf.Abs(e.transform.position.x) >= 7.99f || Mathf.Abs(e.transform.position.y) >= 4.99f));

            // Killing 12 of 18 leaves 6, below the tripled minimum of 9.
            foreach (Enemy enemy in wave.Take(12)) { RunTest.Kill(enemy); }
            Engine.Step(2);
            Assert.Equal(9, RunTest.Alive().Length); // topped up to the minimum at once
            Engine.StepSeconds(3.1f);
            Assert.Equal(11, RunTest.Alive().Length); // two more three seconds after the wave began
            Engine.StepSeconds(4f);
            Assert.Equal(18, RunTest.Alive().Length); // then two a second (a third of the wait), never past the maximum

            // The shop opens at night end with the field cleared, but the clearing adds no kills,
            // so only the 12 test kills are counted.
            Assert.True(Engine.StepUntil(() => h.Shop.IsOpen, 100));
            Assert.Empty(RunTest.Alive());
            Assert.Equal(12, h.Kills.NumKills);
            h.Shop.CloseShop();
            // 2.3 s into day 2 the new wave is back at its tripled size of 18.
            Engine.StepSeconds(2.3f);
            Assert.Equal(2, h.TimeKeeper.CurrentDay);
            Assert.Equal(18, RunTest.Alive().Length);

            // A first-day wave due after the day has ended never starts, and the next day's wave still comes.
            Relaunch();
            // With no spawn modifier this time, the day 2 wave has its base size of 6.
            h = RunTest.Start(a_dayLength: 8f, a_enemies: 6, a_enemySpeed: 0f, a_firstWaveStart: 100f);
            Assert.True(Engine.StepUntil(() => h.Shop.IsOpen, 300));
            Assert.Empty(RunTest.Alive());
            h.Shop.CloseShop();
            Engine.StepSeconds(2.3f);
            Assert.Equal(2, h.TimeKeeper.CurrentDay);
            Assert.Equal(6, RunTest.Alive().Length);
            NoErrors();
        }

        [Fact]
        public void R6_EnemiesChaseAndHurtThePlayerHealthRegeneratesAndShieldsAbsorb() {
            // Default speed 2 and damage 3 let the enemy walk to the player and hit, and 100000
            // health keeps it alive.
            RunScene.Handles h = RunTest.Start(a_enemies: 1, a_enemyHealth: 100000f);
            PlayerHealth health = h.PlayerHealth;
            Enemy enemy = RunTest.Alive()[0];

            Assert.True(Engine.StepUntil(() => health.CurrentHealth < 100f, 300));
            Assert.True(Vector2.Distance(enemy.Position2D, h.Player.PlayerPosition2D) < 1f);
            // One hit of damage 3 takes the player from 100 to 97.
            Assert.Equal(97f, health.CurrentHealth, 3);
            Assert.True(health.TookAnyDamage);

            // The shield sprite turns on as soon as a shield point is added, before any frame
            // runs.
            health.AddShieldHealth(1);
            SpriteRenderer shield = Engine.Get<SpriteRenderer>(health, "shieldSprite");
            Assert.True(shield.enabled);
            Engine.StepSeconds(0.8f); // the enemy's next hit breaks the shield, which hides after its flash
            Assert.True(health.CurrentHealth >= 97f);
            // Exactly one Break trigger is expected on the shield animator for the one absorbed
            // hit.
            Assert.Equal(1, Engine.TriggerCount(Engine.Get<Animator>(health, "shieldAnimator"), "Break"));
            Assert.False(shield.enabled);

            RunTest.Kill(enemy);
            // Two seconds at 2/7 health a second adds about 0.571, which is checked to two
            // decimals.
            float before = health.CurrentHealth;
            Engine.StepSeconds(2f);
            // Regen 2 gives 2 / (2 + 5) health each second.
            Assert.Equal(before + 2f * 2f / 7f, health.CurrentHealth, 2);
            NoErrors();
        }

        [Fact]
        public void R7_WeaponsAttackOnTheirOwnAndHitboxesDamageEnemies() {
            // Default health 10 and speed 0 keep the enemy at x = 2, where the start weapon
            // reaches it.
            RunScene.Handles h = RunTest.Start(a_enemies: 1, a_enemySpeed: 0f);
            Enemy enemy = RunTest.EnemyAt(new Vector2(2f, 0f));
            Health health = enemy.GetComponent<Health>();

            Assert.True(Engine.StepUntil(() => health.CurrentHealth < 10f, 30));
            // One hit takes 10 to 5, so the kill takes two hits, and that is why TotalDamage ends
            // at 10.
            Assert.Equal(5f, health.CurrentHealth);
            DamageNumber number = Assert.Single(UnityEngine.Object.FindObjectsOfType<DamageNumber>());
            Assert.Equal("5", number.GetComponent<TMP_Text>().text);
            Engine.StepSeconds(0.2f);
            // The player is at the origin and the enemy at positive x, so knockback increases x
            // beyond 2.
            Assert.True(enemy.transform.position.x > 2.15f); // knocked back, away from the player

            Assert.True(Engine.StepUntil(() => h.Kills.NumKills == 1, 60));
            Assert.Equal(10f, h.Weapons.ActiveWeapons[0].TotalDamage);
            NoErrors();
        }

        [Fact]
        public void R8_KilledEnemiesDropLootAndEveryKillInAFrameCounts() {
            RunScene.Handles h = RunTest.Start(a_enemies: 6, a_enemySpeed: 0f);
            // An extra frame lets more of the six spawn before three are taken.
            Engine.Step();
            Enemy[] killed = RunTest.Alive().Take(3).ToArray();

            // All three die with no frame stepped in between. Each one is still counted and drops
            // loot, while the death feedback plays once.
            foreach (Enemy enemy in killed) { RunTest.Kill(enemy); }

            Assert.Equal(3, h.Kills.NumKills);
            Assert.Equal("3", h.KillsText.text);
            Assert.True(h.EnemySpawner.AnyFirstWaveDeaths);
            Assert.Equal(1, Engine.Get<MMF_Player>(h.EnemySpawner, "onEnemyDie").PlayCount);
            // Each of the three drops is worth 10 currency.
            Assert.Equal(3, RunCurrencyDrop.ActiveDrops.Count);
            Assert.All(RunCurrencyDrop.ActiveDrops, d => Assert.Equal(10, d.CurrencyValue));
            Assert.All(killed, e => Assert.False(e.gameObject.activeSelf));
            NoErrors();
        }

        [Fact]
        public void R9_ThePlayerDiesThenContinuesOrQuitsToTheHouse() {
            // Damage 500 against the player's 100 health kills with one hit.
            RunScene.Handles h = RunTest.Start(a_enemies: 1, a_enemySpeed: 0f, a_enemyHealth: 100000f, a_enemyDamage: 500f);
            // At 0.5 units the enemy is close enough to hit, even with speed 0.
            RunTest.EnemyAt(new Vector2(0.5f, 0f));

            Assert.True(Engine.StepUntil(() => h.DeathScreen.IsVisible, 30));
            Assert.False(h.PlayerHealth.IsAlive);
            Assert.True(h.GameState.IsPaused);

            // Continue revives at full health and unpauses at once, with no frame stepped.
            h.DeathScreen.Continue();
            Assert.False(h.DeathScreen.IsVisible);
            Assert.True(h.PlayerHealth.IsAlive);
            Assert.Equal(100f, h.PlayerHealth.CurrentHealth);
            Assert.False(h.GameState.IsPaused);

            // The enemy stays in place, so the revived player is killed again.
            Assert.True(Engine.StepUntil(() => h.DeathScreen.IsVisible, 60));
            h.DeathScreen.QuitGame();
            Engine.StepSeconds(1.1f);
            Assert.Equal(Constants.HOUSE_MENU_SCENE_NAME, SceneManager.GetActiveScene().name);
            // After quitting to the house scene, no enemies remain.
            Assert.Empty(RunTest.Alive());
            NoErrors();
        }
    }
}

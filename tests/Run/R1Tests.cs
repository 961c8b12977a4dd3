/*
 * Checks that a run starts at the configured game speed and that stacked pauses resume correctly.
 * A game speed of 1.5 and an onRunBegin listener are set in the callback, which runs before the
 * first frame. Pauses are then stacked twice, and the test confirms that one PlayGame leaves the
 * game paused, a second one restores the 1.5 time scale, and PlayAndForceRemoveAllPauseLayers
 * clears both layers at once.
 */
using Elvinor.FrogeSurvivors.Host;
using UnityEngine;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    public class R1Tests : GameTest {
        [Fact]
        public void R1_StartARunPauseAndResumeAtTheGameSpeed() {
            bool began = false;
            // Speed 0 keeps the single enemy where EnemyAt places it, and 100000 health keeps it
            // alive, so both healths can be compared before and after pausing.
            RunScene.Handles h = RunTest.Start(a_enemies: 1, a_enemySpeed: 0f, a_enemyHealth: 100000f, a_beforeStart: s => {
                s.Settings.SettingsData.gameSpeed = 1.5f;
                s.GameState.onRunBegin += () => began = true;
            });
            GameStateManager state = h.GameState;
            Assert.True(began);
            Assert.Equal(1.5f, Time.timeScale);
            Assert.True(h.Player.PlayerObject.GetComponent<PlayerMovement>().TrackStationaryTime);

            // A menu over another: the first resume leaves the game paused, and neither side hits.
            Health enemy = RunTest.EnemyAt(new Vector2(0.8f, 0f)).GetComponent<Health>();
            state.PauseGame();
            state.PauseGame();
            state.PlayGame();
            // A whole second is stepped with one pause layer still left, so any hit would show in
            // the healths checked below.
            Engine.StepSeconds(1f);
            Assert.True(state.IsPaused);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal((100f, enemy.MaxHealth), (h.PlayerHealth.CurrentHealth, enemy.CurrentHealth));
            state.PlayGame();
            Assert.False(state.IsPaused);
            Assert.Equal(1.5f, Time.timeScale);
            Engine.StepSeconds(1f);
            Assert.True(h.PlayerHealth.CurrentHealth < 100f && enemy.CurrentHealth < enemy.MaxHealth);

            state.PauseGame();
            state.PauseGame();
            // Two stacked pauses are cleared by this one call, where the steps above needed two
            // PlayGame calls.
            state.PlayAndForceRemoveAllPauseLayers();
            Assert.False(state.IsPaused);
            Assert.Equal(1.5f, Time.timeScale);
            NoErrors();
        }
    }
}

using TMPro;
using UnityEngine;
using Xunit;

namespace Elvinor.FrogeSurvivors.Tests {
    public class R1Tests : GameTest {
        private GameStateManager StartRun(float a_gameSpeed, UnityEngine.Events.UnityAction a_onRunBegin = null) {
            Scene<GlobalSettingsData>().SettingsData = new SettingsData { gameSpeed = a_gameSpeed };
            Scene<GameStateManager>().onRunBegin += a_onRunBegin;
            TimeKeeper keeper = Scene<TimeKeeper>();
            Engine.Set(keeper, "timerDisplay", Scene<TextMeshProUGUI>("Timer"));
            Engine.Set(keeper, "dayDisplay", Scene<TextMeshProUGUI>("Day"));
            Engine.Set(keeper, "clockArmPivot", new GameObject("Clock").transform);
            PlayerMovement movement = Scene<PlayerMovement>("Player");
            movement.gameObject.SetActive(false);
            Engine.Load();
            Engine.Step();
            return Singleton<GameStateManager>.Instance;
        }

        [Fact]
        public void R1_StartARunPauseAndResumeAtTheGameSpeed() {
            bool began = false;
            GameStateManager state = StartRun(1.5f, () => began = true);

            Assert.True(began);
            Assert.Equal(1.5f, Time.timeScale);
            Assert.True(Object.FindObjectOfType<PlayerMovement>(true).TrackStationaryTime);
            state.PauseGame();
            Assert.True(state.IsPaused);
            Assert.Equal(0f, Time.timeScale);
            state.PlayGame();
            Assert.False(state.IsPaused);
            Assert.Equal(1.5f, Time.timeScale);
            NoErrors();
        }

        [Fact]
        public void NestedPausesNeedAsManyResumesAndForceRemoveClearsThem() {
            GameStateManager state = StartRun(2f);
            state.PauseGame();
            state.PauseGame();
            state.PauseGame();
            state.PlayGame();
            state.PlayGame();
            Assert.True(state.IsPaused);
            state.PlayGame();
            Assert.Equal(2f, Time.timeScale);

            state.PauseGame();
            state.PauseGame();
            state.PlayAndForceRemoveAllPauseLayers();
            Assert.False(state.IsPaused);
            Assert.Equal(2f, Time.timeScale);
        }

        [Fact]
        public void TimeDoesNotPassWhilePaused() {
            GameStateManager state = StartRun(1f);
            state.PauseGame();
            float before = Singleton<TimeKeeper>.Instance.TotalTimeElapsed;
            Engine.Step(30);
            Assert.Equal(before, Singleton<TimeKeeper>.Instance.TotalTimeElapsed);
            state.PlayGame();
            Engine.Step(30);
            Assert.True(Singleton<TimeKeeper>.Instance.TotalTimeElapsed > before);
        }
    }
}

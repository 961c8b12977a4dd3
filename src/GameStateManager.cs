/*
 * Tracks whether the game is playing, paused or in a menu, and owns Time.timeScale. PauseGame
 * freezes time and saves the gameplay scale, and nested pauses are counted as layers. PlayGame
 * restores the saved scale only once every layer is released. Scene loads update the current and
 * previous scene names, and OnNewRunStarted resets run state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Elvinor.FrogeSurvivors {
    public class GameStateManager : Singleton<GameStateManager> {
        public UnityAction onRunBegin = null;

        private GameState m_currentState = GameState.Playing;
        private GameState m_lastState = GameState.Playing;
        private float m_originalTimeScale = 1f;
        /// <summary>
        /// Counts pauses requested while already paused; PlayGame consumes one per call before
        /// actually resuming. Pause, Pause, Play leaves the game paused with zero layers, and the
        /// next Play resumes.
        /// </summary>
        private int m_pauseLayers = 0;
        string m_currentSceneName;
        string m_previousSceneName;

        GameState CurrentState {
            set {
                // Only real changes update m_lastState, so assigning the same state twice keeps
                // the earlier one.
                if (value == m_currentState) {
                    return;
                }

                m_lastState = m_currentState;
                m_currentState = value;
            }
        }


        public bool IsPaused {
            get {
                // Also reports paused when something else has set timeScale to zero.
                return m_currentState == GameState.Paused || Time.timeScale == 0f;
            }
        }

        public bool IsPlaying {
            get {
                return m_currentState == GameState.Playing;
            }
        }

        public bool IsInNonGameplayScene {
            get {
                return SceneManager.GetActiveScene().name == Constants.HOUSE_MENU_SCENE_NAME ||
                        SceneManager.GetActiveScene().name == Constants.GARDEN_SCENE_NAME;
            }
        }

        public string PreviousSceneName {
            get { return m_previousSceneName; }
        }

        public float GameplayTimeScale {
            get {
                return m_originalTimeScale;
            }

            set {
                m_originalTimeScale = value;

                // While not playing the value is only stored, and PlayGame or SwapToMenu applies
                // it later.
                if (IsPlaying) {
                    Time.timeScale = value;
                }
            }
        }


        protected override void Awake() {
            base.Awake();

            m_lastState = m_currentState;
            SceneManager.sceneLoaded += UpdateSceneInfo;
        }

        public void UpdateSceneInfo(Scene a_scene, LoadSceneMode a_mode) {
            m_previousSceneName = m_currentSceneName;
            m_currentSceneName = a_scene.name;
        }

        public void OnNewRunStarted() {
            //set timeScale
            GameplayTimeScale = Singleton<GlobalSettingsData>.Instance.SettingsData.gameSpeed;

            //call callback
            onRunBegin?.Invoke();

            //more things
            m_pauseLayers = 0;

            // Searches inactive objects too; a PlayerMovement must exist in the scene or the next
            // line throws.
            PlayerMovement movement = FindObjectOfType<PlayerMovement>(true);
            movement.TrackStationaryTime = true;
            DuckBehaviour.OnNewRunStart();
        }

        public void SwapToMenu() {
            CurrentState = GameState.Menu;
            Time.timeScale = m_originalTimeScale;
        }

        public void PauseGame() {
            if (m_currentState == GameState.Paused) {
                m_pauseLayers++;
                return;
            }

            // Only the first pause saves the scale; nested pauses return above so the saved value
            // isn't overwritten with zero.
            m_originalTimeScale = Time.timeScale;
            CurrentState = GameState.Paused;
            Time.timeScale = 0f;
        }

        public void PlayGame() {
            if (m_pauseLayers > 0) {
                m_pauseLayers--;
                return;
            }

            if (m_currentState == GameState.Playing) {
                return;
            }

            CurrentState = GameState.Playing;
            Time.timeScale = m_originalTimeScale;
        }

        public void PlayAndForceRemoveAllPauseLayers() {
            m_pauseLayers = 0;
            PlayGame();
        }
    } 
}

/*
 * Controls the pause screen; the game counts as paused exactly when canvasRoot is active. Escape
 * pauses the game or, when it is already paused, acts as Back. Back handles layers in order: an
 * open quit confirmation first, then the main panel, which resumes (waiting for the settings panel
 * to close if it is also active), and otherwise settings, which raises onExitSettings. Pause and
 * Resume both record LastTimePaused, which other menus read through LastTimeSincePause to ignore a
 * back press that just closed this menu.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class PauseMenu : MonoBehaviour
    {
        public UnityEvent onExitSettings = new UnityEvent();
        public UnityAction onOpened;
        public UnityAction onClosed;

        [SerializeField] private GameObject canvasRoot;
        [SerializeField] private GameObject mainRoot;
        [SerializeField] private GameObject settingsRoot;
        [SerializeField] private GameObject quitConfirmationRoot;


        private WinScreen m_winScreen;
        private DeathScreen m_deathScreen;


        public bool IsPaused => canvasRoot.activeSelf;
        
        /// <summary>
        /// Recorded in unscaled time, so the elapsed time keeps counting while the game is paused.
        /// </summary>
        public float LastTimePaused {get; private set;}
        public float LastTimeSincePause => Time.unscaledTime - LastTimePaused;
        public SettingsMenu PauseSettings => settingsRoot.GetComponent<SettingsMenu>();

        private void Awake()
        {
            // The canvas starts hidden, so IsPaused is false until Pause runs.
            PauseSettings.Init();
            if (quitConfirmationRoot)
            {
                quitConfirmationRoot.SetActive(false);
            }
            canvasRoot.SetActive(false);
        }

        public void HandleEscapeInput()
        {
            if (IsPaused)
            {
                HandleBackInput();
            }
            else
            {
                Pause();
            }
        }

        public void HandleBackInput()
        {
            if (!IsPaused)
            {
                return;
            }
            
            //Check quit confirmation
            if (quitConfirmationRoot && quitConfirmationRoot.activeSelf)
            {
                HideQuitConfirmation();
                return;
            }
            
            //Check main menu
            if (mainRoot.activeSelf)
            {
                if (settingsRoot.activeSelf)
                {
                    // With both panels active, the coroutine waits for the settings panel to
                    // deactivate before resuming.
                    StartCoroutine(ResumeAfterFadeRoutine());
                }
                else
                {
                    Resume();
                }
                return;
            }
            
            //Check settings
            if (settingsRoot.activeSelf)
            {
                // Only the settings panel is open here, so the listeners handle returning from it.
                onExitSettings?.Invoke();
            }
        }


        public void ShowQuitConfirmation()
        {
            if (!quitConfirmationRoot)
            {
                return;
            }
            
            quitConfirmationRoot.SetActive(true);
        }
        public void HideQuitConfirmation()
        {
            if (!quitConfirmationRoot)
            {
                return;
            }
            
            quitConfirmationRoot.SetActive(false);
        }
        
        

        public void QuitGame()
        {
            // In a non-gameplay scene, quitting clears the object pools and transitions to the
            // main menu scene.
            if (GameStateManager.Instance.IsInNonGameplayScene)
            {
                Singleton<ObjectPool>.Instance.DestroyAllPools();
                
                FindObjectOfType<SceneTransitionPlayer>().StartTransition(Constants.MAIN_MENU_SCENE_NAME);
                return;
            }
            
            // During a run, the confirmation is hidden and the game resumed before DeathScreen
            // ends the run.
            HideQuitConfirmation();
            Resume();
            FindObjectOfType<DeathScreen>(true).QuitRun();
        }
        
        
        private void Pause()
        {
            //Prevent pausing during post game screen transitions
            if (!m_winScreen || !m_deathScreen)
            {
                // The lookups run again while either screen is missing. If either is absent from
                // the scene, the visibility check below is skipped and pausing is allowed.
                m_winScreen = FindObjectOfType<WinScreen>();
                m_deathScreen = FindObjectOfType<DeathScreen>();
            }

            if (m_winScreen && m_deathScreen)
            {
                if (m_winScreen.IsVisible || m_deathScreen.IsVisible)
                {
                    return;
                }
            }
            
            onOpened?.Invoke();
            // Recorded before the canvas opens, so LastTimeSincePause restarts from zero on each
            // pause.
            LastTimePaused = Time.unscaledTime;
            GameStateManager.Instance.PauseGame();
            canvasRoot.SetActive(true);
        }

        private void Resume()
        {
            onClosed?.Invoke();
            // Resuming also resets the timer. For example, after resuming at 10.00 s, a menu's
            // back press at 10.05 s sees 0.05 s, which is not above 0.1, and is ignored.
            LastTimePaused = Time.unscaledTime;
            canvasRoot.SetActive(false);
            GameStateManager.Instance.PlayGame();
        }

        private IEnumerator ResumeAfterFadeRoutine()
        {
            // WaitUntil checks the condition once per frame until the settings panel is inactive.
            yield return new WaitUntil(() => !settingsRoot.activeSelf);
            
            Resume();
        }
    }
}

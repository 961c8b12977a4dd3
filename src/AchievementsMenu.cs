/*
 * Shows a list of achievement buttons built from AchievementTracker each time the menu is opened,
 * and sends hover on any button to the info display. Opening and closing run through FadeChildUI,
 * and closing raises onMenuClose. The Back input action is live only while this component is
 * enabled. That input closes the menu only when it is open and the pause menu allows it, so
 * OpenMenu must come before any close by input.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Elvinor.FrogeSurvivors
{
    public class AchievementsMenu : MonoBehaviour
    {
        [SerializeField] private AchievementInfoDisplay displayInfo;
        [SerializeField] private AchievementDisplayButton buttonPrefab;
        [SerializeField] private Transform buttonParent;

        public UnityEvent onMenuClose = new UnityEvent();

        private FadeChildUI m_fadeUI;
        private PauseMenu m_pauseMenu;
        private PlayerControls m_controls;
        private InputAction m_back;
        private AchievementTracker m_cheevoTracker;
        private bool m_didInit;

        public bool IsOpened { get; private set; }

        /// <summary>
        /// Guarded by m_didInit so OpenMenu can call it by hand before Unity has, as when the menu
        /// is opened while its object has not yet been active; the second call then does nothing.
        /// </summary>
        void Awake()
        {
            if (m_didInit)
            {
                return;
            }
            m_didInit = true;
            m_cheevoTracker = Singleton<AchievementTracker>.Instance;
            m_pauseMenu = FindObjectOfType<PauseMenu>();
            m_fadeUI = GetComponent<FadeChildUI>();
            m_controls = new PlayerControls();
        }

        void OnEnable()
        {
            // Awake has already created m_controls when Unity calls OnEnable, so the action can be
            // fetched here.
            m_back = m_controls.Player.Back;
            m_back.Enable();
            m_back.performed += OnBackInput;
        }

        void OnDisable()
        {
            // Unsubscribing mirrors OnEnable, so re-enabling does not attach a second handler.
            m_back.performed -= OnBackInput;
            m_back.Disable();
        }

        public void OpenMenu()
        {
            Awake();
            if (!m_fadeUI)
            {
                m_fadeUI = GetComponent<FadeChildUI>();
            }
            IsOpened = true;
            SpawnButtons();
            m_fadeUI.FadeIn();
        }

        public void CloseMenu()
        {
            IsOpened = false;
            m_fadeUI.FadeOut();
            onMenuClose?.Invoke();
        }

        public void ExecuteBackInput()
        {
            // Ignores back input while closed, while the pause menu is open or within 0.1 seconds
            // of it closing, so a single press does not close both menus.
            if (IsOpened && !m_pauseMenu.IsPaused && m_pauseMenu.LastTimeSincePause > 0.1f)
            {
                CloseMenu();
            }
        }

        public void ExecuteEscapeInput()
        {
            ExecuteBackInput();
        }

        private void OnBackInput(InputAction.CallbackContext a_context)
        {
            ExecuteBackInput();
        }

        private void SpawnButtons()
        {
            // Old buttons are removed back to front. Destroy takes effect at the end of the frame,
            // so rebuilding on every open leaves one button per shown achievement.
            for (int c = buttonParent.childCount - 1; c >= 0; --c)
            {
                Destroy(buttonParent.GetChild(c).gameObject);
            }
            // Hidden entries are skipped before this flag is checked, so SelectOnEnable goes on
            // the first button actually created, not on achievement index 0.
            bool doSelect = true;
            for (int i = 0; i < m_cheevoTracker.AchievementInstances.Count; ++i)
            {
                AchievementInstance ac = m_cheevoTracker.AchievementInstances[i];
                if (ac.isHiddenFromMenu)
                {
                    continue;
                }
                AchievementDisplayButton button = Instantiate(buttonPrefab, buttonParent);
                button.GetComponent<AchievementDisplayButton>().LinkAchievement(ac);
                button.onHover += displayInfo.UpdateDisplayedAchievement;

                if (doSelect)
                {
                    button.gameObject.AddComponent<SelectOnEnable>();
                    doSelect = false;
                }
            }
        }
    }
}

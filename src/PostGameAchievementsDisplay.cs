/*
 * Shows a post-run panel of achievement buttons. TryShow opens it only when the
 * RunAchievementHolder found in the scene, inactive objects included, lists at least one run
 * achievement. Opening rebuilds the buttons and makes the parent canvas group non-interactable;
 * closing restores it and raises onMenuClose. The Back action, subscribed only while enabled, and
 * the public back and escape methods close the panel only if it is open.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Elvinor.FrogeSurvivors
{
    public class PostGameAchievementsDisplay : MonoBehaviour
    {
        [SerializeField]
        AchievementDisplayButton buttonPrefab;
        [SerializeField]
        Transform buttonParent;
        [SerializeField]
        GameObject displayRoot;
        [SerializeField]
        CanvasGroup parentCanvasGroup;
        public UnityEvent onMenuClose = new UnityEvent();

        PlayerControls m_controls;
        InputAction m_back;

        public bool IsOpened { get; private set; }
        private bool m_didInit;

        private void Awake()
        {
            // Awake creates m_controls, which OnEnable reads, so the guard keeps it from being
            // replaced once set.
            if(m_didInit) {
                return;
            }

            m_didInit = true;
            m_controls = new PlayerControls();

            displayRoot.SetActive(false);
        }

        private void OnEnable()
        {
            m_back = m_controls.Player.Back;
            m_back.Enable();
            // Subscribing here and unsubscribing in OnDisable ties the handler to the component
            // being active.
            m_back.performed += OnBackInput;
        }

        private void OnDisable()
        {
            m_back.performed -= OnBackInput;
            m_back.Disable();
        }

        public void OpenMenu()
        {
            IsOpened = true;
            SpawnButtons();

            displayRoot.SetActive(true);

            // The parent menu stays blocked while this panel is open, until CloseMenu turns it
            // back on.
            parentCanvasGroup.interactable = false;
        }

        public void CloseMenu()
        {
            IsOpened = false;
            displayRoot.SetActive(false);
            onMenuClose?.Invoke();
            parentCanvasGroup.interactable = true;
        }

        public void TryShow()
        {
            // The count includes achievements marked hidden from the menu, which get no button.
            if (FindObjectOfType<RunAchievementHolder>(true).RunAchievements.Count > 0) {
                OpenMenu();
            }
            else {
                displayRoot.SetActive(false);
            }
        }

        public void ExecuteBackInput()
        {
            if(IsOpened) {
                CloseMenu();
            }
        }

        public void ExecuteEscapeInput()
        {
            ExecuteBackInput();
        }

        void OnBackInput(InputAction.CallbackContext a_context)
        {
            ExecuteBackInput();
        }

        void SpawnButtons()
        {
            RunAchievementHolder runAchievementHolder = FindObjectOfType<RunAchievementHolder>(true);
            //Clean up old buttons
            for (int i = buttonParent.childCount - 1; i >= 0; i--) {
                Destroy(buttonParent.GetChild(i).gameObject);
            }

            bool selectFirst = true;
            for (int i = 0; i < runAchievementHolder.RunAchievements.Count; i++) {
                AchievementInstance achievement = runAchievementHolder.RunAchievements[i];

                if (!achievement.isHiddenFromMenu) {
                    AchievementDisplayButton newButton = Instantiate(buttonPrefab, buttonParent);
                    newButton.GetComponent<AchievementDisplayButton>().LinkAchievement(achievement);
                    // Only the first visible button gets SelectOnEnable. If the first achievement
                    // is hidden, the second one's button is chosen.
                    if (selectFirst) {
                        newButton.gameObject.AddComponent<SelectOnEnable>();
                        selectFirst = false;
                    }
                }
            }
        }
    }
}

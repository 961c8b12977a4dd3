using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Compendium panel with the same open, close and back rules as the character select panel.
    /// </summary>
    public class CompendiumMenu : MonoBehaviour
    {
        #region Events

        public UnityEvent                    onMenuClose = new UnityEvent();
        public UnityEvent<CompendiumEntryProps> onEntryHovered = new UnityEvent<CompendiumEntryProps>();

        #endregion

        #region Members

        public  bool               IsOpened { get; private set; }
        private FadeChildUI        m_fadeUI;
        private PauseMenu          m_pauseMenu;
        private PlayerControls     m_controls;
        private InputAction        m_back;

        #endregion

        #region Methods

        /// <summary>Initializes references.</summary>
        private void Awake()
        {
            m_pauseMenu = FindObjectOfType<PauseMenu>();
            m_fadeUI = GetComponent<FadeChildUI>();
            m_controls = new PlayerControls();
        }

        /// <summary>Enables hotkeys when the menu is open.</summary>
        private void OnEnable()
        {
            m_back = m_controls.Player.Back;
            m_back.Enable();
            m_back.performed += OnBackInput;
        }

        /// <summary>Disables hotkeys when the menu isn't open.</summary>
        private void OnDisable()
        {
            m_back.Disable();
            m_back.performed -= OnBackInput;
        }

        /// <summary>Called when an entry is hovered over.</summary>
        public void OnEntryHovered(CompendiumEntryProps a_props)
        {
            onEntryHovered?.Invoke(a_props);
        }

        /// <summary>Sets the menu to open.</summary>
        public void OpenMenu()
        {
            if (!m_fadeUI)
            {
                m_fadeUI = GetComponent<FadeChildUI>();
            }

            IsOpened = true;
            m_fadeUI.FadeIn();
        }

        /// <summary>Sets the menu to closed.</summary>
        public void CloseMenu()
        {
            IsOpened = false;
            m_fadeUI.FadeOut();

            onMenuClose?.Invoke();
        }

        /// <summary>Closes the menu if it's open.</summary>
        public void ExecuteBackInput()
        {
            // Back is ignored while closed, while paused and for 0.1 seconds after a pause, so one
            // press does not close two menus.
            if (IsOpened && !m_pauseMenu.IsPaused && m_pauseMenu.LastTimeSincePause > 0.1f)
            {
                CloseMenu();
            }
        }

        /// <summary>Handles escape input when the menu is open.</summary>
        public void ExecuteEscapeInput()
        {
            ExecuteBackInput();
        }

        /// <summary>Sends a back input event if this menu is opened.</summary>
        private void OnBackInput(InputAction.CallbackContext a_context)
        {
            ExecuteBackInput();
        }

        #endregion
    }
}

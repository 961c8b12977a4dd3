using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Character select panel: relays option events, records the chosen character and closes on
    /// back input.
    /// </summary>
    public class CharacterSelectRoot : MonoBehaviour
    {
        #region Events

        public UnityEvent onMenuClose = new UnityEvent();
        public UnityEvent<CharacterProps> onCharacterSelected = new UnityEvent<CharacterProps>();
        public UnityEvent<CharacterProps> onCharacterHovered = new UnityEvent<CharacterProps>();

        #endregion

        #region Members

        public bool IsOpened { get; private set; }
        private FadeChildUI m_fadeUI;
        private PauseMenu m_pauseMenu;
        private PlayerControls m_controls;
        private CharacterSelectOption[] m_characterOptions = new CharacterSelectOption[0];
        private InputAction m_back;

        #endregion

        #region Methods

        /// <summary>Initializes references.</summary>
        private void Awake()
        {
            m_pauseMenu = FindObjectOfType<PauseMenu>();
            m_fadeUI = GetComponent<FadeChildUI>();
            m_controls = new PlayerControls();
            // Includes inactive options so buttons hidden at load still report selection and
            // hover.
            m_characterOptions = GetComponentsInChildren<CharacterSelectOption>(true);

            foreach (CharacterSelectOption characterOption in m_characterOptions)
            {
                characterOption.onSelected += OnCharacterSelected;
                characterOption.onHover += OnCharacterHovered;
            }
        }

        /// <summary>Enables hotkeys when the menu is open.</summary>
        private void OnEnable()
        {
            // Each instance owns its PlayerControls, so this back action is enabled only while the
            // panel is active.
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
            // Ignores back while closed, while paused and for 0.1 seconds after the last pause, so
            // the press that closed the pause menu does not also close this panel.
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

        /// <summary>Called when a new character is selected.</summary>
        private void OnCharacterSelected(CharacterProps a_props)
        {
            // The choice is stored globally before listeners run, so they can read it from the
            // holder.
            CharacterSelectionHolder.Instance.SelectedCharacterProps = a_props;
            onCharacterSelected?.Invoke(a_props);
        }

        /// <summary>Called when a new character is hovered.</summary>
        private void OnCharacterHovered(CharacterProps a_props)
        {
            onCharacterHovered?.Invoke(a_props);
        }

        /// <summary>Sends a back input event if this menu is opened.</summary>
        private void OnBackInput(InputAction.CallbackContext a_context)
        {
            ExecuteBackInput();
        }

        #endregion
    }
}

/*
 * Toggles a player info view from an input action, either by showing canvasRoot or by driving the
 * pause menu, and reports each change through the onOpen and onClose events. The focused UI object
 * is saved on open and restored on close, so navigation resumes where it left off.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

using TMPro;


namespace Elvinor.FrogeSurvivors
{
    public class ShopPlayerInfoDisplay : MonoBehaviour
    {
        [SerializeField] GameObject canvasRoot = null;

        [SerializeField] bool usePauseMenu = false;

        public bool IsOpen => usePauseMenu ? m_pauseMenu.IsPaused : canvasRoot.activeSelf;

        PlayerControls m_controls;
        InputAction    m_displayInfoInput = null;
        GameObject     m_lastSelected     = null;
        PauseMenu      m_pauseMenu        = null;

        public UnityEvent onOpen  = new UnityEvent();
        public UnityEvent onClose = new UnityEvent();

        void Awake()
        {
            m_controls = new PlayerControls();

            m_pauseMenu = FindObjectOfType< PauseMenu >( true );

            // Starts hidden, so IsOpen begins false outside pause-menu mode.
            canvasRoot.SetActive( false );
        }

        void OnEnable()
        {
            // The action comes from the controls created in Awake, which Unity runs before the
            // first OnEnable; OnDisable uses this same reference to unsubscribe.
            m_displayInfoInput = m_controls.Player.OpenInfoDisplay;
            m_displayInfoInput.Enable();
            m_displayInfoInput.performed += OnInputToggle;
        }

        void OnDisable()
        {
            m_displayInfoInput.performed -= OnInputToggle;
            m_displayInfoInput.Disable();
        }

        void OnInputToggle(InputAction.CallbackContext a_context)
        {
            if (!gameObject.activeInHierarchy)
                return;

            if (IsOpen)
                CloseDisplay();
            else
                OpenDisplay();
        }

        public void OpenDisplay()
        {
            // Stored before the onOpen listeners run, so any focus change they make is undone by
            // CloseDisplay.
            m_lastSelected = EventSystem.current.currentSelectedGameObject;
            onOpen?.Invoke();

            // In pause-menu mode the pause menu toggles itself on escape handling, so canvasRoot
            // is never changed and IsOpen follows the pause menu.
            if (usePauseMenu)
            {
                m_pauseMenu.HandleEscapeInput();
            }
            else
            {
                canvasRoot.SetActive(true);
            }
        }

        public void CloseDisplay()
        {
            onClose?.Invoke();
            // Focus is restored before the view closes; if no object was saved, focus stays where
            // it is.
            if (m_lastSelected)
                EventSystem.current.SetSelectedGameObject(m_lastSelected);

            if (usePauseMenu)
            {
                m_pauseMenu.HandleEscapeInput();
            }
            else
            {
                canvasRoot.SetActive(false);
            }
        }
    }
}

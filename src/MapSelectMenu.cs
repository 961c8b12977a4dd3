/*
 * Runs the map selection screen. Opening fades it in, and closing fades it out and raises
 * onMenuClose. The Back action closes it only when it is open, the pause menu is not paused and
 * more than 0.1 s has passed since the pause menu last paused or resumed. MapSelectOption entries
 * report hovers, which are forwarded through onMapHovered, and picks, which store the map in
 * MapSelectionHolder, raise onMapSelected and start a scene transition to that map's scene.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Elvinor.FrogeSurvivors
{
    public class MapSelectMenu : MonoBehaviour
    {
        public UnityEvent onMenuClose = new UnityEvent();
        public UnityEvent<EnemyWavesProps> onMapSelected = new UnityEvent<EnemyWavesProps>();
        public UnityEvent<EnemyWavesProps> onMapHovered = new UnityEvent<EnemyWavesProps>();
        
        private FadeChildUI m_fadeUI;
        private PauseMenu m_pauseMenu;

        public bool IsOpened {get; private set;}
        
        private PlayerControls m_controls;
        private InputAction m_back;



        private void Awake()
        {
            m_pauseMenu = FindObjectOfType<PauseMenu>();
            m_fadeUI = GetComponent<FadeChildUI>();
            // The controls are created in Awake because Unity runs Awake before OnEnable on the
            // same object, and OnEnable binds the Back action from them.
            m_controls = new PlayerControls();
        }
        
        private void OnEnable()
        {
            
            m_back = m_controls.Player.Back;
            
            m_back.Enable();

            m_back.performed += OnBackInput;
        }

        private void OnDisable()
        {
            m_back.performed -= OnBackInput;
            m_back.Disable();
        }

        public void OnMapSelected(EnemyWavesProps a_props)
        {
            // The chosen map is stored in the MapSelectionHolder singleton before the transition
            // starts.
            Singleton<MapSelectionHolder>.Instance.MapWaves = a_props;
            onMapSelected?.Invoke(a_props);
            FindObjectOfType<SceneTransitionPlayer>().StartTransition(a_props.SceneToLoad);
        }

        public void OnMapHovered(EnemyWavesProps a_props)
        {
            onMapHovered?.Invoke(a_props);
        }
        
        public void OpenMenu()
        {
            if (!m_fadeUI)
            {
                // Fetched here too, in case OpenMenu is called before Awake has run.
                m_fadeUI = GetComponent<FadeChildUI>();
            }

            IsOpened = true;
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
    }
}

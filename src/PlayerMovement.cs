/*
 * Turns player input into Rigidbody2D velocity, sprite facing and a look direction used for
 * aiming. Each Update either halts the player when dead, blocked or paused, or takes input from an
 * on-screen mouse joystick when that setting is on, falling back to the Move and Aim actions. Look
 * direction follows movement unless manual aim is on, when CheckManualAim takes it from the Aim
 * action or the mouse. Move speed is cached from the MoveSpeed stat and refreshed by a stat
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerMovement : MonoBehaviour
    {
        /// <summary>
        /// The flag is static, so it is shared by every instance, and each Awake resets it to
        /// false.
        /// </summary>
        public static bool IsDead => s_isDead;
        public Vector3 LookDirection => m_lookDirection;
        public float LookAngle => m_lookAngle;
        public Vector3 HorizontalDirection => m_horizontalDirection;
        public float HorizontalAngle => m_horizontalAngle;
        public bool CanMove { get; set; } = true;
        public bool TrackStationaryTime { get; set; } = false;

        [SerializeField]
        private SpriteRenderer spriteRenderer;

        [Header("Mouse Movement UI Joystick")]
        [SerializeField]
        private GameObject joystickRoot;
        [SerializeField]
        private Image joystickMoveable;

        private float m_moveSpeed;
        private GlobalSettingsData m_globalSettings;
        private Camera m_mainCamera;
        private PlayerControls m_controls;
        private InputAction m_move;
        private InputAction m_aim;
        private Rigidbody2D m_rigidBody;
        private Animator m_animator;
        private static bool s_isDead;
        private Vector3 m_lookDirection;
        private Vector3 m_horizontalDirection;
        private Vector2 m_lastMousePosition;
        private float m_lookAngle;
        private float m_horizontalAngle;
        private float m_timeStationary = 0;
        private bool m_isClickHeld = false;


        private void Awake()
        {
            Singleton<GameStateManager>.Instance.PlayGame();
            m_rigidBody = GetComponent<Rigidbody2D>();
            m_animator = spriteRenderer.GetComponent<Animator>();
            m_mainCamera = Camera.main;
            // Created here because OnEnable, which runs right after Awake, reads these actions.
            m_controls = new PlayerControls();
            s_isDead = false;
            joystickRoot.SetActive(false);
        }

        private void Start()
        {
            m_globalSettings = Singleton<GlobalSettingsData>.Instance;
            PlayerStats playerStats = Singleton<PlayerStats>.Instance;

            OnMoveSpeedChanged();
            playerStats.AddStatChangeCallback(OnMoveSpeedChanged, StatType.MoveSpeed);
        }

        private void Update()
        {

            if(s_isDead || !CanMove || Singleton<GameStateManager>.Instance.IsPaused)
            {
                // While halted, velocity is zeroed each frame and any joystick drag is cancelled;
                // a still-held button reopens the joystick at the cursor on the next active frame.
                m_animator.SetBool("isMoving", false);
                m_rigidBody.velocity = Vector2.zero;
                HideJoystick();
                return;
            }
            Vector2 inputVector = Vector2.zero;
            bool isUsingMouse = false;

            //Check touch screen mouse movement joystick
            if (m_globalSettings.SettingsData.mouseMovement)
            {
                if (m_isClickHeld)
                {
                    if (Input.GetMouseButtonUp(0))
                    {
                        HideJoystick();
                    }
                    else
                    {
                        Vector2 mousePosition = Input.mousePosition;
                        Vector2 joystickToMouse = mousePosition - (Vector2)joystickRoot.transform.position;
                        // The knob is clamped to 42 pixels from the centre, but the ratio uses the
                        // unclamped distance; under 15 percent, about 6.3 pixels, counts as no
                        // input.
                        if (joystickToMouse.sqrMagnitude > 42 * 42)
                        {
                            mousePosition = (Vector2)joystickRoot.transform.position + (joystickToMouse.normalized * 42);
                        }
                        joystickMoveable.transform.position = mousePosition;

                        float percent = joystickToMouse.magnitude / 42;
                        if (percent >= .15f)
                        {
                            inputVector = joystickToMouse.normalized;
                            isUsingMouse = true;
                        }
                    }

                }
                else if (Input.GetMouseButton(0))
                {
                    // A press centres the joystick on the cursor; movement starts next frame, once
                    // m_isClickHeld is set.
                    m_isClickHeld = true;
                    joystickRoot.transform.position = Input.mousePosition;
                    joystickMoveable.transform.position = Input.mousePosition;
                    joystickRoot.SetActive(true);
                }
            }

            // Keyboard or gamepad input applies when the joystick is off, not held, or inside its
            // dead zone.
            if (inputVector.sqrMagnitude <= 0)
            {
                //Get regular movement direction from input
                Vector2 moveDirection = m_move.ReadValue<Vector2>();
                Vector2 aimDirection = m_aim.ReadValue<Vector2>();
                if (!m_globalSettings.SettingsData.manualAim)
                {
                    // Without manual aim the longer of Move and Aim drives movement, so either
                    // stick moves the player; with manual aim only Move does.
                    inputVector = moveDirection.sqrMagnitude >= aimDirection.sqrMagnitude ? moveDirection : aimDirection;
                }
                else
                {
                    inputVector = moveDirection;
                }
                isUsingMouse = false;
            }

            bool turnAnimationOn = false;
            if (inputVector.sqrMagnitude > 0)
            {
                turnAnimationOn = true;
                // Normalising gives full speed for any deflection, so diagonals are no faster than
                // straight moves.
                inputVector = inputVector.normalized;
                // Joystick dragging always steers the look direction, even with manual aim on;
                // other movement steers it only when manual aim is off.
                if (m_globalSettings.SettingsData.mouseMovement && m_isClickHeld)
                {
                    SetNewLookDirection(inputVector);
                }
                else if (!m_globalSettings.SettingsData.manualAim)
                {
                    SetNewLookDirection(inputVector);
                }

                // A near-zero x keeps the previous facing, so moving straight up or down does not
                // flip the sprite.
                if (!Mathf.Approximately(inputVector.x, 0))
                {
                    spriteRenderer.flipX = inputVector.x < 0;
                }
            }

            CheckManualAim(isUsingMouse);
            m_rigidBody.velocity = inputVector * m_moveSpeed;

            m_animator.SetBool("isMoving", turnAnimationOn);
            
            if (TrackStationaryTime)
            {
                if(inputVector.sqrMagnitude > 0)
                {
                    m_timeStationary = 0;
                }
                else
                {
                    m_timeStationary += Time.deltaTime;
                    // The timer counts only while TrackStationaryTime is true and resets on any
                    // input; after 60 seconds the achievement call repeats each frame while still
                    // standing.
                    if (m_timeStationary >= 60)
                    {
                        Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.StandStill60s);
                    }
                }
            }
        }

        /// <summary>
        /// Enabled here and disabled in OnDisable, so input is read only while the component is on.
        /// </summary>
        private void OnEnable()
        {
            m_move = m_controls.Player.Move;
            m_move.Enable();
            m_aim = m_controls.Player.Aim;
            m_aim.Enable();
        }

        private void OnDisable()
        {
            m_move.Disable();
            m_aim.Disable();
        }

        private void HideJoystick()
        {
            m_isClickHeld = false;
            joystickRoot.SetActive(false);
        }

        private void OnMoveSpeedChanged()
        {
            m_moveSpeed = Singleton<PlayerStats>.Instance.GetBasePercentageStatResult(StatType.MoveSpeed);
        }

        private void CheckManualAim(bool a_isUsingMouse)
        {
            if (a_isUsingMouse)
            {
                return;
            }
            if (!m_globalSettings.SettingsData.manualAim)
            {
                return;
            }

            // Aim input wins over the mouse, and the mouse sets the look direction only on frames
            // when the cursor moved, so a still cursor does not overwrite stick aim.
            Vector2 mousePosition = Input.mousePosition;
            Vector2 aimInput = m_aim.ReadValue<Vector2>();

            if (aimInput.sqrMagnitude > 0)
            {
                SetNewLookDirection(aimInput.normalized);
            }
            else if ((mousePosition - m_lastMousePosition).sqrMagnitude > 0)
            {
                Vector2 playerPosition = transform.position;
                Vector2 lookDirection = (Vector2)m_mainCamera.ScreenToWorldPoint(mousePosition) - playerPosition;
                if (lookDirection.sqrMagnitude > 0)
                {
                    SetNewLookDirection(lookDirection.normalized);
                }
            }
            m_lastMousePosition = mousePosition;
        }

        private void SetNewLookDirection(Vector2 a_newDirection)
        {
            m_lookDirection = a_newDirection;
            // The angle is in degrees from +x, counter-clockwise about z, from -180 to 180: up
            // gives 90, down gives -90.
            m_lookAngle = Vector3.SignedAngle(Vector3.right, m_lookDirection, Vector3.forward);

            // Only the x component is kept, so the horizontal angle is 0 or 180 and stays
            // unchanged for purely vertical looks.
            if (!Mathf.Approximately(a_newDirection.x, 0))
            {
                m_horizontalDirection = new Vector3(m_lookDirection.x, 0, 0);
                m_horizontalAngle = Vector3.SignedAngle(Vector3.right, m_horizontalDirection, Vector3.forward);
            }
        }
    }
}

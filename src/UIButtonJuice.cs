/*
 * Animates a button's scale through hover, hover-reset, click-down and click-release states. Each
 * transition tweens from the scale the button has at that moment to the state's target along the
 * state's curve. Outside code calls the public Hover and Click methods, which switch the state and
 * fire the matching UnityEvents. Update advances only the current state's timer, using unscaled
 * time, so the effects still run while the game is paused. SetButtonClickable gates clicks and
 * swaps the image tint, and ClickDownThenRelease plays a full press by scheduling the release
 * through a real-time coroutine.
 */
using MoreMountains.Tools;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class UIButtonJuice : MonoBehaviour
    {
        [Header("Hovering")]
        [SerializeField] private AnimationCurve hoverScaleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        /// <summary>
        /// Each CurveOne value is the scale a curve output of 1 maps to; an output of 0 maps to the
        /// scale at the start of the state.
        /// </summary>
        [SerializeField] private float hoverScaleCurveOne = 1.2f;
        [SerializeField] private float hoverScaleDuration = 0.5f;

        [Header("Hover Resetting")]
        [SerializeField] private AnimationCurve hoverResetScaleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        [SerializeField] private float hoverResetScaleCurveOne = 1f;
        [SerializeField] private float hoverResetScaleDuration = 0.3f;

        [Header("Click Down")]
        [SerializeField] private AnimationCurve clickDownScaleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        [SerializeField] private float clickDownScaleCurveOne = 0.9f;
        [SerializeField] private float clickDownScaleDuration = 0.1f;

        [Header("Click Release")]
        [SerializeField] private AnimationCurve clickReleaseScaleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        [SerializeField] private float clickReleaseScaleCurveOne = 0.0001f;
        [SerializeField] private float clickReleaseScaleDuration = 0.6f;

        [Header("Reset")]
        [SerializeField] private bool resetScaleOnEnable = default;
        [SerializeField] private Vector3 resetScale = Vector3.one;

        [Header("Events")]
        [SerializeField] private UnityEvent onHoverStart = new UnityEvent(); // Occurs when the pointer is hovering for the first time
        [SerializeField] private UnityEvent onActive = new UnityEvent(); // Occurs when the pointer is hovering or clicking
        [SerializeField] private UnityEvent onHoverEnd = new UnityEvent(); // Occurs when the pointer stops hovering
        [SerializeField] private UnityEvent onClickDown = new UnityEvent(); // Occurs when the pointer starts clicking
        [SerializeField] private UnityEvent onClickRelease = new UnityEvent(); // Occurs when the pointer stops clicking
        [SerializeField] private UnityEvent onDisabled = new UnityEvent(); // Occurs when the button is disabled

        public UnityAction<bool> onClickableChanged = default;
        public bool Clickable { get; private set; } = true;

        private Button m_button = default;
        private Color m_normalButtonColor = default;
        private Color m_disabledButtonColor = default;
        public Color ButtonColor => m_button.image.color;

        private ButtonState m_state = ButtonState.None;
        /// <summary>
        /// Uniform scale, read from the x component, captured when the current state began; the
        /// tween starts from here.
        /// </summary>
        private float m_startScale = default;
        private float m_hoverTimeElapsed = default;
        private float m_hoverResetTimeElapsed = default;
        private float m_clickDownTimeElapsed = default;
        private float m_clickReleaseTimeElapsed = default;

        /// <summary>
        /// Set by ClickDownThenRelease and consumed by the next Update, which starts the delayed
        /// release coroutine.
        /// </summary>
        private bool m_triggerReleaseRoutine = false;
        /// <summary>
        /// Clickable as of the end of the previous frame, written in LateUpdate; it lets
        /// ClickDownThenRelease proceed in the frame the button became unclickable.
        /// </summary>
        private bool m_clickableLastFrame = true;

        private void Awake()
        {
            m_button = GetComponent<Button>();

            // Save the initial color, and color for disabled, so we can reset them in SetButtonClickable(...)
            m_normalButtonColor = m_button.colors.normalColor;
            m_disabledButtonColor = m_button.colors.disabledColor;
            m_clickableLastFrame = Clickable;
        }

        private void Update()
        {
            if (m_triggerReleaseRoutine)
            {
                m_triggerReleaseRoutine = false;
                StartCoroutine(ReleaseNextFrameRoutine());
            }

            // None means no tween is running. The other states keep evaluating every frame and
            // hold at the curve's end once their time runs out.
            if (m_state == ButtonState.None)
                return;

            if (m_state == ButtonState.Hovering)
            {
                UpdateScaleFromCurve(hoverScaleCurve, hoverScaleCurveOne, hoverScaleDuration, ref m_hoverTimeElapsed);
                return;
            }

            if (m_state == ButtonState.ResettingHover)
            {
                UpdateScaleFromCurve(hoverResetScaleCurve, hoverResetScaleCurveOne, hoverResetScaleDuration, ref m_hoverResetTimeElapsed);
                return;
            }

            if (m_state == ButtonState.ClickDown)
            {
                UpdateScaleFromCurve(clickDownScaleCurve, clickDownScaleCurveOne, clickDownScaleDuration, ref m_clickDownTimeElapsed);
                return;
            }

            if (m_state == ButtonState.ClickRelease)
            {
                UpdateScaleFromCurve(clickReleaseScaleCurve, clickReleaseScaleCurveOne, clickReleaseScaleDuration, ref m_clickReleaseTimeElapsed);
                // Only the release state ends by itself. Elapsed time is added after evaluating,
                // so this check passes one frame after the curve reaches its end, and the scale is
                // then snapped to the exact target.
                if (m_clickReleaseTimeElapsed / clickReleaseScaleDuration >= 1f)
                {
                    // Then the state becomes Hovering, growing back from the release scale, if the
                    // EventSystem still has this object selected; otherwise it becomes None and
                    // the release scale stays in place.
                    transform.localScale = clickReleaseScaleCurveOne * Vector3.one;

                    // If it's still hovering after the click release finishes, revert back to hovering
                    if (EventSystem.current.currentSelectedGameObject == gameObject)
                        InitScaleFromCurve(ButtonState.Hovering, ref m_hoverTimeElapsed);
                    else
                        m_state = ButtonState.None;
                }
            }
        }

        private void LateUpdate()
        {
            m_clickableLastFrame = Clickable;
        }

        private void OnDisable()
        {
            // Clears any pending release and stops the delayed-release coroutine, so neither can
            // fire ClickRelease after the button is enabled again.
            m_triggerReleaseRoutine = false;
            StopAllCoroutines();
            onDisabled?.Invoke();
            m_state = ButtonState.None;
            if (resetScaleOnEnable)
                transform.localScale = resetScale;
        }

        public void HoverStart()
        {
            // None of the public methods interrupts a running release; only OnDisable ends it
            // early.
            if (m_state == ButtonState.Hovering || m_state == ButtonState.ClickRelease)
                return;

            onHoverStart?.Invoke();
            onActive?.Invoke();

            InitScaleFromCurve(ButtonState.Hovering, ref m_hoverTimeElapsed);
        }

        public void HoverEnd()
        {
            // Only a hover or a held click shrinks back; from None, ResettingHover or ClickRelease
            // this does nothing.
            if (m_state != ButtonState.Hovering && m_state != ButtonState.ClickDown)
                return;

            onHoverEnd?.Invoke();

            InitScaleFromCurve(ButtonState.ResettingHover, ref m_hoverResetTimeElapsed);
        }

        public void ClickDown()
        {
            // Clicks are refused while the button is unclickable and while a click animation is
            // already running.
            if (m_state == ButtonState.ClickDown || m_state == ButtonState.ClickRelease || !Clickable)
                return;

            onClickDown?.Invoke();

            InitScaleFromCurve(ButtonState.ClickDown, ref m_clickDownTimeElapsed);
        }

        public void ClickRelease(bool a_overwriteClickable = false)
        {
            // a_overwriteClickable lets the delayed release from ClickDownThenRelease play even if
            // the button became unclickable in between.
            if (m_state == ButtonState.ClickRelease || (!Clickable && !a_overwriteClickable))
                return;

            onClickRelease?.Invoke();

            InitScaleFromCurve(ButtonState.ClickRelease, ref m_clickReleaseTimeElapsed);
        }

        public void ClickDownThenRelease()
        {
            // Proceeds if the button is clickable now or was at the end of the last frame. In the
            // latter case ClickDown itself refuses, but the scheduled release still plays because
            // it overrides the clickable check.
            if (!m_clickableLastFrame && !Clickable)
                return;

            ClickDown();
            // Scheduled only on an active, enabled component, since Unity cannot start a coroutine
            // on an inactive object.
            if (gameObject && gameObject.activeSelf && enabled)
                m_triggerReleaseRoutine = true;
        }

        private IEnumerator ReleaseNextFrameRoutine()
        {
            // Waits the click-down duration in real time, so the press finishes before the release
            // starts even when the time scale is zero.
            yield return new WaitForSecondsRealtime(clickDownScaleDuration);

            if (gameObject && gameObject.activeSelf && enabled)
                ClickRelease(true);
        }

        /// <summary>
        /// Makes it so onClick events can't be invoked.
        /// Also tints the button's background color if it's disabled.
        /// </summary>
        public void SetButtonClickable(bool a_clickable)
        {
            if (a_clickable == Clickable)
                return;

            // Fetches the Button here as well in case Awake has not yet run.
            if (!m_button)
                m_button = GetComponent<Button>();

            m_button.image.color = a_clickable ? m_normalButtonColor : m_disabledButtonColor;
            Clickable = a_clickable;
            onClickableChanged?.Invoke(a_clickable);
        }

        private void InitScaleFromCurve(ButtonState a_newState, ref float a_elapsedTimer)
        {
            m_startScale = transform.localScale.x;
            m_state = a_newState;
            a_elapsedTimer = 0f;
        }

        private void UpdateScaleFromCurve(AnimationCurve a_curve, float a_remapCurveOne, float a_duration, ref float a_elapsedTimer)
        {
            float currentScale = a_curve.Evaluate(Mathf.Clamp01(a_elapsedTimer / a_duration));
            // Remaps the curve output from the 0 to 1 range onto the range from m_startScale to
            // the target. For example, a start of 1, a target of 1.2 and an output of 0.5 give
            // 1.1.
            transform.localScale = RemapRange(currentScale, 0f, 1f, m_startScale, a_remapCurveOne) * Vector3.one;

            // Time advances after evaluating, so the first frame of a state shows exactly the
            // start scale.
            a_elapsedTimer += Time.unscaledDeltaTime;
        }

        private float RemapRange(float a_value, float a_startInitial, float a_endInitial, float a_startTarget, float a_endTarget)
        {
            // Linear remap; the callers in this class always pass 0 and 1 as the input range.
            return a_startTarget + (a_value - a_startInitial) / (a_endInitial - a_startInitial) * (a_endTarget - a_startTarget);
        }

        private enum ButtonState
        {
            None,
            Hovering,
            ResettingHover,
            ClickDown,
            ClickRelease,
        }
    }
}

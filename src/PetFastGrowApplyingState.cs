/*
 * Sends a pet to the closest occupied farming plot without pet fast grow, applies fast grow on
 * arrival, then holds the pet still for a short countdown before returning to idle. Entry, losing
 * the target, or finding it already boosted force a fresh plot search. ShouldSwitchTo uses an
 * unforced search that queries the plot manager only when FrameFrequencyCheck.ShouldRun allows
 * this pet's slot, and otherwise returns the last cached plot. Slots come from a static counter
 * shared by all instances of this class, and the state time limit sends the pet to wander instead
 * of idle.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PetFastGrowApplyingState : PlayerPetActionState
    {
        /// <summary>
        /// Passed unchanged to FarmingPlot.ApplyPetFastGrow; per the tooltip, 0.2 means a 20%
        /// growth speed increase.
        /// </summary>
        [Header("Fast Grow Details")]
        [SerializeField]
        [Tooltip("The percentage to increase the target crop's growth speed by, as a decimal (ex. 0.2 = 20% increase)")]
        private float fastGrowPercentageToAdd = 0.2f;
        /// <summary>
        /// This is only the wait after arrival; the effect itself is applied when the countdown
        /// starts.
        /// </summary>
        [SerializeField]
        [Tooltip("How long it takes to apply fast grow after reaching the plot")]
        private float fastGrowApplyingDuration = 0.5f;

        [Header("Additional Animations")]
        [SerializeField]
        private AnimationClip fastGrowApplyingAnimation;

        // these fields are static so that the frame checks rotate between pets to spread the load
        private const int MAX_FRAME_CHECK_FREQUENCY = 10;
        private static int s_frameFreqencyCounter;

        private int m_frameCheckFreqency;
        private FarmingPlot m_targetPlot;
        /// <summary>
        /// Last plot found by GetNearestFarmingPlot, kept so unforced calls on declined frames can
        /// return it without a query.
        /// </summary>
        private FarmingPlot m_cachedPlot;
        private FarmingPlotManager m_plotManager;
        private bool m_isFastGrowApplying;
        private float m_fastGrowApplyingCountdown;


        private void Awake()
        {
            m_plotManager = Singleton<FarmingPlotManager>.Instance;

            // With ten slots, the eleventh instance to wake shares slot 0 with the first.
            m_frameCheckFreqency = s_frameFreqencyCounter;
            ++s_frameFreqencyCounter;

            if (s_frameFreqencyCounter >= MAX_FRAME_CHECK_FREQUENCY)
            {
                s_frameFreqencyCounter = 0;
            }
        }

        public override void OnSwitchedTo()
        {
            base.OnSwitchedTo();

            m_targetPlot = GetNearestFarmingPlot(true);

            if (!m_targetPlot)
            {
                m_owner.SwapToIdle();
                return;
            }

            m_isFastGrowApplying = false;
        }

        public override void UpdateState()
        {
            base.UpdateState();

            if (!m_isActiveState)
            {
                return;
            }

            if (m_isFastGrowApplying)
            {
                FastGrowApplyingUpdate();
                return;
            }

            SeekingPlotUpdate();
        }

        private void SeekingPlotUpdate()
        {
            // A plot that gained pet fast grow after it was chosen is dropped and replaced, and
            // the pet does not move on that frame.
            if (!m_targetPlot || m_targetPlot.HasPetFastGrow)
            {
                m_targetPlot = GetNearestFarmingPlot(true);

                if (!m_targetPlot)
                {
                    m_owner.SwapToIdle();
                }
                return;
            }

            Vector2 currentPos = transform.position;
            Vector2 pathToTarget = (Vector2)m_targetPlot.transform.position - currentPos;

            if (pathToTarget.sqrMagnitude <= (stoppingDistance * stoppingDistance))
            {
                StartApplyingFastGrow();
                return;
            }

            m_rigidBody.velocity = pathToTarget.normalized * m_owner.MoveSpeed;
        }

        private void FastGrowApplyingUpdate()
        {
            m_fastGrowApplyingCountdown -= Time.deltaTime;

            // Ends in idle, whereas reaching the time limit ends in wander.
            if (m_fastGrowApplyingCountdown < 0)
            {
                m_owner.SwapToIdle();
            }
        }

        public override bool ShouldSwitchTo()
        {
            // On off-slot frames this reuses m_cachedPlot from this pet's last slot-frame search.
            return !m_isActiveState && Time.time > m_lastTimeFinished + m_cooldownDuration && GetNearestFarmingPlot();
        }

        public override void OnStateTimeLimitReached()
        {
            m_owner.SwapToWander();
        }


        private FarmingPlot GetNearestFarmingPlot(bool a_resetCache = false)
        {
            if (a_resetCache)
            {
                // A reset clears the cache before searching; the fresh result is stored back.
                m_cachedPlot = null;
            }

            if (!a_resetCache && !FrameFrequencyCheck.ShouldRun(MAX_FRAME_CHECK_FREQUENCY, m_frameCheckFreqency))
            {
                return m_cachedPlot;
            }

            // Only planted plots that do not yet carry pet fast grow qualify.
            FarmingPlotManager.PlotConditionDelegate condition = (plot) => !plot.HasPetFastGrow && plot.IsOccupied;

            return m_cachedPlot = m_plotManager.GetClosestPlot(transform.position, condition);
        }

        private void StartApplyingFastGrow()
        {
            // If the plot already has fast grow, the pet retargets instead of applying it a second
            // time.
            if (m_targetPlot.HasPetFastGrow)
            {
                m_targetPlot = GetNearestFarmingPlot(true);

                if (!m_targetPlot)
                {
                    m_owner.SwapToIdle();
                }
                return;
            }

            m_rigidBody.velocity = Vector2.zero;
            m_isFastGrowApplying = true;
            m_fastGrowApplyingCountdown = fastGrowApplyingDuration;
            // Applied at once; the countdown that follows only delays the swap to idle.
            m_targetPlot.ApplyPetFastGrow(fastGrowPercentageToAdd);

            if (fastGrowApplyingAnimation)
            {
                m_owner.PlayAnimation(fastGrowApplyingAnimation);
            }
        }
    }
}

/*
 * Sends a pet to the closest farming plot that needs water, waters it on arrival and waits
 * wateringDuration before returning to idle. The target is dropped and searched for again whenever
 * it disappears or no longer needs water. Forced searches clear and refill m_cachedPlot;
 * ShouldSwitchTo's unforced search queries the plot manager only when
 * FrameFrequencyCheck.ShouldRun allows this pet's slot and otherwise returns the cache. Slots come
 * from a static counter shared across this class's instances, and the time limit sends the pet to
 * wander.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PetWateringState : PlayerPetActionState
    {
        [Header("Watering Data")]
        [SerializeField]
        [Tooltip("How long it takes to finish the watering state")]
        private float wateringDuration = 1;

        [Header("Additional Animations")]
        [SerializeField]
        private AnimationClip wateringAnimation;

        // these fields are static so that the frame checks rotate between pets to spread the load
        private const int MAX_FRAME_CHECK_FREQUENCY = 10;
        private static int s_frameFreqencyCounter;

        private int m_frameCheckFreqency;
        private FarmingPlot m_targetPlot;
        /// <summary>
        /// Kept between searches so unforced calls on declined frames return the last result
        /// without a query.
        /// </summary>
        private FarmingPlot m_cachedPlot;
        private FarmingPlotManager m_plotManager;
        private bool m_isWatering;
        private float m_wateringCountdown;


        private void Awake()
        {
            m_plotManager = Singleton<FarmingPlotManager>.Instance;

            // Awake order decides the slot: instance n gets (n - 1) mod 10, so the eleventh gets
            // 0.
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

            m_isWatering = false;
        }

        public override void UpdateState()
        {
            base.UpdateState();

            if (!m_isActiveState)
            {
                return;
            }

            if (m_isWatering)
            {
                WateringUpdate();
                return;
            }

            SeekingPlotUpdate();
        }

        private void SeekingPlotUpdate()
        {
            if (!m_targetPlot || !m_targetPlot.NeedsWater)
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

            // Squared comparison; a stopping distance of 1 means arrival within 1 squared unit,
            // which is 1 unit.
            if (pathToTarget.sqrMagnitude <= (stoppingDistance * stoppingDistance))
            {
                StartWatering();
                return;
            }

            m_rigidBody.velocity = pathToTarget.normalized * m_owner.MoveSpeed;
        }

        private void WateringUpdate()
        {
            m_wateringCountdown -= Time.deltaTime;

            // Fires below zero, not at zero; the pet then idles rather than wanders.
            if (m_wateringCountdown < 0)
            {
                m_owner.SwapToIdle();
            }
        }

        public override bool ShouldSwitchTo()
        {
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
                m_cachedPlot = null;
            }

            if (!a_resetCache && !FrameFrequencyCheck.ShouldRun(MAX_FRAME_CHECK_FREQUENCY, m_frameCheckFreqency))
            {
                return m_cachedPlot;
            }

            // Only NeedsWater is tested here, with no check on IsOccupied.
            FarmingPlotManager.PlotConditionDelegate condition = (plot) => plot.NeedsWater;

            return m_cachedPlot = m_plotManager.GetClosestPlot(transform.position, condition);
        }

        private void StartWatering()
        {
            // Checked again so that a plot which no longer needs water triggers a fresh search
            // instead of being watered.
            if (!m_targetPlot.NeedsWater)
            {
                m_targetPlot = GetNearestFarmingPlot(true);

                if (!m_targetPlot)
                {
                    m_owner.SwapToIdle();
                }
                return;
            }

            m_rigidBody.velocity = Vector2.zero;
            m_isWatering = true;
            m_wateringCountdown = wateringDuration;
            // Watering happens at once; the countdown only delays the return to idle.
            m_targetPlot.WaterCrop();

            if (wateringAnimation)
            {
                m_owner.PlayAnimation(wateringAnimation);
            }
        }
    }
}

/*
 * Sends a pet to the closest occupied, non-weapon farming plot that lacks pet fertilizer, applies
 * fertilizer on arrival and waits out fertilizingDuration before returning to idle. Entry, losing
 * the target or finding it already fertilized trigger a forced search that clears and refills
 * m_cachedPlot. ShouldSwitchTo's unforced search runs only when FrameFrequencyCheck.ShouldRun
 * allows this pet's slot and otherwise returns the cached plot. Slots are dealt from a static
 * counter shared by instances of this class, wrapping after ten, and the state time limit sends
 * the pet to wander.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PetFertilizerApplyingState : PlayerPetActionState
    {
        /// <summary>
        /// Handed straight to ApplyPetFertilizer; per the tooltip, 0.2 is a 20% yield increase.
        /// </summary>
        [Header("Fertilizing Details")]
        [SerializeField]
        [Tooltip("The percentage to increase the target crop's yield by, as a decimal (ex. 0.2 = 20% increase)")]
        private float fertilizierPercentageToAdd = 0.2f;
        [SerializeField]
        [Tooltip("How long it takes to apply fertilizer after reaching the plot")]
        private float fertilizingDuration = 0.5f;

        [Header("Additional Animations")]
        [SerializeField]
        private AnimationClip fertilizingAnimation;

        // these fields are static so that the frame checks rotate between pets to spread the load
        private const int MAX_FRAME_CHECK_FREQUENCY = 10;
        private static int s_frameFreqencyCounter;

        private int m_frameCheckFreqency;
        private FarmingPlot m_targetPlot;
        /// <summary>
        /// Result of the last search, returned unchanged when ShouldRun declines this pet's slot.
        /// </summary>
        private FarmingPlot m_cachedPlot;
        private FarmingPlotManager m_plotManager;
        private bool m_isFertilizing;
        private float m_fertilizingCountdown;


        private void Awake()
        {
            m_plotManager = Singleton<FarmingPlotManager>.Instance;

            // Each Awake takes the current counter value as its slot and advances the counter,
            // resetting it to 0 when it reaches 10.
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

            m_isFertilizing = false;
        }

        public override void UpdateState()
        {
            base.UpdateState();

            if (!m_isActiveState)
            {
                return;
            }

            if (m_isFertilizing)
            {
                FertilizingUpdate();
                return;
            }

            SeekingPlotUpdate();
        }

        private void SeekingPlotUpdate()
        {
            // Retargets when the plot is gone or was fertilized after being picked, and the pet
            // does not move on that frame.
            if (!m_targetPlot || m_targetPlot.HasPetFertilizer)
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

            // Squared distances avoid a square root; a stopping distance of 2 means arrival within
            // 4 squared units.
            if (pathToTarget.sqrMagnitude <= (stoppingDistance * stoppingDistance))
            {
                StartFertilizing();
                return;
            }

            m_rigidBody.velocity = pathToTarget.normalized * m_owner.MoveSpeed;
        }

        private void FertilizingUpdate()
        {
            m_fertilizingCountdown -= Time.deltaTime;

            // Strictly below zero; the pet then idles, while a time limit would send it to wander.
            if (m_fertilizingCountdown < 0)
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

            // Weapon plots are excluded here, unlike the fast grow search.
            FarmingPlotManager.PlotConditionDelegate condition = (plot) => !plot.HasPetFertilizer && plot.IsOccupied && !plot.IsWeapon;

            return m_cachedPlot = m_plotManager.GetClosestPlot(transform.position, condition);
        }

        private void StartFertilizing()
        {
            if (m_targetPlot.HasPetFertilizer)
            {
                m_targetPlot = GetNearestFarmingPlot(true);

                if (!m_targetPlot)
                {
                    m_owner.SwapToIdle();
                }
                return;
            }

            m_rigidBody.velocity = Vector2.zero;
            m_isFertilizing = true;
            m_fertilizingCountdown = fertilizingDuration;
            // Fertilizer is applied at the start; the countdown only holds the pet in place.
            m_targetPlot.ApplyPetFertilizer(fertilizierPercentageToAdd);

            if (fertilizingAnimation)
            {
                m_owner.PlayAnimation(fertilizingAnimation);
            }
        }
    }
}

/*
 * Sends a pet to the closest empty farming plot, plants one seed from the seed inventory on
 * arrival and waits plantingDuration before returning to idle. Forced searches on entry and on
 * retargeting clear and refill m_cachedPlot, while ShouldSwitchTo's unforced search runs only when
 * FrameFrequencyCheck.ShouldRun allows this pet's slot and otherwise reuses the cache.
 * ShouldSwitchTo checks for seeds before searching, so with an empty inventory no plot query or
 * cache update happens. A static counter shared by this class's instances deals out the slots, and
 * the time limit sends the pet to wander.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PetPlantingState : PlayerPetActionState
    {
        [Header("Planting Data")]
        [SerializeField]
        [Tooltip("How long it takes to finish the planting state")]
        private float plantingDuration = 1;

        [Header("Additional Animations")]
        [SerializeField]
        private AnimationClip plantingAnimation;

        // these fields are static so that the frame checks rotate between pets to spread the load
        private const int MAX_FRAME_CHECK_FREQUENCY = 10;
        private static int s_frameFreqencyCounter;

        private int m_frameCheckFreqency;
        private FarmingPlot m_targetPlot;
        private FarmingPlot m_cachedPlot;
        private FarmingPlotManager m_plotManager;
        /// <summary>
        /// Fetched once in Awake, alongside the plot manager.
        /// </summary>
        private SeedInventory m_seedInventory;
        private bool m_isPlanting;
        private float m_plantingCountdown;


        private void Awake()
        {
            m_plotManager = Singleton<FarmingPlotManager>.Instance;
            m_seedInventory = Singleton<SeedInventory>.Instance;

            m_frameCheckFreqency = s_frameFreqencyCounter;
            // The first ten instances get slots 0 to 9, and the eleventh wraps back to 0.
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

            m_isPlanting = false;
        }

        public override void UpdateState()
        {
            base.UpdateState();

            if (!m_isActiveState)
            {
                return;
            }

            if (m_isPlanting)
            {
                PlantingUpdate();
                return;
            }

            SeekingPlotUpdate();
        }

        private void SeekingPlotUpdate()
        {
            // A plot that became occupied is abandoned for a fresh search, and the pet does not
            // move on that frame.
            if (!m_targetPlot || m_targetPlot.IsOccupied)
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
                StartPlanting();
                return;
            }

            m_rigidBody.velocity = pathToTarget.normalized * m_owner.MoveSpeed;
        }

        private void PlantingUpdate()
        {
            m_plantingCountdown -= Time.deltaTime;

            // Strictly below zero, so a 1 second duration waits slightly over 1 second.
            if (m_plantingCountdown < 0)
            {
                m_owner.SwapToIdle();
            }
        }

        public override bool ShouldSwitchTo()
        {
            return !m_isActiveState && Time.time > m_lastTimeFinished + m_cooldownDuration && m_seedInventory.HasAnySeeds && GetNearestFarmingPlot();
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

            // Any unoccupied plot qualifies; seeds are checked separately.
            FarmingPlotManager.PlotConditionDelegate condition = (plot) => !plot.IsOccupied;

            return m_cachedPlot = m_plotManager.GetClosestPlot(transform.position, condition);
        }

        private void StartPlanting()
        {
            // Retargets without swapping to idle even if the search finds nothing; the next
            // SeekingPlotUpdate then handles the null target.
            if (m_targetPlot.IsOccupied)
            {
                m_targetPlot = GetNearestFarmingPlot(true);
                return;
            }

            // Seeds are checked again on arrival, since ShouldSwitchTo checked them only before
            // the walk.
            if (!m_seedInventory.HasAnySeeds)
            {
                m_owner.SwapToIdle();
                return;
            }

            m_rigidBody.velocity = Vector2.zero;
            m_isPlanting = true;
            m_plantingCountdown = plantingDuration;
            // Planting happens immediately; the countdown only delays the swap to idle.
            m_targetPlot.PlantSeed(m_seedInventory.ExtractPrioritizedSeed());

            if (plantingAnimation)
            {
                m_owner.PlayAnimation(plantingAnimation);
            }
        }
    }
}

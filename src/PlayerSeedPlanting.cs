/*
 * Picks the nearest empty farming plot within reach of the player and plants a seed from the
 * inventory into it whenever the planting delay has run out. The plot scan runs only on frames
 * allowed by FrameFrequencyCheck and moves an indicator onto the chosen plot. TryPlant runs on
 * every unpaused frame against the last chosen plot. After each planting, the delay is reset from
 * the PlantingSpeed stat.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerSeedPlanting : MonoBehaviour
    {
        [SerializeField] private int scanPlotsFrameFrequency = 5;
        [SerializeField] private GameObject selectedPlotIndicator;

        /// <summary>
        /// The plot chosen by the most recent scan, or null; between scans it can go stale, so
        /// TryPlant checks it again.
        /// </summary>
        private FarmingPlot m_selectedPlot;

        /// <summary>
        /// Can fall below zero while nothing is planted; TryPlant only needs it at zero or below.
        /// </summary>
        private float m_plantingCountdown;

        private FarmingPlotManager m_plotManager;
        private PlayerComponents m_playerComponents;
        private SeedInventory m_seedInventory;

        private void Awake()
        {
            selectedPlotIndicator.SetActive(false);
        }

        private void Start()
        {
            m_plotManager = Singleton<FarmingPlotManager>.Instance;
            m_playerComponents = Singleton<PlayerComponents>.Instance;
            m_seedInventory = Singleton<SeedInventory>.Instance;
        }

        private void Update()
        {
            // Pausing halts the countdown, the scan and planting together, so the delay does not
            // elapse during a pause.
            if (Singleton<GameStateManager>.Instance.IsPaused) return;

            m_plantingCountdown -= Time.deltaTime;

            if (FrameFrequencyCheck.ShouldRun(scanPlotsFrameFrequency))
            {
                Vector2 playerPosition = transform.position;

                //square the total distance since we'll be using sqr mag
                float totalSqrRadius = m_playerComponents.PlayerRadius + 1f;
                // The reach is one unit beyond the player radius; for example, PlayerRadius 0.5
                // gives 1.5, squared to 2.25.
                totalSqrRadius *= totalSqrRadius;

                // The delegate captures this frame's position and squared reach, and accepts only
                // plots within reach that are not occupied.
                FarmingPlotManager.PlotConditionDelegate conditionDelegate = (plot) =>
                {
                    return (playerPosition - (Vector2)plot.transform.position).sqrMagnitude <= totalSqrRadius
                    && !plot.IsOccupied;
                };

                //Select new plot, if we found one...
                m_selectedPlot = m_plotManager.GetClosestPlot(playerPosition, conditionDelegate);

                // With no plot found, m_selectedPlot becomes null and the indicator is hidden, so
                // TryPlant does nothing until a later scan.
                if (m_selectedPlot)
                {
                    selectedPlotIndicator.transform.position = m_selectedPlot.transform.position;
                    selectedPlotIndicator.SetActive(true);
                }
                else
                {
                    selectedPlotIndicator.SetActive(false);
                }
            }

            TryPlant();
        }

        private void TryPlant()
        {
            // Occupancy is checked again because the plot may have been filled since the last scan
            // chose it.
            if (!m_selectedPlot || m_plantingCountdown > 0f || m_selectedPlot.IsOccupied || !m_seedInventory.HasAnySeeds)
                return;

            //Plant
            m_selectedPlot.PlantSeed(m_seedInventory.ExtractPrioritizedSeed(), true);
            
            //Set Delay
            m_plantingCountdown = (1f / Singleton<PlayerStats>.Instance.GetBasePercentageStatResult(StatType.PlantingSpeed));

        }


    }
}

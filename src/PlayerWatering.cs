/*
 * Keeps the player's water charges, spending one each time it waters the nearest plot in reach
 * that needs water, and mirrors the count on a PlayerWaterDisplay. Awake initialises the display,
 * subscribes to WaterCapacity stat changes and sets the capacity at once, and Start then fills to
 * capacity. Each frame, TryWaterNearest does nothing when the player is out of charges, the game
 * is paused or the wait has not ended. UseCharge sets that wait from the WateringSpeed stat.
 * Refill is public and reports whether it added anything.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerWatering : MonoBehaviour
    {
        [SerializeField] private PlayerWaterDisplay waterDisplay;

        private int m_maxCapacity;
        private int m_currentCharges;

        private PlayerComponents m_playerComponents;
        private FarmingPlotManager m_plotManager;

        /// <summary>
        /// The Time.time before which watering is blocked; it starts at 0, so the first watering
        /// can happen at once.
        /// </summary>
        private float m_nextUseTime;

        private void Awake()
        {
            m_playerComponents = Singleton<PlayerComponents>.Instance;
            m_plotManager = Singleton<FarmingPlotManager>.Instance;


            // Init must precede OnCapacityChange below, which already calls UpdateDisplay, so the
            // display stores the text's initial color and scale.
            waterDisplay.Init();

            Singleton<PlayerStats>.Instance.AddStatChangeCallback(OnCapacityChange, StatType.WaterCapacity);
            OnCapacityChange();
        }

        private void Start()
        {
            Refill();
        }

        private void Update()
        {
            TryWaterNearest();
        }

        public bool Refill()
        {
            // Returns false at or above capacity, so callers can tell a refill that added water
            // from one that added nothing.
            if (m_currentCharges >= m_maxCapacity) return false;

            m_currentCharges = m_maxCapacity;

            UpdateDisplay();

            return true;
        }

        private void TryWaterNearest()
        {
            //--SKIP-CONDITIONS--
            if (m_currentCharges <= 0 || Time.time < m_nextUseTime || Singleton<GameStateManager>.Instance.IsPaused)
                return;

            Vector2 playerPosition = transform.position;

            float wateringRange = Singleton<PlayerStats>.Instance.GetBasePercentageStatResult(StatType.WateringRange);

            //square the total distance since we'll be using sqr mag
            float wateringReach = m_playerComponents.PlayerRadius + wateringRange + 1f;
            // For example, PlayerRadius 0.5 and watering range 1.5 give a reach of 3, compared as
            // 9 against squared distances.
            wateringReach *= wateringReach;

            FarmingPlotManager.PlotConditionDelegate conditionDelegate = (plot) =>
            {
                return (playerPosition - (Vector2)plot.transform.position).sqrMagnitude <= wateringReach && plot.NeedsWater;
            };

            FarmingPlot nearestPlot = m_plotManager.GetClosestPlot(playerPosition, conditionDelegate);

            // Without a plot in reach that needs water, no charge is spent and nothing waits, so
            // the search repeats next frame.
            if (nearestPlot)
            {
                //Water nearest plot, if it exists
                nearestPlot.WaterCrop(true);
                UseCharge();
            }
        }

        private void UseCharge()
        {

            m_currentCharges--;

            float wateringSpeed = Singleton<PlayerStats>.Instance.GetBasePercentageStatResult(StatType.WateringSpeed);
            // The wait is the inverse of the speed; for example, WateringSpeed 2 means half a
            // second between waterings.
            m_nextUseTime = Time.time + 1f / wateringSpeed;

            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            waterDisplay.UpdateDisplay(m_currentCharges, m_maxCapacity);
        }

        private void OnCapacityChange()
        {
            // Clamped to at least 1 and then rounded; for example, 4.6 gives a capacity of 5, and
            // a base of 0 still gives 1.
            float baseAdd = Mathf.Max(1f, Singleton<PlayerStats>.Instance.GetBaseAdd(StatType.WaterCapacity));

            m_maxCapacity = Mathf.RoundToInt(baseAdd);

            // This only lowers charges; a raised capacity leaves the current charges as they are
            // until Refill.
            if (m_currentCharges > m_maxCapacity)
            {
                m_currentCharges = m_maxCapacity;
            }

            // Runs on every capacity change at 20 or above, not only on the first crossing.
            if (m_maxCapacity >= 20)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Reach20WaterCapacity);
            }

            UpdateDisplay();
        }
    }
}

/*
 * Registers farming plots, advances each one's growth every unpaused frame, and tallies the plant,
 * water and harvest events that plots report. Each report updates counters, re-raises the matching
 * UnityAction with the plot, and may grant an achievement when a counter hits an exact threshold.
 * TimeKeeper events hooked in Start reset the daily counters and run the end-of-run check. Only
 * plots passed to AddPlot are updated or searched.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class FarmingPlotManager : Singleton<FarmingPlotManager>
    {
        /// <summary>
        /// Filter for GetClosestPlot; only plots for which it returns true are eligible.
        /// </summary>
        public delegate bool PlotConditionDelegate(FarmingPlot a_plot);


        public UnityAction<FarmingPlot> onCropPlanted;
        public UnityAction<FarmingPlot> onCropWatered;
        public UnityAction<FarmingPlot> onCropHarvest;
        public UnityAction<FarmingPlot> onWeaponHarvest;


        private List<FarmingPlot> m_plots = new List<FarmingPlot>(50);

        private int m_numCropsPlanted  = 0;
        private int m_numCropsWatered  = 0;
        private int m_numCropsHarvested  = 0;
        private int m_numWeaponsHarvested  = 0;
        private int m_cropsPlantedToday = 0;
        private int m_cropsHarvestedToday = 0;
        /// <summary>
        /// Rises on plant and falls on harvest, so it tracks the plots currently holding a crop.
        /// </summary>
        private int m_numOccupiedPlots = 0;
        /// <summary>
        /// Name hashes of the distinct Exp seed types harvested this run.
        /// </summary>
        private List<int> m_harvestedCropTypes = new List<int>();


        public int NumCropsHarvested => m_numCropsHarvested;


        private void Start()
        {
            TimeKeeper timeKeeper = Singleton<TimeKeeper>.Instance;
            timeKeeper.onNightEnded.AddListener(ResetDailyCounters);
            timeKeeper.onLastDayEnded.AddListener(TryGameEndAchievements);
        }

        private void Update()
        {
            // Growth is frozen while paused because no time is passed to the plots.
            if (Singleton<GameStateManager>.Instance.IsPaused) return;

            for (int i = 0; i < m_plots.Count; ++i) m_plots[i].UpdateGrowth(Time.deltaTime);
        }

        private void ResetDailyCounters()
        {
            m_cropsPlantedToday = 0;
            m_cropsHarvestedToday = 0;
        }

        private void TryGameEndAchievements()
        {
            // For example 130 harvests with 40 weapon harvests gives 90, which is under 100, so
            // the achievement is granted.
            if (m_numCropsHarvested - m_numWeaponsHarvested < 100)
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinUnder100CropHarvests);
        }


        public void AddPlot(FarmingPlot a_plot)
        {
            m_plots.Add(a_plot);
        }

        public void OnCropPlant(FarmingPlot a_plot)
        {
            m_numCropsPlanted++;
            m_cropsPlantedToday++;
            m_numOccupiedPlots++;
            onCropPlanted?.Invoke(a_plot);

            // Exact equality fires at the 50th planting of a day; the nightly reset lets it fire
            // again on a later day.
            if (m_cropsPlantedToday == 50)
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Plant50OneDay);

            // Fires whenever occupancy lands exactly on 48, including again after it drops and
            // climbs back.
            if (m_numOccupiedPlots == 48)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Occupy48Plots);

                // Compares each registered plot's seed asset name with the previous plot's; any
                // mismatch clears the flag.
                bool occupiedWithSameCrop = true;
                for (int i = 1; i < m_plots.Count; ++i)
                {
                    if (m_plots[i].PlantedSeed.name != m_plots[i - 1].PlantedSeed.name)
                        occupiedWithSameCrop = false;
                }

                if (occupiedWithSameCrop)
                    Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Fill48PlotsSameCrop);
            }
        }
        
        public void OnCropWater(FarmingPlot a_plot)
        {
            m_numCropsWatered++;
            onCropWatered?.Invoke(a_plot);
        }

        public void OnCropHarvest(FarmingPlot a_plot)
        {
            m_numCropsHarvested++;
            m_cropsHarvestedToday++;
            m_numOccupiedPlots--;
            onCropHarvest?.Invoke(a_plot);

            if (m_numCropsHarvested == 500)
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Harvest500CropsOneRun);

            int cropHash = a_plot.PlantedSeed.name.GetHashCode();
            if (a_plot.PlantedSeed.seedType == SeedType.Exp && !m_harvestedCropTypes.Contains(cropHash))
            {
                m_harvestedCropTypes.Add(cropHash);
                // Each type is recorded once, so this is reached exactly when the ninth distinct
                // Exp type is first harvested.
                if (m_harvestedCropTypes.Count == 9f)
                    Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.HarvestEachCropType);
            }
        }

        public void OnWeaponHarvest(FarmingPlot a_plot)
        {
            m_numWeaponsHarvested++;
            onWeaponHarvest?.Invoke(a_plot);
        }


        public FarmingPlot GetClosestPlot(Vector2 a_position, PlotConditionDelegate a_conditionDelegate)
        {
            FarmingPlot closestPlot = null;
            float closestSqrDistance = float.PositiveInfinity;

            for (int i = 0; i < m_plots.Count; ++i)
            {
                FarmingPlot plot = m_plots[i];
                float sqrDistance = (a_position - (Vector2)plot.transform.position).sqrMagnitude;
                // Distance is checked before the condition, so farther plots never call the
                // delegate. With strict greater-than, an equally near later plot that passes
                // replaces the earlier one. Returns null when nothing passes.
                if (sqrDistance > closestSqrDistance) continue;

                if (!a_conditionDelegate(plot)) continue;

                closestPlot = plot;
                closestSqrDistance = sqrDistance;
            }

            return closestPlot;
        }

        public FarmingPlot GetYoungestCrop()
        {
            FarmingPlot youngestPlot = null;
            float lowestGrowth = float.PositiveInfinity;

            for (int i = 0; i < m_plots.Count; ++i)
            {
                FarmingPlot plot = m_plots[i];
                // Skips empty and fully grown plots. Only strictly lower growth replaces the
                // current pick, so ties keep the first registered plot, and null means no growing
                // crop.
                if (!plot.IsOccupied || plot.GrowthPercent >= lowestGrowth || plot.IsFullyGrown) continue;

                youngestPlot = plot;
                lowestGrowth = plot.GrowthPercent;
            }

            return youngestPlot;
        }
    }
}

/*
 * Applies the configured stat change each time a crop is planted and the opposite change each time
 * one is harvested, so the net bonus rises and falls with the plots that hold crops.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class BoostStatPerPlotOccupiedReward : CustomLevelReward
    {
        [SerializeField] private CustomStatOption statChangePerPlotOccupied;

        private void Start()
        {
            FarmingPlotManager fpm = Singleton<FarmingPlotManager>.Instance;
            fpm.onCropPlanted += OnCropPlanted;
            fpm.onCropHarvest += OnCropHarvested;
        }

        private void OnCropPlanted(FarmingPlot a_plot) => statChangePerPlotOccupied.ApplyStatChange();

        private void OnCropHarvested(FarmingPlot a_plot)
        {
            statChangePerPlotOccupied.ApplyOppositeStatChange();
        }
    }
}

/*
 * Drops experience at each newly planted plot. The amount starts at expPerRewardTier and grows by
 * that much with each extra selection, so with the default it is 50, then 100, then 150.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class ExpOnPlantReward : CustomLevelReward
    {
        [SerializeField] private float expPerRewardTier = 50;

        private float m_expToDrop;

        private void Start()
        {
            m_expToDrop = expPerRewardTier;
            Singleton<FarmingPlotManager>.Instance.onCropPlanted += OnCropPlanted;
        }

        public override void OnAdditionalSelection()
        {
            m_expToDrop += expPerRewardTier;
        }

        private void OnCropPlanted(FarmingPlot a_plot)
        {
            Singleton<ExpEmitter>.Instance.EmitLoot(a_plot.transform.position, m_expToDrop, true);
        }
    }
}

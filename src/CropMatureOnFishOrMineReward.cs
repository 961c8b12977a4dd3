namespace Elvinor.FrogeSurvivors
{
    public class CropMatureOnFishOrMineReward : CustomLevelReward
    {
        private void Start()
        {
            MiningOreManager mom = Singleton<MiningOreManager>.Instance;
            mom.onOreMined += OnFishOrMineComplete;

            FishingManager fm = Singleton<FishingManager>.Instance;
            fm.onFishCaught += OnFishOrMineComplete;
        }

        /// <summary>
        /// Only the youngest crop is matured, and only if one exists.
        /// </summary>
        private void OnFishOrMineComplete()
        {
            FarmingPlot youngestCrop = Singleton<FarmingPlotManager>.Instance.GetYoungestCrop();
            if (youngestCrop != null)
            {
                youngestCrop.MatureInstantly();
            }
        }
    }
}

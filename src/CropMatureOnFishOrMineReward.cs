/*
 * Whenever an ore is mined or a fish is caught, the youngest crop is matured at once; nothing
 * happens if the plot manager returns no crop.
 */
namespace Elvinor.FrogeSurvivors
{
    public class CropMatureOnFishOrMineReward : CustomLevelReward
    {
        private void Start()
        {
            Singleton<MiningOreManager>.Instance.onOreMined += OnFishOrMineComplete;

            Singleton<FishingManager>.Instance.onFishCaught += OnFishOrMineComplete;
        }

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

/*
 * Grants one point of shield health when the reward starts, and another each time the TimeKeeper's
 * night-ended event fires.
 */
namespace Elvinor.FrogeSurvivors
{
    public class AddShieldReward : CustomLevelReward
    {
        private void Start()
        {
            AddShield();
            Singleton<TimeKeeper>.Instance.onNightEnded.AddListener(AddShield);
        }

        private void AddShield()
        {
            Singleton<PlayerComponents>.Instance.PlayerHealth.AddShieldHealth(1);
        }
    }
}

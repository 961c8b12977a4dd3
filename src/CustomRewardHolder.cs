/*
 * Spawns a copy of a reward prefab as a child of this singleton and returns the copy.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class CustomRewardHolder : Singleton<CustomRewardHolder>
    {
        public CustomLevelReward SpawnReward(CustomLevelReward a_reward) => Instantiate(a_reward, transform);
    }
}

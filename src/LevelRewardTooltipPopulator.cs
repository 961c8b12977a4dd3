/*
 * On each enable, rebuilds the reward entries under this object. Old LevelRewardTooltipInfo
 * children are destroyed, then one entry is spawned per reward in
 * LevelUpRewardInstance.RewardInventory, in reverse order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class LevelRewardTooltipPopulator : MonoBehaviour
    {
        [SerializeField] private LevelRewardTooltipInfo rewardTooltipPrefab;
        
        private void OnEnable()
        {
            // Entries from an earlier opening go first, so each reward is listed once.
            foreach (var oldReward in GetComponentsInChildren<LevelRewardTooltipInfo>(true))
            {
                Destroy(oldReward.gameObject);
            }

            // The inventory is copied so that reversing the list does not reorder the shared
            // inventory. For example, A, B, C is listed as C, B, A.
            var rewards = new List<LevelUpRewardInstance>(LevelUpRewardInstance.RewardInventory);
            rewards.Reverse();

            foreach (var reward in rewards)
            {
                var newReward = Instantiate(rewardTooltipPrefab, transform);
                
                newReward.BindReward(reward);
            }
        }
    }
}

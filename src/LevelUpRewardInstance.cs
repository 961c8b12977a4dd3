/*
 * Tracks how often one level-up reward has been taken and applies its effects on each pick.
 * OnSelected raises the count; the first selection also adds the instance to a static inventory
 * shared by every instance, boosts its display weight and spawns its custom reward objects, while
 * later selections notify those spawned objects instead. Stat changes run on every selection, with
 * effectiveness changes held back until the others are applied.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class LevelUpRewardInstance
    {
        private const float CHOSEN_PROBABILITY_MULTIPLIER = 2;

        /// <summary>
        /// Static, so it outlives any single menu; ClearInventory is the way to empty it.
        /// </summary>
        private static List<LevelUpRewardInstance> m_rewardInventory = new List<LevelUpRewardInstance>(50);

        public static List<LevelUpRewardInstance> RewardInventory => m_rewardInventory;

        private LevelUpRewardProps m_rewardsSO;
        private List<CustomLevelReward> m_customRewardInstances = new List<CustomLevelReward>();

        public int NumTimesSelected { get; private set; }
        public float DisplayProbability { get; private set; }
        public LevelUpRewardProps RewardsSO => m_rewardsSO;

        public LevelUpRewardInstance(LevelUpRewardProps a_rewardsSO)
        {
            m_rewardsSO = a_rewardsSO;
            DisplayProbability = m_rewardsSO.GetBaseProbability();
        }

        public static void ClearInventory()
        {
            m_rewardInventory.Clear();
        }

        public bool CanBeDisplayed()
        {
            // Hides the reward once its count reaches maxQuantity; with a maxQuantity of 0 it is
            // never shown.
            return NumTimesSelected < m_rewardsSO.maxQuantity;
        }

        public void OnSelected()
        {
            NumTimesSelected++;

            if(NumTimesSelected <= 1)
            {
                m_rewardInventory.Add(this);
                // After the first pick the weight becomes base times two plus 100, so a rare
                // reward goes from 50 to 200.
                DisplayProbability *= CHOSEN_PROBABILITY_MULTIPLIER;
                DisplayProbability += 100;

                for (int i = 0; i < m_rewardsSO.reward.customRewardPrefabs.Count; i++)
                {
                    CustomLevelReward customReward = Singleton<CustomRewardHolder>.Instance.SpawnReward(m_rewardsSO.reward.customRewardPrefabs[i]);
                    m_customRewardInstances.Add(customReward);
                }
            }
            else
            {
                foreach (CustomLevelReward customReward in m_customRewardInstances)
                {
                    customReward.OnAdditionalSelection();
                }
            }

            // Effectiveness changes are applied last, so the other changes of this same selection
            // go in before any effectiveness change does.
            List<CustomStatOption> effectivenessOptions = new List<CustomStatOption>();

            foreach (CustomStatOption statChange in m_rewardsSO.reward.statChanges)
            {
                if(statChange.statChangeType == StatChangeType.Effectiveness)
                {
                    effectivenessOptions.Add(statChange);
                }
                else
                {
                    statChange.ApplyStatChange();
                }
            }

            foreach (CustomStatOption item in effectivenessOptions)
            {
                item.ApplyStatChange();
            }
        }
    }
}

/*
 * Defines a level-up reward as an asset: its display title, sprite, rarity, reward payload and how
 * many times it may be taken. GetBaseProbability turns the rarity into a starting weight from a
 * shared lookup table. LevelUpReward bundles the custom reward prefabs with the stat changes that
 * a selection applies.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    [CreateAssetMenu(fileName = "New LevelUpRewardProps", menuName = "Custom Props/LevelUpRewardProps")]
    public class LevelUpRewardProps : ScriptableObject
    {
        public const float COMMON_PROBABILITY = 100;
        public const float UNCOMMON_PROBABILITY = 75;
        public const float RARE_PROBABILITY = 50;
        public const float EPIC_PROBABILITY = 30;
        public const float LEGENDARY_PROBABILITY = 20;

        [InfoBox("IMPORTANT: Be sure to add new rewards to the LevelUpMenu prefab if you want them to appear when levelling up", EInfoBoxType.Normal)]
        public string displayTitle;
        public Sprite displaySprite;
        public LevelUpRewardRarity rarity;
        public LevelUpReward reward;
        public int maxQuantity = 1;

        /// <summary>
        /// Static, so one table serves every asset; it is filled lazily on the first
        /// GetBaseProbability call.
        /// </summary>
        private static Dictionary<LevelUpRewardRarity, float> s_rarityProbabilities = new Dictionary<LevelUpRewardRarity, float>();


        public float GetBaseProbability()
        {
            // Fills only while empty, so the five Add calls run once and never meet duplicate
            // keys.
            if (s_rarityProbabilities.Count <= 0)
            {
                s_rarityProbabilities.Add(LevelUpRewardRarity.Common, COMMON_PROBABILITY);
                s_rarityProbabilities.Add(LevelUpRewardRarity.Uncommon, UNCOMMON_PROBABILITY);
                s_rarityProbabilities.Add(LevelUpRewardRarity.Rare, RARE_PROBABILITY);
                s_rarityProbabilities.Add(LevelUpRewardRarity.Epic, EPIC_PROBABILITY);
                s_rarityProbabilities.Add(LevelUpRewardRarity.Legendary, LEGENDARY_PROBABILITY);
            }

            // A rarity without an entry in the table makes this indexer throw
            // KeyNotFoundException.
            return s_rarityProbabilities[rarity];
        }
    }

    [System.Serializable]
    public class LevelUpReward
    {
        public List<CustomLevelReward> customRewardPrefabs = new List<CustomLevelReward>();
        public List<CustomStatOption> statChanges = new List<CustomStatOption>();
    }
}

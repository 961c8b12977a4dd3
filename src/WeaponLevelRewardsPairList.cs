/*
 * Asset listing pairs of weapon level rewards; each pair holds two WeaponLevelReward entries, and
 * each entry is a list of stat and value changes.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    [System.Serializable]
    public class WeaponLevelReward
    {
        public List<StatValuePair> statChanges = new List<StatValuePair>();
    }

    [CreateAssetMenu(fileName = "New WeaponLevelRewards", menuName = "Custom Props/WeaponLevelRewards")]
    public class WeaponLevelRewardsPairList : ScriptableObject
    {
        /// <summary>
        /// Public despite its m_ prefix, so Unity serializes it and shows it in the inspector.
        /// </summary>
        public List<WeaponLevelRewardsPair> m_rewardsList = new List<WeaponLevelRewardsPair>();

    }

    [System.Serializable]
    public class WeaponLevelRewardsPair
    {
        public WeaponLevelReward option1;
        public WeaponLevelReward option2;
    }
}

/*
 * Describes one permanent stat upgrade bought between runs: the stat it raises, its tier cap and
 * its cost figures. Its id, taken from the stat data, is the key PersistentUpgrades uses to save
 * and load the tier.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    [CreateAssetMenu(fileName = "New PersistentStatUpgrade", menuName = "Custom Props/PersistentStatUpgrade")]
    public class PersistentStatUpgrade : ScriptableObject
    {
        [InfoBox("IMPORTANT: When adding a new persistent stat upgrade, drag the SO onto the appropriate upgrade tree node AND add to the array on the PersistentUpgrades object (found on the PersistentManagers prefab)", EInfoBoxType.Warning)]
        [HorizontalLine(2f, EColor.Black)]
        [InfoBox("The 'Stat Value' field is used as the increase amount per tier", EInfoBoxType.Normal)]
        public CustomStatOption statData;
        /// <summary>
        /// Highest tier TrySetStatTier accepts; tiers run from 0 through this value inclusive.
        /// </summary>
        public int maxTier = 5;
        public int baseCost = 250;
        public int costIncreasePerTier = 100;


        public string GetStatUpgradeId()
        {
            return statData.GetStatChangeId();
        }

        public string GetStatChangeLine()
        {
            return statData.GetStatChangeLine();
        }
    }
}

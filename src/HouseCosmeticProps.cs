/*
 * Holds one purchasable house cosmetic as an asset: its price, shown text, icon, interior or
 * exterior flag and whether it starts owned. The hidden fields are filled at startup by
 * HouseCosmeticsTracker with the item's group position, its save key and its loaded save data.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    [CreateAssetMenu(fileName = "New HouseCosmeticProps", menuName = "Custom Props/HouseCosmeticProps", order = 0)]
    public class HouseCosmeticProps : ScriptableObject
    {
        [InfoBox("IMPORTANT: ADD NEW HOUSE COSMETIC PROPS TO THE APPROPRIATE LIST UNDER Prefabs->PersistentManagers->House Cosmetics Tracker\n\nAlso be sure to link it on the associated DecorCosmeticObject in scene")]
        public int cost;
        public string displayName;
        public string description;
        public Sprite sprite;
        public bool isInterior;
        public bool unlockedByDefault;

        [HideInInspector] public int groupId;
        /// <summary>
        /// groupIndex is the position in the item's own interior or exterior array; groupId is
        /// offset so exterior groups come after interior ones.
        /// </summary>
        [HideInInspector] public int groupIndex;
        [HideInInspector] public string cosmeticId;
        [HideInInspector] public HouseCosmeticItemSaveData saveData;

        public static string CosmeticId(int a_groupNum, int a_cosmeticNum, bool a_isInterior)
        {
            // For example, CosmeticId(3, 2, true) gives "i3c2" and CosmeticId(3, 2, false) gives
            // "g3c2".
            return (a_isInterior ? "i" : "g") + a_groupNum + "c" + a_cosmeticNum;
        }
    }
}

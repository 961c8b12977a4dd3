/*
 * Keeps the interior and exterior cosmetic groups set in the inspector. On Awake it stamps each
 * cosmetic with its group position and save key, loads its saved state and fixes the selection so
 * each group has at most one selected item, falling back to the group's default-owned item. It
 * also counts items bought beyond the defaults and completes the 1, 5 and 10 purchase
 * achievements. Other code reports purchases through OnNewUnlock and per-item changes through
 * OnInstanceUpdated, which saves that item's data under its id.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class HouseCosmeticsTracker : Singleton<HouseCosmeticsTracker>
    {
        public static string SAVE_FILE_NAME = "home.balls";

        [SerializeField] private HouseCosmeticGroup[] interiorCosmeticsGroups = new HouseCosmeticGroup[0];
        [SerializeField] private HouseCosmeticGroup[] exteriorCosmeticsGroups = new HouseCosmeticGroup[0];

        public HouseCosmeticGroup[] InteriorCosmeticsGroups => interiorCosmeticsGroups;

        public HouseCosmeticGroup[] ExteriorCosmeticsGroups => exteriorCosmeticsGroups;

        /// <summary>
        /// Counts owned items that were not unlocked by default. It starts with those found while
        /// loading, and each later purchase adds one.
        /// </summary>
        private int m_numBought = 0;


        protected override void Awake()
        {
            base.Awake();
            
            InitCosmetics();
        }

        private void InitCosmetics()
        {
            InitGroupsList(interiorCosmeticsGroups);
            // Exterior groupIds are offset by the interior group count. For example, with 3
            // interior groups, exterior group 0 gets groupId 3.
            InitGroupsList(exteriorCosmeticsGroups, interiorCosmeticsGroups.Length);
        }


        public void OnInstanceUpdated(HouseCosmeticProps a_cosmeticProps)
        {
            // Writes to the same file name that HouseShopMenu.OnDisable later passes to
            // ESHelper.StoreCachedFile.
            SaveField(a_cosmeticProps.cosmeticId, a_cosmeticProps.saveData);
        }

        public void OnNewUnlock()
        {
            m_numBought++;
            TryNumBoughtAchievements();
        }

        private void SaveField(string a_fieldName, HouseCosmeticItemSaveData a_itemData)
        {
            ESHelper.Save(a_fieldName, a_itemData, SAVE_FILE_NAME);
        }

        public HouseCosmeticGroup GetCosmeticGroup(HouseCosmeticProps a_props)
        {
            // This uses groupIndex, not groupId, because each array is indexed from zero on its
            // own.
            if (a_props.isInterior)
            {
                return InteriorCosmeticsGroups[a_props.groupIndex];
            }
            else
            {
                return ExteriorCosmeticsGroups[a_props.groupIndex];
            }
        }


        private void TryNumBoughtAchievements()
        {
            // The thresholds are not exclusive, so every call completes each achievement whose
            // count has been reached, including ones completed earlier.
            if (m_numBought >= 1)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.Buy1Decor);
            }
            if (m_numBought >= 5)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.Buy5Decor);
            }
            if (m_numBought >= 10)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.Buy10Decor);
            }
        }


        private void InitGroupsList(HouseCosmeticGroup[] a_groups, int a_addGroupId = 0)
        {
            for (int i = 0; i < a_groups.Length; i++)
            {
                var hasBeenSelected = false;
                var group = a_groups[i];
                for (int j = 0; j < group.groupedCosmetics.Length; j++)
                {
                    var groupedCosmetic = group.groupedCosmetics[j];
                    groupedCosmetic.groupIndex = i;
                    groupedCosmetic.groupId = i + a_addGroupId;
                    groupedCosmetic.cosmeticId = HouseCosmeticProps.CosmeticId(groupedCosmetic.groupId, j,
                        true);

                    // The loaded save data is attached to the shared props asset, so every reader
                    // of a_props.saveData sees the same object.
                    groupedCosmetic.saveData = ESHelper.Load<HouseCosmeticItemSaveData>(groupedCosmetic.cosmeticId, SAVE_FILE_NAME);

                    // A default item is always marked owned and becomes the group default. If
                    // several items are default, the last one in array order wins.
                    if (groupedCosmetic.unlockedByDefault)
                    {
                        groupedCosmetic.saveData.unlocked = true;
                        group.groupDefault = groupedCosmetic;
                    }

                    // Only the first saved-selected item in array order keeps its selection. For
                    // example, if items 1 and 3 were both saved as selected, item 3 is cleared.
                    groupedCosmetic.saveData.selected = groupedCosmetic.saveData.selected && !hasBeenSelected;
                    hasBeenSelected |= groupedCosmetic.saveData.selected;
                    
                    // Owned items loaded from the save count toward m_numBought, so the purchase
                    // achievements are checked again on every load.
                    if (groupedCosmetic.saveData.unlocked == true && !groupedCosmetic.unlockedByDefault)
                    {
                        m_numBought++;
                        TryNumBoughtAchievements();
                    }
                }

                // If nothing in the group is selected, the default is selected. A group without a
                // default item can end up with none selected.
                if (!hasBeenSelected && group.groupDefault)
                {
                    group.groupDefault.saveData.selected = true;
                }
            }
        }

    }

    /// <summary>
    /// A named list of mutually exclusive cosmetics. groupDefault is assigned by InitGroupsList
    /// rather than in the inspector.
    /// </summary>
    [System.Serializable]
    public class HouseCosmeticGroup
    {
        public HouseCosmeticProps[] groupedCosmetics = new HouseCosmeticProps[0];

        [HideInInspector]
        public HouseCosmeticProps groupDefault;
    }
    
    
}

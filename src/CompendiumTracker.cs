/*
 * Keeps a completion flag for each compendium entry, keyed by the entry's integer value as a
 * string. Awake builds the table from the serialized entry list, overwrites the flags with saved
 * values and then checks whether any collection achievements are now earned. FillEntry marks one
 * entry, saves it and checks the achievements again. The achievement checks scan fixed numeric
 * ranges of CompendiumEntry, so each ID they reach must be in the serialized list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// A reference type, so GetEntryData hands out the same instance that FillEntry later updates,
    /// and callers see the change.
    /// </summary>
    public class CompendiumUnlockInstance
    {
        public bool isComplete;
        
        public CompendiumUnlockInstance()
        {
            isComplete = false;
        }
    }

    public class CompendiumTracker : Singleton<CompendiumTracker>
    {
        /// <summary>
        /// DemoProgressCheckMenu also uses this name to detect and delete the compendium save.
        /// </summary>
        public const string SAVE_FILE_NAME = "compendium.balls";

        [SerializeField] List<CompendiumEntryProps> compendiumEntryList = new List<CompendiumEntryProps>();
        private Dictionary<string, CompendiumUnlockInstance> m_compendiumUnlocks = new Dictionary<string, CompendiumUnlockInstance>();

        protected override void Awake()
        {
            base.Awake();
            InitCompendium();
        }

        private void OnDisable()
        {
            // On disable, passes the compendium file name to ESHelper.StoreCachedFile, which pairs
            // with the ESHelper.Save calls in FillEntry.
            ESHelper.StoreCachedFile(SAVE_FILE_NAME);
        }

        //This creates a dictionary containing all unlocks and their current unlock state
        private void InitCompendium()
        {
            // Starts from an empty table, so every key comes only from the list below.
            m_compendiumUnlocks = new Dictionary<string, CompendiumUnlockInstance>();

            foreach (CompendiumEntryProps entryProps in compendiumEntryList)
            {
                // Dictionary.Add throws on a duplicate key, so each entry ID may appear only once
                // in the list.
                AddEntry(entryProps.EntryID);
            }

            // Loading must come before the achievement check so that saved completions count
            // toward it.
            TryLoadSaveData();
            TryEntryFillAchievements();
        }

        private void AddEntry(CompendiumEntry a_entry)
        {
            m_compendiumUnlocks.Add(GetEntryName(a_entry), new CompendiumUnlockInstance());            
        }

        public CompendiumUnlockInstance GetEntryData(CompendiumEntry a_entry)
        {
            if (a_entry == CompendiumEntry.None)
            {
                return null;
            }
            
            // Throws KeyNotFoundException for an entry that is not in compendiumEntryList.
            return m_compendiumUnlocks[GetEntryName(a_entry)];
        }

        public bool IsComplete(CompendiumEntry a_entry)
        {
            return m_compendiumUnlocks[GetEntryName(a_entry)].isComplete;
        }
        
        public void FillEntry(CompendiumEntry a_entry)
        {
            CompendiumUnlockInstance data = m_compendiumUnlocks[GetEntryName(a_entry)];            
            
            // An entry that is already complete returns early, with no new save and no new
            // achievement check.
            if (data.isComplete)
            {
                return;
            }

            data.isComplete = true;
            ESHelper.Save(GetEntryName(a_entry), true, SAVE_FILE_NAME);
            
            TryEntryFillAchievements();
        }

        private void TryLoadSaveData()
        {
            foreach (string entryName in m_compendiumUnlocks.Keys.ToList())
            {
                // Each key is loaded with a default of false, so entries absent from the save file
                // start incomplete.
                m_compendiumUnlocks[entryName].isComplete = ESHelper.Load(entryName, SAVE_FILE_NAME, false);
            }
        }

        private string GetEntryName(CompendiumEntry a_entry)
        {
            // For example, an entry whose enum value is 1003 is stored under "1003".
            return ((int)a_entry).ToString();
        }

        private void TryEntryFillAchievements()
        {
            AchievementTracker achievements = Singleton<AchievementTracker>.Instance;

            // All ranges are inclusive. For example, spring covers 1000 to 1010, which is 11
            // entries.
            int fishStart = 1000;
            int springFishEnd = 1010;
            int summerFishStart = 1025;
            int summerFishEnd = 1036;
            int autumnFishStart = 1050;
            int autumnFishEnd = 1060;
            int winterFishStart = 1075;
            int winterFishEnd = 1085;
            int oreStart = 1100;
            int oreEnd = 1108;
            
            bool hasAllSpringFish = true;
            bool hasAllSummerFish = true;
            bool hasAllAutumnFish = true;
            bool hasAllWinterFish = true;
            bool hasAllOre = true;

            // The loop stops at the first incomplete entry, so later IDs in the range are not
            // looked up.
            for (int i = fishStart; i <= springFishEnd; i++)
            {
                if (!IsComplete((CompendiumEntry)i))
                {
                    hasAllSpringFish = false;
                    break;
                }
            }
            
            if (hasAllSpringFish)
            {
                achievements.CompleteAchievement(Achievement.AllSpringFish);
            }

            for (int i = summerFishStart; i <= summerFishEnd; i++)
            {
                // Mola is skipped, so the summer set counts as complete without it.
                if (i == (int)CompendiumEntry.Mola)
                {
                    continue;
                }
                
                if (!IsComplete((CompendiumEntry)i))
                {
                    hasAllSummerFish = false;
                    break;
                }
            }
            
            if (hasAllSummerFish)
            {
                achievements.CompleteAchievement(Achievement.AllSummerFish);
            }
            
            for (int i = autumnFishStart; i <= autumnFishEnd; i++)
            {
                if (!IsComplete((CompendiumEntry)i))
                {
                    hasAllAutumnFish = false;
                    break;
                }
            }
            
            if (hasAllAutumnFish)
            {
                achievements.CompleteAchievement(Achievement.AllAutumnFish);
            }
            
            for (int i = winterFishStart; i <= winterFishEnd; i++)
            {
                if (!IsComplete((CompendiumEntry)i))
                {
                    hasAllWinterFish = false;
                    break;
                }
            }
            
            if (hasAllWinterFish)
            {
                achievements.CompleteAchievement(Achievement.AllWinterFish);
            }
            
            for (int i = oreStart; i <= oreEnd; i++)
            {
                if (!IsComplete((CompendiumEntry)i))
                {
                    hasAllOre = false;
                    break;
                }
            }
            
            if (hasAllOre)
            {
                achievements.CompleteAchievement(Achievement.AllOre);
            }

            // This reads AchievementTracker state, so season achievements completed in earlier
            // sessions also count toward CompleteCompendium.
            if (achievements.IsComplete(Achievement.AllSpringFish) &&
                achievements.IsComplete(Achievement.AllSummerFish) &&
                achievements.IsComplete(Achievement.AllAutumnFish) &&
                achievements.IsComplete(Achievement.AllWinterFish) &&
                achievements.IsComplete(Achievement.AllOre))
            {
                achievements.CompleteAchievement(Achievement.CompleteCompendium);
            }
        }
    }
}

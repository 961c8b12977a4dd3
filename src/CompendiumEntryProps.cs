/*
 * Defines a ScriptableObject asset with the display data for one compendium entry. Enum fields are
 * exposed as strings with spaces added between words. The unlock state is looked up from the
 * CompendiumTracker singleton by the entry's ID.
 */
using System.Text.RegularExpressions;
using NaughtyAttributes;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    [CreateAssetMenu(fileName = "New CompendiumEntryProps", menuName = "Custom Props/CompendiumEntryProps")]
    public class CompendiumEntryProps : ScriptableObject
    {
        [SerializeField] private string entryName;
        [SerializeField] private CompendiumEntry entryID;
        [SerializeField] private EntryType entryType;
        [SerializeField] private EntryRarity entryRarity;
        [SerializeField] private EntrySeason entrySeason;
        [SerializeField] private Sprite entrySprite;
        [TextArea(15, 20)][SerializeField] private string entryDescription;

        //PROP ACCESSORS********************

        public string EntryName => entryName;
        /// <summary>
        /// The regex inserts a space before an uppercase letter that follows a lowercase one, or
        /// before a non-initial uppercase letter followed by a lowercase one. For example
        /// "SpringFish" becomes "Spring Fish" and "ABCFish" becomes "ABC Fish".
        /// </summary>
        public string EntryType => Regex.Replace(entryType.ToString(), "((?<=\\p{Ll})\\p{Lu})|((?!\\A)\\p{Lu}(?>\\p{Ll}))", " $0");        
        public string EntryRarity => Regex.Replace(entryRarity.ToString(), "((?<=\\p{Ll})\\p{Lu})|((?!\\A)\\p{Lu}(?>\\p{Ll}))", " $0");
        public string EntrySeason => Regex.Replace(entrySeason.ToString(), "((?<=\\p{Ll})\\p{Lu})|((?!\\A)\\p{Lu}(?>\\p{Ll}))", " $0");
        /// <summary>
        /// Returns null when entryID is None, because GetEntryData does so.
        /// </summary>
        public CompendiumUnlockInstance UnlockData => Singleton<CompendiumTracker>.Instance.GetEntryData(entryID);
        public CompendiumEntry EntryID => entryID;

        public bool IsAchievementLocked()
        {
            // Requires an entryID other than None, since UnlockData is null for None.
            return !UnlockData.isComplete;
        }

        public Sprite EntrySprite => entrySprite;
        public string EntryDescription => entryDescription;
    }
}

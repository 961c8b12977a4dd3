/*
 * Shows a compendium entry's sprite, name, rarity, season and description, replacing every text
 * with "???" and blacking out the sprite while the entry is still locked by an achievement.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class CompendiumInfoDisplay : MonoBehaviour
    {
        #region Members

        [SerializeField]
        private Image    entrySprite;
        [SerializeField]
        private TMP_Text entryNameDisplay;
        [SerializeField]
        private TMP_Text entryRarityDisplay;
        [SerializeField]
        private TMP_Text entrySeasonDisplay;
        [SerializeField]
        private TMP_Text entryDescriptionDisplay;

        #endregion

        #region Methods

        /// <summary>Updates the display to show info about a compendium entry.</summary>
        public void UpdateEntryInfo(CompendiumEntryProps a_entryData)
        {
            entrySprite.sprite = a_entryData.EntrySprite;
            // Resizes the image to the sprite's own pixel size, so entries with differently sized
            // sprites each display at their natural size.
            entrySprite.SetNativeSize();

            if (a_entryData.IsAchievementLocked())
            {
                entryNameDisplay.text = "???";
                entryRarityDisplay.text = "???";
                entrySeasonDisplay.text = "???";
                entryDescriptionDisplay.text = "???";
                // The real sprite is still assigned when locked; tinting it black leaves only its
                // silhouette, and the unlocked branch sets white again because the same image is
                // reused for every entry.
                entrySprite.color = Color.black;
            }
            else
            {
                entryNameDisplay.text = a_entryData.EntryName;
                entryRarityDisplay.text = a_entryData.EntryRarity;
                entrySeasonDisplay.text = a_entryData.EntrySeason;
                entrySprite.color = Color.white;
                entryDescriptionDisplay.text = a_entryData.EntryDescription;
            }
        }

        #endregion
    }
}

/*
 * Fills a panel with a character's portrait, starting weapon sprite, name and stat lines, taking
 * the character either from the selection holder singleton or from a serialized asset. Awake does
 * its setup once behind a flag, and UpdateCharacter calls Awake first, so an outside call that
 * arrives before the object wakes still runs that setup exactly once. Awake in turn calls
 * UpdateCharacter, and setting the flag first stops the two from looping. A character still locked
 * behind an achievement shows the blocked sprite, "???" and its unlock condition instead of its
 * real data.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class CharacterInfoDisplay : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// Inverted flag read by the ShowIf attribute, so characterData only appears in the
        /// inspector while useSelectedCharacter is off.
        /// </summary>
        private bool UseCustomSetCharacter => !useSelectedCharacter;

        #endregion

        #region Members

        [SerializeField]
        private bool       useSelectedCharacter;
        [SerializeField]
        [ShowIf(nameof(UseCustomSetCharacter))]
        private CharacterProps characterData;
        [SerializeField]
        private Image      characterImage;
        [SerializeField]
        private Image      startWeaponImage;
        [SerializeField]
        private TMP_Text   characterNameDisplay;
        [SerializeField]
        private TMP_Text   characterStatsDisplay;
        [SerializeField]
        private Sprite     achievementBlockedSprite;

        private bool       m_didInit;

        #endregion

        #region Methods

        /// <summary>Grabs the selected character's props, if it has been enabled.</summary>
        private void Awake()
        {
            if (m_didInit)
            {
                return;
            }

            // Must be set before the UpdateCharacter calls below, because UpdateCharacter calls
            // Awake again and would otherwise recurse.
            m_didInit = true;

            if (useSelectedCharacter)
            {
                UpdateCharacter(CharacterSelectionHolder.Instance.SelectedCharacterProps);
            }
            else if (characterData)
            {
                UpdateCharacter(characterData);
            }
            else
            {
                // With no character source only the texts are cleared; the images keep whatever
                // sprites they already had.
                characterNameDisplay.text = string.Empty;
                characterStatsDisplay.text = string.Empty;
            }
        }

        /// <summary>Updates the display props so they display info about the selected character.</summary>
        public void UpdateCharacter(CharacterProps a_newProps)
        {
            Awake();

            if (a_newProps.IsAchievementLocked())
            {
                if (characterImage)
                {
                    characterImage.sprite = achievementBlockedSprite;
                }

                if (startWeaponImage)
                {
                    startWeaponImage.sprite = achievementBlockedSprite;
                }

                characterNameDisplay.text = "???";
                // The name is hidden as "???" and the stats text is replaced by the achievement's
                // unlock condition.
                characterStatsDisplay.text = $"{a_newProps.AchievementData.condition} to unlock";
            }
            else
            {
                if (characterImage)
                {
                    // Every child sprite renderer carrying the player sprite tag overwrites the
                    // image, so if several match, the last one found is shown.
                    foreach (SpriteRenderer sr in a_newProps.characterPrefab.GetComponentsInChildren<SpriteRenderer>())
                    {
                        if (sr.CompareTag(Constants.playerSpriteTag))
                        {
                            characterImage.sprite = sr.sprite;
                        }
                    }
                }

                if (startWeaponImage)
                {
                    // Passing true includes inactive children, so the weapon manager is found even
                    // if its object in the prefab is disabled.
                    startWeaponImage.sprite = a_newProps.characterPrefab.GetComponentInChildren<WeaponManager>(true)
                                                        .StartWeaponPrefab.WeaponSprite;
                }

                characterNameDisplay.text = a_newProps.GetCharacterName();
                characterStatsDisplay.text = GetStatChangesString(a_newProps);
            }
        }

        /// <summary>Gets a string that contains a new-line separated list of all stat changes.</summary>
        private string GetStatChangesString(CharacterProps a_props)
        {
            string allStatChanges = string.Empty;

            // Reward texts come first, then stat change lines, each followed by a newline, so the
            // result ends in a trailing newline and is empty when both lists are empty.
            foreach (CustomLevelReward customFunctionalityPrefab in a_props.customFunctionalityPrefabs)
            {
                allStatChanges += $"{customFunctionalityPrefab.RewardText}\n";
            }

            foreach (CustomStatOption statChange in a_props.characterStats)
            {
                allStatChanges += $"{statChange.GetStatChangeLine()}\n";
            }

            return allStatChanges;
        }

        #endregion
    }
}

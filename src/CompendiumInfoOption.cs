using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Grid button for one compendium entry that pushes it to the compendium menu on hover.
    /// </summary>
    public class CompendiumInfoOption : MonoBehaviour
    {
        #region Members

        [SerializeField]
        private CompendiumEntryProps entryProps;
        [SerializeField]
        private Image entryImage;

        private CompendiumMenu m_compendiumMenu;

        #endregion

        #region Methods

        /// <summary>Caches a reference to the compendium menu.</summary>
        private void Awake()
        {
            // The true argument also finds a menu that is inactive when this option wakes.
            m_compendiumMenu = FindObjectOfType<CompendiumMenu>(true);
        }

        /// <summary>Initializes the entry with either the correct sprite or the locked sprite.</summary>
        private void OnEnable()
        {
            entryImage.sprite = entryProps.EntrySprite;
            // White is reset first because pooled or re-enabled options may still carry a previous
            // black tint.
            entryImage.color  = Color.white;

            if (entryProps.IsAchievementLocked())
            {
                entryImage.color = Color.black;
                return;
            }
        }

        /// <summary>Sends a message to update the compendium menu's display info when hovered.</summary>
        public void OnHover()
        {
            if (!m_compendiumMenu)
            {
                // Awake may not have run yet, or the menu may not have existed then, so the lookup
                // is retried.
                Awake();
            }

            m_compendiumMenu.OnEntryHovered(entryProps);
        }

        #endregion
    }
}

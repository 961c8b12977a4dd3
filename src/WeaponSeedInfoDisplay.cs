/*
 * Fills the weapon seed info panel from a SeedBuyOption and forwards buy requests to the option
 * selected last. Hovering only shows the data. Selecting also stamps LastSelectionTime, notifies
 * ShopInfoBoxManager and remembers the option, so the panel can later be restored or bought from.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class WeaponSeedInfoDisplay : MonoBehaviour
    {
        [SerializeField] TMP_Text seedNameDisplay  = null;
        [SerializeField] Image    seedImage        = null;
        [SerializeField] TMP_Text quantityDisplay  = null;
        [SerializeField] TMP_Text costDisplay      = null;
        [SerializeField] TMP_Text descriptionDisplay = null;
        [SerializeField] TMP_Text critDamageDisplay = null;

        /// <summary>
        /// Last time this was selected.
        /// </summary>
        public float LastSelectionTime { get; private set; } = float.NegativeInfinity;

        SeedBuyOption    m_selectedSeedOption = null;
        ShopInfoBoxManager m_infoBoxManager    = null;

        void Awake()
        {
            m_infoBoxManager =
                GetComponentInParent< ShopInfoBoxManager >(true);
        }

        public void ResetSelected()
        {
            m_selectedSeedOption = null;
        }

        public void OnHover(SeedBuyOption a_seedOption)
        {
            PopulateInfo(a_seedOption);

        }

        public void OnHoverEnd(SeedBuyOption a_seedOption)
        {
            // Asks the manager to restore whichever panel was selected most recently, which may be
            // a different panel.
            m_infoBoxManager.OnHoverEnd(gameObject);
        }

        public void OnSelect(SeedBuyOption a_seedOption)
        {
            // Awake is called by hand here and in PopulateInfo because these can run before Unity
            // has awakened an inactive panel; calling it again only repeats the parent lookup.
            Awake();
            // Unscaled time keeps advancing while the time scale is 0, so the order of selections
            // stays correct; the initial negative infinity makes a panel that was never selected
            // lose every comparison in ShopInfoBoxManager.OnHoverEnd.
            LastSelectionTime = Time.unscaledTime;
            m_infoBoxManager.OnSelection(gameObject);

            m_selectedSeedOption = a_seedOption;

            PopulateInfo(a_seedOption);
        }

        public void PopulateInfo(SeedBuyOption a_seedOption)
        {
            Awake(); //Just in case.

            gameObject.SetActive(true);
            // Showing this panel hides the other info panels.
            m_infoBoxManager.OnInfoDisplayed(gameObject);

            Seed boundSeed = a_seedOption.BoundSeed;

            seedNameDisplay.   text = boundSeed.seedName;
            seedImage.         sprite = boundSeed.seedBagSprite;
            costDisplay.       text = a_seedOption.AdjustedCost.ToString();
            descriptionDisplay.text = boundSeed.weaponPrefab.Description;
            // A multiplier of 1.5, for example, reads "Base crit damage: 1.5x".
            critDamageDisplay. text = $"Base crit damage: " +
                $"{boundSeed.weaponPrefab.BaseCritMultiplier}x";

            UpdateQuantityDisplayAndButtons(a_seedOption);
        }

        public void TrySelectPrevious()
        {
            // Does nothing until an option has been selected since the last ResetSelected, or when
            // that option no longer has a bound seed.
            if (!m_selectedSeedOption ||
                !m_selectedSeedOption.BoundSeed)
            {
                return;
            }

            PopulateInfo(m_selectedSeedOption);
            gameObject.SetActive(true);
        }

        void UpdateQuantityDisplayAndButtons(SeedBuyOption a_seedOption)
        {
            quantityDisplay.   text = $"x {a_seedOption.AvailableQuantity}";
        }

        public void TryBuy(int a_amount)
        {
            // The quantity label is refreshed only after a successful purchase.
            if (!m_selectedSeedOption ||
                !m_selectedSeedOption.TryBuy(a_amount))
            {
                return;
            }

            UpdateQuantityDisplayAndButtons(m_selectedSeedOption);
        }

        public void TryBuyMax()
        {
            if (!m_selectedSeedOption ||
                !m_selectedSeedOption.TryBuyMax())
            {
                return;
            }

            UpdateQuantityDisplayAndButtons(m_selectedSeedOption);
        }
    }
}

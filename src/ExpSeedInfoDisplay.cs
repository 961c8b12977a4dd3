/*
 * Fills the shop info panel for a seed buy option and relays buy requests to the last selected
 * option. Hover and select both redraw through PopulateInfo, which activates the panel and reports
 * it to the parent ShopInfoBoxManager. Only select stores the option and the unscaled time.
 * ResetSelected clears the stored option, after which the buy methods and TrySelectPrevious do
 * nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class ExpSeedInfoDisplay : MonoBehaviour
    {
        /// <summary>
        /// Negative infinity until the first selection; unscaled time is unaffected by
        /// Time.timeScale.
        /// </summary>
        public float LastSelectionTime { get; private set; } = float.NegativeInfinity;

        [SerializeField] private TMP_Text seedNameDisplay = default;
        [SerializeField] private Image seedImage = default;
        [SerializeField] private TMP_Text quantityDisplay = default;
        [SerializeField] private TMP_Text costDisplay = default;
        [SerializeField] private Image growthTimeFillBar = default;
        [SerializeField] private Image waterFillBar = default;
        [SerializeField] private Image yieldFillBar = default;

        private SeedBuyOption m_selectedSeedOption = null;
        private ShopInfoBoxManager m_infoBoxManager = default;


        private void Awake()
        {
            m_infoBoxManager = GetComponentInParent<ShopInfoBoxManager>(true);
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
            m_infoBoxManager.OnHoverEnd(gameObject);
        }


        public void OnSelect(SeedBuyOption a_seedOption)
        {
            // Unity skips Awake on objects that have never been active, so the manager is resolved
            // here before it is used.
            Awake();
            LastSelectionTime = Time.unscaledTime;
            m_infoBoxManager.OnSelection(gameObject);

            m_selectedSeedOption = a_seedOption;
            PopulateInfo(a_seedOption);
        }


        public void PopulateInfo(SeedBuyOption a_seedOption)
        {
            gameObject.SetActive(true);
            m_infoBoxManager.OnInfoDisplayed(gameObject);

            Seed seed = a_seedOption.BoundSeed;
            seedNameDisplay.text = seed.seedName;
            seedImage.sprite = seed.seedBagSprite;
            costDisplay.text = a_seedOption.AdjustedCost.ToString();

            UpdateQuantityDisplayAndButtons(a_seedOption);

            growthTimeFillBar.fillAmount = RemapRange01(seed.growthTime, Seed.MIN_GROWTH_TIME, Seed.MAX_GROWTH_TIME);
            // The bounds are passed in reverse, so a seed at MAX_WATER_FREQ gets an empty bar and
            // one at MIN_WATER_FREQ gets a full bar.
            waterFillBar.fillAmount = RemapRange01(seed.waterFrequency, Seed.MAX_WATER_FREQ, Seed.MIN_WATER_FREQ);
            yieldFillBar.fillAmount = RemapRange01(seed.cropYield, Seed.MIN_YIELD, Seed.MAX_YIELD);
        }


        public void TrySelectPrevious()
        {
            // A destroyed option or seed also counts as missing.
            if (!m_selectedSeedOption || !m_selectedSeedOption.BoundSeed) { return; }

            PopulateInfo(m_selectedSeedOption);
            gameObject.SetActive(true);
        }


        private void UpdateQuantityDisplayAndButtons(SeedBuyOption a_seedOption)
        {
            quantityDisplay.text = "x " + a_seedOption.AvailableQuantity.ToString();
        }


        public void TryBuy(int a_amount)
        {
            // The stock text changes only when the option reports a successful purchase.
            if (!m_selectedSeedOption || !m_selectedSeedOption.TryBuy(a_amount)) { return; }

            UpdateQuantityDisplayAndButtons(m_selectedSeedOption);
        }


        public void TryBuyMax()
        {
            if (!m_selectedSeedOption || !m_selectedSeedOption.TryBuyMax()) { return; }

            UpdateQuantityDisplayAndButtons(m_selectedSeedOption);
        }


        /// <summary>
        /// Linear, unclamped map from [start, end] to [0, 1]; for example, 3 in the range 1 to 5
        /// gives (3 - 1) / (5 - 1) = 0.5.
        /// </summary>
        private float RemapRange01(float a_value, float a_startInitial, float a_endInitial)
        {
            return (a_value - a_startInitial) / (a_endInitial - a_startInitial);
        }
    }
}

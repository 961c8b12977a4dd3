/*
 * Shows a plot offer's cost in the shop info panel and relays buy requests to the last selected
 * plot option. Hover and select both activate the panel through PopulateInfo and report it to the
 * parent ShopInfoBoxManager. Only select stores the option and the unscaled time.
 */
using TMPro;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PlotBuyInfoDisplay: MonoBehaviour
    {
        /// <summary>
        /// Negative infinity until the first selection; unscaled time ignores Time.timeScale.
        /// </summary>
        public float LastSelectionTime { get; private set; } = float.NegativeInfinity;

        [SerializeField] private TMP_Text costDisplay = default;

        private ShopInfoBoxManager m_infoBoxManager = default;
        private PlotBuyOption m_plotOption = null;


        private void Awake()
        {
            m_infoBoxManager = GetComponentInParent<ShopInfoBoxManager>(true);
        }
        
        
        public void ResetSelected()
        {
            m_plotOption = null;
        }


        public void OnHover(PlotBuyOption a_plotOption)
        {
            PopulateInfo(a_plotOption);
        }


        public void OnHoverEnd(PlotBuyOption a_plotOption)
        {
            m_infoBoxManager.OnHoverEnd(gameObject);
        }


        public void OnSelect(PlotBuyOption a_plotOption)
        {
            Awake();
            LastSelectionTime = Time.unscaledTime;
            m_infoBoxManager.OnSelection(gameObject);

            m_plotOption = a_plotOption;
            PopulateInfo(a_plotOption);
        }


        public void PopulateInfo(PlotBuyOption a_plotOption)
        {
            // Resolves the manager even when the panel has never been active, since Unity skips
            // Awake on inactive objects.
            Awake();

            gameObject.SetActive(true);
            m_infoBoxManager.OnInfoDisplayed(gameObject);

            costDisplay.text = a_plotOption.Cost.ToString();
        }


        public void TrySelectPrevious()
        {
            if (!m_plotOption) { return; }

            PopulateInfo(m_plotOption);
            gameObject.SetActive(true);
        }


        public void TryBuy()
        {
            if (m_plotOption) { m_plotOption.TryBuy(); }
        }
    }
}

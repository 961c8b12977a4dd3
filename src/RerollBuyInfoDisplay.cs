/*
 * Shows the reroll option's cost in the shop info panel. Hovering refreshes the panel. Selecting
 * also stores the option and the unscaled selection time, so TrySelectPrevious can restore the
 * panel until ResetSelected clears it.
 */
using TMPro;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class RerollBuyInfoDisplay : MonoBehaviour
    {
        /// <summary>
        /// Negative infinity until the first selection.
        /// </summary>
        public float LastSelectionTime { get; private set; } = float.NegativeInfinity;

        [SerializeField] private TMP_Text costDisplay = default;

        private ShopInfoBoxManager m_infoBoxManager = default;
        private RerollShopOption m_rerollOption = null;


        private void Awake()
        {
            m_infoBoxManager = GetComponentInParent<ShopInfoBoxManager>(true);
        }
        
        
        public void ResetSelected()
        {
            m_rerollOption = null;
        }


        public void OnHover(RerollShopOption a_rerollOption)
        {
            PopulateInfo(a_rerollOption);
        }


        public void OnHoverEnd(RerollShopOption a_rerollOption)
        {
            m_infoBoxManager.OnHoverEnd(gameObject);
        }


        public void OnSelect(RerollShopOption a_rerollOption)
        {
            // Unity skips Awake on objects that have never been active, so it runs here before the
            // manager is used.
            Awake();
            LastSelectionTime = Time.unscaledTime;
            m_infoBoxManager.OnSelection(gameObject);

            m_rerollOption = a_rerollOption;
            PopulateInfo(a_rerollOption);
        }


        public void PopulateInfo(RerollShopOption a_rerollOption)
        {
            Awake();

            gameObject.SetActive(true);
            m_infoBoxManager.OnInfoDisplayed(gameObject);

            costDisplay.text = a_rerollOption.Cost.ToString();
        }


        /// <summary>
        /// Does nothing once ResetSelected has cleared the option or the option has been destroyed.
        /// </summary>
        public void TrySelectPrevious()
        {
            if (!m_rerollOption) { return; }

            PopulateInfo(m_rerollOption);
            gameObject.SetActive(true);
        }
    }
}

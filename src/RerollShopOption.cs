/*
 * Prices and performs shop rerolls. The cost lives in one field. Each time the object is enabled,
 * the cost rises by the daily increase and is passed through the ShopPrices stat. Each reroll
 * multiplies it, so both increases carry over to later openings. A successful buy spends currency,
 * raises the price, then asks RunShop to redraw its offers.
 */
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class RerollShopOption : MonoBehaviour
    {
        public int Cost => m_cost;

        [Header("Cost Data")]
        [SerializeField] private int baseCost = 50;
        [SerializeField] private int dailyCostIncrease = 50;
        [SerializeField] private float costMultiplierOnUse = 1.5f;

        [Header("UI")]
        [SerializeField] private TMP_Text costDisplay = default;
        [SerializeField] private ShopBuyButtonGroup buyButtonGroup = default;

        [Header("Feedback Players")]
        [SerializeField] private MMF_Player buyConfirmedFeedbacks = default;
        [SerializeField] private MMF_Player buyFailedFeedbacks = default;


        private RerollBuyInfoDisplay m_rerollInfoDisplay = default;
        private RunShop m_runShop = default;
        private int m_cost = 0;

        private void Awake()
        {
            m_rerollInfoDisplay = FindObjectOfType<RerollBuyInfoDisplay>(true);
            m_runShop = FindObjectOfType<RunShop>(true);


            // Offsets the first OnEnable, which Unity runs after Awake: with the defaults the cost
            // starts at 50 - 50 = 0, then becomes 0 + 50 = 50 before the stat adjustment.
            UpdateCostAmount(baseCost - dailyCostIncrease);
        }


        private void Update()
        {
            buyButtonGroup.SetButtonsClickable(CanBuy());
        }


        private void OnEnable()
        {
            UpdateCostAmount(Mathf.RoundToInt(PlayerStats.Instance.GetPercentageStatResult(m_cost + dailyCostIncrease, StatType.ShopPrices)));
        }


        public bool CanBuy()
        {
            return PlayerComponents.Instance.PlayerRunCurrency.Amount >= m_cost;
        }


        public void TryBuy()
        {
            if (!PlayerComponents.Instance.PlayerRunCurrency.SpendCurrency(m_cost))
            {
                OnPurchaseFailed();
                return;
            }

            OnPurchaseConfirmed();
        }


        private void OnPurchaseConfirmed()
        {
            buyConfirmedFeedbacks.PlayFeedbacks();
            // With the default 1.5 multiplier, a cost of 50 becomes 75 for the next reroll.
            UpdateCostAmount(Mathf.RoundToInt(m_cost * costMultiplierOnUse));

            m_runShop.RerollShop();
        }


        private void OnPurchaseFailed()
        {
            buyFailedFeedbacks.PlayFeedbacks();
        }


        /// <summary>
        /// Keeps the first 10 characters of the current text as a fixed prefix and replaces the
        /// rest with the cost. The text must already hold at least 10 characters, or Substring
        /// throws.
        /// </summary>
        private void UpdateCostAmount(int a_newCost)
        {
            m_cost = a_newCost;

            // Ugly, but just substring-ing the initial cost display so we can share the prefix with a rich text
            costDisplay.text = costDisplay.text.Substring(0, 10) + m_cost.ToString();
        }


        public void OnHover()
        {
            m_rerollInfoDisplay.OnHover(this);
        }


        public void OnHoverEnd()
        {
            m_rerollInfoDisplay.OnHoverEnd(this);
        }


        public void OnSelect()
        {
            m_rerollInfoDisplay.OnSelect(this);
        }
    }
}

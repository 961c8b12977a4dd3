/*
 * Sells the next farm plot. On enable it prices the plot from the day count and the ShopPrices
 * stat, and hides the offer when PlotUnlocker reports none left. Hover and select go to the
 * scene's PlotBuyInfoDisplay. A successful buy spends currency, unlocks the next plot and reruns
 * the enable logic, so the price and visibility match the new state.
 */
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class PlotBuyOption : MonoBehaviour
    {
        public int Cost => m_cost;

        [Header("Shop Data")]
        [SerializeField] private int baseCost = 400;
        [SerializeField] private int dailyCostIncrease = 50;

        [Header("UI")]
        [SerializeField] private TMP_Text costDisplay = default;
        [SerializeField] private GameObject costRoot = default;
        [SerializeField] private UIButtonJuice buttonJuice = default;
        [SerializeField] private ShopBuyButtonGroup buyButtonGroup = default;

        [Header("Feedback Players")]
        [SerializeField] private MMF_Player buyConfirmedFeedbacks = default;
        [SerializeField] private MMF_Player buyFailedFeedbacks = default;


        private int m_cost = 0;
        private PlotBuyInfoDisplay m_plotInfoDisplay = default;


        private void Awake()
        {
            m_plotInfoDisplay = FindObjectOfType<PlotBuyInfoDisplay>(true);
        }


        private void Update()
        {
            // Clickability is recomputed every frame from affordability alone, so it also replaces
            // the false value set after a purchase on the next frame.
            buttonJuice.SetButtonClickable(CanBuy());
        }
        

        private void OnEnable()
        {
            if (!PlotUnlocker.Instance.AnyPlotsAvailable)
            {
                costRoot.SetActive(false);
                buttonJuice.gameObject.SetActive(false);
            }

            buyButtonGroup.DisableButtons();

            // With the defaults and 3 days passed, the price is 400 + 50 * 2 = 500 before the
            // ShopPrices stat adjusts it and it is rounded.
            int oldCost = baseCost + dailyCostIncrease * (TimeKeeper.Instance.NumDaysPassed - 1);
            m_cost = Mathf.RoundToInt(PlayerStats.Instance.GetPercentageStatResult(oldCost, StatType.ShopPrices));

            costDisplay.text = m_cost.ToString();
        }


        public void OnHover()
        {
            m_plotInfoDisplay.OnHover(this);
        }


        public void OnHoverEnd()
        {
            m_plotInfoDisplay.OnHoverEnd(this);
        }


        public void OnSelect()
        {
            m_plotInfoDisplay.OnSelect(this);

            buyButtonGroup.EnableButtons();
            buyButtonGroup.SetButtonsClickable(CanBuy());
        }


        public void MakeAvailable()
        {
            // Super hack way to re-enable this option
            OnEnable();
        }


        public bool CanBuy()
        {
            return PlayerComponents.Instance.PlayerRunCurrency.Amount >= m_cost;
        }


        public bool TryBuy()
        {
            // CanBuy ignores plot availability, so that check happens here, before any currency is
            // spent.
            if (!PlotUnlocker.Instance.AnyPlotsAvailable || !PlayerComponents.Instance.PlayerRunCurrency.SpendCurrency(m_cost))
            {
                OnPurchaseFailed();
                return false;
            }

            OnPurchaseConfirmed();
            return true;
        }


        private void OnPurchaseConfirmed()
        {
            buyConfirmedFeedbacks.PlayFeedbacks();
            PlotUnlocker.Instance.UnlockNextPlot();

            // Moves UI selection to this option's button so input focus stays on it after the buy.
            EventSystem.current.SetSelectedGameObject(buttonJuice.gameObject);
            buttonJuice.SetButtonClickable(false);
            buyButtonGroup.SetButtonsClickable(false);
            // Reprices the offer, and hides it if that was the last plot.
            MakeAvailable();
        }


        private void OnPurchaseFailed()
        {
            buyFailedFeedbacks.PlayFeedbacks();
        }
    }
}

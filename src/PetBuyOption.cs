/*
 * Drives one pet slot in the run shop. On enable it decides from the day count whether a pet is
 * offered and sets its price. Every frame after that it toggles the button and dims the pet by
 * affordability. Hover and select are forwarded to the scene's PetBuyInfoDisplay, which calls back
 * into TryBuy. A successful buy spends run currency, grants the pet through the linked reward
 * option and marks the slot sold until it is enabled again on an offering day.
 */
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class PetBuyOption : MonoBehaviour
    {
        public int Cost => m_cost;
        public PlayerPet PetReward => petRewardOption.LinkedPet;


        [SerializeField] private PetRewardOption petRewardOption = default;

        [Header("Shop Data")]
        [SerializeField] private int baseCost = 300;
        [SerializeField] private int costIncreasePerDay = 50;
        [SerializeField][Tooltip("How often (in days) a pet will appear in the shop")] private int dayAvailableFrequency = 3;
        [SerializeField] private int firstDayAvailable = 3;

        [Header("UI")]
        [SerializeField] private Image crateImage = default;
        [SerializeField] private Image petImage = default;
        [SerializeField] private GameObject costRoot = default;
        [SerializeField] private TMP_Text costDisplay = default;
        [SerializeField] private UIButtonJuice buttonJuice = default;
        [SerializeField] private ShopBuyButtonGroup buyButtonGroup = default;

        [Header("Feedback Players")]
        [SerializeField] private MMF_Player buyConfirmedFeedbacks = default;
        [SerializeField] private MMF_Player buyFailedFeedbacks = default;


        private bool m_available = false;
        private int m_cost = 0;
        private PetBuyInfoDisplay m_petInfoDisplay = default;


        private void Awake()
        {
            m_petInfoDisplay = FindObjectOfType<PetBuyInfoDisplay>(true);
        }


        private void Update()
        {
            if (buttonJuice.gameObject.activeSelf)
            {
                bool canBuy = CanBuy();

                buttonJuice.SetButtonClickable(canBuy);


                Color c = petImage.color;
                // Full alpha only while the pet is affordable and unsold; otherwise it is drawn at
                // 30% alpha.
                c.a = canBuy ? 1.0f : 0.3f;
                petImage.color = c;
            }
        }
        

        private void OnEnable()
        {
            int numDaysPassed = TimeKeeper.Instance.NumDaysPassed;
            // With the default frequency 3 and first day 3, the pet is offered when days passed
            // modulo 3 equals 2, that is on days passed 2, 5, 8 and so on.
            bool available = numDaysPassed % dayAvailableFrequency == firstDayAvailable - 1;

            buttonJuice.gameObject.SetActive(available);
            costRoot.SetActive(available);
            buyButtonGroup.DisableButtons();

            if (!available) { return; }

            m_available = true;
            petImage.gameObject.SetActive(true);

            // The price grows linearly with days; with the defaults and 5 days passed it is 300 +
            // 50 * 4 = 500, before the ShopPrices stat adjusts it and it is rounded.
            int oldCost = baseCost + costIncreasePerDay * (numDaysPassed - 1);
            m_cost = Mathf.RoundToInt(PlayerStats.Instance.GetPercentageStatResult(oldCost, StatType.ShopPrices));

            costDisplay.text = m_cost.ToString();
        }


        public void OnHover()
        {
            m_petInfoDisplay.OnHover(this);
        }


        public void OnHoverEnd()
        {
            m_petInfoDisplay.OnHoverEnd(this);
        }


        public void OnSelect()
        {
            m_petInfoDisplay.OnSelect(this);

            buyButtonGroup.EnableButtons();
            // The buy buttons are enabled on selection but are clickable only if the pet is
            // affordable at that moment.
            buyButtonGroup.SetButtonsClickable(CanBuy());
        }


        public void Reroll()
        {
            petRewardOption.Reroll();
            // Redraws the info panel with the newly rolled pet, which also activates the panel.
            m_petInfoDisplay.PopulateInfo(this);
        }


        public bool CanBuy()
        {
            return PlayerComponents.Instance.PlayerRunCurrency.Amount >= m_cost && m_available;
        }


        public bool TryBuy()
        {
            // Availability is checked first, so a sold slot fails without touching currency.
            if (!m_available || !PlayerComponents.Instance.PlayerRunCurrency.SpendCurrency(m_cost))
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
            petRewardOption.OnChosen();

            buttonJuice.SetButtonClickable(false);
            buyButtonGroup.SetButtonsClickable(false);

            petImage.gameObject.SetActive(false);
            // Keeps CanBuy and TryBuy false until OnEnable runs again on an offering day.
            m_available = false;
        }


        private void OnPurchaseFailed()
        {
            buyFailedFeedbacks.PlayFeedbacks();
        }
    }
}

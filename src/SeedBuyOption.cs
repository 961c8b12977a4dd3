/*
 * Drives one shop slot that sells a bound seed. BindSeed fills the slot's image, cost and stock.
 * Hover and select forward the slot to the exp or weapon info panel chosen by seedType, and TryBuy
 * or TryBuyMax spend run currency and add seeds to the seed inventory. Stock is kept both in
 * m_availableQuantity and in the quantity label; the AvailableQuantity getter parses the label
 * back, and most methods resync the field from it. Update keeps the button's clickability and the
 * stack of background bag images in step with stock.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using TMPro;

using MoreMountains.Feedbacks;

namespace Elvinor.FrogeSurvivors
{
    public class SeedBuyOption : MonoBehaviour
    {
        [SerializeField] SeedType   seedType;
        [SerializeField] Image      seedImage    = null;
        [SerializeField] GameObject costRoot     = null;
        [SerializeField] TMP_Text   costDisplay  = null;
        [SerializeField] TMP_Text   quantityDisplay = null;

        [SerializeField] ShopBuyButtonGroup buyButtonGroup = null;

        [SerializeField] GameObject bgBagsRoot = null;

        [Header("Feedback Players")]
        [SerializeField] MMF_Player buyConfirmedFeedbacks = null;
        [SerializeField] MMF_Player buyFailedFeedbacks    = null;

        Seed m_boundSeed;
        /// <summary>
        /// The cost of one seed, taken from the seed's GetAdjustedCost when it is bound; every
        /// purchase total is a multiple of it.
        /// </summary>
        int m_adjustedCost;

        int m_availableQuantity;

        ExpSeedInfoDisplay    m_expSeedInfo    = null;
        WeaponSeedInfoDisplay m_weaponSeedInfo = null;

        UIButtonJuice m_buttonJuice = null;

        /// <summary>
        /// Guards Awake so that the manual calls from BindSeed and OnHover, which can arrive before
        /// Unity has awakened the object, run the lookups only once.
        /// </summary>
        bool m_didInit  = false;

        public Seed BoundSeed => m_boundSeed;
        public int AdjustedCost => m_adjustedCost;
        public int AvailableQuantity
        {
            get
            {
                // Reads stock back from the label that the setter writes as "Stock: N". Text of 7
                // characters or fewer holds no number and gives 0. Otherwise everything from index
                // 6 is parsed: "Stock: 12" gives " 12", whose leading space int.Parse accepts, so
                // the result is 12.
                if (quantityDisplay.text.Length <= 7)
                    return 0;
                return int.Parse(quantityDisplay.text.Substring(6));
            }
            set
            {
                m_availableQuantity   = value;
                quantityDisplay.text = $"Stock: {value}";
            }
        }

        public int PreviousDayQuantity => m_boundSeed.GetPreviousDaySeedQuantity();

        void Awake()
        {
            if (m_didInit) return;

            m_didInit = true;

            m_expSeedInfo    = FindObjectOfType<ExpSeedInfoDisplay>(true);
            m_weaponSeedInfo = FindObjectOfType<WeaponSeedInfoDisplay>(true);

            m_buttonJuice = GetComponent<UIButtonJuice>();
            if (!m_buttonJuice)
                m_buttonJuice = GetComponentInChildren<UIButtonJuice>(true);
        }

        void Update()
        {
            if (m_availableQuantity != AvailableQuantity)
                m_availableQuantity = AvailableQuantity;

            m_buttonJuice.SetButtonClickable(CanBuyAny());

            UpdateBackgroundBags();
        }

        public void BindSeed(Seed a_seed,
            bool a_refreshQuantity = true)
        {
            if (!m_didInit) Awake();

            buyButtonGroup.DisableButtons();

            m_boundSeed    = a_seed;
            m_adjustedCost = a_seed.GetAdjustedCost();

            seedImage.sprite    = a_seed.seedBagSprite;
            costDisplay.text    = m_adjustedCost.ToString();

            if (a_refreshQuantity)
            {
                m_availableQuantity = a_seed.GetAdjustedSeedQuantity();
                AvailableQuantity   = m_availableQuantity;
            }

            gameObject.SetActive(true);

            bgBagsRoot.SetActive(true);
            FillBackgroundBags(a_seed);

            m_buttonJuice.SetButtonClickable(CanBuyAny());

            // If this slot's button already holds focus, the info panel is refreshed right away so
            // it shows the newly bound seed.
            if (EventSystem.current.currentSelectedGameObject ==
                m_buttonJuice.gameObject)
            {
                OnHover();
            }
        }

        public void HideBackgroundBags()
        {
            bgBagsRoot.SetActive(false);
        }

        public void FillBackgroundBags(Seed a_seed)
        {
            Image[] backgroundSeedImages =
                bgBagsRoot.GetComponentsInChildren<Image>(true);

            foreach (Image backgroundSeedImage in backgroundSeedImages)
                backgroundSeedImage.sprite = a_seed.seedBagSprite;
        }

        public void OnHover()
        {
            // Repeats the lazy lookups in case OnHover arrives first; once they have run, the
            // m_didInit guard makes this a no-op.
            Awake();

            if (seedType == SeedType.Exp)
            {
                // While the exp panel or the bound seed is missing, the exp path retries one frame
                // later, and keeps doing so every frame until both exist; the weapon path has no
                // such wait.
                if (!m_expSeedInfo || !m_boundSeed)
                {
                    StartCoroutine(HoverNextFrameRoutine());
                    return;
                }

                m_expSeedInfo.OnHover(this); 
            }
            else if (seedType == SeedType.Weapon)
                m_weaponSeedInfo.OnHover(this);
        }

        public void OnHoverEnd()
        {
            if (seedType == SeedType.Exp)
                m_expSeedInfo.OnHoverEnd(this);
            else if (seedType == SeedType.Weapon)
                m_weaponSeedInfo.OnHoverEnd(this);
        }

        public void OnSelect()
        {
            if (seedType == SeedType.Exp)
                m_expSeedInfo.OnSelect(this);
            else if (seedType == SeedType.Weapon)
                m_weaponSeedInfo.OnSelect(this);

            // Selecting shows this slot's buy buttons, which are clickable only if at least one
            // seed is both in stock and affordable.
            buyButtonGroup.EnableButtons();
            buyButtonGroup.SetButtonsClickable(CanBuyAny());
        }

        public IEnumerator HoverNextFrameRoutine()
        {
            yield return null;
            OnHover();
        }

        public bool CanBuyAny()
        {
            m_availableQuantity = AvailableQuantity;

            PlayerRunCurrency currency =
                Singleton<PlayerComponents>.Instance.PlayerRunCurrency;

            // Affordable means the currency covers one seed. With stock 2 and cost 5, currency 5
            // gives true and currency 4 gives false.
            return m_availableQuantity > 0 &&
                !(currency.Amount < m_adjustedCost);
        }

        public bool TryBuy(int a_amount)
        {
            m_availableQuantity = AvailableQuantity;

            // Zero or negative amounts only play the failure feedback.
            if (a_amount <= 0)
            {
                OnPurchaseFailed();
                return false;
            }

            // A request above stock, or one the currency cannot cover, falls back to buying as
            // many as possible. Asking for 8 with only 3 in stock tries to buy those 3.
            if (a_amount > m_availableQuantity)
                return TryBuyMax();

            // The total is unit cost times amount, so 4 seeds at 5 each cost 20. When
            // SpendCurrency reports failure, the max-buy path runs instead.
            int adjustedCost = Mathf.RoundToInt(m_adjustedCost * a_amount);

            if (!Singleton<PlayerComponents>.Instance.PlayerRunCurrency.
                SpendCurrency(adjustedCost))
            {
                return TryBuyMax();
            }

            OnPurchaseConfirmed(a_amount);
            return true;
        }

        public bool TryBuyMax()
        {
            m_availableQuantity = AvailableQuantity;

            PlayerRunCurrency currency =
                Singleton<PlayerComponents>.Instance.PlayerRunCurrency;

            //Determine the max number of seeds we can buy.
            int max = Mathf.FloorToInt(currency.Amount / m_adjustedCost);
            // The currency quotient is capped by stock: currency 23 at cost 5 gives 4, and with 3
            // in stock the purchase becomes 3 seeds for 15.
            max     = Mathf.Min(max, m_availableQuantity);

            if (max <= 0)
            {
                OnPurchaseFailed();
                return false;
            }

            currency.SpendCurrency(m_adjustedCost * max);
            OnPurchaseConfirmed(max);
            return true;
        }

        public void HideBuyButtons()
        {
            buyButtonGroup.DisableButtons();
        }

        public void HidePurchaseInfo()
        {
            quantityDisplay.gameObject.SetActive(false);
            costRoot.SetActive(false);
        }

        public void ShowPurchaseInfo()
        {
            quantityDisplay.gameObject.SetActive(true);
            costRoot.SetActive(true);
        }

        void OnPurchaseConfirmed(int a_amount)
        {
            buyConfirmedFeedbacks.PlayFeedbacks();

            // Seeds are added to the inventory, then stock drops by the same amount and the label
            // is rewritten, because later reads of AvailableQuantity come from that label.
            Singleton<SeedInventory>.Instance.AddSeed(m_boundSeed, a_amount);
            m_availableQuantity -= a_amount;
            AvailableQuantity   =  m_availableQuantity;

            // Once stock or currency runs out, both the slot button and the buy buttons become
            // unclickable.
            bool canBuyAny = CanBuyAny();

            m_buttonJuice.SetButtonClickable(canBuyAny);
            buyButtonGroup.SetButtonsClickable(canBuyAny);
        }

        void OnPurchaseFailed()
        {
            buyFailedFeedbacks.PlayFeedbacks();
        }

        void UpdateBackgroundBags()
        {
            // Walks the bag images from the last child to the first and keeps a bag active only
            // while the running count stays below stock, so stock N shows N - 1 bags. With 5
            // children and stock 3, children 4 and 3 stay on and children 2, 1 and 0 turn off;
            // stock 0 or 1 hides every bag.
            int numBags = bgBagsRoot.transform.childCount;

            int numActiveBagsFound = 0;
            for (int i = numBags - 1; i >= 0; i--)
            {
                bool setActive = true;
                numActiveBagsFound++;

                if (numActiveBagsFound >= m_availableQuantity)
                    setActive = false;

                bgBagsRoot.transform.GetChild(i).gameObject.SetActive(
                    setActive);
            }
        }
    }
}

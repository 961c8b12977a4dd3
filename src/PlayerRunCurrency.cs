/*
 * Holds the coins collected in a run and shows the amount as text. AddCurrency scales a positive
 * amount by the CoinGain stat and rounds it, SpendCurrency deducts only when the balance covers
 * it, and on success each fires its event and refreshes the text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerRunCurrency : MonoBehaviour
    {
        public int Amount { get; private set; }
        public UnityEvent onCurrencyAdded = new UnityEvent();
        public UnityEvent onCurrencyRemoved = new UnityEvent();

        [SerializeField]
        private TMP_Text currencyDisplay;

        private void Awake()
        {
            UpdateUI();
        }

        public bool CanAffordToSpend(int a_amount)
        {
            return Amount >= a_amount;
        }

        public bool AddCurrency(int a_amount)
        {
            if(a_amount <= 0)
            {
                Debug.LogWarning("Tried to add " + a_amount + " currency");
                return false;
            }
            // The stat applies before rounding; if it turns 3 into 4.5, RoundToInt gives 4 because
            // halves round to the even number.
            Amount += Mathf.RoundToInt(Singleton<PlayerStats>.Instance.GetPercentageStatResult(a_amount, StatType.CoinGain));
            onCurrencyAdded?.Invoke();
            UpdateUI();
            return true;
        }

        public bool SpendCurrency(int a_amount)
        {
            // Spending zero succeeds and still fires onCurrencyRemoved.
            if(a_amount > Amount)
            {
                return false;
            }
            else if(a_amount < 0)
            {
                Debug.LogWarning("Tried to spend " + a_amount + " currency");
                return false;
            }

            Amount -= a_amount;
            onCurrencyRemoved?.Invoke();
            UpdateUI();
            return true;
        }

        private void UpdateUI()
        {
            currencyDisplay.text = Amount.ToString();
        }
    }
}

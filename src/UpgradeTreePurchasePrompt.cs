/*
 * The upgrade tree's shared side panel showing the selected node's sprite, stat-change text, cost
 * and tier count, with buy and refund buttons. UpgradeTree fills it through PopulateFields and
 * sets the buttons' clickable state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace Elvinor.FrogeSurvivors
{
    public class UpgradeTreePurchasePrompt : MonoBehaviour
    {
        [SerializeField]
        private GameObject displayRoot;
        [SerializeField]
        private Button buyButton;
        [SerializeField]
        private Button refundButton;
        [SerializeField]
        private Image nodeImage;
        [SerializeField]
        private TMP_Text statChangeDisplay;
        [SerializeField]
        private TMP_Text cost;
        [SerializeField]
        private TMP_Text amountDisplay;

        private UIButtonJuice m_buyButtonJuice;
        private UIButtonJuice m_refundButtonJuice;

        private bool m_didInit;

        private void Awake()
        {
            // The guard keeps the component lookups from repeating if Awake is invoked again.
            if (m_didInit) { return; }
            m_didInit = true;

            m_buyButtonJuice = buyButton.GetComponent<UIButtonJuice>();
            m_refundButtonJuice = refundButton.GetComponent<UIButtonJuice>();
        }

        public void SetVisibility(bool a_visible)
        {
            displayRoot.SetActive(a_visible);
        }

        public void ToggleButtonsVisible(bool a_visible)
        {
            buyButton.gameObject.SetActive(a_visible);
            refundButton.gameObject.SetActive(a_visible);
        }

        public bool IsTransactionButtonSelected()
        {
            var go = EventSystem.current.currentSelectedGameObject;
            return go == buyButton.gameObject || go == refundButton.gameObject;
        }

        /// <summary>
        /// Only the juice component is switched here; the Button's interactable flag is left
        /// unchanged, unlike on the node's own buttons.
        /// </summary>
        public void SetBuyButtonUsable(bool a_usable)
        {
            m_buyButtonJuice.SetButtonClickable(a_usable);
        }

        public void SetRefundButtonUsable(bool a_usable)
        {
            m_refundButtonJuice.SetButtonClickable(a_usable);
        }

        public void PopulateFields(Sprite a_nodeSprite, string a_statChange, int a_cost, string a_amountToDisplay)
        {
            nodeImage.sprite = a_nodeSprite;
            statChangeDisplay.text = a_statChange;
            amountDisplay.text = a_amountToDisplay;

            // The cost text is cleared first, and only a nonzero cost is written, so a maxed node,
            // which is passed 0, shows an empty cost.
            cost.text = string.Empty;

            if (a_cost != 0)
            {
                cost.text = a_cost.ToString();
            }
        }
    }
}

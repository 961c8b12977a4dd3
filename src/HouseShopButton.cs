/*
 * Drives one shop entry for a cosmetic. BindCosmetic fills in the name, description, cost and
 * icon, and shows either the buy button or the selection toggle depending on whether the item is
 * owned. TryBuyOption spends currency to unlock an unowned item, or toggles the selection of an
 * owned one. OnSelected flips the toggle and reports the change to the parent HouseShopMenu, which
 * updates the rest of the group. Update copies the saved selection into the toggle every frame, so
 * BindCosmetic must run before the first Update.
 */
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class HouseShopButton : MonoBehaviour
    {
        public UnityAction onBuy;
        
        [SerializeField] private MMF_Player transactionSuccessFeedbacks;
        [Header("UI Elements")]
        [SerializeField] private TMP_Text costDisplay;
        [SerializeField] private TMP_Text nameDisplay;
        [SerializeField] private TMP_Text descriptionDisplay;
        [SerializeField] private Image decorIcon;
        [SerializeField] private GameObject buyButton;
        [SerializeField] private Button selectedToggleButton;
        [SerializeField] private Toggle selectedToggle;

        private HouseCosmeticProps m_cosmeticProps;
        /// <summary>
        /// Looked up lazily in OnSelected, including an inactive parent.
        /// </summary>
        private HouseShopMenu m_shopMenu;
        
        
        private void Update()
        {
            // This picks up changes made elsewhere, such as OnDecorSelected on another entry
            // clearing this item's selected flag.
            selectedToggle.isOn = m_cosmeticProps.saveData.selected;
        }


        /// <summary>
        /// Only an item not yet owned needs the player to hold at least its cost; an owned one is
        /// toggled.
        /// </summary>
        public void TryBuyOption()
        {
            var persistentUpgrades = PersistentUpgrades.Instance;
            
            // For example, if an unowned item costs 50 and the player holds 40, nothing changes.
            if (!m_cosmeticProps.saveData.unlocked && persistentUpgrades.Currency < m_cosmeticProps.cost)
            {
                return;
            }

            if (m_cosmeticProps.saveData.unlocked)
            {
                OnSelected();
                // Rebinding refreshes the toggle and the button visibility after the selection
                // change.
                BindCosmetic(m_cosmeticProps);
                return;
            }
            
            // The currency is deducted before the item is marked owned. The menu then counts the
            // purchase in OnOptionBuy.
            persistentUpgrades.ChangeCurrency(-m_cosmeticProps.cost);

            m_cosmeticProps.saveData.unlocked = true;

            transactionSuccessFeedbacks.PlayFeedbacks();
            
            // Moves UI focus to the toggle, because BindCosmetic below hides the buy button that
            // currently has it.
            EventSystem.current.SetSelectedGameObject(selectedToggleButton.gameObject);
            
            // The toggle of a just-bought item is normally off, so OnSelected turns it on and
            // selects the item through the menu. OnOptionBuy then counts the purchase and calls
            // OnDecorSelected for it again.
            OnSelected();
            GetComponentInParent<HouseShopMenu>(true).OnOptionBuy(m_cosmeticProps);
            
            BindCosmetic(m_cosmeticProps);
        }


        public void OnSelected()
        {
            // The new state is flipped from the toggle's shown state rather than the save data.
            // Update keeps the two equal.
            var newIsOn = !selectedToggle.isOn;
            
            selectedToggle.isOn = newIsOn;
            m_cosmeticProps.saveData.selected = newIsOn;

            if (!m_shopMenu)
            {
                m_shopMenu = GetComponentInParent<HouseShopMenu>(true);
            }

            // Selecting goes through the menu so the other items in the group are deselected and
            // hidden. Deselecting makes the menu fall back to the group default.
            if (newIsOn)
            {
                m_shopMenu.OnDecorSelected(m_cosmeticProps);
            }
            else
            {
                m_shopMenu.OnDecorDeselected(m_cosmeticProps);
            }
            
            // Shows or hides the checkmark graphic directly, alongside isOn.
            selectedToggle.graphic.enabled = newIsOn;
        }

        public void BindCosmetic(HouseCosmeticProps a_newCosmeticProps)
        {
            m_cosmeticProps = a_newCosmeticProps;
            var unlocked = m_cosmeticProps.saveData.unlocked;
            var selected = m_cosmeticProps.saveData.selected;
            
            selectedToggleButton.gameObject.SetActive(unlocked);
            buyButton.gameObject.SetActive(!unlocked);
            
            selectedToggle.isOn = selected;

            costDisplay.text = m_cosmeticProps.cost.ToString();
            nameDisplay.text = m_cosmeticProps.displayName;
            descriptionDisplay.text = m_cosmeticProps.description;
            decorIcon.sprite = m_cosmeticProps.sprite;

            // A default-owned item is forced to owned. It is also selected when no item in its
            // group is, matching the fallback in HouseCosmeticsTracker.InitGroupsList.
            if (m_cosmeticProps.unlockedByDefault)
            {
                m_cosmeticProps.saveData.unlocked = true;

                var group = HouseCosmeticsTracker.Instance.GetCosmeticGroup(m_cosmeticProps);

                if (!m_cosmeticProps.saveData.selected)
                {
                    var otherItemSelected = false;
                    // The group list includes this item, but this branch only runs when this item
                    // is not selected.
                    foreach (var otherProp in group.groupedCosmetics)
                    {
                        if (otherProp.saveData.selected)
                        {
                            otherItemSelected = true;
                            break;
                        }
                    }

                    if (!otherItemSelected)
                    {
                        m_cosmeticProps.saveData.selected = true;
                    }
                }
            }
        }
    }
}

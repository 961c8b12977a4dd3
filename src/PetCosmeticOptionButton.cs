/*
 * Drives one entry of the pet cosmetic menu: it shows a pet prefab's sprite, charges gems to
 * unlock it, and marks the entry selected with a border sprite. The owning menu passes itself in
 * through Init, and the button reports hover, select and buy back to it. Selecting also writes the
 * house pet to the global cosmetics holder. The unlocked flag gates selection as well as the
 * clickable state that is refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MoreMountains.Feedbacks;
using UnityEngine.EventSystems;

namespace Elvinor.FrogeSurvivors
{
    public class PetCosmeticOptionButton : MonoBehaviour
    {
        #region Editor Assigned Fields
        [SerializeField]
        private PlayerPet petPrefab;
        [SerializeField]
        private MMF_Player transactionSuccessFeedbacks;
        [SerializeField]
        private int gemCost = 1000;
        
        [Header("UI")]
        [SerializeField]
        private Button selectButton;
        [SerializeField]
        private Image petIcon;
        [SerializeField]
        private GameObject buyDisplayRoot;
        [SerializeField]
        private TMP_Text costDisplay;
        [SerializeField]
        private Sprite selectedBorder;
        [SerializeField]
        private Sprite defaultBorder;
        #endregion

        #region Fields
        private bool m_isUnlocked;
        private PetCosmeticsMenu m_petMenu;
        private UIButtonJuice m_selectButtonJuice;
        private Image m_borderImage;
        #endregion

        #region Properties
        public PlayerPet LinkedPet
        {
            get { return this.petPrefab; }
        }
        #endregion

        #region MonoBehaviour
        void Update()
        {
            // Reapplied every frame, so the select button becomes clickable as soon as a purchase
            // sets the unlocked flag.
            m_selectButtonJuice.SetButtonClickable(m_isUnlocked);
        }
        #endregion

        #region Methods
        public void Init(bool a_isUnlocked, bool a_isSelected, PetCosmeticsMenu a_petMenu)
        {
            m_petMenu = a_petMenu;
            m_borderImage = GetComponent<Image>();
            m_selectButtonJuice = selectButton.GetComponent<UIButtonJuice>();

            petIcon.sprite = this.petPrefab.PetSprite;
            m_borderImage.sprite = defaultBorder;

            if (a_isUnlocked)
            {
                UnlockCosmetic();
                buyDisplayRoot.SetActive(false);
            }

            // The unlock step must run first because OnSelect returns without effect on a locked
            // option.
            if (a_isSelected)
            {
                OnSelect();
            }
            else
            {
                Deselect();
            }
        }

        public void UnlockCosmetic()
        {
            buyDisplayRoot.SetActive(false);
            m_isUnlocked = true;
        }

        #region UI Callbacks
        public void OnHover()
        {
            m_petMenu.OnOptionHover(petPrefab);
        }

        public void OnSelect()
        {
            if (!m_isUnlocked) 
                return;

            m_borderImage.sprite = selectedBorder;
            m_petMenu.OnOptionSelect(petPrefab);
            SelectedPetCosmeticsHolder.Instance.SetHousePet(petPrefab);
        }

        public void OnBuy()
        {
            // Buying a cosmetic that is already owned, or one the player cannot afford, does
            // nothing and plays no feedback.
            if (m_isUnlocked || PersistentUpgrades.Instance.Currency < gemCost)
                return;

            transactionSuccessFeedbacks.PlayFeedbacks();
            PersistentUpgrades.Instance.ChangeCurrency(-gemCost);

            UnlockCosmetic();
            m_petMenu.OnOptionBuy(petPrefab);

            EventSystem.current.SetSelectedGameObject(selectButton.gameObject);
            // The bought option is selected right away, which also makes it the house pet.
            OnSelect();
        }

        public void Deselect()
        {
            // The image can still be unset here: during the menu's Awake, an earlier option's Init
            // selects it, and the menu then deselects later options of the same pet type before
            // their own Init has run.
            if (!m_borderImage)
            {
                m_borderImage = GetComponent<Image>(); 
            }

            m_borderImage.sprite = defaultBorder;
        }
        #endregion
        #endregion
    }
}

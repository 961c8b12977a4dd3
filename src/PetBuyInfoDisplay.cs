/*
 * Shows a pet offer's name, sprite, cost and description in the shop info panel and forwards buy
 * requests to the selected pet option. Hover and select both redraw through PopulateInfo, which
 * activates the panel and reports it to the parent ShopInfoBoxManager. Only select stores the
 * option and the unscaled selection time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class PetBuyInfoDisplay : MonoBehaviour
    {
        /// <summary>
        /// Negative infinity until the first selection; unscaled time is unaffected by
        /// Time.timeScale.
        /// </summary>
        public float LastSelectionTime { get; private set; } = float.NegativeInfinity;

        [SerializeField] private TMP_Text petNameDisplay = default;
        [SerializeField] private Image petImage = default;
        [SerializeField] private TMP_Text costDisplay = default;
        [SerializeField] private TMP_Text descriptionDisplay = default;

        private PetBuyOption m_selectedPetOption = null;
        private ShopInfoBoxManager m_infoBoxManager = default;


        private void Awake()
        {
            m_infoBoxManager = GetComponentInParent<ShopInfoBoxManager>(true);
        }


        public void ResetSelected()
        {
            m_selectedPetOption = null;
        }


        public void OnHover(PetBuyOption a_petOption)
        {
            PopulateInfo(a_petOption);
        }


        public void OnHoverEnd(PetBuyOption a_petOption)
        {
            Awake();
            m_infoBoxManager.OnHoverEnd(gameObject);
        }


        public void OnSelect(PetBuyOption a_petOption)
        {
            Awake();
            LastSelectionTime = Time.unscaledTime;
            m_infoBoxManager.OnSelection(gameObject);

            m_selectedPetOption = a_petOption;
            PopulateInfo(a_petOption);
        }


        public void TrySelectPrevious()
        {
            if (!m_selectedPetOption) { return; }

            PopulateInfo(m_selectedPetOption);
            gameObject.SetActive(true);
        }


        public void PopulateInfo(PetBuyOption a_petOption)
        {
            // Unity skips Awake on objects that have never been active, so the manager is resolved
            // here before it is used.
            Awake();

            gameObject.SetActive(true);
            m_infoBoxManager.OnInfoDisplayed(gameObject);

            PlayerPet pet = a_petOption.PetReward;
            petNameDisplay.text = pet.PetName;
            petImage.sprite = pet.PetSprite;
            costDisplay.text = a_petOption.Cost.ToString();
            descriptionDisplay.text = pet.Description;
        }


        public void TryBuy()
        {
            // The purchase result is ignored here; PetBuyOption plays its own success or failure
            // feedback.
            if (m_selectedPetOption) { m_selectedPetOption.TryBuy(); }
        }
    }
}

/*
 * Shows how many pets of one type the pet manager holds, and sets the icon to the cosmetic
 * currently selected for that type. It refreshes only when enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Elvinor.FrogeSurvivors
{
    public class PetsOwnedDisplay : MonoBehaviour
    {
        [SerializeField]
        private PetType petType;
        [SerializeField]
        private Image petIcon;
        [SerializeField]
        private TMP_Text amountDisplay;
        private void OnEnable()
        {
            // Inactive objects are searched too; with no manager the count shows 0 and the icon is
            // left as it was.
            var tracker = FindObjectOfType<PlayerPetManager>(true);

            if(!tracker)
            {
                amountDisplay.text = "0";
                return;
            }

            amountDisplay.text = tracker.GetPetQuantity(petType).ToString();

            var instance = SelectedPetCosmeticsHolder.Instance;

            // Each of the six listed types reads its own selected-cosmetic property; any other
            // type leaves the icon unchanged.
            if (petType == PetType.Combat)
            {
                petIcon.sprite = instance.SelectedCombat.PetSprite;
            }
            else if (petType == PetType.Collector)
            {
                petIcon.sprite = instance.SelectedCollector.PetSprite;
            }
            else if (petType == PetType.Planter)
            {
                petIcon.sprite = instance.SelectedPlanter.PetSprite;
            }
            else if (petType == PetType.Waterer)
            {
                petIcon.sprite = instance.SelectedWaterer.PetSprite;
            }
            else if (petType == PetType.FastGrowApplier)
            {
                petIcon.sprite = instance.SelectedFastGrower.PetSprite;
            }
            else if (petType == PetType.FertilizerApplier)
            {
                petIcon.sprite = instance.SelectedFertilizer.PetSprite;
            }
        }
    }
}

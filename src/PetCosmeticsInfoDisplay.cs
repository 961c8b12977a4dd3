/*
 * Shows a pet prefab's sprite and name in the cosmetic menu's info panel; the menu calls it on
 * hover and on select, and the sprite is read from the prefab's SpriteRenderer.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Elvinor.FrogeSurvivors
{
    public class PetCosmeticsInfoDisplay : MonoBehaviour
    {
        #region Editor Assigned Fields
        [SerializeField]
        private Image icon;
        [SerializeField]
        private TMP_Text petName;
        [SerializeField]
        private UIButtonJuice housePetButton;
        #endregion

        #region Methods
        public void UpdateDisplayedPet(PlayerPet a_petPrefab)
        {
            icon.sprite = a_petPrefab.GetComponent<SpriteRenderer>().sprite;
            petName.text = a_petPrefab.PetName;
        }
        #endregion
    }
}

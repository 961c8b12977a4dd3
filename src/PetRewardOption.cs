/*
 * Presents one randomly drawn pet as a reward choice among sibling options under the same parent.
 * On enable it draws from its pet list by drop weight, skipping pet types already held by
 * siblings, then shows the pet's name, description and sprite. Choosing the option spawns the pet
 * through the pet manager and raises onChosen, after a short guard delay. Disabling clears the
 * linked pet, so it no longer blocks siblings.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class PetRewardOption : MonoBehaviour
    {
        public UnityEvent onChosen;
        #region Editor Assigned Fields
        [SerializeField]
        private float chooseRewardDelay = 0.25f;
        [SerializeField]
        private TMP_Text petName;
        [SerializeField]
        private TMP_Text petDescription;
        [SerializeField]
        private Image petImage;
        [SerializeField]
        private Button mainButton;
        [SerializeField]
        private PlayerPet[] allPets = new PlayerPet[0];
        #endregion

        #region Fields
        private List<PetRewardOption> m_otherOptions;
        private PlayerPet m_linkedPet;

        private float m_lastTimeEnabled;
        #endregion

        #region Properties
        public PlayerPet LinkedPet
        {
            get { return m_linkedPet; }
        }

        public bool Interactable
        {
            get { return mainButton.interactable; }
            set { mainButton.interactable = value; }
        }
        #endregion

        #region MonoBehaviour
        private void Awake()
        {
            m_otherOptions = new List<PetRewardOption>(transform.parent.GetComponentsInChildren<PetRewardOption>(true));

            for (int i = 0; i < m_otherOptions.Count; ++i)
            {
                if (m_otherOptions[i] == this)
                {
                    m_otherOptions.RemoveAt(i);
                    break;
                }
            }
        }

        private void OnEnable()
        {
            m_lastTimeEnabled = Time.unscaledTime;
            var petOptions = new List<PlayerPet>(allPets);

            // Siblings enabled earlier already have a linked pet, and one entry of each such type
            // is removed, so options shown together differ in type.
            for (int i = 0; i < m_otherOptions.Count; ++i)
            {
                var pet = m_otherOptions[i].LinkedPet;

                if (pet)
                {
                    for (int j = 0; j < petOptions.Count; ++j)
                    {
                        if (petOptions[j].PetType == pet.PetType)
                        {
                            petOptions.RemoveAt(j);
                            break;
                        }
                    }
                }
            }

            var selected = petOptions[GetRandomWeightedPetOptionIndex(petOptions)];
            PopulateOption(selected);
        }

        private void OnDisable()
        {
            m_linkedPet = null;
        }
        #endregion

        #region Methods
        private void PopulateOption(PlayerPet a_petPrefab)
        {
            // The linked pet is the manager's prefab for the drawn type, not necessarily the list
            // entry itself.
            m_linkedPet = PlayerPetManager.Instance.GetPetPrefab(a_petPrefab.PetType);

            if(petName)
            {
                petName.text = m_linkedPet.PetName;
            }

            if (petDescription)
            {
                petDescription.text = m_linkedPet.Description;
            }

            petImage.sprite = m_linkedPet.PetSprite;
        }

        #region UGUI
        public void OnChosen()
        {
            // Uses unscaled time so the delay also holds while the game is paused; e.g. with the
            // 0.25 s default, a click 0.1 s after enabling is ignored.
            if (Time.unscaledTime - m_lastTimeEnabled < this.chooseRewardDelay)
                return;

            PlayerPetManager.Instance.SpawnPet(m_linkedPet, true);
            onChosen?.Invoke();
        }
        #endregion
        #endregion

        public void Reroll()
        {
            var petOptions = new List<PlayerPet>(allPets);

            // Removes this option's current pet from the candidates if the list holds it; sibling
            // types are not filtered here.
            petOptions.Remove(m_linkedPet);

            var newLinkedPet = petOptions[GetRandomWeightedPetOptionIndex(petOptions)];
            PopulateOption(newLinkedPet);
        }

        /// <summary>
        /// Walks the list with a shrinking total: each step picks the current pet with a chance of
        /// its weight over the remaining total, otherwise drops its weight and moves on, and the
        /// last pet is taken when the loop ends. E.g. with weights 1, 3 and 6, index 0 has chance
        /// 1/10, index 1 gets 3/9 of the remaining 9/10, which is 3/10 overall, and index 2 gets
        /// the other 6/10.
        /// </summary>
        private int GetRandomWeightedPetOptionIndex(List<PlayerPet> a_petOptions)
        {
            int totalWeight = 0;

            for (int i = 0; i < a_petOptions.Count; ++i)
            {
                totalWeight += a_petOptions[i].DropWeight;
            }

            int index = 0;

            while (index < a_petOptions.Count - 1)
            {
                int value = UnityEngine.Random.Range(0, totalWeight);

                if (value < a_petOptions[index].DropWeight)
                {
                    return index;
                }

                totalWeight -= a_petOptions[index].DropWeight;
                ++index;
            }

            return index;
        }
    }
}

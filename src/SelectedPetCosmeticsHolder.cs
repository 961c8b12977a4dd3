

/*
 * Scene singleton that records which pet prefab fills each pet role and which prefab is the house
 * pet, persisting choices and unlock flags through ESHelper under string keys. In Awake it loads
 * the saved names, using built-in default names when nothing is stored, and matches them against
 * the allPets array to fill the public selection properties. The setters save first and then
 * update the property, so runtime state matches what the next load will restore.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class SelectedPetCosmeticsHolder : Singleton<SelectedPetCosmeticsHolder>
    {
        /// <summary>
        /// Every prefab that can be restored from a save must be in this array; a saved name with
        /// no match here leaves that property null.
        /// </summary>
        [SerializeField] PlayerPet[] allPets = new PlayerPet[ 0 ];

        HousePet m_housePet = null;

        //Get => current selected prefabs.
        public bool      HasHousePet       { get; private set; }
        public PlayerPet SelectedCombat    { get; private set; }
        public PlayerPet SelectedCollector { get; private set; }
        public PlayerPet SelectedPlanter   { get; private set; }
        public PlayerPet SelectedWaterer   { get; private set; }
        public PlayerPet SelectedFastGrower   { get; private set; }
        public PlayerPet SelectedFertilizer   { get; private set; }
        public PlayerPet HousePet          { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            InitSelectedPets();
        }

        public bool IsUnlocked(PlayerPet a_petPrefab)
        {
            bool unlockedByDefault = a_petPrefab.UnlockedByDefault;
            
            // An unlock flag that was never saved falls back to the prefab's own default.
            return ESHelper.Load(
                GetUnlockablePetKey(a_petPrefab), "the.balls",
                unlockedByDefault);
        }

        public void SetHousePet(PlayerPet a_petPrefab)
        {
            // Saved by pet name, the same string InitSelectedPets compares against allPets on the
            // next load.
            ESHelper.Save(GetHousePetKey(), a_petPrefab.PetName, "the.balls");

            HousePet = a_petPrefab;

            // The HousePet component is looked up once, inactive objects included; if none is
            // found, only the save and the property change take effect.
            if (!m_housePet)
                m_housePet = FindObjectOfType<HousePet>(true);

            if (m_housePet)
                m_housePet.SetPetData(HousePet);
        }

        public void SetSelectedPet(PlayerPet a_petPrefab)
        {
            // There is one save slot per pet type, so choosing a new pet of a type replaces the
            // earlier choice. A type outside the six handled below is saved but sets no property.
            ESHelper.Save(GetSelectedPetKey(a_petPrefab), a_petPrefab.PetName,
                "the.balls");

            if (a_petPrefab.PetType == PetType.Combat)
            {
                SelectedCombat = a_petPrefab;
            }
            else if (a_petPrefab.PetType == PetType.Collector)
            {
                SelectedCollector = a_petPrefab;
            }
            else if (a_petPrefab.PetType == PetType.Planter)
            {
                SelectedPlanter = a_petPrefab;
            }
            else if (a_petPrefab.PetType == PetType.Waterer)
            {
                SelectedWaterer = a_petPrefab;
            }
            else if (a_petPrefab.PetType == PetType.FastGrowApplier)
            {
                SelectedFastGrower = a_petPrefab;
            }
            else if (a_petPrefab.PetType == PetType.FertilizerApplier)
            {
                SelectedFertilizer = a_petPrefab;
            }
        }

        public void UnlockPet(PlayerPet a_petPrefab)
        {
            ESHelper.Save(GetUnlockablePetKey(a_petPrefab), true, "the.balls");
        }

        public void HousePetEnabled()
        {
            HasHousePet = true;
            ESHelper.Save(GetHousePetUnlockedKey(), true, "the.balls");
        }

        string GetSelectedPetKey(PlayerPet a_petPrefab)
            => GetSelectedPetKey(a_petPrefab.PetType);

        /// <summary>
        /// The key uses the numeric enum value, so a pet type whose value is 2 maps to "selpet2";
        /// changing PetType's numeric values would move saved choices to other types.
        /// </summary>
        string GetSelectedPetKey(PetType a_petType)
            => "selpet" + ((int)a_petType).ToString();

        /// <summary>
        /// Keyed by pet name, so changing a prefab's PetName separates it from its saved unlock
        /// flag.
        /// </summary>
        string GetUnlockablePetKey(PlayerPet a_petPrefab)
            => "punlock" + a_petPrefab.PetName;

        string GetHousePetKey()
            => "phouse";

        string GetHousePetUnlockedKey()
            => "phouseUnlock";

        void InitSelectedPets()
        {
            // Each role loads its saved name, and a built-in name is used when nothing has been
            // saved.
            string combatPetName =
                ESHelper.Load(GetSelectedPetKey(PetType.Combat), "the.balls",
                    "Cat");
            string collectorPetName =
                ESHelper.Load(GetSelectedPetKey(PetType.Collector), "the.balls",
                    "Golden Retriever");
            string planterPetName =
                ESHelper.Load(GetSelectedPetKey(PetType.Planter), "the.balls",
                    "Toucan");
            string wattererPetName =
                ESHelper.Load(GetSelectedPetKey(PetType.Waterer), "the.balls",
                    "Elephant");
            string fastGrowPetName =
                ESHelper.Load(GetSelectedPetKey(PetType.FastGrowApplier), "the.balls",
                    "Capybara");
            string fertilizerPetName =
                ESHelper.Load(GetSelectedPetKey(PetType.FertilizerApplier), "the.balls",
                    "Cow");

            string housePetName =
                ESHelper.Load(GetHousePetKey(), "the.balls", "Cat");

            HasHousePet = ESHelper.Load(GetHousePetUnlockedKey(), "the.balls",
                false);

            // Each prefab fills at most one role: the first one in this chain whose name it
            // matches, with no check of PetType. If several prefabs match the same role, the last
            // one in allPets wins.
            foreach (PlayerPet petPrefab in allPets)
            {
                // The house pet match is separate from the role chain, so one prefab can be both
                // the house pet and a role pet.
                if (petPrefab.PetName == housePetName)
                    HousePet = petPrefab;

                if (IsSelectedPetName(petPrefab, combatPetName))
                {
                    SelectedCombat = petPrefab;
                }
                else if (IsSelectedPetName(petPrefab, collectorPetName))
                {
                    SelectedCollector = petPrefab;
                }
                else if (IsSelectedPetName(petPrefab, planterPetName))
                {
                    SelectedPlanter = petPrefab;
                }
                else if (IsSelectedPetName(petPrefab, wattererPetName))
                {
                    SelectedWaterer = petPrefab;
                }
                else if (IsSelectedPetName(petPrefab, fastGrowPetName))
                {
                    SelectedFastGrower = petPrefab;
                }
                else if (IsSelectedPetName(petPrefab, fertilizerPetName))
                {
                    SelectedFertilizer = petPrefab;
                }
            }
        }

        /// <summary>
        /// A saved empty name matches any prefab that is unlocked by default, so such prefabs can
        /// claim that role.
        /// </summary>
        bool IsSelectedPetName(PlayerPet a_petPrefab, string a_stringToTest)
            => (a_stringToTest == a_petPrefab.PetName ||
                (string.IsNullOrEmpty(a_stringToTest) &&
                a_petPrefab.UnlockedByDefault));

        /// <summary>
        /// Compares by reference against the six role slots only; the house pet does not count as
        /// selected.
        /// </summary>
        public bool IsPetSelected(PlayerPet a_petPrefab)
        {
            return a_petPrefab == SelectedCombat ||
                a_petPrefab == SelectedCollector ||
                a_petPrefab == SelectedPlanter   ||
                a_petPrefab == SelectedWaterer  ||
                a_petPrefab == SelectedFastGrower   ||
                a_petPrefab == SelectedFertilizer;
        }
    }
}

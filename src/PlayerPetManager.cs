/*
 * Spawns pets around the player and keeps per-type counts, a total and a list of collector pets.
 * Every spawn goes through SpawnPet, which swaps the given prefab for the variant currently
 * selected for its type in SelectedPetCosmeticsHolder. It parents the instance under the manager,
 * updates the counts and can raise onPetSpawn. Awake gives every type a zero count before spawning
 * the configured starting pets, so the counters work from the first call. AreAnyWithinPickupRange
 * checks only the collector pets, against a range derived from the player's pickup stat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerPetManager : Singleton<PlayerPetManager>
    {
        /// <summary>
        /// Raised with the prefab argument passed to SpawnPet, not with the spawned instance.
        /// </summary>
        public UnityAction<PlayerPet> onPetSpawn;

        /// <summary>
        /// Keys are added only in Awake; GetPetQuantity on a type missing here would throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<PetType, int> m_petQuantities = new();
        /// <summary>
        /// Holds collector pets only, the ones AreAnyWithinPickupRange checks; the capacity of 5
        /// only presizes the list.
        /// </summary>
        private List<PlayerPet> m_collectors = new(5);

        [SerializeField] private float spawnDistance = 0.7f;


        //For Testing...
        [Header("Starting Pets (Temp)")]
        [SerializeField] private int startingCombats;
        [SerializeField] private int startingCollectors;
        [SerializeField] private int startingPlanters;
        [SerializeField] private int startingWaterers;
        [SerializeField] private int startingFastGrowAppliers;
        [SerializeField] private int startingFertilizerAppliers;

        private SelectedPetCosmeticsHolder m_petHolder;

        /// <summary>
        /// Counts every spawn over this manager's lifetime, and nothing here ever lowers it.
        /// </summary>
        private int m_totalPets;

        protected override void Awake()
        {
            base.Awake();

            m_petHolder = Singleton<SelectedPetCosmeticsHolder>.Instance;

            // These keys must exist before the starting pets below are spawned, because SpawnPet
            // increments them.
            m_petQuantities.Add(PetType.Combat, 0);
            m_petQuantities.Add(PetType.Collector, 0);
            m_petQuantities.Add(PetType.Planter, 0);
            m_petQuantities.Add(PetType.Waterer, 0);
            m_petQuantities.Add(PetType.FastGrowApplier, 0);
            m_petQuantities.Add(PetType.FertilizerApplier, 0);

            //For Testing...
            for (int i = 0; i < startingCombats; i++)
            {
                // Passing false keeps onPetSpawn silent for starting pets, but they still count
                // toward the total and the achievement.
                SpawnPet(m_petHolder.SelectedCombat, false);
            }

            for (int i = 0; i < startingCollectors; i++)
            {
                SpawnPet(m_petHolder.SelectedCollector, false);
            }

            for (int i = 0; i < startingPlanters; i++)
            {
                SpawnPet(m_petHolder.SelectedPlanter, false);
            }

            for (int i = 0; i < startingWaterers; i++)
            {
                SpawnPet(m_petHolder.SelectedWaterer, false);
            }

            for (int i = 0; i < startingFastGrowAppliers; i++)
            {
                SpawnPet(m_petHolder.SelectedFastGrower, false);
            }

            for (int i = 0; i < startingFertilizerAppliers; i++)
            {
                SpawnPet(m_petHolder.SelectedFertilizer, false);
            }
        }

        public PlayerPet SpawnPet(PlayerPet a_prefab, bool a_triggerCallback = true)
        {
            // The prefab is used only for its PetType; GetPetPrefab then supplies the selected
            // variant of that type, so any other variant passed in is replaced.
            PlayerPet pet = Instantiate(GetPetPrefab(a_prefab.PetType), GetSpawnPosition(), Quaternion.identity, transform);

            if (pet.PetType == PetType.Collector)
            {
                m_collectors.Add(pet);
            }

            m_petQuantities[pet.PetType]++;
            m_totalPets++;

            // The equality test fires the achievement once, on the tenth spawn, and later spawns
            // skip it.
            if(m_totalPets == 10)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Get10PetsOneRun);
            }

            if (a_triggerCallback)
            {
                onPetSpawn?.Invoke(a_prefab);
            }

            return pet;
        }

        public PlayerPet SpawnPet(PetType a_type, bool a_triggerCallback = true)
        {
            // GetPetPrefab resolves the type here, and the other overload resolves it again to the
            // same prefab.
            return SpawnPet(GetPetPrefab(a_type), a_triggerCallback);
        }

        private Vector2 GetSpawnPosition()
        {
            //random position on circle around player...
            return Singleton<PlayerComponents>.Instance.PlayerPosition2D + Random.insideUnitCircle.normalized * spawnDistance;
        }

        public PlayerPet GetPetPrefab(PetType a_type)
        {
            // Any value other than the five named types falls through to the fertilizer selection.
            if (a_type == PetType.Combat)
            {
                return m_petHolder.SelectedCombat;
            }
            else if (a_type == PetType.Collector)
            {
                return m_petHolder.SelectedCollector;
            }
            else if (a_type == PetType.Planter)
            {
                return m_petHolder.SelectedPlanter;
            }
            else if (a_type == PetType.Waterer)
            {
                return m_petHolder.SelectedWaterer;
            }
            else if (a_type == PetType.FastGrowApplier)
            {
                return m_petHolder.SelectedFastGrower;
            }
            else
            {
                return m_petHolder.SelectedFertilizer;
            }
        }

        public int GetPetQuantity(PetType a_type)
        {
            return m_petQuantities[a_type];
        }

        public bool AreAnyWithinPickupRange(Vector2 a_position, float a_radius = 0)
        {
            float pickupRange = Singleton<PlayerStats>.Instance.GetBasePercentageStatResult(StatType.PickupRange);

            // The larger of the percentage result and the raw base value wins, so the range never
            // drops below the base value.
            pickupRange = Mathf.Max(pickupRange, Singleton<PlayerStats>.Instance.GetBaseValue(StatType.PickupRange));

            // Collectors reach 70% of pickup range plus the caller's radius; for example, radius
            // 0.5 and range 2 give 0.5 + 1.4 = 1.9.
            float returnDistance = a_radius + pickupRange * 0.7f;

            foreach (PlayerPet pet in m_collectors)
            {
                // Comparing squared distances avoids a square root; with a reach of 1.9 the
                // threshold is 3.61, tested strictly.
                if (((Vector2)pet.transform.position - a_position).sqrMagnitude < returnDistance * returnDistance)
                {
                    return true;
                }
            }

            return false;
        }


    }
}

/*
 * Gives a chance to spawn extra copies of each recruited pet. The chance grows by chancePerTier
 * with each selection, and every whole unit above one spawns a guaranteed copy.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class AdditionalPetChanceReward : CustomLevelReward
    {
        [SerializeField] private float chancePerTier = .25f;

        private float m_totalChance;

        private void Start()
        {
            m_totalChance = chancePerTier;
            Singleton<PlayerPetManager>.Instance.onPetSpawn += OnPetRecruited;
        }

        public override void OnAdditionalSelection()
        {
            m_totalChance += chancePerTier;
        }

        private void OnPetRecruited(PlayerPet a_petPrefab)
        {
            float chanceRemaining = m_totalChance; //if we're over the 0.9999f threshold, get rid of those first.
            // The thresholds absorb float drift. With .25 picked four times the sum may land just
            // under 1 and still counts as one sure spawn. A total of 1.25 gives one sure pet and
            // then a 25% roll.
            while (chanceRemaining > 0.9999f)
            {
                chanceRemaining--;
                SpawnNewPet(a_petPrefab);
            }

            // The 0.0002 floor keeps a tiny rounding residue from rolling against Random.value.
            if (chanceRemaining > 0.0002f && chanceRemaining >= Random.value)
            {
                SpawnNewPet(a_petPrefab);
            }
        }

        private void SpawnNewPet(PlayerPet a_petPrefab)
        {
            Singleton<PlayerPetManager>.Instance.SpawnPet(a_petPrefab, false);
        }
    }
}

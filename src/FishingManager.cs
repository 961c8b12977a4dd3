/*
 * Runs the fishing loop. A countdown in Update periodically spawns a fish at a random unoccupied
 * FishingSpot, picking its rarity by a weighted roll over baseFishRarities and then a random
 * prefab from that rarity's list. Catches reported through FishCaught are counted, recorded in the
 * compendium, broadcast on onFishCaught and checked for the fifty-catch achievement.
 * GetClosestFish searches the shared Fish.SpawnedFish list, which PlayerFishing uses to choose a
 * target.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Elvinor.FrogeSurvivors {
    public class FishingManager : Singleton<FishingManager> {
        public UnityAction onFishCaught = null;

        [SerializeField]
        private float baseMinSpawnCooldown = 5f;
        [SerializeField]
        private float baseMaxSpawnCooldown = 10f;

        [Header("Season Fish Prefabs")]
        [SerializeField]
        private List<Fish> commonFish = new List<Fish>();
        [SerializeField]
        private List<Fish> uncommonFish = new List<Fish>();
        [SerializeField]
        private List<Fish> rareFish = new List<Fish>();
        [SerializeField]
        private List<Fish> epicFish = new List<Fish>();
        [SerializeField]
        private List<Fish> legendaryFish = new List<Fish>();

        [Header("Base Fish Prefabs (for stat purposes)")]
        [SerializeField]
        private List<Fish> baseFishRarities = new List<Fish>();
        [SerializeField]
        private GameObject spawnPointsRoot = null;

        private List<FishingSpot> m_spawnPoints = new List<FishingSpot>();
        /// <summary>
        /// Starts at zero, so the first Update spawns a fish immediately.
        /// </summary>
        private float m_spawnCountdown = 0f;
        private int m_numFishCaught = 0;

        public int NumFishCaught => m_numFishCaught;
        public DropType FishReward { get; set; }


        private void Start() {
            // Spots are gathered only here. GetComponentsInChildren also picks up a FishingSpot on
            // the root itself and skips inactive ones, so spots activated later are not used.
            m_spawnPoints = new List<FishingSpot>(spawnPointsRoot.GetComponentsInChildren<FishingSpot>());
        }

        private void Update() {
            //handle spawn countdown
            m_spawnCountdown -= Time.deltaTime;

            if (m_spawnCountdown <= 0) {
                SpawnFish();
            }
        }

        public void FishCaught(Fish a_fish) {
            m_numFishCaught++;
            CheckCompendium(a_fish);
            onFishCaught?.Invoke();

            // Equality fires the achievement once, since the count only increases.
            if (m_numFishCaught == 50) {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Catch50Fish);
            }
        }

        private void CheckCompendium(Fish a_fish) {
            Singleton<CompendiumTracker>.Instance.FillEntry(a_fish.EntryData.EntryID);
        }

        public delegate bool FishConditionDelegate(Fish a_fish);

        public Fish GetClosestFish(Vector2 a_position, FishConditionDelegate a_conditionDelegate) {
            Fish closestFish = null;
            float closestDistance = float.PositiveInfinity;

            // Squared distances order the same way as real ones, so no square root is needed.
            // Because the skip uses a strict greater-than, a later fish at exactly the same
            // distance replaces an earlier one.
            for (int i = 0; i < Fish.SpawnedFish.Count; i++) {
                Fish fish = Fish.SpawnedFish[i];

                float sqrDist = (a_position - (Vector2)fish.transform.position).sqrMagnitude;
                if (sqrDist > closestDistance) {
                    continue; //skip if there's already a closer fish
                }

                // The condition is evaluated only for fish no farther than the best so far, so it
                // may run for fewer than all fish; null is returned when nothing passes.
                bool success = a_conditionDelegate.Invoke(fish);
                if (!success) {
                    continue; //skip if the closest fish doesn't meet conditions
                }

                closestFish = fish;
                closestDistance = sqrDist;
            }

            return closestFish;
        }

        /// <summary>
        /// Same search with IsAvailable as the fixed condition; returns null when no spawned fish
        /// is available.
        /// </summary>
        public Fish GetClosestFish(Vector2 a_position) {
            Fish closestFish = null;
            float closestDistance = float.PositiveInfinity;

            for (int i = 0; i < Fish.SpawnedFish.Count; i++) {
                Fish fish = Fish.SpawnedFish[i];

                float sqrDist = (a_position - (Vector2)fish.transform.position).sqrMagnitude;
                if (sqrDist > closestDistance) {
                    continue; //skip if there's already a closer fish
                }

                if (!fish.IsAvailable) {
                    continue; //skip if the fish can't be caught
                }

                closestFish = fish;
                closestDistance = sqrDist;
            }

            return closestFish;
        }

        private void SpawnFish() {
            // The cooldown is reset before the spawn attempt, so when every spot is taken the next
            // try still waits a full cooldown. The rolled time is then passed through the
            // FishSpawns stat's inverse percentage.
            m_spawnCountdown = Random.Range(baseMinSpawnCooldown, baseMaxSpawnCooldown);
            m_spawnCountdown = Singleton<PlayerStats>.Instance.GetPercentageStatInverseResult(m_spawnCountdown, StatType.FishSpawns);

            FishingSpot spawnPoint = GetSpawnPoint();
            if (!spawnPoint) {
                return;
            }

            Fish fishPrefab = GetFishPrefabToSpawn();
            spawnPoint.SpawnFish(fishPrefab);
        }

        private Fish GetFishPrefabToSpawn() {
            //Choose the Rarity of the Fish to Spawn
            FishRarity rarity = FishRarity.Common;

            //prepare for rng
            float cumulativeProbability = 0f;

            //add up all probabilities
            for (int i = 0; i < baseFishRarities.Count; i++) {
                cumulativeProbability += baseFishRarities[i].DropProbability;
            }

            //"roll the dice"
            float rng = Random.Range(0, cumulativeProbability);

            //check which item exceeds the roll
            float cumulative = 0;
            // With weights 60, 25, 10, 4 and 1 the total is 100. A roll of 72 passes the running
            // total 60 but not 85, so the second entry's rarity is chosen.
            for (int i = 0; i < baseFishRarities.Count; i++) {
                cumulative += baseFishRarities[i].DropProbability;
                // If no running total exceeds the roll, the rarity stays Common. This happens with
                // an empty baseFishRarities or a roll equal to the total, which float Random.Range
                // can return.
                if (cumulative > rng) {
                    rarity = baseFishRarities[i].Rarity;
                    break;
                }
            }

            //return random fish of the specified rarity
            if (rarity == FishRarity.Common) {
                return GetRandomFishFromList(commonFish);
            }

            if (rarity == FishRarity.Uncommon) {
                return GetRandomFishFromList(uncommonFish);
            }

            if (rarity == FishRarity.Rare) {
                return GetRandomFishFromList(rareFish);
            }

            if (rarity == FishRarity.Epic) {
                return GetRandomFishFromList(epicFish);
            }

            // Any rarity other than the four checked above draws from legendaryFish.
            return GetRandomFishFromList(legendaryFish);
        }

        private Fish GetRandomFishFromList(List<Fish> a_list) {
            // Integer Random.Range excludes its upper bound, so every index is valid, but the list
            // must not be empty.
            int randomIndex = Random.Range(0, a_list.Count);
            return a_list[randomIndex];
        }

        private FishingSpot GetSpawnPoint() {
            // Builds a fresh list of unoccupied spots each call and returns null when all are
            // taken, which makes SpawnFish skip that cycle.
            List<FishingSpot> availableSpawns = new List<FishingSpot>(m_spawnPoints.Count);
            for (int i = 0; i < m_spawnPoints.Count; i++) {
                if (m_spawnPoints[i].IsOccupied) {
                    continue;
                }

                availableSpawns.Add(m_spawnPoints[i]);
            }

            if (availableSpawns.Count <= 0) {
                return null;
            }

            int randomIndex = Random.Range(0, availableSpawns.Count);
            return availableSpawns[randomIndex];
        }
    }
}

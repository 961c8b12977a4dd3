/*
 * Runs the ore spawning loop. A countdown is reset to a random cooldown adjusted by the ore spawn
 * stat, and when it runs out an ore spawns at a random free spawn point under the spawn points
 * root. The ore is chosen in two weighted steps: first a rarity from the drop probabilities in the
 * base ore list, then an ore from that rarity's season list. The manager also counts mined ores,
 * raises onOreMined, fills compendium entries and grants an achievement at fifty. It offers
 * closest-ore searches over MiningOre's live list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Singleton for the ore minigame
    /// Determines when an ore spawns and where
    /// </summary>
    public class MiningOreManager : Singleton<MiningOreManager>
    {
        /// <summary>
        /// Filter for the conditional GetClosestOre; an ore is skipped when this returns false.
        /// </summary>
        public delegate bool OreConditionDelegate(MiningOre a_ore);
        
        [SerializeField]
        private float baseMinSpawnCooldown = 5f;
        [SerializeField]
        private float baseMaxSpawnCooldown = 10f;

        [Header("Season Ore Prefabs")]
        [SerializeField]
        private List<MiningOre> commonOre = new List<MiningOre>();
        [SerializeField]
        private List<MiningOre> uncommonOre = new List<MiningOre>();
        [SerializeField]
        private List<MiningOre> rareOre = new List<MiningOre>();
        [SerializeField]
        private List<MiningOre> epicOre = new List<MiningOre>();

        [Header("Base Ore Prefabs (for stat purposes)")]
        [SerializeField]
        private List<MiningOre> baseOreRarities = new List<MiningOre>();

        private List<OreSpawnPoint> m_spawnPoints = new List<OreSpawnPoint>();

        private float m_spawnCountdown;

        private int m_numOresMined;
        public int NumOresMined => m_numOresMined;

        public DropType OreReward { get; set; } = DropType.RunCurrency;

        public UnityAction onOreMined;
        
        [SerializeField] 
        private GameObject spawnPointsRoot;
        
        private void Start()
        {
            // Spawn points are collected once in Start, so points added under the root later are
            // not used.
            m_spawnPoints = new List<OreSpawnPoint>(spawnPointsRoot.GetComponentsInChildren<OreSpawnPoint>());
        }

        private void Update()
        {
            // The countdown starts at zero, so the first Update spawns an ore straight away.
            m_spawnCountdown -= Time.deltaTime;
            if (m_spawnCountdown <= 0)
            {
                SpawnOre();
            }
        }

        public void OreMined(MiningOre a_ore)
        {
            m_numOresMined++;
            onOreMined?.Invoke();

            CheckCompendium(a_ore);
            // The count is checked for equality, so the achievement call happens once, on the
            // fiftieth ore.
            if (m_numOresMined == 50)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.Mine50Ore);
            }
        }

        private void CheckCompendium(MiningOre a_miningOre)
        {
            CompendiumTracker.Instance.FillEntry(a_miningOre.EntryData.EntryID);
        }

        public MiningOre GetClosestOre(Vector2 a_position, OreConditionDelegate a_conditionDelegate)
        {
            MiningOre foundOre = null;
            float minSqrMagnitude = float.PositiveInfinity;
            for (int i = 0; i < MiningOre.LiveOres.Count; i++)
            {
                MiningOre ore = MiningOre.LiveOres[i];
                float sqrMagnitude = (a_position - (Vector2)ore.transform.position).sqrMagnitude;
                // The distance test runs first, so the condition is only checked for ores no
                // farther than the best so far. When two ores are the same distance away, the
                // later one in the list wins.
                if (sqrMagnitude > minSqrMagnitude || !a_conditionDelegate.Invoke(ore))
                {
                    continue;
                }

                foundOre = ore;
                minSqrMagnitude = sqrMagnitude;
            }

            // Null when no live ore passes the condition.
            return foundOre;
        }

        public MiningOre GetClosestOre(Vector2 a_position)
        {
            MiningOre foundOre = null;
            float minSqrMagnitude = float.PositiveInfinity;
            for (int i = 0; i < MiningOre.LiveOres.Count; i++)
            {
                MiningOre ore = MiningOre.LiveOres[i];
                float sqrMagnitude = (a_position - (Vector2)ore.transform.position).sqrMagnitude;
                if (sqrMagnitude > minSqrMagnitude)
                {
                    continue;
                }

                foundOre = ore;
                minSqrMagnitude = sqrMagnitude;
            }

            // Null when there are no live ores.
            return foundOre;
        }
        
        private void SpawnOre()
        {
            m_spawnCountdown = Random.Range(baseMinSpawnCooldown, baseMaxSpawnCooldown);
            // The random cooldown, for example 8 from a range of 5 to 10, is adjusted by the
            // OreSpawns stat before it is stored.
            m_spawnCountdown = PlayerStats.Instance.GetPercentageStatInverseResult(m_spawnCountdown, StatType.OreSpawns);
            OreSpawnPoint spawnPoint = GetSpawnPoint();
            // If every point is occupied, no ore spawns this time. The countdown is already reset,
            // so the next try comes after the new cooldown.
            if (!spawnPoint)
            {
                return;
            }
            
            spawnPoint.SpawnOre(GetOrePrefabToSpawn());
        }

        private MiningOre GetOrePrefabToSpawn()
        {
            // Stays Common if no entry is picked, for example when the base list is empty or all
            // weights are zero.
            OreRarity rarity = OreRarity.Common;
            //get total drop probability from all ore
            float totalWeight = 0;
            for (int i = 0; i < baseOreRarities.Count; i++)
            {
                totalWeight += baseOreRarities[i].DropProbability;
            }

            //select a random rarity based on probabilities
            float randomProb = Random.Range(0, totalWeight);
            // Walks through the running total of weights. With weights 50, 30, 15, 5 and a roll of
            // 70, the total first passes 70 at the second entry (80), so its rarity is chosen.
            float currentProb = 0;
            for (int i = 0; i < baseOreRarities.Count; i++)
            {
                currentProb += baseOreRarities[i].DropProbability;
                if (currentProb > randomProb)
                {
                    rarity = baseOreRarities[i].Rarity;
                    break;
                }
            }
                
            //get a random ore from the associated list
            if (rarity == OreRarity.Common)
            {
                return GetRandomOreFromList(commonOre);
            }
            if (rarity == OreRarity.Uncommon)
            {
                return GetRandomOreFromList(uncommonOre);
            }

            if (rarity == OreRarity.Rare)
            {
                return GetRandomOreFromList(rareOre);
            }
                
            // Any rarity other than the three above uses the epic list.
            return GetRandomOreFromList(epicOre);
        }

        private MiningOre GetRandomOreFromList(List<MiningOre> a_list)
        {
            // The list must hold at least one ore, since index 0 is read first. That entry is also
            // the result when no running total passes the roll, as when all weights are zero.
            MiningOre ore = a_list[0]; //default, will be replaced
            
            //get total drop probability from all ore
            float totalWeight = 0;
            for (int i = 0; i < a_list.Count; i++)
            {
                totalWeight += a_list[i].DropProbability;
            }

            //select a random ore based on probabilities
            float randomProb = Random.Range(0, totalWeight);
            float currentProb = 0;
            for (int i = 0; i < a_list.Count; i++)
            {
                currentProb += a_list[i].DropProbability;
                if (currentProb > randomProb)
                {
                    ore = a_list[i];
                    break;
                }
            }

            return ore;
        }

        private OreSpawnPoint GetSpawnPoint()
        {
            // Builds a new list of free points on each call and picks one of them at random, each
            // with equal chance.
            List<OreSpawnPoint> possiblePoints = new List<OreSpawnPoint>(m_spawnPoints.Count);
            for (int i = 0; i < m_spawnPoints.Count; i++)
            {
                if (!m_spawnPoints[i].IsOccupied)
                {
                    possiblePoints.Add(m_spawnPoints[i]);
                }
            }

            if (possiblePoints.Count <= 0)
            {
                return null;
            }
            
            // The integer Random.Range excludes its upper bound, so the index falls between 0 and
            // Count-1.
            return possiblePoints[Random.Range(0, possiblePoints.Count)];
        }
    }
}

/*
 * Spawns apples on a timer by picking one of the apple spawners nearest to the player. The
 * countdown is reset after every spawn attempt, even when no spawner is free. Each new interval is
 * rolled between the base bounds and then scaled through the AppleSpawns stat.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class AppleSpawnManager : MonoBehaviour
    {
        [SerializeField] private float baseMinSpawnCooldown = 5.0f;
        [SerializeField] private float baseMaxSpawnCooldown = 10.0f;
        [SerializeField]
        [Tooltip("Number of closest trees that will be chosen from when spawning")]
        private int numClosestSpawnsToEvaluate = 4;
        
        private AppleSpawner[] m_appleSpawners = new AppleSpawner[0];
        private float m_spawnCountdown;

        void Start()
        {
            m_appleSpawners = FindObjectsOfType<AppleSpawner>();
            DetermineSpawnCooldown();
        }

        void Update()
        {
            m_spawnCountdown -= Time.deltaTime;
            if (m_spawnCountdown <= 0.0f)
            {
                SpawnApple();
                DetermineSpawnCooldown();
            }
        }

        private void DetermineSpawnCooldown()
        {
            m_spawnCountdown = Random.Range(baseMinSpawnCooldown, baseMaxSpawnCooldown);
            // The raw roll, for example 7.5 seconds, is passed through the AppleSpawns percentage
            // stat's inverse result before it becomes the countdown.
            m_spawnCountdown = Singleton<PlayerStats>.Instance.GetPercentageStatInverseResult(m_spawnCountdown, StatType.AppleSpawns);
        }

        private void SpawnApple()
        {
            List<AppleSpawner> spawners = new List<AppleSpawner>(m_appleSpawners);
            // Sorting happens before filtering, and RemoveAll keeps the order, so the first
            // entries stay the closest free spawners. With four to evaluate and only two free
            // spawners, one of those two is picked evenly.
            spawners.Sort((x, y) => x.SqrPlayerDistance.CompareTo(y.SqrPlayerDistance));
            spawners.RemoveAll(spawner => !spawner.CanSpawn);

            int numSpawnsToChooseFrom = Mathf.Min(numClosestSpawnsToEvaluate, spawners.Count);
            if(numSpawnsToChooseFrom <= 0)
            {
                return;
            }

            int spawnerIndex = Random.Range(0, numSpawnsToChooseFrom);
            spawners[spawnerIndex].SpawnApple();
        }
    }
}

/*
 * Each spawner owns one apple object. On spawn it moves that apple to a random one of its spawn
 * points, offset by up to maxSpawnDistanceVariance, then resets and activates it. An apple in the
 * middle of being collected is left alone, which CanSpawn reports to the manager.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class AppleSpawner : MonoBehaviour
    {
        [SerializeField] private Transform[] spawnPoints = new Transform[0];
        [SerializeField] private float maxSpawnDistanceVariance = 0.2f;
        [SerializeField] private AppleDrop apple;

        // Computed Data
        public float SqrPlayerDistance => (Singleton<PlayerComponents>.Instance.PlayerPosition2D - (Vector2)transform.position).sqrMagnitude;
        public bool CanSpawn => !apple.IsBeingCollected;

        public void SpawnApple()
        {
            if (apple.IsBeingCollected)
            {
                Debug.LogWarning("Tried to spawn apple that was already being collected");
                return;
            }

            var spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];


            // insideUnitCircle times the default 0.2 puts the apple within 0.2 units of the chosen
            // point.
            Vector2 finalPosition = (Vector2)spawnPoint.position + Random.insideUnitCircle * maxSpawnDistanceVariance;
            apple.transform.position = finalPosition;

            apple.ResetApple();
            apple.gameObject.SetActive(true);
        }
    }
}

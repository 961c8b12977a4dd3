/*
 * Spawns a short-lived effect object at a random offset around this transform, plays its feedbacks
 * and destroys it after one second.
 */
using UnityEngine;
using MoreMountains.Feedbacks;

namespace Elvinor.FrogeSurvivors
{
    public class WoofSpawner : MonoBehaviour
    {
        [SerializeField] GameObject woofPrefab = null;
        [SerializeField] Vector2 spawnPositionVariance = Vector2.zero;

        [SerializeField] bool isInRunShop = false;

        int m_numWoofs = 0;

        public void SpawnWoof()
        {
            // The offset is uniform within plus or minus the variance on x and y, with z left at
            // 0.
            Vector3 newWoofPosition = new Vector3(
                UnityEngine.Random.Range(-spawnPositionVariance.x,
                    spawnPositionVariance.x),
                UnityEngine.Random.Range(-spawnPositionVariance.y,
                    spawnPositionVariance.y),
                0
                );

            GameObject newWoof = Instantiate(woofPrefab,
                    transform.position + newWoofPosition,
                    Quaternion.identity);
            newWoof.transform.SetParent(transform);

            newWoof.GetComponentInChildren<MMF_Player>().PlayFeedbacks();
            Destroy(newWoof, 1);

            m_numWoofs++;

            // The count belongs to this spawner instance and is not saved; the achievement call
            // happens only on exactly the 100th spawn, and only when isInRunShop is set.
            if (m_numWoofs == 100 && isInRunShop)
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.PetRosco100);
        }
    }
}

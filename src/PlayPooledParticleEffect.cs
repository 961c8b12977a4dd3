/*
 * Takes a pooled instance of the particle prefab at this object's position with no rotation and
 * restarts its particle system from empty. When enabled, it also hands the instance back to the
 * pool, timed by the system's main duration.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PlayPooledParticleEffect : MonoBehaviour
    {
        [SerializeField] 
        private PoolableObject particlePrefab;
        [SerializeField] 
        private bool disableAfterDuration = true;

        public void SpawnParticles()
        {
            GameObject particles = Singleton<ObjectPool>.Instance.GetObject(particlePrefab, transform.position, Quaternion.identity, true);
            ParticleSystem system = particles.GetComponent<ParticleSystem>();
            // Clearing before playing drops any particles left from the instance's earlier use, so
            // each spawn starts fresh.
            system.Clear();
            system.Play();

            if (disableAfterDuration)
            {
                float duration = system.main.duration;
                particles.GetComponent<PoolableObject>().ReturnToPool(duration, true);
            }
        }
    }
}

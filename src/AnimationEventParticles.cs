/*
 * Each call to PlayParticleEffect spawns a new, unrotated copy of the particle prefab at the spawn
 * transform's current position.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class AnimationEventParticles : MonoBehaviour
    {
        [SerializeField]
        private GameObject particlePrefab;

        [SerializeField]
        private Transform spawnTransform;
        
        public void PlayParticleEffect()
        {
            Instantiate(particlePrefab, spawnTransform.position, Quaternion.identity);
        }
    }
}

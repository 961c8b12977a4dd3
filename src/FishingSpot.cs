using UnityEngine;
using MoreMountains.Feedbacks;

namespace Elvinor.FrogeSurvivors {
    /// <summary>
    /// One place a fish can appear; its sprite is for placing the spot in the editor only.
    /// </summary>
    public class FishingSpot : MonoBehaviour {
        private Fish m_fishInPlace = null;

        /// <summary>
        /// A pooled fish is deactivated rather than destroyed, so an inactive fish counts as a free
        /// spot.
        /// </summary>
        public bool IsOccupied => m_fishInPlace && m_fishInPlace.gameObject.activeSelf;


        private void Awake() {
            var renderer = GetComponent<SpriteRenderer>();
            renderer.enabled = false;
        }

        public void SpawnFish(Fish a_fishPrefab) {
            GameObject fishObj = Singleton<ObjectPool>.Instance.GetObject(
                a_fishPrefab.GetComponent<PoolableObject>(),
                transform.position, Quaternion.identity, true);

            var fish = fishObj.GetComponent<Fish>();
            m_fishInPlace = fish;
        }
    }
}

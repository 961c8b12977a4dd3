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
        /// spot, and so does one the pool has handed out again at another spot.
        /// </summary>
        public bool IsOccupied => m_fishInPlace && m_fishInPlace.gameObject.activeSelf && m_fishInPlace.transform.position == transform.position;


        private void Awake() {
            var renderer = GetComponent<SpriteRenderer>();
            renderer.enabled = false;
        }

        public void SpawnFish(Fish a_fishPrefab) {
            GameObject fishObj = Singleton<ObjectPool>.Instance.GetObject(
                a_fishPrefab.GetComponent<PoolableObject>(),
                transform.position, Quaternion.identity, true);

            m_fishInPlace = fishObj.GetComponent<Fish>();
        }
    }
}

using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// A fixed place where at most one ore stands; it counts as taken while its last ore is still
    /// active.
    /// </summary>
    public class OreSpawnPoint : MonoBehaviour
    {
        private MiningOre m_oreInPlace;

        public bool IsOccupied
        {
            get
            {
                // A pooled ore that was mined is deactivated, so the point frees itself without
                // being told.
                return m_oreInPlace && m_oreInPlace.gameObject.activeSelf;
            }
        }

        private void Awake()
        {
            //In case its renderer gets enabled on accident
            GetComponent<SpriteRenderer>().enabled = false;
        }

        public void SpawnOre(MiningOre a_orePrefab)
        {
            // The ore comes from the pool at this point's position; the point keeps only the
            // newest ore it spawned.
            GameObject ore = ObjectPool.Instance.GetObject(a_orePrefab.GetComponent<PoolableObject>(), transform.position);
            m_oreInPlace = ore.GetComponent<MiningOre>();
        }
    }
}

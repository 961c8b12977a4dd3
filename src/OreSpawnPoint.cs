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
                // being told, as it does when the pool hands that ore out again at another point.
                return m_oreInPlace && m_oreInPlace.gameObject.activeSelf && m_oreInPlace.transform.position == transform.position;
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

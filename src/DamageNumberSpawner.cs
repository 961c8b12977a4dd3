/*
 * Acts as the singleton entry point that takes a damage number from the object pool at a world
 * position and activates it. It does nothing when the global settings turn damage numbers off.
 * Settings are fetched in Start, so SpawnDamageNumber depends on Start having already run.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class DamageNumberSpawner : Singleton<DamageNumberSpawner>
    {
        [SerializeField] private PoolableObject damageNumberPrefab;

        private GlobalSettingsData m_settingsData;

        private void Start()
        {
            m_settingsData = Singleton<GlobalSettingsData>.Instance;
        }

        public void SpawnDamageNumber(Vector3 a_position, float a_damage, int a_numCrits)
        {
            if (!m_settingsData.SettingsData.showDamageNumbers)
            {
                return;
            }
            var pooled = Singleton<ObjectPool>.Instance.GetObject(damageNumberPrefab, a_position, Quaternion.identity);
            DamageNumber damageNumber = pooled.GetComponent<DamageNumber>();
            damageNumber.Activate(a_damage, a_numCrits);
        }
    }
}

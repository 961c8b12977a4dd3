/*
 * Each time the night ends, emits meta currency at this object's position, growing with every drop
 * up to a cap; with the defaults the drops are 20, 40, 60, 80, then 100 for every later night.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class DailyMetaCurrencyDropper : MonoBehaviour
    {
        [SerializeField] private int baseMetaCurrencyAmount = 20;
        [SerializeField] private int metaCurrencyIncreasePerDay = 20;
        [SerializeField] private int maxDailyDropAmount = 100;

        private int m_numTimesDropped;

        private void Start()
        {
            Singleton<TimeKeeper>.Instance.onNightEnded.AddListener(OnNightEnded);
        }

        private void OnNightEnded()
        {
            int metaCurrencyAmount = baseMetaCurrencyAmount + (metaCurrencyIncreasePerDay * m_numTimesDropped);
            metaCurrencyAmount = Mathf.Min(metaCurrencyAmount, maxDailyDropAmount);

            Singleton<MetaCurrencyEmitter>.Instance.EmitLoot(transform.position, metaCurrencyAmount);
            m_numTimesDropped++;
        }
    }
}

/*
 * Credits meta currency at once and then scatters pooled drops as visuals. The amount is scaled by
 * the map's multiplier and then by the GemGain stat before it reaches PersistentUpgrades and the
 * run tracker.
 */
using UnityEngine;
using MoreMountains.Tools;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class MetaCurrencyEmitter : LootEmitter<MetaCurrencyEmitter>
    {
        [SerializeField] private MetaCurrencyDrop currencyPrefab;

        private const float MAX_DROP_VALUE = 40;

        public void EmitLoot(Vector2 a_emitPosition, float a_amount, bool a_collectImmediately = false)
        {
            a_amount *= Singleton<MapSelectionHolder>.Instance.MapWaves.MetaCurrencyMultiplier;
            int perkAdjustedCurrency = Mathf.RoundToInt(Singleton<PlayerStats>.Instance.GetPercentageStatResult(a_amount, StatType.GemGain));
            Singleton<PersistentUpgrades>.Instance.ChangeCurrency(perkAdjustedCurrency);
            Singleton<RunMetaCurrencyTracker>.Instance.AddAmount(perkAdjustedCurrency);

            // The drops split the map-scaled amount without the GemGain step, so their total can
            // differ from what was credited. An amount of 100 makes drops of 40, 40 and 20, each
            // within 0.4 units of the emit point.
            float totalAmount = a_amount;
            while (totalAmount > 0.1f)
            {
                //Spawn max numbers until we're done
                float dropAmount = Mathf.Min(totalAmount, MAX_DROP_VALUE);
                Vector2 emitPositionOffset = a_emitPosition + (Random.insideUnitCircle * 0.4f);

                MetaCurrencyDrop drop = Singleton<ObjectPool>.Instance.GetObject(currencyPrefab.GetComponent<PoolableObject>(),
                        emitPositionOffset, Quaternion.identity, true).GetComponent<MetaCurrencyDrop>();
                drop.OnSpawn(Mathf.RoundToInt(dropAmount));

                if (a_collectImmediately)
                {
                    drop.StartBeingCollected();
                }
                totalAmount -= dropAmount;
            }
        }
    }
}

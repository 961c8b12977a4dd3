using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class RunCurrencyEmitter : LootEmitter<RunCurrencyEmitter>
    {
        [SerializeField] private RunCurrencyDrop currencyPrefab;

        public void EmitLoot(Vector2 a_emitPosition, float a_amount, bool a_collectImmediately = false)
        {
            // One drop carries the whole amount; rounding to an int drops fractions, so 2.4 gives
            // 2.
            RunCurrencyDrop drop = Singleton<ObjectPool>.Instance.GetObject(currencyPrefab.GetComponent<PoolableObject>(),
                    a_emitPosition, Quaternion.identity, true).GetComponent<RunCurrencyDrop>();
            // At the drop cap the value is merged into a live drop, which is then the one collected.
            drop = drop.OnSpawn(Mathf.RoundToInt(a_amount));

            if (a_collectImmediately)
            {
                drop.StartBeingCollected();
            }
        }
    }
}

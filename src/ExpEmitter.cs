/*
 * Splits an experience amount into pooled drops that each carry at most the prefab's top tier
 * threshold.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class ExpEmitter : LootEmitter<ExpEmitter>
    {
        [SerializeField] private ExpDrop expPrefab;
        [SerializeField] private float maxPositionOffset = 0.2f;

        public void EmitLoot(Vector2 a_emitPosition, float a_amount, bool a_collectImmediately = false)
        {
            float totalAmount = a_amount;
            // With 25 experience and a top threshold of 10, drops of 10, 10 and 5 are spawned; a
            // remainder of 0.1 or less is not spawned.
            while (totalAmount > 0.1f)
            {
                float dropAmount = Mathf.Min(totalAmount, expPrefab.MaxThreshold);

                ExpDrop drop = Singleton<ObjectPool>.Instance.GetObject(expPrefab.GetComponent<PoolableObject>(),
                        a_emitPosition + (Random.insideUnitCircle * maxPositionOffset), Quaternion.identity, true).GetComponent<ExpDrop>();
                drop.ExpAmount = dropAmount;

                if (a_collectImmediately)
                {
                    drop.StartBeingCollected();
                }
                totalAmount -= dropAmount;
            }
        }
    }
}

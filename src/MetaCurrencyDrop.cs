/*
 * A visual meta currency pickup whose reward method is empty, since MetaCurrencyEmitter credits
 * the currency when it emits. Live drops are tracked in a static list capped at 100. A drop
 * spawned past the cap adds its value to a random live drop and returns itself to the pool.
 * StartFlying tosses the drop in a gravity arc that ends once it has fallen below its start or
 * collection begins.
 */
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class MetaCurrencyDrop : RangedLootDrop
    {
        [Header("Flying After Spawn")]
        [SerializeField] private float gravityStrength = 10.0f;
        [SerializeField] private Vector2 minStartVelocity;
        [SerializeField] private Vector2 maxStartVelocity;

        public static List<MetaCurrencyDrop> ActiveDrops => s_activeDrops;
        
        private Vector3 m_velocity;
        private int m_currencyValue = 1;
        private const int  MAX_ACTIVE_DROPS = 100;
        private static List<MetaCurrencyDrop> s_activeDrops = new List<MetaCurrencyDrop>(MAX_ACTIVE_DROPS);

        public int CurrencyValue => m_currencyValue;

        protected override void OnDisable()
        {
            base.OnDisable();
            // Drops leaving play, whether collected or pooled, free a slot under the cap.
            s_activeDrops.Remove(this);
        }

        public void OnSpawn(int a_currencyValue)
        {
            m_currencyValue = a_currencyValue;
            if (s_activeDrops.Count < MAX_ACTIVE_DROPS)
            {
                s_activeDrops.Add(this);
                return;
            }

            //Grab random drop and increase its value, get rid of this one.
            int randomIndex = Random.Range(0, s_activeDrops.Count);
            // This class never pays out the merged value, so the merge only changes the target's
            // CurrencyValue.
            s_activeDrops[randomIndex].IncreaseValue(m_currencyValue);
            m_poolable.ReturnToPool();
        }
        protected override void ProvidePlayerReward()
        {
        }

        public void IncreaseValue(int a_amount)
        {
            m_currencyValue += a_amount;
        }

        public void StartFlying()
        {
            StartCoroutine(FlyRoutine());
        }

        private IEnumerator FlyRoutine()
        {
            yield return null; // wait one frame to launch away from where it spawned

            // cache initial properties for known ending condition
            float initialY = transform.position.y - 0.1f;
            m_velocity = new Vector2(Random.Range(minStartVelocity.x, maxStartVelocity.x), Random.Range(minStartVelocity.y, maxStartVelocity.y));

            // The drop stops 0.1 units below where it launched, so a drop thrown upward rises and
            // falls back past its start before stopping.
            while (transform.position.y >= initialY)
            {
                if (m_isBeingCollected)
                {
                    yield break;
                }
                transform.position += m_velocity * Time.deltaTime;
                m_velocity.y -= gravityStrength * Time.deltaTime;
                yield return null;
            }
        }
    }
}

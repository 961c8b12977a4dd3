/*
 * A run currency pickup whose value picks its sprite from ascending tiers and is paid to the
 * player's run currency on collection. Live drops are kept in a static list capped at 500. Past
 * the cap, a new drop merges its value into a random live drop, so the total value on the field is
 * kept while the count stays at 500. StartFlying can also toss the drop in a short gravity arc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    [Serializable]
    public class SpriteValueThresholdTiers
    {
        public Sprite tierSprite;
        public int tierThreshold;
    }

    public class RunCurrencyDrop : RangedLootDrop
    {
        [Header("Flying After Spawn")]
        [SerializeField] private float gravityStrength = 10.0f;
        [SerializeField] private Vector2 minStartVelocity; 
        [SerializeField] private Vector2 maxStartVelocity;

        [Header("Tiers")]
        [SerializeField] private SpriteValueThresholdTiers[] tiers = new SpriteValueThresholdTiers[0];

        public static List<RunCurrencyDrop> ActiveDrops => s_activeDrops;

        private SpriteRenderer m_renderer;
        private Vector3 m_velocity;
        private int m_currencyValue = 1;
        private const int MAX_ACTIVE_DROPS = 500;
        private static List<RunCurrencyDrop> s_activeDrops = new List<RunCurrencyDrop>(MAX_ACTIVE_DROPS);

        public int CurrencyValue => m_currencyValue;


        protected override void Awake()
        {
            base.Awake();
            m_renderer = GetComponent<SpriteRenderer>();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Collected or pooled drops leave the list, opening a slot for the next OnSpawn.
            s_activeDrops.Remove(this);
        }

        /// <returns>The live drop that carries the value: this one, or the one it merged into.</returns>
        public RunCurrencyDrop OnSpawn(int a_currencyValue)
        {
            m_currencyValue = a_currencyValue;
            if (s_activeDrops.Count < MAX_ACTIVE_DROPS)
            {
                SetTier();
                s_activeDrops.Add(this);
                return this;
            }

            //Grab random drop and increase its value, get rid of this one.
            int randomIndex = UnityEngine.Random.Range(0, s_activeDrops.Count);
            s_activeDrops[randomIndex].IncreaseValue(m_currencyValue);
            m_poolable.ReturnToPool();
            return s_activeDrops[randomIndex];
        }
        protected override void ProvidePlayerReward()
        {
            // Pays the current value, which includes anything merged in while the drop was live.
            Singleton<PlayerComponents>.Instance.PlayerRunCurrency.AddCurrency(m_currencyValue);
        }

        private void SetTier()
        {
            Sprite tierSprite = tiers[0].tierSprite;
            for (int i = 0; i < tiers.Length; ++i)
            {
                // Keeps the last tier met; with thresholds 1, 10 and 50, a value of 12 shows the
                // second sprite.
                if (m_currencyValue >= tiers[i].tierThreshold)
                {
                    tierSprite = tiers[i].tierSprite;
                }
            }
            m_renderer.sprite = tierSprite;
        }

        public void IncreaseValue(int a_amount)
        {
            // Once the value has met the top threshold, the sprite is already the top one, so
            // SetTier is skipped; a merge that first crosses the threshold still updates it.
            bool maxedValue = m_currencyValue >= tiers[tiers.Length - 1].tierThreshold;
            m_currencyValue += a_amount;
            if (!maxedValue)
            {
                SetTier();
            }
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
            m_velocity = new Vector2(UnityEngine.Random.Range(minStartVelocity.x, maxStartVelocity.x), UnityEngine.Random.Range(minStartVelocity.y, maxStartVelocity.y));

            // Ends once the drop falls 0.1 units below where it launched, or at once if collection
            // has begun.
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

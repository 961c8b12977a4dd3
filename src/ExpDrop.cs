/*
 * An experience pickup whose amount sets its colour. Assigning ExpAmount picks a tier and
 * recolours the sprite and trail, and collection adds the amount to the player's experience.
 */
using System;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    [Serializable]
    public class SpriteValueColorTiers
    {
        public Color tierColor;
        public int tierThreshold;
    }

    public class ExpDrop : RangedLootDrop
    {
        [Header("Tiers")]
        [SerializeField] private SpriteValueColorTiers[] tiers = new SpriteValueColorTiers[0];

        private float m_expAmount = 1;
        private TrailRenderer m_trail;
        private SpriteRenderer m_renderer;

        /// <summary>
        /// The last tier's threshold, which ExpEmitter uses as the largest amount a single drop may
        /// carry.
        /// </summary>
        public float MaxThreshold => tiers[tiers.Length - 1].tierThreshold;
        public float ExpAmount
        {
            get => m_expAmount;
            set
            {
                m_expAmount = value;
                SetTier();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            m_trail = GetComponent<TrailRenderer>();
            m_renderer = GetComponent<SpriteRenderer>();
        }

        protected override void ProvidePlayerReward()
        {
            Singleton<PlayerComponents>.Instance.PlayerExp.AddExp(m_expAmount);
        }

        private void SetTier()
        {
            Color tierColor = tiers[0].tierColor;
            for (int i = 0; i < tiers.Length; ++i)
            {
                // Keeps the last tier met, so with ascending thresholds this is the highest one.
                // The 0.01 slack lets 9.995 count as reaching a threshold of 10. Below every
                // threshold, tier 0's colour stays.
                if (m_expAmount + 0.01f >= tiers[i].tierThreshold)
                {
                    tierColor = tiers[i].tierColor;
                }
            }

            m_renderer.color = tierColor;
            m_trail.startColor = tierColor;
            m_trail.endColor = tierColor;
        }
    }
}

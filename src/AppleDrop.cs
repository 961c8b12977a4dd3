/*
 * Drives an apple pickup. Once enabled, it slides straight down from the spot ResetApple last
 * recorded until it has fallen fallDistance. It can be picked up only under the health rule in
 * CanBeCollected, and pickup heals the player and hides the apple.
 */
using UnityEngine;
using MoreMountains.Feedbacks;

namespace Elvinor.FrogeSurvivors {
    public class AppleDrop : RangedLootDrop {
        [Header("Apple")]
        [SerializeField]
        private float baseHealing = 20f;
        [SerializeField]
        private bool canCollectWhenFullHealth = false;
        [SerializeField]
        private float fallDistance = 1.25f;
        [SerializeField]
        private float fallSpeed = 1f;
        private bool m_isDropping = true;
        /// <summary>
        /// Squared once in Start so the per-frame check compares squared lengths without a square
        /// root; 1.25 becomes 1.5625.
        /// </summary>
        private float m_sqrFallDistance;
        private Vector2 m_startPosition;
        protected void Start() {
            m_sqrFallDistance = fallDistance * fallDistance;

            ResetApple();
        }

        protected override void Update() {
            base.Update();

            if (m_isBeingCollected || !m_isDropping) {
                return;
            }

            //check if apple is fallen over target distance
            transform.position += Vector3.down * fallSpeed * Time.deltaTime;
            // With fallSpeed 1 and fallDistance 1.25, the fall ends after roughly 1.25 seconds.
            if (((Vector2)transform.position - m_startPosition).sqrMagnitude > m_sqrFallDistance) {
                m_isDropping = false;
            }
        }

        protected override bool CanBeCollected() {
            // With canCollectWhenFullHealth off, an apple at a full-health player is left lying.
            return base.CanBeCollected() && (canCollectWhenFullHealth || !Singleton<PlayerComponents>.Instance.PlayerHealth.IsFullHealth);
        }

        protected override void ProvidePlayerReward() {
            float healAmount = Singleton<PlayerStats>.Instance.GetPercentageStatResult(baseHealing, StatType.AppleHealing);

            Singleton<PlayerComponents>.Instance.PlayerHealth.RegenHealth(healAmount);
            Singleton<PlayerComponents>.Instance.PlayerHealth.onAppleCollected?.Invoke();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the apple and records its current position as the fall origin, so call it after
        /// the apple is placed at its drop point.
        /// </summary>
        public void ResetApple() {
            gameObject.SetActive(false);

            m_startPosition = transform.position;
            m_isDropping = true;
        }
    }
}

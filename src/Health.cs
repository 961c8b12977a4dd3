/*
 * Tracks hit points. Start fills health and marks it alive, and TakeDamage lowers it with a
 * minimum per hit and raises onDie on reaching zero. RegenHealth and SetHealthToFull raise it and
 * report the gain on onHealthAdded.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors {
    public class Health : MonoBehaviour {
        [SerializeField]
        protected float maxHealth = 100f;
        [SerializeField]
        protected float minDamageToBeTaken = 1f;
        public UnityAction<float> onHealthAdded = null;
        public UnityAction<float> onDamaged = null;
        public UnityAction onDie = null;

        protected bool m_isAlive = false;
        protected bool m_isInvincible = false;
        protected float m_currentHealth = 0f;

        public float CurrentHealth => m_currentHealth;
        public float MaxHealth {
            get { return maxHealth; }
            set { maxHealth = value; }
        }
        public bool IsAlive => m_isAlive;
        /// <summary>
        /// The small tolerance lets float rounding after heals still count as full.
        /// </summary>
        public bool IsFullHealth => m_currentHealth >= maxHealth - 0.001f;
        public bool IsInvincible {
            get { return m_isInvincible; }
            set { m_isInvincible = value; }
        }

        protected virtual void Start() {
            m_currentHealth = maxHealth;
            m_isAlive = true;
        }

        public void SetHealthToFull() {
            float regenAmount = maxHealth - m_currentHealth;
            m_currentHealth = maxHealth;
            m_isAlive = true;
            onHealthAdded?.Invoke(regenAmount);
        }

        public void RegenHealth(float a_regenAmount) {
            // Regeneration neither checks nor sets m_isAlive, so it doesn't revive;
            // SetHealthToFull does.
            if (a_regenAmount <= 0) {
                return;
            }

            float previousHealth = m_currentHealth;
            m_currentHealth += a_regenAmount;
            m_currentHealth = Mathf.Min(m_currentHealth, maxHealth);

            // Listeners hear what the cap let through.
            onHealthAdded?.Invoke(m_currentHealth - previousHealth);
        }

        public virtual void TakeDamage(float a_damageAmount) {
            // Before Start runs m_isAlive is false, so hits are ignored until then.
            if (!m_isAlive || m_isInvincible) {
                return;
            }

            // Hits below the minimum are raised to it: with the default 1, a 0.3 hit removes 1.
            // onDamaged receives this raised amount even when it exceeds the health left.
            if (a_damageAmount < minDamageToBeTaken) {
                a_damageAmount = minDamageToBeTaken;
            }

            m_currentHealth -= a_damageAmount;

            m_currentHealth = Mathf.Max(m_currentHealth, 0f);
            onDamaged?.Invoke(a_damageAmount);

            if (m_currentHealth <= 0.00001f) {
                // onDie runs while IsAlive is still true; after it, further hits are ignored.
                onDie?.Invoke();
                m_isAlive = false;
            }
        }

        public void Revive() {
            SetHealthToFull();
        }
    }
}

/*
 * Extends Health with the player's damage rules, regeneration, shield charges and max-health
 * syncing. TakeDamage enforces a short cooldown, lets a shield charge absorb a whole hit, then
 * scales real damage by the Resistance stat and reduces it near low health before passing it to
 * the base class. Update ticks a regen timer, and a stat callback keeps maxHealth matched to the
 * MaxHealth stat.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerHealth : Health
    {
        public UnityAction onAppleCollected;

        [SerializeField]
        private float takeDamageCooldown = .1f;
        [Header("Low HP Damage Reduction")]
        [SerializeField, Range(0, 1)]
        private float lowHealthFractionThreshold = .15f;
        [SerializeField, Range(0, 1)]
        private float lowHealthDamageMultiplier = .5f;
        [Header("Regen")]
        [SerializeField]
        private float regenIncreaseFactor = 5;
        [Header("Shield")]
        [SerializeField]
        private SpriteRenderer shieldSprite;
        [SerializeField]
        private Animator shieldAnimator;
        [SerializeField]
        private float shieldDamageInvulnerabilityDuration = 1;

        public bool TookAnyDamage = false;

        private float m_lastTimeDamageTaken = float.NegativeInfinity;
        private float m_extraInvulernableDuration = 0;
        private float m_regenCountdown;
        private float m_regenFrequency = 1;
        private int m_shieldHealth = 0;
        private int m_numApplesCollected = 0;
        private HitFlash m_shieldHitFlash;

        protected override void Start()
        {
            maxHealth = GetMaxHealthStat();
            base.Start();
            m_shieldHitFlash = shieldSprite.GetComponent<HitFlash>();
            shieldSprite.enabled = m_shieldHealth > 0;

            Singleton<PlayerStats>.Instance.AddStatChangeCallback(OnMaxHealthChanged, StatType.MaxHealth);

            onAppleCollected += OnAppleCollect;
        }

        private void Update()
        {
            TryRegenUpdate();
        }

        private void TryRegenUpdate()
        {
            m_regenCountdown -= Time.deltaTime;
            if (m_regenCountdown <= 0)
            {
                // The timer resets before the stat check, so regen is attempted once per
                // m_regenFrequency seconds even when the stat is zero.
                m_regenCountdown = m_regenFrequency;
                float regenStat = Singleton<PlayerStats>.Instance.GetBaseAdd(StatType.HealthRegen);
                if (regenStat <= 0) return;
                // The fraction approaches but never reaches 1: with regenIncreaseFactor 5, a stat
                // of 5 gives 0.5 and a stat of 15 gives 0.75.
                float regenPercentage = regenStat / (regenStat + regenIncreaseFactor);
                RegenHealth(regenPercentage);
            }
        }

        public override void TakeDamage(float a_damageAmount)
        {
            // Blocked hits return before the timestamp updates, so they do not extend the window.
            // With defaults, a shield hit at time 10 blocks damage until 11.1, a normal hit only
            // until 10.1.
            if (Time.time < m_lastTimeDamageTaken + takeDamageCooldown + m_extraInvulernableDuration)
            {
                return;
            }

            m_lastTimeDamageTaken = Time.time;

            // A shield charge absorbs the whole hit unless the invincibility flag is set;
            // onDamaged fires with 0 damage, and the last charge plays the break animation while
            // earlier ones only flash.
            if (m_shieldHealth > 0 && !m_isInvincible)
            {
                m_shieldHealth--;
                m_extraInvulernableDuration = shieldDamageInvulnerabilityDuration;
                onDamaged?.Invoke(0);

                if (m_shieldHealth <= 0)
                {                   
                    shieldAnimator.SetTrigger("Break");
                    StartCoroutine(HideShieldAfterFlashRoutine());
                }
                else
                {
                    m_shieldHitFlash.StartHitFlashFixed();
                }

                return;
            }

            TookAnyDamage = true;
            a_damageAmount = Singleton<PlayerStats>.Instance.GetPercentageStatInverseResult(a_damageAmount, StatType.Resistance);

            //Reduce damage if player is near low hp
            if ((m_currentHealth - a_damageAmount) / maxHealth <= lowHealthFractionThreshold)
            {
                // The check uses health after the hit: with maxHealth 100, threshold 0.15 and 20
                // health, a 10-damage hit would leave 0.1 of max, so it is cut to 5.
                a_damageAmount *= lowHealthDamageMultiplier;
            }
            m_extraInvulernableDuration = 0;
            base.TakeDamage(a_damageAmount);
        }

        public void AddShieldHealth(int a_amount)
        {
            m_shieldHealth += a_amount;
            shieldSprite.enabled = m_shieldHealth > 0;
        }

        private System.Collections.IEnumerator HideShieldAfterFlashRoutine()
        {
            yield return new WaitForSeconds(m_shieldHitFlash.Duration);
            // The check repeats after the wait because a shield added meanwhile must stay visible.
            if (m_shieldHealth <= 0)
            {
                shieldSprite.enabled = false;
            }
        }

        private void OnMaxHealthChanged()
        {
            float newMaxHealthAmount = GetMaxHealthStat();
            // Only increases heal: raising max from 100 to 120 passes 20 to RegenHealth, while
            // lowering it to 80 just clamps current health.
            float difference = newMaxHealthAmount - maxHealth;
            maxHealth = newMaxHealthAmount;
            if(difference > 0)
            {
                RegenHealth(difference);
            }

            if (m_currentHealth > maxHealth)
            {
                m_currentHealth = maxHealth;
            }
            if (maxHealth >= 200)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Reach200MaxHealth);
            }
        }

        private float GetMaxHealthStat()
        {
            // Flooring at 1 keeps maxHealth above zero for the low-health ratio that divides by
            // it.
            return Mathf.Max(1, Singleton<PlayerStats>.Instance.GetBaseAdd(StatType.MaxHealth));
        }


        private void OnAppleCollect()
        {
            m_numApplesCollected++;
            // Only exactly the 20th apple triggers the call, so later apples do not repeat it.
            if(m_numApplesCollected == 20)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Collect20ApplesOneRun);
            }
        }

    }
}

/*
 * Drives a pet's attack: on entry it picks the closest enemy, and each update either steers the
 * rigidbody toward that enemy or counts down a running attack. Arriving within stopping distance
 * stops the pet, starts the hitbox and plays the clip. Hits reported by the hitbox come back
 * through DamageEnemy, which scales damage by player level and adds knockback. Unforced enemy
 * searches are gated by FrameFrequencyCheck.ShouldRun on this pet's slot, so ShouldSwitchTo can
 * only succeed on frames it allows. A finished attack or the state time limit sends the pet to
 * wander.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class PetAttackState : PlayerPetActionState
    {
        [SerializeField]
        private float baseDamage = 5;
        [SerializeField]
        private float baseDuration = 0.5f;
        [SerializeField]
        private float baseKnockback = 1;
        /// <summary>
        /// Added once per player level above the first, since DamageEnemy multiplies by
        /// CurrentLevel - 1; with the defaults, level 1 deals 5 and level 4 deals 5 + 2 * 3 = 11.
        /// </summary>
        [SerializeField]
        [Tooltip("Pet attack damage scales with player level")]
        private float damageIncreasePerLevel = 2;
        [Header("Attack Fields")]
        [SerializeField]
        private AnimationClip attackAnimation;
        [SerializeField]
        private PlayerPetAttackHitbox attackHitbox;

        // these fields are static so that the frame checks rotate between pets to spread the load
        private const int MAX_FRAME_CHECK_FREQUENCY = 10;
        /// <summary>
        /// Next slot to hand out, cycling 0 to 9; it is shared by every instance of this class,
        /// while each other pet state class declares its own counter.
        /// </summary>
        private static int s_frameFreqencyCounter;

        private int m_frameCheckFreqency;
        private Enemy m_targetEnemy;
        private bool m_isAttacking;
        private float m_attackingCountdown;


        private void Awake()
        {
            // Slots follow Awake order: the first ten instances get 0 to 9, then the counter wraps
            // and the eleventh gets 0 again.
            m_frameCheckFreqency = s_frameFreqencyCounter;
            ++s_frameFreqencyCounter;

            if (s_frameFreqencyCounter >= MAX_FRAME_CHECK_FREQUENCY)
            {
                s_frameFreqencyCounter = 0;
            }

            attackHitbox.onHit += DamageEnemy;
            attackHitbox.Init();
        }

        public override void OnSwitchedTo()
        {
            base.OnSwitchedTo();

            m_targetEnemy = GetNearestEnemy(true);

            if (!m_targetEnemy)
            {
                m_owner.SwapToIdle();
                return;
            }

            m_isAttacking = false;
        }

        public override void UpdateState()
        {
            base.UpdateState();

            if (!m_isActiveState)
            {
                return;
            }

            if (m_isAttacking)
            {
                AttackingUpdate();
                return;
            }

            SeekingEnemyUpdate();
        }

        private void SeekingEnemyUpdate()
        {
            if (!m_targetEnemy)
            {
                m_targetEnemy = GetNearestEnemy(true);

                if (!m_targetEnemy)
                {
                    m_owner.SwapToIdle();
                }
                return;
            }

            Vector2 currentPos = transform.position;
            Vector2 pathToTarget = (Vector2)m_targetEnemy.transform.position - currentPos;

            // Squared lengths are compared to skip a square root; a stopping distance of 1.5 means
            // attacking starts within 2.25 squared units.
            if (pathToTarget.sqrMagnitude <= (stoppingDistance * stoppingDistance))
            {
                StartAttacking();
                return;
            }

            m_rigidBody.velocity = pathToTarget.normalized * m_owner.MoveSpeed;
        }

        private void AttackingUpdate()
        {
            m_attackingCountdown -= Time.deltaTime;

            // Strictly below zero, so with a 0.5 second duration the pet leaves only after more
            // than 0.5 seconds; it goes to wander rather than idle.
            if (m_attackingCountdown < 0)
            {
                m_owner.SwapToWander();
            }
        }

        public override bool ShouldSwitchTo()
        {
            return !m_isActiveState && Time.time > m_lastTimeFinished + m_cooldownDuration && GetNearestEnemy();
        }

        public override void OnStateTimeLimitReached()
        {
            m_owner.SwapToWander();
        }


        private Enemy GetNearestEnemy(bool a_resetCache = false)
        {
            // Unforced calls return null, not a cached enemy, whenever ShouldRun declines this
            // pet's slot, so callers see those frames as having no enemy.
            if (!a_resetCache && !FrameFrequencyCheck.ShouldRun(MAX_FRAME_CHECK_FREQUENCY, m_frameCheckFreqency))
            {
                return null;
            }

            return Enemy.GetClosestEnemy(transform.position);
        }

        private void StartAttacking()
        {
            if (!m_targetEnemy)
            {
                m_targetEnemy = GetNearestEnemy(true);

                if (!m_targetEnemy)
                {
                    m_owner.SwapToIdle();
                }
                return;
            }

            m_rigidBody.velocity = Vector2.zero;
            m_isAttacking = true;
            m_attackingCountdown = baseDuration;
            attackHitbox.StartAttack(m_owner.IsFlippedX, baseDuration);

            if (attackAnimation)
            {
                m_owner.PlayAnimation(attackAnimation);
            }
        }


        private void DamageEnemy(GameObject a_enemyObject)
        {
            float damageToApply = baseDamage + (damageIncreasePerLevel * (Singleton<PlayerComponents>.Instance.PlayerExp.CurrentLevel - 1));
            // Every object the hitbox reports must carry both Health and Enemy components.
            a_enemyObject.GetComponent<Health>().TakeDamage(damageToApply);
            Singleton<DamageNumberSpawner>.Instance.SpawnDamageNumber(a_enemyObject.transform.position, damageToApply, 0);

            float knockbackToApply = PlayerStats.GetPercentageStatResult(baseKnockback, Singleton<PlayerStats>.Instance.GetStatModifier(StatType.Knockback));
            a_enemyObject.GetComponent<Enemy>().TakeKnockback(knockbackToApply);
        }
    }
}

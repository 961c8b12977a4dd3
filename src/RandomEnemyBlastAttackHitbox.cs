/*
 * Sends the hitbox from the player toward a randomly chosen enemy and flips its sprite to face the
 * direction of travel. On the first hit of each use, it cuts its speed and sets the animator's
 * "hasHitEnemy" flag.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class RandomEnemyBlastAttackHitbox : PlayerAttackHitbox
    {
        [SerializeField] float slowdownOnHitMultiplier = 0.3f;
        bool m_didHitThisUse;

        SpriteRenderer m_sprite;
        Animator m_animator;

        private void Awake()
        {
            onHit += TryHitSlowdown;
            m_sprite = GetComponent<SpriteRenderer>();
            m_animator = GetComponent<Animator>();
        }

        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            // Reset each time the hitbox is launched, so every use can slow down once.
            m_didHitThisUse = false;
            m_animator.SetBool("hasHitEnemy", m_didHitThisUse);

            var playerPos = PlayerComponents.Instance.PlayerPosition3D;
            var lookDir = (Vector2) a_lookDirection;
            
            //pick a random enemy and update the velocity to that direction
            var randomEnemy = Enemy.GetRandomEnemy();
            if (randomEnemy)
            {
                // The direction is measured from the player, not from the hitbox. With no enemy,
                // the passed look direction is kept.
                lookDir = (Vector2)randomEnemy.transform.position - (Vector2)playerPos;
            }
            Velocity = lookDir.normalized * a_speed;

            // flipX is set when the travel direction points right.
            if (lookDir.normalized.x > 0f)
            {
                m_sprite.flipX = true;
            }
            else
            {
                m_sprite.flipX = false;
            }
        }

        void TryHitSlowdown(GameObject a_unused)
        {
            // Later hits in the same use leave the speed alone.
            if (m_didHitThisUse)
            {
                return;
            }

            m_didHitThisUse = true;
            m_animator.SetBool("hasHitEnemy", m_didHitThisUse);

            //slow down when hitting an enemy
            Velocity = Velocity.normalized * (Velocity.magnitude * slowdownOnHitMultiplier);
        }
    }
}

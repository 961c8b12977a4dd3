/*
 * TurretAttackHitbox is a turret placed at a random offset from where it was spawned. Every
 * firingCooldown seconds it fires a pooled TurretBulletHitbox. It takes over the piercing and
 * speed values meant for itself and passes them to its bullets. TurretBulletHitbox aims at the
 * closest enemy, or in a random direction when there is none, and scales from its initial scale.
 */
using UnityEngine;
using MoreMountains.Feedbacks;

namespace Elvinor.FrogeSurvivors
{
    public class TurretAttackHitbox : PlayerAttackHitbox
    {
        [Header("Turret Properties")]
        [SerializeField] float bulletDuration = 0.5f;
        [SerializeField] float firingCooldown = 0.3f;
        [SerializeField] float minSpawnDistance = 0.2f;
        [SerializeField] float maxSpawnDistance = 1;
        [SerializeField] PoolableObject turretBulletPrefab;
        [SerializeField] MMF_Player bulletFiredFeedbacks;
        [SerializeField] Transform bulletSpawnPoint;

        int m_bulletPiercing;
        float m_bulletSpeed;
        Animator m_animator;
        float m_firingCountdown;

        private void Awake()
        {
            m_animator = GetComponent<Animator>();
            if (!m_animator)
            {
                Debug.LogWarning("m_animator value is null");
            }
        }

        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            // PlayerWeapon calls Activate before SetMovement, so the piercing currently held is
            // handed to the bullets. The turret itself then gets 999.
            m_bulletPiercing = m_piercing;
            m_bulletSpeed = a_speed;
            m_piercing = 999;
            m_firingCountdown = firingCooldown;

            var randomDirection = Random.insideUnitCircle;
            // insideUnitCircle can return the zero vector, which has no direction. Adding 1 to x
            // gives (1, 0).
            if (randomDirection.sqrMagnitude == 0)
            {
                randomDirection.x++;
            }

            // A random direction with a length between minSpawnDistance and maxSpawnDistance.
            var activeDistance = randomDirection.normalized * Random.Range(minSpawnDistance, maxSpawnDistance);

            // Offsets the hitbox from the position it was given before SetMovement was called.
            transform.position += (Vector3) activeDistance;
        }

        protected override void Move()
        {
            // check for fire bullet action
            m_firingCountdown -= Time.deltaTime;
            // The countdown starts full, so with 0.3 s shots fire at 0.3 s, 0.6 s, and so on.
            if (m_firingCountdown < 0)
            {
                m_firingCountdown = firingCooldown;
                FireBullet();
            }
        }

        void FireBullet()
        {
            m_animator.SetTrigger("Fire");
            bulletFiredFeedbacks?.PlayFeedbacks();
            var objectToSpawn = ObjectPool.Instance.GetObject(turretBulletPrefab, bulletSpawnPoint.position, true);
            // Reparenting to the turret's parent keeps the bullet from being a child of the
            // turret.
            objectToSpawn.transform.SetParent(transform.parent);
            var bulletComponent = objectToSpawn.GetComponent<TurretBulletHitbox>();
            bulletComponent.Init(0, m_owner);
            bulletComponent.UpdateScale(m_lastSizeMultiplier);
            bulletComponent.Activate(bulletDuration, m_bulletPiercing);
            // The direction argument is ignored here, because TurretBulletHitbox.SetMovement
            // chooses its own aim.
            bulletComponent.SetMovement(Vector3.forward, m_bulletSpeed);
        }

    }

    public class TurretBulletHitbox : PlayerAttackHitbox
    {
        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            Vector2 lookDirection;
            var closestEnemy = Enemy.GetClosestEnemy(transform.position);
            if (closestEnemy)
            {
                lookDirection = closestEnemy.transform.position - transform.position;
            }
            else
            {
                lookDirection = Random.insideUnitCircle;
                // Same guard as the turret: a zero vector is nudged to (1, 0).
                if (lookDirection.sqrMagnitude == 0)
                {
                    lookDirection.x++;
                }
            }
            
            // Points transform.up along the flight direction.
            transform.rotation = Quaternion.LookRotation(Vector3.forward, lookDirection.normalized);
            Velocity = lookDirection.normalized * a_speed;
        }

        public void UpdateScale(float a_sizeMultiplier)
        {
            // Scaling from m_initialScale means repeated calls replace the size instead of
            // compounding it.
            transform.localScale = m_initialScale * a_sizeMultiplier;
        }
    }
}

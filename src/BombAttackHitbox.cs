/*
 * A bomb hitbox that flies up or down at a random angle and stops once it has travelled a random
 * distance from its launch point. It then shows an explosion object for a fixed time and
 * deactivates. SetMovement resets the flight and explosion state for each launch, and Move runs
 * either the flight phase or the explosion countdown.
 */
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class BombAttackHitbox : PlayerAttackHitbox
    {
        [SerializeField]
        private float explosionDuration = 0.2f;
        [SerializeField]
        private float maxAngleOffset = 45f;
        [SerializeField]
        private float minDistance = 1.2f;
        [SerializeField]
        private float maxDistance = 2.5f;

        [Header("Bomb Properties")]
        [SerializeField]
        private MMF_Player explosionStartFeedbacks;
        [SerializeField]
        private GameObject explosionObject;

        private float m_targetSqrDistance;
        private Vector2 m_startPosition;
        private bool m_isExploding;
        private float m_explosionCountdown;

        public override void Init(int a_hitboxNumber, PlayerWeapon a_owner)
        {
            base.Init(a_hitboxNumber, a_owner);
            // The explosion visual starts hidden and is only shown once the bomb reaches its
            // distance.
            explosionObject.SetActive(false);
        }

        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            // Odd hitbox numbers go up and even ones go down, so one bomb after another alternates
            // sides.
            Vector2 direction = m_hitboxNumber % 2 == 1 ? Vector2.up : Vector2.down;
            // Tilts the direction by a random angle within ±maxAngleOffset, for example up tilted
            // by 30 degrees.
            Vector2 bombTrajectory = Quaternion.AngleAxis(
                    Random.Range(-maxAngleOffset, maxAngleOffset), Vector3.forward) 
                * direction;
            Velocity = bombTrajectory.normalized * a_speed;

            // The distance is squared once here, so Move can compare against sqrMagnitude without
            // a square root. A distance of 2 is stored as 4.
            m_targetSqrDistance = Random.Range(minDistance, maxDistance);
            m_targetSqrDistance *= m_targetSqrDistance;
            m_startPosition = transform.position;

            m_isExploding = false;
            m_explosionCountdown = explosionDuration;
            // Shows the sprite again after an earlier explosion hid it.
            m_spriteRenderer.enabled = true;
        }

        protected override void Move()
        {
            if (m_isExploding)
            {
                m_explosionCountdown -= Time.deltaTime;
                // Deactivation waits for the countdown to drop below zero, so with a duration of
                // 0.2 the explosion lasts just over 0.2 seconds.
                if (m_explosionCountdown < 0)
                {
                    explosionObject.SetActive(false);
                    Deactivate();
                }
                return;
            }
            
            base.Move();

            // Still within the target distance of its launch point, so it keeps flying.
            if (((Vector2)transform.position - m_startPosition).sqrMagnitude <= m_targetSqrDistance)
            {
                return;
            }

            m_isExploding = true;
            Velocity = Vector2.zero;
            explosionObject.SetActive(true);
            m_spriteRenderer.enabled = false;
            
            explosionStartFeedbacks?.PlayFeedbacks();
        }
    }
}

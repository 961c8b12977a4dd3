/*
 * A boomerang hitbox launched at a diagonal to the look direction. It slows along its start
 * direction until it turns around and comes back, and its speed is capped at the launch speed.
 * Static fields shared by all instances set the sign and spread of the launch angle across one
 * volley, so hitbox number 1 must be set up first to reset them.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class DiagonalBoomerangAttackHitbox : PlayerAttackHitbox
    {
        private const float INITIAL_ANGLE = 45f;
        private const float ANGLE_PER_HITBOX = 5f;
        private static float s_angleDelta;

        private static float s_finalAngleMultiplier;

        private static bool s_add;

        [SerializeField]
        private float acceleration = 1f;
        [SerializeField]
        private float rotateSpeed = 5f;
    
        private float m_speed;

        private Vector2 startDirection;

        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            // For hitboxes 1 to 6 the angles come out as 45, -45, 50, -50, 40, -40 degrees. The
            // sign flips on every hitbox, and each odd number after 1 takes the next spread step.
            s_finalAngleMultiplier = -s_finalAngleMultiplier;
            if (m_hitboxNumber == 1)
            {
                s_angleDelta = 0f;
                s_finalAngleMultiplier = 1;
                s_add = true;
            }
            else if (m_hitboxNumber % 2 == 1)
            {
                if (s_add)
                {
                    s_angleDelta = ANGLE_PER_HITBOX - s_angleDelta;
                }
                else
                {
                    s_angleDelta = -s_angleDelta;
                }

                s_add = !s_add;
            }

            float angle = (INITIAL_ANGLE + s_angleDelta) * s_finalAngleMultiplier;
            startDirection = (Quaternion.AngleAxis(angle, Vector3.forward) * a_lookDirection).normalized;
            Velocity = startDirection * a_speed;

            m_speed = a_speed;
        }

        protected override void Move()
        {
            transform.Rotate(Vector3.forward * rotateSpeed);
            // A constant pull against the start direction. The velocity shrinks to zero, then
            // grows in the opposite direction.
            Velocity -= startDirection * acceleration * Time.deltaTime;

            // Keeps the return speed at or below the launch speed.
            if (Velocity.sqrMagnitude > m_speed * m_speed)
            {
                Velocity = Velocity.normalized * m_speed;
            }
            
            base.Move();
        }
    }
}

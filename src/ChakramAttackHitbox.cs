/*
 * The chakram flies out at a fixed velocity for the first half of its duration, then moves back
 * toward the player's current position over the second half, spinning the whole time. Hitboxes
 * share a static angle offset, so one volley spreads into a fan around the look direction. Hit
 * data is cleared once as the return starts, so the same enemies can be hit again on the way back.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Flies out and flies back after the duration has elapsed
    /// </summary>
    public class ChakramAttackHitbox : PlayerAttackHitbox
    {
        private const float ANGLE_PER_HITBOX = 10f;
        private static float s_angleDelta;
        
        [SerializeField]
        private float rotationSpeed = 800f;
        
        private float m_durationElapsed;
        private float m_halfDuration;
        private Vector3 m_returnPosition;
        private bool m_firstReturnFrame = true;

        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            // Hitbox 1 resets the offset to 0. Each later hitbox flips its sign, and even numbers
            // then add 10, giving 0, 10, -10, 20, -20 degrees.
            s_angleDelta = -s_angleDelta;
            if (m_hitboxNumber == 1)
            {
                s_angleDelta = 0;
            }
            else if (m_hitboxNumber % 2 == 0)
            {
                s_angleDelta += ANGLE_PER_HITBOX;
            }
            Velocity = ((Vector2)(Quaternion.AngleAxis(s_angleDelta, Vector3.forward) * a_lookDirection)).normalized * a_speed;

            // Half the duration splits the flight into an outward phase and a return phase.
            m_halfDuration = m_duration * 0.5f;
            m_durationElapsed = 0;
            m_firstReturnFrame = true;
        }

        protected override void Move()
        {
            transform.Rotate(Vector3.forward * rotationSpeed * Time.deltaTime);
            
            m_durationElapsed += Time.deltaTime;

            if (m_durationElapsed < m_halfDuration)
            {
                base.Move();
                // Stores the last outward point as the start of the return path.
                m_returnPosition = transform.position;
            }
            else
            {
                if (m_firstReturnFrame)
                {
                    m_firstReturnFrame = false;
                    ClearHitData();
                }
                Vector3 playerPosition3D = PlayerComponents.Instance.PlayerPosition3D;
                // t runs from 0 to 1 over the second half. Lerp clamps t, so after the full
                // duration the chakram stays on the player.
                float t = (m_durationElapsed - m_halfDuration) / m_halfDuration;
                transform.position = Vector3.Lerp(m_returnPosition, playerPosition3D, t);
            }
        }
    }
}

/*
 * Orbits a hitbox around the point where the player stood at SetMovement, ignoring later player
 * movement. It moves out from its starting radius to moveOutDistance over moveOutDuration, keeps
 * orbiting at that radius, and once the time left in the activation falls to moveOutDuration it
 * moves back in over the same span. Throughout, it rotates by m_speed degrees per second.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class OutwardsOrbitalAttackHitbox : PlayerAttackHitbox
    {
        [SerializeField] private float initialRotation;
        
        [SerializeField] private float moveOutDuration = 2;
        [SerializeField] private float moveOutDistance = 5;
        
        private float m_speed;
        
        private float m_initialOriginOffset;

        private bool m_isMovingOut;
        private bool m_isMovingIn;
        private float m_moveCountdown;
        
        private float m_durationElapsed;
        
        private Vector2 m_originPoint;

        private bool m_firstActiveFrame = true;
        
        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            m_originPoint = Singleton<PlayerComponents>.Instance.PlayerPosition2D;
            m_initialOriginOffset = ((Vector2)transform.position - m_originPoint).magnitude;
            
            // RotateAroundOrigin also resets the transform's own rotation to identity, so the
            // sprite orbits without spinning.
            RotateAroundOrigin(initialRotation);
            
            m_speed = a_speed;
            m_moveCountdown = moveOutDuration;

            m_isMovingOut = true;
            m_isMovingIn = false;
            
            m_durationElapsed = 0;
            
            m_firstActiveFrame = true;
        }
        
        protected override void Move()
        {
            if (m_firstActiveFrame)
            {
                m_firstActiveFrame = false;
                return;
            }
            
            m_durationElapsed += Time.deltaTime;

            if (m_isMovingOut)
            {
                ChangeOriginDistance(m_initialOriginOffset, moveOutDistance, ref m_isMovingOut);
            }
            else if (m_isMovingIn)
            {
                ChangeOriginDistance(moveOutDistance, m_initialOriginOffset, ref m_isMovingIn);
            }
            else if (m_durationElapsed >= m_duration - moveOutDuration)
            {
                m_isMovingIn = true;
                m_moveCountdown = moveOutDuration;
            }
            
            RotateAroundOrigin(m_speed * Time.deltaTime);
        }
        
        private void RotateAroundOrigin(float a_rotationAmount)
        {
            transform.RotateAround(m_originPoint, Vector3.forward, a_rotationAmount);
            transform.rotation = Quaternion.identity;
        }
        
        private void ChangeOriginDistance(float a_startOffset, float a_endOffset, ref bool a_continueCondition)
        {
            m_moveCountdown -= Time.deltaTime;
            
            // Lerp runs from end to start as the countdown falls from moveOutDuration to zero.
            // With a start of 1, an end of 5 and a duration of 2, after 0.5 s the target radius is
            // Lerp(5, 1, 0.75) = 2. Because Lerp clamps, an overshooting countdown lands exactly
            // on the end radius, and only the gap to the current radius is applied, along the
            // outward direction.
            float offsetDelta = Mathf.Lerp(a_endOffset, a_startOffset, m_moveCountdown / moveOutDuration) - ((Vector2)transform.position - m_originPoint).magnitude;
            Vector2 direction = ((Vector2)transform.position - m_originPoint).normalized;

            transform.position += (Vector3)direction * offsetDelta;
            
            a_continueCondition = m_moveCountdown > 0;
        }
    }
}

/*
 * Swings a slash around the player, adding the player's movement each frame, with an angular speed
 * shaped by speedCurve over the activation duration.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class MirroredSlashAttackHitbox : PlayerAttackHitbox
    {
        [SerializeField] private AnimationCurve speedCurve;
        
        [Header("Rotation")]
        [SerializeField] private Vector3 initialRotationOffset;
            
        private float m_maxSpeed;
        
        private float m_curveTimerElapsed;
        
        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            m_maxSpeed = a_speed;
            // The sign flips for a left-facing look direction and again for odd hitbox numbers.
            // With a_speed 90 and a left-facing look, hitbox 1 turns at +90 and hitbox 0 at -90,
            // so the two mirror each other.
            if (a_lookDirection.x < 0) m_maxSpeed = -m_maxSpeed;
            
            if (m_hitboxNumber % 2 == 1) m_maxSpeed = -m_maxSpeed;

            transform.eulerAngles += a_lookDirection.x >= 0 ? initialRotationOffset : -initialRotationOffset;
            
            m_curveTimerElapsed = 0;
        }
        
        protected override void Move()
        {
            PlayerComponents player = Singleton<PlayerComponents>.Instance;
            transform.position += new Vector3(player.MoveDelta.x, player.MoveDelta.y, 0);
            
            // The curve is sampled at elapsed / m_duration, which runs from 0 to 1 over the
            // duration set by Activate. Sampling happens before the timer advances, so the first
            // frame reads the start of the curve.
            float currentSpeed = speedCurve.Evaluate(m_curveTimerElapsed / m_duration) * m_maxSpeed;
            m_curveTimerElapsed += Time.deltaTime;
            
            RotateAroundPlayer(currentSpeed * Time.deltaTime);
        }
        
        private void RotateAroundPlayer(float a_rotationAmount)
        {
            transform.RotateAround(Singleton<PlayerComponents>.Instance.PlayerPosition2D, Vector3.forward, a_rotationAmount);
        }
    }
}

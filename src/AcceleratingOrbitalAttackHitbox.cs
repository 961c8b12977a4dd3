/*
 * A hitbox that circles the player. Each frame it is carried along by the player's movement, and
 * it turns around the player's position at a speed that grows steadily from the launch speed.
 * SetMovement must run first, because it seeds both the speed and its cap; Move then raises the
 * speed and applies it.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class AcceleratingOrbitalAttackHitbox : PlayerAttackHitbox
    {
        private const float MAX_SPEED_MULTIPLE = 15f;

        [SerializeField]
        private float acceleration = 1f;
        
        private float m_speed;
        private float m_maxSpeed;
        
        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            m_speed = a_speed;
            // The cap is 15 times the launch speed, so a launch speed of 2 gives a cap of 30.
            m_maxSpeed = a_speed * MAX_SPEED_MULTIPLE;
            // A hitbox facing right is turned 180 degrees and mirrored on x.
            if (a_lookDirection.x > 0)
            {
                transform.Rotate(0f, 0f, 180f);
                Vector3 scale = transform.localScale;
                scale.x *= -1;
                transform.localScale = scale;
            }
        }

        protected override void Move()
        {
            PlayerComponents playerData = PlayerComponents.Instance;
            // Adds the player's movement for this frame first, so the centre of the orbit follows
            // the player.
            transform.position += new Vector3(playerData.MoveDelta.x, playerData.MoveDelta.y, 0f);
            m_speed += acceleration * Time.deltaTime;
            m_speed = Mathf.Min(m_speed, m_maxSpeed);
            // Degrees turned per frame. At speed 2 and deltaTime 0.02 it turns 2 × 0.02 × 150 = 6
            // degrees.
            RotateAroundPlayer(m_speed * Time.deltaTime * 150f);
        }
        
        private void RotateAroundPlayer(float a_rotationAmount)
        {
            transform.RotateAround(PlayerComponents.Instance.PlayerPosition2D, Vector3.forward, a_rotationAmount);
        }
    }
}

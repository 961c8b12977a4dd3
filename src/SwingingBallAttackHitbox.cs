/*
 * A ball tethered to the player by a line. It starts at rest and is slowed each frame by linear
 * and quadratic drag. Once it is farther than maxDistanceFromPlayer, it is pulled back each frame
 * by adding a speed-sized push toward the player. It also spins constantly.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class SwingingBallAttackHitbox : PlayerAttackHitbox
    {
        [SerializeField] LineRenderer lineRenderer;

        [SerializeField] private float maxDistanceFromPlayer = 2;
        [SerializeField] private float decelerationRate = 1;
        [SerializeField] private float drag = 1;
        [SerializeField] private float rotationSpeed = 360;
        
        private float m_speed;

        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            Velocity = Vector2.zero;
            // The speed argument is used as the strength of the pull toward the player, not as a
            // launch speed.
            m_speed = a_speed;
            UpdateLineRenderer();
        }

        protected override void Move()
        {
            // Linear decay: with a rate of 1 and a 0.02 s frame, 2% of the velocity is lost.
            Velocity -= decelerationRate * Time.deltaTime * Velocity;
            // This term grows with speed, so fast swings lose proportionally more.
            Velocity -= drag * Time.deltaTime * Velocity.magnitude * Velocity;

            var distFromPlayer = PlayerComponents.Instance.PlayerPosition2D - (Vector2) transform.position;
            // Compares squared lengths so no square root is needed.
            if (distFromPlayer.sqrMagnitude > maxDistanceFromPlayer * maxDistanceFromPlayer)
            {
                Velocity += distFromPlayer.normalized * m_speed;
            }
            
            base.Move();
            UpdateLineRenderer();
        }

        void UpdateLineRenderer()
        {
            lineRenderer.SetPosition(0, transform.position);
            lineRenderer.SetPosition(1, PlayerComponents.Instance.PlayerPosition2D);
        }

        protected override void Update()
        {
            base.Update();
            // Spins rotationSpeed degrees per second about Z.
            transform.Rotate(new Vector3(0f, 0f, Time.deltaTime * rotationSpeed)); //spin ball
        }
    }
}

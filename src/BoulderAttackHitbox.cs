/*
 * A boulder hitbox that speeds up along its current direction every frame. It sets its animator
 * speed from its velocity, so the animation speeds up along with the boulder.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class BoulderAttackHitbox : PlayerAttackHitbox
    {
        [SerializeField]
        private float acceleration = 2;
        [SerializeField]
        private float rotationMultiplier = 1f;
        
        private Animator m_animator;
        
        private void Start()
        {
            m_animator = GetComponent<Animator>();
        }

        protected override void Move()
        {
            // A zero velocity stays zero, because its normalized vector is zero.
            Velocity += acceleration * Time.deltaTime * Velocity.normalized;
            m_animator.speed = Velocity.magnitude * rotationMultiplier;
            base.Move();
        }
    }
}

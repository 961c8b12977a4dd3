/*
 * Rotates hitboxes around the player and adds the player's movement each frame. A static field
 * holds one shared angle, so every instance sits at its own initial rotation plus that common
 * accumulated angle, and a new spawn starts where the ring has already turned to.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PersistentRotationAttackHitbox : PlayerAttackHitbox
    {
        [SerializeField] private float m_initialRotation;
        
        private static float s_accumulatedRotation;

        private float m_speed;
        
        private float m_instanceRotation;
        
        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            m_instanceRotation = m_initialRotation + s_accumulatedRotation;
            RotateAroundPlayer(m_instanceRotation);
                
            m_speed = a_speed;
        }
        
        protected override void Move()
        {
            PlayerComponents player = Singleton<PlayerComponents>.Instance;
            transform.position += new Vector3(player.MoveDelta.x, player.MoveDelta.y, 0);
            
            float currentRotation;
            // Only hitbox number 1 advances the shared angle; the others just read it. Each
            // instance rotates by the change since the angle it last applied, so going from 120 to
            // 125 gives a 5 degree step.
            if (m_hitboxNumber == 1)
            {
                float rotationDelta = m_speed * Time.deltaTime;
                s_accumulatedRotation += rotationDelta;
            }
            
            currentRotation = m_initialRotation + s_accumulatedRotation;
            float rotationAmount = currentRotation - m_instanceRotation;
            m_instanceRotation = currentRotation;
            
            RotateAroundPlayer(rotationAmount);
        }
        
        private void RotateAroundPlayer(float a_rotationAmount)
        {
            transform.RotateAround(Singleton<PlayerComponents>.Instance.PlayerPosition2D, Vector3.forward, a_rotationAmount);
        }
    }
}

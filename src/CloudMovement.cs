/*
 * Moves a pooled cloud at the fixed velocity set by OnSpawn each frame and returns it to its pool
 * once its world x passes the despawn x.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class CloudMovement : MonoBehaviour
    {
        private Vector3 m_velocity;
        private float m_despawnPositionX;
        private PoolableObject m_poolable;

        private void Awake()
        {
            m_poolable = GetComponent<PoolableObject>();
        }

        private void Update()
        {
            transform.position += m_velocity * Time.deltaTime;

            // Only moving past the despawn x toward larger x returns the cloud; a cloud whose x
            // stays at or below it stays active.
            if (transform.position.x > m_despawnPositionX)
            {
                m_poolable.ReturnToPool();
            }
        }

        public void OnSpawn(Vector2 a_velocity, float a_despawnPositionX)
        {
            // The Vector2 converts to a Vector3 with z set to 0, so clouds stay in their spawn
            // plane.
            m_velocity = a_velocity;
            m_despawnPositionX = a_despawnPositionX;
        }
    }
}

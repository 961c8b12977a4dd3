/*
 * Moves its object from its starting point in a fixed direction at a random speed between minSpeed
 * and maxSpeed, and sends it back to the start with a new speed once it strays past
 * despawnDistance.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class WindTrigger : MonoBehaviour
    {
        [SerializeField] private float despawnDistance = 50;
        [SerializeField] private Vector2 moveDirection = Vector2.right;
        [SerializeField] private float minSpeed = 10;
        [SerializeField] private float maxSpeed = 20;

        private Vector3 m_startPosition;
        private float m_speed;


        private void Awake()
        {
            m_startPosition = transform.position;
            Respawn();
        }

        void Update()
        {
            // Normalized so speed is independent of the direction vector's length; a zero vector
            // leaves the object still.
            Vector2 distanceToTravel = moveDirection.normalized * m_speed * Time.deltaTime;
            transform.position += new Vector3(distanceToTravel.x, distanceToTravel.y, 0);

            // Compares squared lengths, 50 becoming 2500, to avoid a square root each frame.
            if((m_startPosition - transform.position).sqrMagnitude > despawnDistance * despawnDistance)
            {
                Respawn();
            }
        }

        private void Respawn()
        {
            transform.position = m_startPosition;
            m_speed = Random.Range(minSpeed, maxSpeed);
        }
    }
}

/*
 * A ball hitbox aimed at the enemy closest to the player when launched. After each hit it turns
 * toward the nearest enemy it has not yet hit, and slows down a little with each bounce. Hits
 * arrive through the onHit handler added in Awake. The hit list is cleared on every launch, and
 * each launch also gives the sprite a random hue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class BouncyBallAttackHitbox : PlayerAttackHitbox
    {
        [SerializeField]
        private float slowdownOnHitMultiplier = 0.8f;
    
        private List<Enemy> m_hitList = new List<Enemy>(20);
    
        private float m_startSpeed;

        private SpriteRenderer m_sprite;

        private void Awake()
        {
            // Added once in Awake rather than on each launch, so repeated SetMovement calls don't
            // add duplicate handlers.
            onHit += OnHitRegistered;
        }

        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            SetRandomColor();
            m_hitList.Clear();
            m_startSpeed = a_speed;
            
            Vector3 playerPosition = PlayerComponents.Instance.PlayerPosition3D;
            // Falls back to the look direction when no enemy is found.
            Vector2 nextTargetPosition = a_lookDirection;
            Enemy closestEnemy = Enemy.GetClosestEnemy(playerPosition);
            if (closestEnemy)
            {
                // Measured from the player to the closest enemy, not from the ball.
                nextTargetPosition = closestEnemy.transform.position - playerPosition;
            }

            Velocity = nextTargetPosition.normalized * a_speed;
            transform.rotation = Quaternion.LookRotation(Vector3.forward, nextTargetPosition.normalized);
        }

        private void OnHitRegistered(GameObject a_enemyHit)
        {
            m_hitList.Add(a_enemyHit.GetComponent<Enemy>());
        
            Vector2 nextTargetPosition;
            // Leaves out every enemy already hit during this launch, so the ball doesn't bounce
            // back to an earlier target.
            Enemy closestEnemy = Enemy.GetClosestEnemyExcludingList(m_hitList, transform.position);
            if (closestEnemy)
            {
                nextTargetPosition = (closestEnemy.transform.position - transform.position);
            }
            else
            {
                nextTargetPosition = Random.insideUnitCircle;
                // insideUnitCircle can return the zero vector, which would normalize to zero and
                // stop the ball; setting x to 1 gives it a direction.
                if (nextTargetPosition.sqrMagnitude == 0)
                {
                    nextTargetPosition.x++;
                }
            }
        
            // Each hit multiplies the speed by the slowdown factor, but the speed never drops
            // below 30% of the launch speed. A start of 10 at 0.8 gives 8, then 6.4, and so on,
            // and never goes below 3.
            Velocity = nextTargetPosition.normalized * 
                       Mathf.Max(m_startSpeed * 0.3f, Velocity.magnitude * slowdownOnHitMultiplier);
        }

        private void SetRandomColor()
        {
            if (!m_sprite)
            {
                m_sprite = GetComponent<SpriteRenderer>();
            }

            //Random hues with half saturation and full brightness, keeping the current alpha
            Color randomColor = Color.HSVToRGB(Random.Range(0f, 1f), 0.5f, 1);
            randomColor.a = m_sprite.color.a;
        
            m_sprite.color = randomColor;
        }
    }   
}

/*
 * Places a mine at a random offset around its spawn point when given movement, then keeps it still
 * until the first confirmed enemy hit, which the Init subscription routes to TryMineHit. That hit
 * shows the explosion object and plays the start feedbacks. From then on, Move counts down
 * explosionDuration on each unpaused frame; once the count drops below zero it hides the
 * explosion, deactivates the hitbox and hands it back to its pool.
 */
using UnityEngine;
using MoreMountains.Feedbacks;

namespace Elvinor.FrogeSurvivors
{
    public class LandmineAttackHitbox : PlayerAttackHitbox
    {
        [SerializeField] private float explosionDuration = 0.2f;
        [SerializeField] private float minDistance = 0.5f;
        [SerializeField] private float maxDistance = 1f;
            
        [Header("Bomb Properties")]
        [SerializeField] private MMF_Player explosionStartFeedbacks;
        [SerializeField] private GameObject explosionObject;

        private bool m_isExploding;
        private float m_explosionCountdown;
        
        private PoolableObject m_poolable;

        public override void Init(int a_hitboxNumber, PlayerWeapon a_owner)
        {
            base.Init(a_hitboxNumber, a_owner);
            
            m_poolable = GetComponent<PoolableObject>();
            explosionObject.SetActive(false);
            onHit += TryMineHit;
        }

        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            // insideUnitCircle can return the zero vector, which would normalize to zero; bumping
            // x to 1 gives it a direction, so the offset length still lands between minDistance
            // and maxDistance (0.5 to 1 with the defaults).
            Vector3 randomDirection = Random.insideUnitCircle;
            if (randomDirection.sqrMagnitude == 0) randomDirection.x++;

            Vector3 startPositionOffset = randomDirection.normalized * Random.Range(minDistance, maxDistance);
            transform.position += startPositionOffset;
            
            m_isExploding = false;
            m_explosionCountdown = explosionDuration;
            m_spriteRenderer.enabled = true;
        }
        
        protected override void Move()
        {
            if (m_isExploding)
            {
                m_explosionCountdown -= Time.deltaTime;
                if (m_explosionCountdown < 0)
                {
                    explosionObject.SetActive(false);
                    Deactivate();
                    m_poolable.ReturnToPool();                
                }
                return;
            }
        }
        
        private void TryMineHit(GameObject a_enemy)
        {
            // Later hits still go through the base hit bookkeeping, but they cannot restart the
            // explosion or reset its countdown.
            if (m_isExploding) return; 
            
            StartExplosion();
        }

        private void StartExplosion()
        {
            m_isExploding = true;
            explosionObject.SetActive(true);
            explosionStartFeedbacks?.PlayFeedbacks();
        }
    }
}

/*
 * Base behaviour for a player weapon's hitboxes. Init runs once: it makes the collider a trigger,
 * remembers the starting scale and local offset, moves the object under the player's hitbox root
 * and registers it with its weapon. UpdateTransform places and sizes the hitbox, SetMovement and
 * Move decide how it travels, and Activate enables it for a duration and pierce count. Trigger
 * callbacks record hits on living enemies that are off cooldown, and the hitbox deactivates once
 * too many distinct enemies are hit.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerAttackHitbox : MonoBehaviour
    {
        /// <summary>
        /// Called with the enemy object on every confirmed hit, before the hit is recorded.
        /// </summary>
        public UnityAction<GameObject> onHit;
        
        /// <summary>
        /// Seconds before the same enemy can be hit again. Since hit data clears on disable, the
        /// 999 default means one hit per enemy for any activation shorter than that.
        /// </summary>
        [SerializeField] protected float sameTargetHitCooldown = 999;
        
        [SerializeField] 
        [Tooltip("Determines whether or not OnTriggerStay will be used to attempt a hit")]
        protected bool triggerOnStay = true;
  
        [SerializeField] protected bool useStaticStartRotation;
        [SerializeField] [ShowIf("useStaticStartRotation")] protected Vector3 staticStartRotation;
        [SerializeField] protected bool faceMoveDirection;
        
        [SerializeField] protected Transform scalePivot;
        
        [SerializeField] protected MMF_Player hitboxActivateFeedbacks;
        
        /// <summary>
        /// Maps an enemy's instance id to the Time.time of its latest hit. The count of entries is
        /// also the number of distinct enemies hit, which drives piercing.
        /// </summary>
        protected Dictionary<int, float> m_hitInstanceIds = new();

        private const float INFINITE_PIERCE_THRESHOLD = 999;
        
        protected bool m_canHit = true;
        
        protected Vector3 m_initialScale;
        protected Vector3 m_initialOffset;
        protected float m_lastSizeMultiplier;

        protected float m_duration;
        protected int m_piercing;
        
        protected int m_hitboxNumber;
        
        protected bool m_didInit;
        
        protected SpriteRenderer m_spriteRenderer;

        protected PlayerWeapon m_owner;

        private Vector2 m_velocity;
        protected Vector2 Velocity
        {
            get => m_velocity;
            set
            {
                m_velocity = value;
                TryVelocityBasedRotationUpdate();
            }
        }

        public virtual void Init(int a_hitboxNumber, PlayerWeapon a_owner)
        {
            // Later Init calls return here, so a reused hitbox keeps its first scale, offset and
            // owner.
            if (m_didInit) return;
            
            m_didInit = true;
            
            m_spriteRenderer = GetComponent<SpriteRenderer>();
            
            Collider2D collider = GetComponent<Collider2D>(); 
            if (collider) collider.isTrigger = true;
            
            if (!scalePivot) scalePivot = transform;
            
            // These are read before reparenting, so they are relative to the original parent;
            // UpdateTransform uses them as the base offset and scale, and Deactivate restores the
            // scale.
            m_initialScale = transform.localScale;
            m_initialOffset = transform.localPosition;
            
            transform.SetParent(Singleton<PlayerComponents>.Instance.HitboxesRoot.transform, true);
            
            m_hitboxNumber = a_hitboxNumber;
            m_owner = a_owner;
            m_owner.RegisterHitboxHits(this);
        }
        
        protected virtual void Update()
        {
            if (Singleton<GameStateManager>.Instance.IsPaused) return;
 
            Move();
        }

        /// <summary>
        /// Deactivation ends up here, so each activation starts with no cooldowns and a pierce
        /// count of zero.
        /// </summary>
        protected virtual void OnDisable()
        {
            ClearHitData();
        }
        
        private void OnTriggerEnter2D(Collider2D a_collider)
        {
            OnCollision(a_collider);
        }

        private void OnTriggerStay2D(Collider2D a_collider)
        {
            // Stay fires on every physics step while the colliders overlap, so with a cooldown
            // shorter than the activation the same enemy can be hit repeatedly.
            if (!triggerOnStay) return;
            
            OnCollision(a_collider);
        }

        private void OnCollision(Collider2D a_collider)
        {
            GameObject hitObject = a_collider.gameObject;
            
            if (!m_canHit  || hitObject.layer != Constants.enemyLayer || IsEnemyOnHitCooldown(hitObject))
            {
                return;
            }
             
            if (!hitObject.TryGetComponent(out Enemy enemy) || !enemy.IsAlive) return;
            
            OnConfirmedHit(hitObject);
        }
        
        private bool IsEnemyOnHitCooldown(GameObject a_hitObject)
        {
            int id = a_hitObject.GetInstanceID();
            bool cooldownActive = m_hitInstanceIds.ContainsKey(id);
            // A pooled enemy reset after the recorded hit counts as a new target. Otherwise, with
            // a hit at 2.0 s and a 0.5 s cooldown, the check is true at 2.3 s and false at 2.6 s.
            if (cooldownActive && a_hitObject.TryGetComponent(out PoolableObject poolable) && poolable.LastResetTime > m_hitInstanceIds[id])
            {
                return false;
            }
            
            return cooldownActive && Time.time - m_hitInstanceIds[id] < sameTargetHitCooldown;
        }
        
        public virtual void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            Velocity = a_lookDirection * a_speed;
        }

        protected virtual void Move()
        {
            transform.position += (Vector3)m_velocity * Time.deltaTime;
        }

        protected virtual void OnConfirmedHit(GameObject a_hitObject)
        {
            onHit?.Invoke(a_hitObject);
                
            int id = a_hitObject.GetInstanceID();
            if (m_hitInstanceIds.ContainsKey(id))
            {
                m_hitInstanceIds[id] = Time.time;
            }
            else
            {
                m_hitInstanceIds.Add(id, Time.time);
            }
                
            // Only new enemies grow the count. With piercing 2, the third distinct enemy makes the
            // count 3 and deactivates the hitbox; with piercing 0, the first hit does.
            // StopAllCoroutines ends the duration timer.
            if (m_hitInstanceIds.Count > m_piercing && m_piercing < INFINITE_PIERCE_THRESHOLD)
            {
                StopAllCoroutines();
                m_canHit = false;
                Deactivate();
            }
        }
        
        public void UpdateTransform(Transform a_base, float a_sizeMultiplier)
        {
            Vector3 baseEulerAngles = a_base.eulerAngles;
            Quaternion startRotation = useStaticStartRotation ? Quaternion.Euler(staticStartRotation) : a_base.rotation;
            // A base angle strictly between 90 and 270 degrees means it faces left, so the hitbox
            // is mirrored. For example, base z = 180 turns offset (1, 0.5) into (-1, 0.5) under
            // the identity rotation of 360, and the x scale is forced negative after sizing.
            if (baseEulerAngles.z > 90 && baseEulerAngles.z < 270)
            {
                transform.rotation = useStaticStartRotation ? startRotation : startRotation * Quaternion.Euler(new Vector3(0, 0, 180));
                
                Vector3 invertedInitialOffset = m_initialOffset;
                invertedInitialOffset.x *= -1;
                Quaternion rotation = Quaternion.Euler(0, 0, 180 + baseEulerAngles.z);
                transform.position = rotation * invertedInitialOffset + a_base.position;

                ScaleAroundPivot(transform, scalePivot.position, m_initialScale * a_sizeMultiplier);

                Vector3 localScale = transform.localScale;
                localScale.x *= localScale.x > 0 ? -1 : 1;
                transform.localScale = localScale;
            }
            else
            {
                transform.rotation = startRotation;
                
                Quaternion rotation = Quaternion.Euler(0, 0, baseEulerAngles.z);
                transform.position = rotation * m_initialOffset + a_base.position;

                ScaleAroundPivot(transform, scalePivot.position, m_initialScale * a_sizeMultiplier);
            }
            
            m_lastSizeMultiplier = a_sizeMultiplier;
        }

        protected void TryVelocityBasedRotationUpdate()
        {
            if (!faceMoveDirection) return;
            
            // The signed angle lies in -180..180, but eulerAngles.z reads 0..360, so -135 shows as
            // 225 and takes the mirrored branch. For a velocity of (-1, 0), that branch flips the
            // x scale and ends with identity rotation rather than an upside-down sprite.
            Quaternion rotation = Quaternion.AngleAxis(Vector3.SignedAngle(Vector3.right, m_velocity, Vector3.forward), Vector3.forward);
            
            Vector3 localScale = transform.localScale;
            if (rotation.eulerAngles.z > 90 && rotation.eulerAngles.z < 270)
            {
                localScale.x *= localScale.x > 0 ? -1 : 1;
                transform.rotation = rotation * Quaternion.Euler(new Vector3(0, 0, 180));
            }
            else
            {
                localScale.x *= localScale.x < 0 ? -1 : 1;
                transform.rotation = rotation;
            }
            transform.localScale = localScale;
        }

        public void Activate(float a_duration, int a_piercing)
        {
            m_duration = a_duration;
            m_piercing = a_piercing;
            m_canHit = true;
            gameObject.SetActive(true);
            
            if (hitboxActivateFeedbacks) hitboxActivateFeedbacks.PlayFeedbacks();
            
            // This starts after SetActive(true) because Unity cannot start a coroutine on an
            // inactive object; deactivating the object also stops it.
            StartCoroutine(DeactivateAfterDurationRoutine(a_duration));
        }
        
        private IEnumerator DeactivateAfterDurationRoutine(float a_duration)
        {
            yield return new WaitForSeconds(a_duration);
            Deactivate();
        }
        
        protected void Deactivate()
        {
            gameObject.SetActive(false);
            transform.localScale = m_initialScale;
        }
        
        public void ClearHitData()
        {
            m_hitInstanceIds.Clear();
        }
        
        private void ScaleAroundPivot(Transform a_target, Vector3 a_pivotPoint, Vector3 a_scale)
        {
            // The pivot is moved into the parent's space, and the local offset from it is scaled
            // by the ratio of the new x scale to the current one. Position (2, 0), pivot (0, 0)
            // and a scale going from 1 to 2 give position (4, 0).
            a_pivotPoint = a_target.parent.InverseTransformPoint(a_pivotPoint);
            Vector3 offset = a_target.localPosition - a_pivotPoint;
            float scaleFactor = a_scale.x / a_target.localScale.x;
            Vector3 scaledOffset = a_pivotPoint + offset * scaleFactor;

            a_target.localScale = a_scale;
            a_target.localPosition = scaledOffset;
        }
    }
}

/*
 * Times a pet's attack hitbox and reports each enemy it touches once per attack through onHit.
 * Init records the resting x offset and hides the object. StartAttack mirrors the offset and
 * sprite to the pet's facing, clears the hit list, shows the hitbox and hides it again after the
 * given duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerPetAttackHitbox : MonoBehaviour
    {
        public UnityAction<GameObject> onHit;

        [SerializeField] private SpriteRenderer spriteRenderer;

        private List<int> m_hitInstanceIDs = new();

        private float m_offsetX;

        public void Init()
        {
            // Taken once from the unflipped layout, so mirroring always starts from this value and
            // repeated flips do not compound.
            m_offsetX = transform.localPosition.x;

            gameObject.SetActive(false);
        }

        public void StartAttack(bool a_isFlipped, float a_duration)
        {
            // Clearing here lets an enemy struck by the previous attack be struck again.
            m_hitInstanceIDs.Clear();

            //Reposition and Flip
            spriteRenderer.flipX = a_isFlipped;
            Vector3 localPos = transform.localPosition;
            localPos.x = a_isFlipped ? -m_offsetX : m_offsetX;
            transform.localPosition = localPos;

            // The object must be active before StartCoroutine, because Unity will not start a
            // coroutine on an inactive object.
            gameObject.SetActive(true);

            StartCoroutine(AttackRoutine(a_duration));
        }

        private IEnumerator AttackRoutine(float a_duration)
        {
            yield return new WaitForSeconds(a_duration);

            gameObject.SetActive(false);
        }

        private void OnTriggerEnter2D(Collider2D a_collider)
        {
            GameObject hitObject = a_collider.gameObject;

            // Instance IDs stop an enemy whose collider leaves and re-enters during one attack
            // from being reported twice.
            if (hitObject.layer != Constants.enemyLayer || m_hitInstanceIDs.Contains(hitObject.GetInstanceID())) return;

            onHit?.Invoke(hitObject);

            m_hitInstanceIDs.Add(hitObject.GetInstanceID());
        }
    }
}

/*
 * Mirrors the fishing sprite and negates its local x offset so the animation sits on the opposite
 * side of its parent. Unchanged values return early, so the offset is never negated twice.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class FishingAnimation : MonoBehaviour
    {
        private SpriteRenderer m_spriteRenderer;

        private void Awake()
        {
            m_spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public void SetFlipX(bool a_flipX)
        {
            if (m_spriteRenderer.flipX == a_flipX) return;
            
            m_spriteRenderer.flipX = a_flipX;

            Vector3 localPos = transform.localPosition;
            localPos.x *= -1f;
            transform.localPosition = localPos;
        }
    }
}

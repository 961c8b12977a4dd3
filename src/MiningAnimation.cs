using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Hooks into the MiningOre on the parent gameobject
    /// Contains functions accessible by animation events
    /// Flips itself when ore can flip and player has passed the ore
    /// </summary>
    public class MiningAnimation : MonoBehaviour
    {
        /// <summary>
        /// This is set in Awake, so animation events must not fire before this object has been
        /// awake once.
        /// </summary>
        private MiningOre m_attachedOre;
        private SpriteRenderer m_spriteRenderer;

        private void Awake()
        {
            // The ore sits on a parent object; the strike animation event is forwarded to it.
            m_attachedOre = GetComponentInParent<MiningOre>();
            m_spriteRenderer = GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Called through an animation event when the hit-point of the mining motion occurs
        /// </summary>
        public void OnMiningStrike()
        {
            m_attachedOre.OnMiningStrike();
        }

        public void SetFlipX(bool a_flipX)
        {
            if (m_spriteRenderer.flipX == a_flipX)
            {
                return;
            }

            m_spriteRenderer.flipX = a_flipX;

            //Also mirror offset
            Vector3 newLocalPosition = transform.localPosition;
            // The sprite is offset from the ore, so mirroring the local x keeps the offset on the
            // same side as the flipped art; the early return keeps repeated calls from flipping
            // the offset back.
            newLocalPosition.x *= -1;
            transform.localPosition = newLocalPosition;
        }
    }
}

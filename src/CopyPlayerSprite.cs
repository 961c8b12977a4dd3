/*
 * When enabled, copies the player's current sprite into a UI Image and mirrors the Image to match
 * the sprite's flipX. It can also hide the player's world sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class CopyPlayerSprite : MonoBehaviour
    {
        [SerializeField] private Image spriteImage;
        
        private void OnEnable()
        {
            spriteImage.sprite = Singleton<PlayerComponents>.Instance.PlayerSprite.sprite;

            if (Singleton<PlayerComponents>.Instance.PlayerSprite.flipX)
            {
                // A UI Image has no flipX, so a negative x scale mirrors it. The branch below
                // restores a positive scale, because a pooled or reused Image may still be
                // mirrored.
                spriteImage.rectTransform.localScale = new Vector3(-1f, 1f, 1f);
            }

            if (!Singleton<PlayerComponents>.Instance.PlayerSprite.flipX)
            {
                spriteImage.rectTransform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        public void DisablePlayerSprite()
        {
            // Hides only the SpriteRenderer on the player, and leaves the player object active.
            Singleton<PlayerComponents>.Instance.PlayerSprite.enabled = false;
        }
    }
}

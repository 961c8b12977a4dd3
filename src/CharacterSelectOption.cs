/*
 * One button in the character select grid. On enable it shows the character's portrait, or the
 * blocked sprite while the character is achievement locked, and gives an unlocked character a gold
 * border once its max-win achievement is complete. OnSelected and OnHover are called from outside
 * and pass the character asset on through the two delegate fields, which CharacterSelectRoot
 * subscribes to for every option it finds among its children. Selecting is refused for a locked
 * character, while hovering still fires for it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class CharacterSelectOption : MonoBehaviour
    {
        #region Events
        
        /// <summary>
        /// Plain delegate fields rather than UnityEvents, so listeners are attached in code with
        /// +=; with no listener attached, the null-conditional invoke simply does nothing.
        /// </summary>
        public UnityAction<CharacterProps> onSelected;
        /// <summary>
        /// Unlike onSelected, this fires for locked characters too.
        /// </summary>
        public UnityAction<CharacterProps> onHover;

        #endregion

        #region Members
        
        [SerializeField]
        private CharacterProps characterProps;
        [SerializeField]
        private Image characterImage;
        [SerializeField]
        private Sprite achievementBlockedSprite;
        [SerializeField]
        private Image borderImage;
        [SerializeField]
        private Sprite goldBorderSprite;

        #endregion
        
        #region Methods

        /// <summary>Sets up the button's characters.</summary>
       private void OnEnable()
        {
            // A locked character returns early, keeping the blocked sprite and skipping the gold
            // border check entirely.
            if (characterProps.IsAchievementLocked())
            {
                characterImage.sprite = achievementBlockedSprite;
                return;
            }
            else
            {
                // Called without includeInactive, so only renderers on active children of the
                // prefab are searched; each tagged match overwrites the image, and the last one
                // found wins.
                foreach (SpriteRenderer sr in characterProps.characterPrefab.GetComponentsInChildren<SpriteRenderer>())
                {
                    if (sr.CompareTag(Constants.playerSpriteTag))
                    {
                        characterImage.sprite = sr.sprite;
                    }
                }
            }

            // Nothing in this class sets the border back to another sprite, so once gold it stays
            // gold for the life of this object across later enables.
            TryGoldBorderAchievement();
        }

        /// <summary>Selects this character. Used by the select root.</summary>
        public void OnSelected()
        {
            // A locked character's selection is dropped silently, so no listener ever receives a
            // locked character as selected.
            if (characterProps.IsAchievementLocked())
            {
                return;
            }

            onSelected?.Invoke(characterProps);
        }

        /// <summary>Hovers over this character. Used by the select root.</summary>
        public void OnHover()
        {
            onHover?.Invoke(characterProps);
        }

        /// <summary>Updates the character to have a gold border if they've beat their "core" achievement.</summary>
        private void TryGoldBorderAchievement()
        {
            // The tracker singleton is fetched once and used by whichever case matches.
            var tracker = AchievementTracker.Instance;

            // Each character is paired with its own max-win achievement; a character with no case
            // here never gets a gold border, so adding a character means adding a case for it.
            switch (characterProps.character)
            {
                case Character.Joe:
                    if (tracker.IsComplete(Achievement.MaxWinJoe))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Penelhoppe:
                    if (tracker.IsComplete(Achievement.MaxWinPenelhoppe))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Squeegee:
                    if (tracker.IsComplete(Achievement.MaxWinSqueegee))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Collier:
                    if (tracker.IsComplete(Achievement.MaxWinCollier))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Finn:
                    if (tracker.IsComplete(Achievement.MaxWinFinn))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Swifty:
                    if (tracker.IsComplete(Achievement.MaxWinSwifty))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Stripe:
                    if (tracker.IsComplete(Achievement.MaxWinStripe))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.DrHopps:
                    if (tracker.IsComplete(Achievement.MaxWinDrHopps))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.JamesPond:
                    if (tracker.IsComplete(Achievement.MaxWinJamesPond))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.HueMann:
                    if (tracker.IsComplete(Achievement.MaxWinHueMann))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Pumpkin:
                    if (tracker.IsComplete(Achievement.MaxWinPumpkin))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Billybob:
                    if (tracker.IsComplete(Achievement.MaxWinBillybob))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Bubba:
                    if (tracker.IsComplete(Achievement.MaxWinBubba))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.GregFromAccounting:
                    if (tracker.IsComplete(Achievement.MaxWinGregFromAccounting))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Furog:
                    if (tracker.IsComplete(Achievement.MaxWinFurog))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Mignon:
                    if (tracker.IsComplete(Achievement.MaxWinMignon))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Plotty:
                    if (tracker.IsComplete(Achievement.MaxWinPlotty))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Bean:
                    if (tracker.IsComplete(Achievement.MaxWinBean))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Sprout:
                    if (tracker.IsComplete(Achievement.MaxWinSprout))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.Truffle:
                    if (tracker.IsComplete(Achievement.MaxWinTruffle))
                    {
                        SetGoldBorder();
                    }
                    break;
                case Character.SirHopselot:
                    if (tracker.IsComplete(Achievement.MaxWinSirHopselot))
                    {
                        SetGoldBorder();
                    }
                    break;
            }
        }

        /// <summary>Updates the character to have a gold border.</summary>
        private void SetGoldBorder()
        {
            // Only the sprite is swapped; the border image's color and size are left as they are.
            borderImage.sprite = goldBorderSprite;
        }

        #endregion
    }
}

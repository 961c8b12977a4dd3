/*
 * Copies the chosen character's animator controller onto this object's Animator, so a preview
 * plays that character's animations; it runs once in Awake and again on each UpdateCharacter call.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class CharacterSelectLiveUpdater : MonoBehaviour
    {
        private Animator m_animator;

        private void Awake()
        {
            m_animator = GetComponent<Animator>();
            UpdateCharacter(Singleton<CharacterSelectionHolder>.Instance.SelectedCharacterProps);
        }

        public void UpdateCharacter(CharacterProps a_newProps)
        {
            foreach(Animator animator in a_newProps.characterPrefab.GetComponentsInChildren<Animator>())
            {
                // If several child animators carry the player sprite tag, the last one found is
                // the one whose controller is kept.
                if (animator.CompareTag(Constants.playerSpriteTag))
                {
                    m_animator.runtimeAnimatorController = animator.runtimeAnimatorController;
                }
            }
        }
    }
}

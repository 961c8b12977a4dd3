/*
 * Adds Animator extension methods that work only on layer 0: one returns the current state's info,
 * the other restarts that state from its beginning.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public static class AnimatorExtensions
    {
        public static void ResetCurrentAnimation(this Animator a_animator)
        {
            int animationHash = a_animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            // Replays the same state by its full path hash at normalized time 0, so the current
            // animation restarts without switching state.
            a_animator.Play(animationHash, 0, 0f);
        }

        public static AnimatorStateInfo GetCurrentAnimationInfo(this Animator a_animator)
        {
            return a_animator.GetCurrentAnimatorStateInfo(0);
        }
    }
}

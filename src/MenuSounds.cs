/*
 * Plays the menu click, hover and special feedbacks. Clicks are throttled, so a click within 0.1 s
 * of the last played one is dropped.
 */
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class MenuSounds : MonoBehaviour
    {
        [SerializeField] private MMFeedbacks click;
        [SerializeField] private MMFeedbacks hover;
        [SerializeField] private MMFeedbacks special;

        /// <summary>
        /// Starts at negative infinity so the first click always plays.
        /// </summary>
        private float m_lastTimeClicked = float.NegativeInfinity;

        public void PlayClickSound()
        {
            // Uses unscaled time, which keeps advancing when Time.timeScale is zero.
            if (Time.unscaledTime < m_lastTimeClicked + 0.1f)
            {
                return; // Prevent spam clicking
            }
            m_lastTimeClicked = Time.unscaledTime;
            click.PlayFeedbacks();
        }

        public void PlayHoverSound()
        {
            hover.PlayFeedbacks();
        }

        public void PlaySpecialSound()
        {
            special.PlayFeedbacks();
        }
    }
}

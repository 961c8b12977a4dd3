/*
 * Shows the player's water charges as "current / max" text and plays feedbacks when the amount
 * changes or runs out. Init must run before the first UpdateDisplay, because the non-empty branch
 * restores the color and scale stored there. At zero the text turns emptyTextColor and bold, and
 * the empty feedbacks play; otherwise they stop and the text is restored.
 */
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerWaterDisplay : MonoBehaviour
    {
        [Tooltip("Color of the text when the player is out of water")]
        [SerializeField] private Color emptyTextColor = Color.red;

        [SerializeField] private TMP_Text amountDisplay;
        [SerializeField] private Image iconImage;

        [Header("Feedbacks")]
        [SerializeField] private MMF_Player amountChangedFeedbacks;
        [SerializeField] private MMF_Player emptyFeedbacks;

        private Color m_initialAmountColor;
        private Vector3 m_initialAmountScale;

        /// <summary>
        /// The last amount shown. It starts at 0, so the first update with a non-zero amount plays
        /// the change feedback.
        /// </summary>
        private int m_currentAmountInternal;

        public void Init()
        {
            m_initialAmountColor = amountDisplay.color;
            m_initialAmountScale = amountDisplay.transform.localScale;
        }

        public void UpdateDisplay(int a_currentAmount, int a_maxAmount)
        {
            string openingTag = string.Empty;
            string closingTag = string.Empty;

            if (a_currentAmount == 0)
            {
                emptyFeedbacks.PlayFeedbacks();
                amountDisplay.color = emptyTextColor;
                openingTag = "<b>";
                closingTag = "</b>";
            }
            else
            {
                emptyFeedbacks.StopFeedbacks();
                // Restores the scale recorded in Init whenever the amount is not zero.
                amountDisplay.transform.localScale = m_initialAmountScale;
                amountDisplay.color = m_initialAmountColor;
            }

            // For example, 0 of 5 shows "<b>0 / 5</b>" and 3 of 5 shows "3 / 5".
            amountDisplay.text = openingTag + a_currentAmount + " / " + a_maxAmount + closingTag;

            if (a_currentAmount != m_currentAmountInternal)
            {
                amountChangedFeedbacks.PlayFeedbacks();
            }

            m_currentAmountInternal = a_currentAmount;
        }
    }
}

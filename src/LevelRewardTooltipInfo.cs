/*
 * Shows one taken level-up reward in a tooltip list. BindReward sets the icon, passes the reward
 * to its LevelUpRewardButton and, when a quantity badge exists, writes how many times the reward
 * was picked, showing the badge only above one. The TooltipPopup child found on Awake is destroyed
 * together with this object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class LevelRewardTooltipInfo : MonoBehaviour
    {
        [SerializeField] private GameObject quantityDisplayRoot;
        [SerializeField] private Image rewardIcon;
        [SerializeField] private LevelUpRewardButton rewardButton;

        private TooltipPopup m_tooltip;

        private void Awake()
        {
            m_tooltip = GetComponentInChildren<TooltipPopup>(true);
        }

        private void OnDestroy()
        {
            if (m_tooltip)
            {
                Destroy(m_tooltip.gameObject);
            }
        }

        public void BindReward(LevelUpRewardInstance a_rewardInstance)
        {
            if (quantityDisplayRoot)
            {
                quantityDisplayRoot.GetComponentInChildren<TMP_Text>().text = a_rewardInstance.NumTimesSelected.ToString();
                // For example, a reward picked once hides the badge, and one picked 3 times shows
                // "3".
                quantityDisplayRoot.SetActive(a_rewardInstance.NumTimesSelected > 1);
            }
            
            rewardIcon.sprite = a_rewardInstance.RewardsSO.displaySprite;
            rewardButton.BindReward(a_rewardInstance);
        }
    }
}

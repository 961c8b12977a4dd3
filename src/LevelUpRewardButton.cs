/*
 * Fills one level-up choice card from a LevelUpRewardInstance and passes the player's click back
 * to the level-up menu. BindReward stores the instance and writes its title, sprite, stat-change
 * text, selection count and rarity styling into the serialized UI references. ChooseReward and
 * Reward later use that same stored instance, so BindReward must run first. The rarity picks one
 * sprite and one colour from the inspector fields, and the colour tints the rarity image, the leaf
 * image and the background particles together.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class LevelUpRewardButton : MonoBehaviour
    {
        [Header("Rarity Colors")]
        [SerializeField] private Color commonColor = Color.grey;
        [SerializeField] private Color uncommonColor = Color.green;
        [SerializeField] private Color rareColor = Color.blue;
        [SerializeField] private Color epicColor = Color.magenta;
        [SerializeField] private Color legendaryColor = Color.yellow;

        [Header("UI Elements")]
        [SerializeField] private Button mainButton;
        [SerializeField] private TMP_Text rewardTitle;
        [SerializeField] private Image rewardImage;
        [SerializeField] private TMP_Text statChangesDisplay;
        [SerializeField] private TMP_Text quantityDisplay;
        [SerializeField] private Image rarityImage;
        [SerializeField] private Image rarityLeaves;
        [SerializeField] private ParticleSystem backgroundParticles;

        [Header("Rarity Image Sprites")]
        [SerializeField] private Sprite commonSprite;
        [SerializeField] private Sprite uncommonSprite;
        [SerializeField] private Sprite rareSprite;
        [SerializeField] private Sprite epicSprite;
        [SerializeField] private Sprite legendarySprite;

        /// <summary>
        /// Instance shown on this card; it is null until BindReward runs, so ChooseReward and
        /// Reward depend on a prior bind.
        /// </summary>
        private LevelUpRewardInstance m_boundReward;


        /// <summary>
        /// Reads through the bound instance to the reward data on its props asset.
        /// </summary>
        public LevelUpReward Reward => m_boundReward.RewardsSO.reward;
        /// <summary>
        /// Forwards to the main button, so enabling or disabling the card is the same as toggling
        /// that button.
        /// </summary>
        public bool Interactable { get { return mainButton.interactable; } set { mainButton.interactable = value; } }


        public void ChooseReward()
        {
            // Selection is recorded on the instance first, so its count and stat effects are
            // already applied when the menu receives the instance.
            m_boundReward.OnSelected();
            Singleton<LevelUpMenu>.Instance.OnOptionSelected(m_boundReward);
        }

        public void BindReward(LevelUpRewardInstance a_reward)
        {
            m_boundReward = a_reward;

            rewardTitle.text = a_reward.RewardsSO.displayTitle;
            rewardImage.sprite = a_reward.RewardsSO.displaySprite;
            statChangesDisplay.text = GetStatChangesString(a_reward.RewardsSO.reward);
            // Shows selections so far over the cap, for example "1 / 3" after one pick of a reward
            // whose maxQuantity is 3.
            quantityDisplay.text = GetQuantityString(a_reward.NumTimesSelected, a_reward.RewardsSO.maxQuantity);
            ApplyRarity(a_reward.RewardsSO.rarity);
        }

        /// <summary>
        /// Builds one line per entry, custom rewards first and then stat changes, with a newline
        /// after every line including the last; a reward with neither yields an empty string.
        /// </summary>
        private string GetStatChangesString(LevelUpReward a_reward)
        {
            string statChangesString = string.Empty;

            foreach (CustomLevelReward customReward in a_reward.customRewardPrefabs)
            {
                statChangesString += customReward.RewardText + "\n";
            }

            foreach (CustomStatOption statChange in a_reward.statChanges)
            {
                statChangesString += statChange.GetStatChangeLine() + "\n";
            }

            return statChangesString;
        }

        private string GetQuantityString(int a_timesSelected, int a_maxQuantity)
        {
            return $"{a_timesSelected} / {a_maxQuantity}";
        }

        private void ApplyRarity(LevelUpRewardRarity a_rarity)
        {
            // Defaults to common, but every branch below overwrites both values.
            Sprite rarityImageSprite = commonSprite;
            Color rarityColor = commonColor;

            if (a_rarity == LevelUpRewardRarity.Common)
            {
                rarityImageSprite = commonSprite;
                rarityColor = commonColor;
            }
            else if (a_rarity == LevelUpRewardRarity.Uncommon)
            {
                rarityImageSprite = uncommonSprite;
                rarityColor = uncommonColor;
            }
            else if (a_rarity == LevelUpRewardRarity.Rare)
            {
                rarityImageSprite = rareSprite;
                rarityColor = rareColor;
            }
            else if (a_rarity == LevelUpRewardRarity.Epic)
            {
                rarityImageSprite = epicSprite;
                rarityColor = epicColor;
            }
            else
            {
                // Reached for Legendary and for any rarity value not matched above.
                rarityImageSprite = legendarySprite;
                rarityColor = legendaryColor;
            }

            rarityImage.sprite = rarityImageSprite;
            rarityImage.color = rarityColor;
            rarityLeaves.color = rarityColor;
            // MainModule is a struct, but its setters write through to the particle system, so
            // setting startColor on this local copy still tints the particles.
            ParticleSystem.MainModule particleMain = backgroundParticles.main;
            particleMain.startColor = rarityColor;
        }
    }
}

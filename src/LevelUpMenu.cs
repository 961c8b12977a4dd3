/*
 * Runs the level-up choice screen. Start wraps each reward asset in a LevelUpRewardInstance.
 * OnLevelUp pauses the game, resets the reroll count, copies every instance into a draw pool, and
 * fills the buttons by weighted draws without replacement. Picking an option locks the buttons,
 * drops rewards that can no longer be shown, and plays the opening feedback in reverse; CloseMenu
 * then hides the canvas and resumes play.
 */
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class LevelUpMenu : Singleton<LevelUpMenu>
    {
        [Header("Ref Lists")]
        [SerializeField] private GameObject canvasObject;

        [SerializeField] private LevelUpRewardButton[] rewardButtons = new LevelUpRewardButton[0];
        [SerializeField] private LevelUpRewardProps[] allRewardSOs = new LevelUpRewardProps[0];
        [SerializeField] private Button rerollButton;

        [Header("Feedbacks")]
        [SerializeField] private MMF_Player menuOpenedFeedbacks;
        [SerializeField] private MMF_Player rerollFeedbacks;

        private TMP_Text m_rerollDisplay;

        private int m_rerolls;

        /// <summary>
        /// Every reward still on offer for the rest of the run; only OnOptionSelected removes
        /// entries from it.
        /// </summary>
        private List<LevelUpRewardInstance> m_rewardInstances = new List<LevelUpRewardInstance>();
        /// <summary>
        /// Options not yet drawn at this level-up. It is rebuilt from m_rewardInstances each time,
        /// so options removed by a reroll cannot reappear until the next level-up.
        /// </summary>
        private List<LevelUpRewardInstance> m_unusedOptions = new List<LevelUpRewardInstance>();
        private bool m_optionSelected;

        public bool IsOpened => canvasObject.activeInHierarchy;

        private void Start()
        {
            m_rerollDisplay = rerollButton.GetComponentInChildren<TMP_Text>();

            for (int i = 0; i < allRewardSOs.Length; i++)
            {
                m_rewardInstances.Add(new LevelUpRewardInstance(allRewardSOs[i]));
            }
            canvasObject.SetActive(false);
        }

        public void OnLevelUp()
        {
            //We can't level up on the last day, so return
            if (Singleton<TimeKeeper>.Instance.IsPastLastDay)
            {
                return;
            }

            // The reroll count is the per-level changer's Rerolls value rounded to the nearest
            // integer, so 2.6 gives 3.
            m_rerolls = Mathf.RoundToInt(Singleton<CustomStatChangeManager>.Instance.GetStatChanger(StatChangeType.PerLevel).GetModifier(StatType.Rerolls));
            UpdateRerollDisplay();

            m_unusedOptions = new List<LevelUpRewardInstance>(m_rewardInstances);
            // With an empty pool the menu never opens and the game is not paused.
            if (m_unusedOptions.Count > 0)
            {
                Singleton<GameStateManager>.Instance.PauseGame();

                m_optionSelected = false;
                PopulateOptions();
                canvasObject.SetActive(true);
                SetButtonsInteractable(false);
                menuOpenedFeedbacks.Initialization();
                menuOpenedFeedbacks.PlayFeedbacks();
            }
        }

        private void PopulateOptions()
        {
            for (int i = 0; i < rewardButtons.Length; i++)
            {
                LevelUpRewardButton rewardButton = rewardButtons[i];
                // Once the pool runs out, the remaining buttons are hidden: three buttons and two
                // options leave the third hidden.
                if (m_unusedOptions.Count <= 0)
                {
                    rewardButton.gameObject.SetActive(false);
                }
                else
                {
                    int optionInd = GetRandomWeightedRewardIndex(m_unusedOptions);

                    rewardButton.BindReward(m_unusedOptions[optionInd]);
                    // Removing the drawn entry keeps one level-up from showing the same reward on
                    // two buttons.
                    m_unusedOptions.RemoveAt(optionInd);
                    rewardButton.gameObject.SetActive(true);
                }
            }
        }

        public void OnOptionSelected(LevelUpRewardInstance a_selectedReward)
        {
            SetButtonsInteractable(false);

            //This is so if we somehow push two buttons at once I don't get two feedbacks. Don't think this would ever happen but I've casually opened multiple menus before so Im just being safe
            if (m_optionSelected)
            {
                return;
            }

            m_optionSelected = true;

            if (!a_selectedReward.CanBeDisplayed())
            {
                // A reward that reports it can no longer be displayed leaves the master list, so
                // later level-ups never offer it.
                m_rewardInstances.Remove(a_selectedReward);
            }

            menuOpenedFeedbacks.PlayFeedbacksInReverse();
            menuOpenedFeedbacks.ShouldRevertOnNextPlay = true;
        }

        //Called from the feedback
        public void CloseMenu()
        {
            canvasObject.SetActive(false);
            Singleton<GameStateManager>.Instance.PlayGame();
        }

        public int GetRandomWeightedRewardIndex(List<LevelUpRewardInstance> a_rewards)
        {
            float probabilitySum = 0;
            for (int i = 0; i < a_rewards.Count; i++)
            {
                probabilitySum += a_rewards[i].DisplayProbability;
            }
            // A roulette draw. With weights 1 and 3 the sum is 4; a target of 2.5 passes index 0
            // at a running total of 1 and stops at index 1, where the total reaches 4.
            float desiredChance = Random.Range(0, probabilitySum);
            float sumChecker = 0;
            for (int i = 0; i < a_rewards.Count; i++)
            {
                sumChecker += a_rewards[i].DisplayProbability;
                if (sumChecker > desiredChance)
                {
                    return i;
                }
            }
            // Reached only when no running total exceeds the target, for example when Random.Range
            // returns the sum itself or all weights are zero.
            return a_rewards.Count - 1;
        }

        public void Reroll()
        {
            // With no options left to draw, nothing is spent.
            if (m_unusedOptions.Count > 0)
            {
                // Both the local count and the PlayerStats Rerolls stat drop by one. Nothing here
                // redraws the options; Repopulate does that.
                rerollFeedbacks.PlayFeedbacks();
                m_rerolls--;
                Singleton<PlayerStats>.Instance.AddModifier(-1, StatType.Rerolls, false, true);
                UpdateRerollDisplay();
            }
        }

        public void Repopulate()
        {
            PopulateOptions();
        }

        private void UpdateRerollDisplay()
        {
            // The reroll button disappears once the count reaches zero, which is what stops
            // further rerolls.
            rerollButton.gameObject.SetActive(m_rerolls > 0);
            m_rerollDisplay.text = "Reroll (" + m_rerolls + ")";
        }

        public void SetButtonsInteractable(bool a_interactable)
        {
            for (int i = 0; i < rewardButtons.Length; i++)
            {
                rewardButtons[i].Interactable = a_interactable;
            }
            rerollButton.interactable = a_interactable;
        }

        public void ToggleStatsDisplay()
        {
            // Passing true lets the search find a PauseMenu on an inactive object.
            FindObjectOfType<PauseMenu>(true).HandleEscapeInput();
        }
    }
}

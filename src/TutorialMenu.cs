/*
 * Runs a paged tutorial overlay. The first time a gameplay scene starts, it marks the tutorial
 * achievement and opens the pages, pausing the game until the last page's button or EndTutorial
 * closes them. Only one page of tutorialSteps is active at a time, tracked by m_activeStepIndex.
 * The previous button is shown and the next button relabelled to match the position.
 */
using TMPro;
using Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class TutorialMenu : MonoBehaviour
    {
        [SerializeField] private GameObject rootUI = default;
        [SerializeField] private GameObject[] tutorialSteps = new GameObject[0];
        [SerializeField] private Button nextButton = default;
        [SerializeField] private Button previousButton = default;
        private int m_activeStepIndex = 0;

        private void Start()
        {
            // The achievement is completed before the tutorial opens, so this Start will not open
            // it again on later runs, even if this run's tutorial is left early.
            if (!Singleton<AchievementTracker>.Instance.IsComplete(Achievement.FirstRunTutorial) && !Singleton<GameStateManager>.Instance.IsInNonGameplayScene)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.FirstRunTutorial);
                StartTutorial();
            }
        }

        public void StartTutorial()
        {
            // Ignored while already open; tutorialSteps must hold at least one page.
            if (rootUI.activeSelf)
                return;

            previousButton.gameObject.SetActive(false);

            foreach (var item in tutorialSteps)
                item.gameObject.SetActive(false);

            m_activeStepIndex = 0;
            tutorialSteps[m_activeStepIndex].SetActive(true);
            rootUI.SetActive(true);
            nextButton.GetComponentInChildren<TMP_Text>().text = "Next";

            Singleton<GameStateManager>.Instance.PauseGame();
        }

        public void EndTutorial()
        {
            if (!rootUI.activeSelf)
                return;

            rootUI.SetActive(false);

            Singleton<GameStateManager>.Instance.PlayGame();
        }

        public void ShowNextStep()
        {
            // With three pages, presses move from 0 to 1 to 2, which is labelled Finish, and the
            // next press ends the tutorial; with one page the first press ends it.
            if (m_activeStepIndex >= tutorialSteps.Length - 1)
            {
                EndTutorial();
                return;
            }

            previousButton.gameObject.SetActive(true);
            tutorialSteps[m_activeStepIndex].SetActive(false);
            ++m_activeStepIndex;
            tutorialSteps[m_activeStepIndex].SetActive(true);
            // The last page relabels Next as Finish; ShowPreviousStep and StartTutorial restore
            // "Next".
            if (m_activeStepIndex >= tutorialSteps.Length - 1)
                nextButton.GetComponentInChildren<TMP_Text>().text = "Finish";
        }

        public void ShowPreviousStep()
        {
            if (m_activeStepIndex <= 0)
                return;

            tutorialSteps[m_activeStepIndex].SetActive(false);
            --m_activeStepIndex;
            tutorialSteps[m_activeStepIndex].SetActive(true);
            nextButton.GetComponentInChildren<TMP_Text>().text = "Next";
            if (m_activeStepIndex <= 0)
                previousButton.gameObject.SetActive(false);
        }
    }
}

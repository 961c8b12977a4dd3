/*
 * Shows a prompt on the main menu that asks whether to reset or keep progress. It appears when any
 * known save file exists and the FirstFullReleaseOpen achievement is not complete. The main menu
 * is not interactive while the prompt is shown. Reset or Keep records the choice and opens a
 * confirmation. Cancel returns to the choice. Confirm deletes the listed save files and their
 * backups when resetting, and then closes. Closing always completes FirstFullReleaseOpen, the flag
 * that Start checks.
 */
using UnityEngine;
using TMPro;

namespace Elvinor.FrogeSurvivors
{
    public class DemoProgressCheckMenu : MonoBehaviour
    {
        [SerializeField] private GameObject displayRoot;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private CanvasGroup mainMenuCanvasGroup;
    
        [SerializeField] private GameObject choiceConfirmationRoot;
        [SerializeField] private TMP_Text confirmationDisplay;

        [SerializeField] private string resetProgressConfirmationText;
        [SerializeField] private string keepProgressConfirmationText;

        private bool m_saveFilesExist;
        private bool m_resetProgress;
    
        private void Awake()
        {
            // Computed in Awake so the result is ready when Start decides whether to show the
            // prompt.
            m_saveFilesExist = ES3.FileExists("cheevos.balls") 
                               || ES3.FileExists(CompendiumTracker.SAVE_FILE_NAME) 
                               || ES3.FileExists(HouseCosmeticsTracker.SAVE_FILE_NAME)
                               || ES3.FileExists("settings.balls") 
                               || ES3.FileExists("the.balls");
        }

        private void Start() 
        {       
            bool show = m_saveFilesExist && !Singleton<AchievementTracker>.Instance.IsComplete(Achievement.FirstFullReleaseOpen);
        
            choiceConfirmationRoot.SetActive(false);
            displayRoot.SetActive(show);
            mainMenuCanvasGroup.interactable = !show;

            // When no prompt is needed, such as when no save files exist, the flag is completed
            // right away.
            if (!show)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.FirstFullReleaseOpen);
            }
        }

        public void ResetProgress()
        {
            m_resetProgress = true;
            ShowConfirmation();
        }

        public void KeepProgress()
        {
            m_resetProgress = false;
            ShowConfirmation();
        }

        private void ShowConfirmation()
        {
            // Locks the choice buttons while the confirmation is open; CancelConfirmation unlocks
            // them.
            canvasGroup.interactable = false;
            confirmationDisplay.text = m_resetProgress ? resetProgressConfirmationText : keepProgressConfirmationText;
            choiceConfirmationRoot.SetActive(true);
        }

        public void CancelConfirmation()
        {
            canvasGroup.interactable = true;
            choiceConfirmationRoot.SetActive(false);
        }

        public void ConfirmChoice()
        {
            if (m_resetProgress)
            {
                // Clears ES3's in-memory cache, then deletes the .bac backup and the main file for
                // each save.
                ES3.DeleteEntireCache();
                ES3.DeleteFile("cheevos.balls.bac");
                ES3.DeleteFile("compendium.balls.bac");
                ES3.DeleteFile(HouseCosmeticsTracker.SAVE_FILE_NAME + ".bac");
                ES3.DeleteFile("settings.balls.bac");
                ES3.DeleteFile("the.balls.bac");
                ES3.DeleteFile("cheevos.balls");
                ES3.DeleteFile(CompendiumTracker.SAVE_FILE_NAME);
                ES3.DeleteFile(HouseCosmeticsTracker.SAVE_FILE_NAME);
                ES3.DeleteFile("settings.balls");
                ES3.DeleteFile("the.balls");
                
                // Re-initializes achievement and upgrade state after the files have been deleted.
                Singleton<AchievementTracker>.Instance.InitAchievements();
                Singleton<PersistentUpgrades>.Instance.Init();
            }
        
            CloseDisplay();
        }

        private void CloseDisplay()
        {
            // This runs after any reset, so the flag is set on the fresh state. The selected
            // character is set to Joe on both paths.
            Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.FirstFullReleaseOpen);
            Singleton<PersistentUpgrades>.Instance.SetCharacter(Character.Joe);
            mainMenuCanvasGroup.interactable = true;
            displayRoot.SetActive(false);
        }
    }
}

/*
 * Starts hidden; when TimeKeeper raises onGameWon, waits 4 seconds, then shows the win UI, sends
 * win analytics, tries to show achievements and pauses the game. Continue starts the transition to
 * the house menu scene and destroys all object pools.
 */
using System.Collections;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class WinScreen : MonoBehaviour
    {
        [SerializeField] private GameObject rootUI;

        [SerializeField] private PostGameAchievementsDisplay cheevosDisplay;

        public bool IsVisible => rootUI.activeSelf;

        private void Start()
        {
            rootUI.SetActive(false);

            // The level-up reward inventory is cleared each time this scene starts.
            LevelUpRewardInstance.ClearInventory();

            Singleton<TimeKeeper>.Instance.onGameWon.AddListener(ShowMenu);
        }

        public void ShowMenu()
        {
            StartCoroutine(ShowMenuAfterDelayRoutine(4f));
        }

        IEnumerator ShowMenuAfterDelayRoutine(float a_delay)
        {
            // WaitForSeconds uses scaled time, so the delay stretches if the time scale drops
            // during it.
            yield return new WaitForSeconds(a_delay);

            rootUI.SetActive(true);
            EndGameAnalytics.SendGameEndAnalytics(EndGameAnalytics.GameEndResult.Won);
            
            cheevosDisplay.TryShow();
            
            GameStateManager.Instance.PauseGame();
        }

        public void Continue()
        {
            FindObjectOfType<SceneTransitionPlayer>().StartTransition(Constants.HOUSE_MENU_SCENE_NAME);
            Singleton<ObjectPool>.Instance.DestroyAllPools();
        }
    }
}

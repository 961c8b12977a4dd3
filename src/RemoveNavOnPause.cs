/*
 * Turns off a canvas group's interactivity while the pause menu is open and turns it back on when
 * the menu closes. It subscribes to the pause menu's open and close callbacks in Start and finds
 * that menu even when it is inactive.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Elvinor.FrogeSurvivors
{
    public class RemoveNavOnPause : MonoBehaviour
    {
        CanvasGroup m_canvasGroup;

        private void Start()
        {
            m_canvasGroup = GetComponent<CanvasGroup>();

            var pauseMenu = FindObjectOfType<PauseMenu>(true);
            pauseMenu.onOpened += DisableNav;
            pauseMenu.onClosed += EnableNav;
        }

        public void EnableNav()
        {
            m_canvasGroup.interactable = true;
        }

        public void DisableNav()
        {
            m_canvasGroup.interactable = false;
        }
    }
}

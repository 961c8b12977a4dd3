/*
 * Picks and plays one of two Timeline assets when the house menu scene starts, choosing by the
 * scene the game came from. Entry from the garden scene plays gardenDoorEntry, and any other
 * previous scene plays frontDoorEntry.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerHouseTimelineDirector : MonoBehaviour
    {
        [SerializeField] private PlayableDirector director;

        [SerializeField] private TimelineAsset frontDoorEntry;
        [SerializeField] private TimelineAsset gardenDoorEntry;

        private bool m_GardenEntry;

        private void Start()
        {
            DirectScene();
        }

        public void DirectScene()
        {
            // In any scene other than the house menu the director is left untouched, so no
            // timeline is assigned or played.
            if (SceneManager.GetActiveScene().name != Constants.HOUSE_MENU_SCENE_NAME) return;

            m_GardenEntry = Singleton<GameStateManager>.Instance.PreviousSceneName == Constants.GARDEN_SCENE_NAME;
            director.playableAsset = m_GardenEntry ? gardenDoorEntry : frontDoorEntry;
            director.Play();
        }
    }
}

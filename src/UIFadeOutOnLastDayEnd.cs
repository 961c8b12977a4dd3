/*
 * Fades out this object's child UI through its required FadeChildUI when TimeKeeper raises
 * onLastDayEnded, subscribing in Start.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    [RequireComponent(typeof(FadeChildUI))]
    public class UIFadeOutOnLastDayEnd : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            Singleton<TimeKeeper>.Instance.onLastDayEnded.AddListener(FadeOutUI);
        }

        private void FadeOutUI()
        {
            GetComponent<FadeChildUI>().FadeOut();
        }
    }
}

using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    /*
     * Extremely simple script for splitting up a UI game object's animation into two using start and end events.
     * Example UnityEvents are fade-in start event and fade-out start event.
     * A shop item purchase might be start shrink start event and end shrink end event.
     */
    public class StartEndAnimationEvents : MonoBehaviour
    {
        public UnityEvent startEvent = new UnityEvent();
        public UnityEvent endEvent = new UnityEvent();

        /// <summary>
        /// Private but called by name from animation events, so renaming breaks those events.
        /// </summary>
        private void StartEvent()
        {
            startEvent?.Invoke();
        }

        private void EndEvent()
        {
            endEvent?.Invoke();
        }
    }
}

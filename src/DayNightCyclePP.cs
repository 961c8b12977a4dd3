/*
 * Drives two post-processing volumes from TimeKeeper events. The golden-hour volume fades in
 * partway through each day. The night volume fades in when night starts and out when night or the
 * last day ends. Start subscribes to the events, sets both weights to zero and runs the day-start
 * logic once for the first day. Each fade is a coroutine that changes a volume's weight over time;
 * nothing stops an earlier coroutine before a new one starts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

namespace Elvinor.FrogeSurvivors
{
    public class DayNightCyclePP : MonoBehaviour
    {
        [SerializeField] private AnimationCurve goldenHourTransitionCurve;
        
        [SerializeField] private float dayNightTransitionDuration = 2f;

        [SerializeField] private Volume nightPostProcessing;

        [SerializeField] private Volume goldenHourPostProcessing;

        private TimeKeeper m_timeKeeper;
        
        private void Start()
        {
            m_timeKeeper = Singleton<TimeKeeper>.Instance;
            
            m_timeKeeper.onNewDayStart.AddListener(OnDayStart);
            m_timeKeeper.onNightEnded.AddListener(OnNightEnd);
            m_timeKeeper.onNightStarted.AddListener(OnNightStart);
            // The end of the last day is handled the same way as the end of a night.
            m_timeKeeper.onLastDayEnded.AddListener(OnNightEnd);

            nightPostProcessing.weight = 0f;
            goldenHourPostProcessing.weight = 0f;
            
            OnDayStart();
        }

        private void OnDayStart()
        {
            // Golden hour starts after a quarter of the day and then fades in over another
            // quarter. For example, a 120 second day waits 30 seconds, then fades until the 60
            // second mark.
            float goldenHourDelay = m_timeKeeper.DayLengthSeconds * 0.25f;
            
            StartCoroutine(StartGoldenHourRoutine(goldenHourDelay, true));
        }

        private void OnNightEnd()
        {
            StartCoroutine(ChangeTimeOfDayRoutine(true));
            
            // The golden-hour weight drops to 0 at once, while the night volume fades out over the
            // transition.
            goldenHourPostProcessing.weight = 0f;
        }

        private void OnNightStart()
        {
            StartCoroutine(ChangeTimeOfDayRoutine(false));
        }

        private IEnumerator ChangeTimeOfDayRoutine(bool a_isDayTime)
        {
            float startWeight, endWeight;

            if (a_isDayTime)
            {
                startWeight = 1f;
                endWeight = 0f;
            }
            else
            {
                startWeight = 0f;
                endWeight = 1f;
            }
            
            float elapsedTimer = 0f;

            while(elapsedTimer < dayNightTransitionDuration)
            {
                elapsedTimer += Time.deltaTime;

                // Mathf.Lerp clamps its t, so an overshoot on the last frame cannot push the
                // weight past endWeight.
                nightPostProcessing.weight = Mathf.Lerp(startWeight, endWeight, elapsedTimer / dayNightTransitionDuration);
                yield return null;
            }
            // Sets the exact end value. With a zero duration the loop is skipped and the weight
            // jumps straight here.
            nightPostProcessing.weight = endWeight;
        }

        private IEnumerator StartGoldenHourRoutine(float a_delay, bool a_isDayTime)
        {
            yield return new WaitForSeconds(a_delay);
            
            float startWeight, endWeight;

            if (a_isDayTime)
            {
                startWeight = 0f;
                endWeight = 1f;
            }
            else
            {
                startWeight = 1f;
                endWeight = 0f;
            }

            // The fade length is recomputed from the day length, so it matches the delay passed in
            // from OnDayStart.
            float goldenHourTransitionDuration = m_timeKeeper.DayLengthSeconds * 0.25f;
            float elapsedTimer = 0f;
            
            while(elapsedTimer < goldenHourTransitionDuration)
            {
                elapsedTimer += Time.deltaTime;
                // Progress runs linearly from start to end weight, and the curve maps it to the
                // applied weight. After the loop, the weight is still set to endWeight whatever
                // the curve's last value is.
                goldenHourPostProcessing.weight =
                    goldenHourTransitionCurve.Evaluate(
                        Mathf.Lerp(startWeight, endWeight, elapsedTimer / goldenHourTransitionDuration));
                
                yield return null;
            }
            
            goldenHourPostProcessing.weight = endWeight;
        }
    }
}

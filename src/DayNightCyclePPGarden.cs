/*
 * Blends two post-processing volumes every frame, weighting each by a curve evaluated at the
 * garden clock's fraction of the day.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors {
    public class DayNightCyclePPGarden : MonoBehaviour {
        [SerializeField] private AnimationCurve goldenHourCurve;
        [SerializeField] private AnimationCurve nightTimeCurve;
        [SerializeField] private UnityEngine.Rendering.Volume nightPostProcessing;
        [SerializeField] private UnityEngine.Rendering.Volume goldenHourPostProcessing;

        void Start() {
            //make sure nothing breaks lol
            nightPostProcessing.weight = 0f;
            goldenHourPostProcessing.weight = 0f;

            //call this man
            UpdateTimePP();
        }

        void Update() {
            UpdateTimePP();
        }

        void UpdateTimePP() {
            // Minutes since midnight over minutes per day: with 24-hour days of 60 minutes, 18:30
            // gives 1110 / 1440 ≈ 0.77.
            float normalizedTimeOfDay = (Singleton<GardenTimeKeeper>.Instance.CurrentHour * Singleton<GardenTimeKeeper>.Instance.HourLengthMinutes +
                Singleton<GardenTimeKeeper>.Instance.CurrentMinute) / (Singleton<GardenTimeKeeper>.Instance.DayLengthHours * Singleton<GardenTimeKeeper>.Instance.HourLengthMinutes);
            // Curve outputs become volume weights directly, so the curves set how strong each look
            // is at every time of day.
            nightPostProcessing.weight = nightTimeCurve.Evaluate(normalizedTimeOfDay);
            goldenHourPostProcessing.weight = goldenHourCurve.Evaluate(normalizedTimeOfDay);
        }
    }
}

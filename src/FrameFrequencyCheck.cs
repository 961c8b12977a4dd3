/*
 * Lets code run only on every Nth frame, at a chosen offset.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors {
    public class FrameFrequencyCheck {
        public static bool ShouldRun(int a_frequency, int a_desiredResult = 0) {
            return Time.frameCount % a_frequency == a_desiredResult;
        }
    }
}

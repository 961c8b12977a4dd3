/*
 * Shows the scene's KillCounterTracker count in a TMP text, refreshing on every counted kill and
 * whenever the object is enabled.
 */
using TMPro;
using UnityEngine;

namespace Elvinor.FrogeSurvivors {
    public class KillCounterDisplay : MonoBehaviour {
        TMP_Text m_amountDisplay;
        KillCounterTracker m_tracker;

        private void Awake() {
            m_amountDisplay = GetComponent<TMP_Text>();
            // Searches inactive objects too; without a tracker the subscription below throws.
            m_tracker = FindObjectOfType<KillCounterTracker>(true);
            m_tracker.onKillCounted += UpdateDisplay;

            m_amountDisplay.text = "0";
        }

        private void OnEnable() {
            UpdateDisplay();
        }

        void UpdateDisplay() {
            m_amountDisplay.text = m_tracker.NumKills.ToString();
        }
    } 
}

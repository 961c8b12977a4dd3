/*
 * Each frame, shows the current run's meta-currency total in the text on the same object, reading
 * it from the tracker captured in Start.
 */
using TMPro;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class RunMetaCurrencyDisplay : MonoBehaviour
    {
        #region Fields
        TMP_Text m_amountDisplay;
        RunMetaCurrencyTracker m_tracker;
        #endregion

        #region MonoBehaviour
        private void Start()
        {
            m_amountDisplay = GetComponent<TMP_Text>();
            m_tracker = RunMetaCurrencyTracker.Instance;
        }

        private void Update()
        {
            m_amountDisplay.text = m_tracker.RunTotal.ToString();
        }
        #endregion
    }
}

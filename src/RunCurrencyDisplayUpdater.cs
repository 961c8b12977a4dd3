/*
 * Writes the player's run currency amount into the text on the same object every frame, so the
 * label needs no change notifications.
 */
using UnityEngine;
using TMPro;

namespace Elvinor.FrogeSurvivors
{
    public class RunCurrencyDisplayUpdater : MonoBehaviour
    {
        private TMP_Text m_display;

        private void Awake()
        {
            m_display = GetComponent<TMP_Text>();
        }

        private void Update()
        {
            m_display.text = PlayerComponents.Instance.PlayerRunCurrency.Amount.ToString();
        }
    }
}

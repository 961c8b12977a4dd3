/*
 * Shows the player's current level as text such as "LV 3", rewritten every frame from the player
 * components captured in Start.
 */
using TMPro;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class RunCurrentLevelDisplay : MonoBehaviour
    {
        #region Fields
        TMP_Text m_amountDisplay;
        PlayerComponents m_components;
        #endregion

        #region MonoBehaviour
        private void Start()
        {
            m_amountDisplay = GetComponent<TMP_Text>();
            m_components = PlayerComponents.Instance;
        }

        private void Update()
        {
            m_amountDisplay.text = "LV " + m_components.PlayerExp.CurrentLevel.ToString();
        }
        #endregion
    }
}

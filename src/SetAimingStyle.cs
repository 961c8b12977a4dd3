/*
 * Sets manual aim on the pause menu's settings, initialising those settings first; the pause menu
 * is found even when it is inactive.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class SetAimingStyle : MonoBehaviour
    {
        public void SetTwinStick(bool a_twinStick)
        {
            SettingsMenu settings = FindObjectOfType<PauseMenu>(true).PauseSettings;
            settings.Init();

            settings.SetManualAim(a_twinStick);
        }
    }
}

/*
 * On Start, initializes Unity Services. It then shows the consent popup if the AnalyticsConsent
 * achievement is not complete and a popup is assigned. Otherwise it initializes the settings menu
 * and starts analytics collection if the saved settings opt in. A ConsentCheckException is logged;
 * no other exception type is caught.
 */
using System;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class UgsAnalytics : MonoBehaviour
    {
        [SerializeField] private AnalyticsConsentPopup consentPopup;
        
        private async void Start()
        {
            try
            {
                await UnityServices.InitializeAsync();

                if (!Singleton<AchievementTracker>.Instance.IsComplete(Achievement.AnalyticsConsent) &&
                    consentPopup)
                {
                    consentPopup.ShowPopup();
                    // Returning here skips the settings init and data collection below.
                    return;
                }
                
                // Passing true lets FindObjectOfType find the settings menu even while it is
                // inactive.
                FindObjectOfType<SettingsMenu>(true).Init();

                if (Singleton<GlobalSettingsData>.Instance.SettingsData.dataOptIn)
                {
                    //Sends data to Unity Analytics. Fails silently if not opted in or when no internet connection found
                    AnalyticsService.Instance.StartDataCollection();
                }
            }
            catch (ConsentCheckException e)
            {
                Debug.Log(e.ToString());
            }
        }
    }
}

using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
	public class AnalyticsConsentPopup : MonoBehaviour
	{
		#region Exposed Vars

		[SerializeField] private Toggle optInToggle;

		#endregion // Exposed Vars

		#region Unity Vars

		public UnityEvent onShow = new();
		public UnityEvent onClose = new();

		#endregion // Unity Vars

		#region M Functions

		public void ShowPopup()
		{
			onShow?.Invoke();
			// pause the game and present the popup
			gameObject.SetActive(true);
			// Stays paused until ClosePopup calls PlayGame.
			Singleton<GameStateManager>.Instance.PauseGame();
		}

		public void ClosePopup()
		{
			// check toggle and update
			// report to unity services that the player has answered the prompt
			bool isOptedIn = optInToggle.isOn;
			// find the settings menu (even if it's disabled) so that you can tell it to update
			SettingsMenu settings = FindObjectOfType<SettingsMenu>(true);
			// Init comes first because the settings menu may never have been enabled.
			settings.Init();
			// This only records the choice; data collection starts below, and only on opt-in.
			settings.SetDataOptInNoAnalyticsUpdate(isOptedIn);
			ESHelper.StoreCachedFile(SettingsMenu.SETTINGS_FILE_NAME);
			if (isOptedIn)
			{
				AnalyticsService.Instance.StartDataCollection();
			}

			// Granted whether or not the player opts in.
			Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.AnalyticsConsent);

			// close this, assume it's parented in a non destroyable root prefab
			Singleton<GameStateManager>.Instance.PlayGame();
			onClose?.Invoke();
			// Destroyed rather than hidden, so this instance cannot show again.
			Destroy(gameObject);
		}

		public void OpenUnityPrivacyPolicy()
		{
			Application.OpenURL(AnalyticsService.Instance.PrivacyUrl);
		}

		#endregion // M Functions

	}
}

/*
 * Fills the detail panel for one achievement with its complete or blocked icon and the same bold
 * condition, unlock and currency text that the menu buttons build.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
	public class AchievementInfoDisplay : MonoBehaviour
	{
		#region Exposed Vars

		[SerializeField] private Image icon;
		[SerializeField] private TMP_Text achievementText;

		#endregion // Exposed Vars

		#region Regular Vars

		private bool m_didInit;

		#endregion // Regular Vars

		#region Unity Functions

		private void Awake()
		{
			// Skip super invoke with the init flag trick because unity is wonky
			if (m_didInit)
			{
				return;
			}
			m_didInit = true;
		}

		#endregion // Unity Functions

		#region M Functions

		public void UpdateDisplayedAchievement(AchievementInstance a_cheevo)
		{
			// Calling Awake directly sets m_didInit on first use, and every later call, including
			// Unity's own, returns at once.
			Awake();
			if (a_cheevo.isComplete)
			{
				icon.sprite = a_cheevo.icon;
			}
			else
			{
				icon.sprite = a_cheevo.blockedIcon;
			}

			achievementText.text = $"<b>{a_cheevo.condition}</b>\n";
			// A reward equal to string.Empty adds no unlock line.
			if (a_cheevo.unlockReward != string.Empty)
			{
				achievementText.text += $"Unlocks: {a_cheevo.unlockReward}\n";
			}
			if (a_cheevo.metaCurrencyReward > 0)
			{ // currency
				achievementText.text += $"<sprite=0>{a_cheevo.metaCurrencyReward.ToString()}";
			}
		}

		#endregion // M Functions
	}
}

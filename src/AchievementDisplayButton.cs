/*
 * Builds one achievement entry. LinkAchievement picks the complete or blocked sprites and fills
 * the optional text, and each hover passes the linked achievement to whoever subscribed to
 * onHover.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
	public class AchievementDisplayButton : MonoBehaviour
	{
		#region Exposed Vars

		[SerializeField] private Image iconImage;
		[SerializeField] private Image buttonImage;
		[SerializeField] private Sprite buttonCompleteUISprite;
		[SerializeField] private Sprite buttonIncompleteUISprite;
		[SerializeField] private TMP_Text achievementText;

		#endregion // Exposed Vars

		#region Regular Vars

		public UnityAction<AchievementInstance> onHover;

		#endregion // Regular Vars

		#region Accessors

		public AchievementInstance LinkedCheevo { get; private set; }

		#endregion // Accessors

		#region Unity Functions

		private void OnDisable()
		{
			// Disabling destroys the button, so each button lives only until its object is first
			// disabled.
			Destroy(gameObject);
		}

		#endregion // Unity Functions

		#region M Functions

		public void LinkAchievement(AchievementInstance a_cheevo)
		{
			LinkedCheevo = a_cheevo;
			if (a_cheevo.isComplete)
			{
				iconImage.sprite = a_cheevo.icon;
				buttonImage.sprite = buttonCompleteUISprite;
			}
			else
			{
				iconImage.sprite = a_cheevo.blockedIcon;
				buttonImage.sprite = buttonIncompleteUISprite;
			}

			// The text field is optional; when none is assigned, only the sprites change.
			if (achievementText)
			{
				achievementText.text = $"<b>{a_cheevo.condition}</b>\n";
				if (a_cheevo.unlockReward != string.Empty)
				{
					achievementText.text += $"Unlocks: {a_cheevo.unlockReward}\n";
				}
				if (a_cheevo.metaCurrencyReward > 0)
				{ // currency
					// TMP inline sprite index 0 comes before the amount. This line appears only
					// for rewards above zero, so a reward of 0 adds nothing.
					achievementText.text += $"<sprite=0>{a_cheevo.metaCurrencyReward.ToString()}";
				}
			}
		}

		public void OnHovered()
		{
			onHover?.Invoke(LinkedCheevo);
		}

		#endregion // M Functions
	}
}

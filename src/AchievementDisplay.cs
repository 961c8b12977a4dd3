/*
 * When the panel is enabled, it reads the achievements the scene's RunAchievementHolder collected
 * this run and shows the last one's condition plus any unlock reward, or hides rootUI when the run
 * collected none.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
	public class AchievementDisplay : MonoBehaviour
	{
		#region Exposed Vars

		[SerializeField] private GameObject rootUI;
		[SerializeField] private TMP_Text achievementBody;

		#endregion // Exposed Vars

		#region Unity Functions

		private void OnEnable()
		{
			List<AchievementInstance> runAchievements = FindObjectOfType<RunAchievementHolder>().RunAchievements;
			// Count is never negative, so this branch means the run list is empty.
			if (runAchievements.Count <= 0)
			{
				rootUI.SetActive(false);
				return;
			}

			rootUI.SetActive(true);
			// Show the most recently completed achievement
			AchievementInstance latest = runAchievements[runAchievements.Count - 1];
			achievementBody.text = latest.condition;
			if (latest.unlockReward != "")
			{
				achievementBody.text += $"\nUnlocked: {latest.unlockReward}";
			}
		}

		#endregion // Unity Functions
	}
}

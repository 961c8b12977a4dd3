/*
 * Collects the achievements that AchievementTracker completes during a run and shows them one at a
 * time: it sets the condition text, plays the unlock feedback, then waits for it to finish.
 * AchievementDisplay later reads the same list to show the latest one.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
	public class RunAchievementHolder : MonoBehaviour
	{
		#region Exposed Vars

		[SerializeField] private MMF_Player achievementUnlockedFeedbacks;
		[SerializeField] private TMP_Text achievementBodyDisplay;

		#endregion // Exposed Vars

		#region Regular Vars

		private List<AchievementInstance> m_runAchievements = new();
		/// <summary>
		/// Index of the next entry to show; it only grows, so entries already shown are never
		/// replayed.
		/// </summary>
		private int m_numAchievementsDisplayed;
		private Coroutine m_displayQueue;

		#endregion // Regular Vars

		#region Accessors

		public List<AchievementInstance> RunAchievements => m_runAchievements;

		#endregion // Accessors

		#region Unity Functions

		private void OnDisable()
		{
			// Disabling stops the display coroutine, so the next unlock starts a new one.
			m_displayQueue = null;
		}

		#endregion // Unity Functions

		#region M Functions

		public void AddCompletedAchievement(AchievementInstance a_achievement)
		{
			// Fail on filtered achievements
			if (a_achievement.condition == ""
				|| a_achievement.condition == string.Empty
				|| a_achievement.isHiddenFromMenu
			)
			{
				return;
			}

			m_runAchievements.Add(a_achievement);
			// The running loop rechecks Count, so an achievement added mid-display is shown after
			// the current one instead of starting a second coroutine.
			if (m_displayQueue == null)
			{
				m_displayQueue = StartCoroutine(QueueAchievementDisplayRoutine());
			}
		}

		private IEnumerator QueueAchievementDisplayRoutine()
		{
			while (m_numAchievementsDisplayed < m_runAchievements.Count)
			{
				achievementBodyDisplay.text = m_runAchievements[m_numAchievementsDisplayed].condition;
				achievementUnlockedFeedbacks.PlayFeedbacks();
				++m_numAchievementsDisplayed;
				yield return new WaitUntil(() => !achievementUnlockedFeedbacks.IsPlaying);
			}
			m_displayQueue = null;
		}

		#endregion // M Functions
	}
}

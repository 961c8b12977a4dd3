/*
 * Shows trophyObject when a linked achievement is complete or, in count mode, when the tracker's
 * TotalUnlocked reaches requiredNumAchievements, checking at Start and then about once a second.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{

	public class AchievementTrophy : MonoBehaviour
	{
		#region Exposed Vars

		[SerializeField] private bool requireTotalNumUnlocks;
		[ShowIf(nameof(UseLinkedAchievement))]
		[SerializeField] private AchievementInstance linkedAchievement;
		[ShowIf(nameof(requireTotalNumUnlocks))]
		[SerializeField] private int requiredNumAchievements;
		[SerializeField] private GameObject trophyObject;

		#endregion // Exposed Vars

		#region Regular Vars

		private float m_checkFrequency = 1f;
		private float m_checkCountdown;

		#endregion // Regular Vars

		#region Accessors

		/// <summary>
		/// The two modes exclude each other, and the inspector shows only the field for the active
		/// one.
		/// </summary>
		private bool UseLinkedAchievement => !requireTotalNumUnlocks;

		#endregion // Accessors

		#region Unity Functions

		private void Start()
		{
			m_checkCountdown = m_checkFrequency;
			CheckAchievementComplete();
		}

		private void Update()
		{
			// Uses scaled time, so checks pause while timeScale is zero; at 60 fps the countdown
			// drops below zero after about 61 frames.
			m_checkCountdown -= Time.deltaTime;
			if (m_checkCountdown < 0f)
			{
				CheckAchievementComplete();
				m_checkCountdown = m_checkFrequency;
			}
		}
		#endregion // Unity Functions

		#region M Functions

		private void CheckAchievementComplete()
		{
			if (UseLinkedAchievement)
			{
				trophyObject.SetActive(linkedAchievement.isComplete);
			}
			else
			{
				trophyObject.SetActive(Singleton<AchievementTracker>.Instance.TotalUnlocked >= requiredNumAchievements);
			}
		}

		#endregion // M Functions
	}
}

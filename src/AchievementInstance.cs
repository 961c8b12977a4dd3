/*
 * Asset that holds one achievement's enum key, icons, display text and rewards; AchievementTracker
 * loads and sets its runtime completion flag.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
	[CreateAssetMenu(fileName = "New AchievementInstance", menuName = "Custom Props/AchievementInstance")]
	public class AchievementInstance : ScriptableObject
	{
		#region Exposed Vars

		[InfoBox(
			"NOTE: ADD NEW ACHIEVEMENTS TO THE LIST"
			+ " UNDER Prefabs->PersistentManagers->AchievementTracker"
			+ " OR ELSE IT WON'T SHOW UP IN THE CHEEVOS MENU",
			EInfoBoxType.Warning
		)]

		[Header("General Data")]
		public Achievement achievement;

		[Header("Icons")]
		public Sprite icon;
		public Sprite blockedIcon;

		[Header("Unlocking")]
		public string condition;
		public string unlockReward;
		public int metaCurrencyReward;

		/// <summary>
		/// Hidden entries are skipped by the run's unlock queue and by the tracker's
		/// all-achievements check.
		/// </summary>
		[Header("Hide From Cheevos Menu?")]
		public bool isHiddenFromMenu = false;

		#endregion // Exposed Vars

		#region Regular Vars

		/// <summary>
		/// Not authored here; it is filled from the save file at startup.
		/// </summary>
		[HideInInspector]
		public bool isComplete = false;

		#endregion // Regular Vars
	}
}

using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
	/// <summary>
	/// Owns completion state: it loads and saves it, counts unlocks, grants currency, feeds the run
	/// pop-up and mirrors unlocks to Steam.
	/// </summary>
	public class AchievementTracker : Singleton<AchievementTracker>
	{
		#region Exposed Vars

		[SerializeField] private List<AchievementInstance> achievementInstances = new();

		#endregion // Exposed Vars

		#region Regular Vars

		/// <summary>
		/// Renaming this orphans existing saves.
		/// </summary>
		public const string SAVE_FILE_NAME = "cheevos.balls";
		/// <summary>
		/// Writes are debounced: each SaveField restarts an 11 s countdown, and the file is stored
		/// once that countdown runs out.
		/// </summary>
		private float m_saveFileDelay = 11f;
		private float m_saveFileCountdown = -1f;
		private RunAchievementHolder m_runAchievementHolder;
		private bool m_fileSaveRequired = false;


		#endregion // Regular Vars

		#region Accessors

		public List<AchievementInstance> AchievementInstances => achievementInstances;
		public int TotalUnlocked { get; private set; }

		#endregion // Accessors

		#region Unity Functions

		protected override void Awake()
		{
			base.Awake();

			// Loads in Awake so isComplete and TotalUnlocked are set before other objects' Start
			// reads them.
			InitAchievements();
		}

		private void Start()
		{
			// The holder reference is refreshed at the start of each run.
			Singleton<GameStateManager>.Instance.onRunBegin += TryFindRunAchievementHolder;

			// Check for completed achievements vs Steamworks' Achievements
			StartCoroutine(nameof(CheckAllAchievementsSteam));
		}

		private void Update()
		{
			// Unscaled time, so a pending save still flushes while the game is paused.
			m_saveFileCountdown -= Time.unscaledDeltaTime;
			if (m_saveFileCountdown < 0f && m_fileSaveRequired)
			{
				ESHelper.StoreCachedFile(SAVE_FILE_NAME);
				m_fileSaveRequired = false;
			}
		}

		private void OnDisable()
		{
			// Flushes here so a write still inside the debounce window is not lost.
			ESHelper.StoreCachedFile(SAVE_FILE_NAME);
		}

		#endregion // Unity Functions

		#region M Functions

		public void InitAchievements()
		{
			TryLoadSaveData();
		}

		public AchievementInstance GetAchievementData(Achievement a_achievement)
		{
			for (int i = 0; i < achievementInstances.Count; ++i)
			{
				if (achievementInstances[i].achievement == a_achievement)
				{
					return achievementInstances[i];
				}
			}
			// Null if the enum has no entry in achievementInstances; IsComplete and
			// CompleteAchievement require one.
			return null;
		}

		public bool IsComplete(Achievement a_achievement)
		{
			AchievementInstance instance = GetAchievementData(a_achievement);
			return instance.isComplete;
		}

		public void CompleteAchievement(Achievement a_achievement)
		{
			AchievementInstance instance = GetAchievementData(a_achievement);
			// Repeat calls stop here, so currency, counting and the Steam call happen once per
			// achievement.
			if (instance.isComplete)
			{
				return;
			}

			Debug.Log($"Achievement completed: {a_achievement.ToString()}");
			instance.isComplete = true;
			SaveField(instance);
			// Count before the all-unlocked check; that check calls back into this method, and the
			// isComplete guard above stops the recursion.
			++TotalUnlocked;
			TryAllAchievementsUnlockedAchievement();

			// Post completion
			// Grant Currency if any
			if (instance.metaCurrencyReward > 0)
			{
				Singleton<PersistentUpgrades>.Instance.ChangeCurrency(instance.metaCurrencyReward);
			}

			// Attempt to find the holder then add it to the list of completed achievements for this run
			if (!m_runAchievementHolder)
			{
				m_runAchievementHolder = FindObjectOfType<RunAchievementHolder>();
			}
			if (m_runAchievementHolder)
			{
				m_runAchievementHolder.AddCompletedAchievement(instance);
			}

			// Forward completion to Steam
			CompleteSteamAchievement(a_achievement);
		}

		/// <summary> Forwards achievement completion to Steam if possible </summary>
		private bool CompleteSteamAchievement(Achievement a_achievement)
		{
			if (!SteamManager.Initialized)
			{
				return false;
			}

			// Steam IDs are enum member names, while local save keys are ordinals.
			bool result = SteamUserStats.SetAchievement(a_achievement.ToString());
			// Uploads straight away rather than waiting for a later store.
			SteamUserStats.StoreStats();

			return result;
		}

		/// <summary> Saves the given achievement to the cheevos.balls file for local tracking </summary>
		private void SaveField(AchievementInstance a_achievement)
		{
			ESHelper.Save<bool>(GetAchievementId(a_achievement), a_achievement.isComplete, SAVE_FILE_NAME);
			m_saveFileCountdown = m_saveFileDelay;

			m_fileSaveRequired = true;
		}

		private void TryLoadSaveData()
		{
			TotalUnlocked = 0;
			for (int i = 0; i < achievementInstances.Count; ++i)
			{
				// A missing key loads as false, so new achievements start locked.
				achievementInstances[i].isComplete = ESHelper.Load<bool>(GetAchievementId(achievementInstances[i]), SAVE_FILE_NAME, false);
				if (achievementInstances[i].isComplete)
				{
					++TotalUnlocked;
				}
			}
		}

		private void TryFindRunAchievementHolder()
		{
			m_runAchievementHolder = FindObjectOfType<RunAchievementHolder>();
		}

		/// <summary>
		/// Helper function to convert from achievement enum to save file field name since not all
		/// chars in enums are permissible as field names. In this case, enums are given a basic int name
		/// of whatever position they are given in the enumeration
		/// </summary>
		/// <param name="a_achievement"></param>
		/// <returns>achievement enum position as a string</returns>
		private string GetAchievementId(Achievement a_achievement)
		{
			// Example: the fourth enum member saves under "3". Reordering or inserting members
			// moves saved progress onto other achievements.
			return ((int)a_achievement).ToString();
		}
		private string GetAchievementId(AchievementInstance a_achievement)
		{
			return GetAchievementId(a_achievement.achievement);
		}

		#region Steam Integration
		/// <summary>
		/// Routine to check all completed achievements vs Steam's Achievements
		/// </summary>
		private IEnumerator CheckAllAchievementsSteam()
		{
			// Waits for as long as Steam stays uninitialised.
			yield return new WaitUntil(() => SteamManager.Initialized);

			bool hasAlreadyBeenCompleted;
			for (int i = 0; i < achievementInstances.Count; ++i)
			{
				AchievementInstance instance = achievementInstances[i];
				// Pushes local unlocks that Steam lacks, such as ones earned without Steam. Steam
				// is queried only for locally complete entries, and nothing flows back from Steam.
				if (instance.isComplete
					&& SteamUserStats.GetAchievement(instance.achievement.ToString(), out hasAlreadyBeenCompleted)
					&& !hasAlreadyBeenCompleted)
				{
					CompleteSteamAchievement(instance.achievement);
				}
			}
		}

		#endregion // Steam Integration

		/// <summary>
		/// Links callbacks for stat achievements
		/// </summary>
		public void InitStatAchievementCallbacks()
		{
			// Each callback fires when its stat changes. Firing again after completion is harmless
			// because CompleteAchievement ignores completed entries.
			var stats = Singleton<PlayerStats>.Instance;

			stats.AddStatChangeCallback(() =>
				{
					if (stats.GetStatModifier(StatType.CropYield) >= 0.75f)
					{
						CompleteAchievement(Achievement.Reach75CropYield);
					}
				},
				StatType.CropYield);

			stats.AddStatChangeCallback(() =>
				{
					if (stats.GetStatModifier(StatType.CoinGain) >= 0.75f)
					{
						CompleteAchievement(Achievement.Reach75CoinGain);
					}
				},
				StatType.CoinGain);

			stats.AddStatChangeCallback(() =>
				{
					if (stats.GetStatModifier(StatType.CropGrowthSpeed) >= 0.75f)
					{
						CompleteAchievement(Achievement.Reach75CropGrowthSpeed);
					}
				},
				StatType.CropGrowthSpeed);

			stats.AddStatChangeCallback(() =>
				{
					if (stats.GetStatModifier(StatType.ProjectileSpeed) >= 1f)
					{
						CompleteAchievement(Achievement.Reach100ProjectileSpeed);
					}
				},
				StatType.ProjectileSpeed);

			stats.AddStatChangeCallback(() =>
				{
					if (stats.GetStatModifier(StatType.MoveSpeed) >= 0.75f)
					{
						CompleteAchievement(Achievement.Reach75MoveSpeed);
					}
				},
				StatType.MoveSpeed);

			stats.AddStatChangeCallback(() =>
				{
					if (stats.GetStatModifier(StatType.Resistance) >= 0.75f)
					{
						CompleteAchievement(Achievement.Reach75Resistance);
					}
				},
				StatType.Resistance);

			stats.AddStatChangeCallback(() =>
				{
					if (stats.GetStatModifier(StatType.EnemySpawns) >= 0.5f)
					{
						CompleteAchievement(Achievement.Reach50EnemySpawns);
					}
				},
				StatType.EnemySpawns);
		}

		#endregion // M Functions

		#region Edge Case Completion

		/// <summary>
		/// Called when achievements are completed to check whether every achievement shown in the
		/// menu has been unlocked.
		/// </summary>
		private void TryAllAchievementsUnlockedAchievement()
		{
			bool isAllComplete = true;
			for (int i = 0; i < achievementInstances.Count; ++i)
			{
				// Hidden achievements do not count toward unlocking all.
				if (!achievementInstances[i].isHiddenFromMenu
					&& !achievementInstances[i].isComplete)
				{
					isAllComplete = false;
				}
			}

			if (isAllComplete)
			{
				CompleteAchievement(Achievement.UnlockAllAchievements);
			}
		}

		#endregion // Edge Case Completion
	}
}

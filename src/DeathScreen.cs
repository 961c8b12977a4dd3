using UnityEngine;
using UnityEngine.SceneManagement;

namespace Elvinor.FrogeSurvivors
{
	/// <summary>
	/// Death panel: pauses on death or quit, and can revive the player or return to the house menu.
	/// </summary>
	public class DeathScreen : MonoBehaviour
	{
		#region Properties

		public bool IsVisible => rootUI.activeSelf;

		#endregion

		#region Members

		[SerializeField]
		private GameObject			   rootUI;
		[SerializeField]
		private PostGameAchievementsDisplay cheevosDisplay;

		#endregion

		#region Methods

		/// <summary>Hides the children on init and listens for the player's death.</summary>
		private void Start()
		{
			// Hidden in Start rather than Awake, after the player health singleton exists to
			// subscribe to.
			rootUI.SetActive(false);

			PlayerComponents.Instance.PlayerHealth.onDie += PlayerDie;
		}

		/// <summary>Starts the achievement display timer when opened.</summary>
		public void OnOpened()
		{
			cheevosDisplay.TryShow();
		}

		/// <summary>Quits the current run, pausing the game.</summary>
		public void QuitRun()
		{
			rootUI.SetActive(true);
			GameStateManager.Instance.PauseGame();
			EndGameAnalytics.SendGameEndAnalytics(EndGameAnalytics.GameEndResult.Quit);
		}

		/// <summary>Shows the death screen and pauses the game.</summary>
		public void PlayerDie()
		{
			rootUI.SetActive(true);
			GameStateManager.Instance.PauseGame();
			EndGameAnalytics.SendGameEndAnalytics(EndGameAnalytics.GameEndResult.Died);
		}

		/// <summary>Continues the game.</summary>
		public void Continue()
		{
			rootUI.SetActive(false);
			// Revive comes before resuming so the first played frame already has a living player.
			PlayerComponents.Instance.PlayerHealth.Revive();
			GameStateManager.Instance.PlayGame();
		}

		/// <summary>Closes the game, returning to the main menu.</summary>
		public void QuitGame()
		{
			FindObjectOfType<SceneTransitionPlayer>().StartTransition(Constants.HOUSE_MENU_SCENE_NAME);
			// Pools are destroyed right after the transition starts so pooled objects do not carry
			// into the house scene.
			ObjectPool.Instance.DestroyAllPools();
		}

		#endregion
	}
}

/*
 * Hides a duck and plays its scare effects when the player's body enters its trigger, then
 * destroys it a few seconds later. A static flag is shared by all ducks: each duck's Start clears
 * it, a scare sets it, and OnNewRunStart sets it when no duck exists.
 */
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class DuckBehaviour : MonoBehaviour
    {
		[SerializeField]
		private MMF_Player onScaredFeedbacks;

		[SerializeField]
		private Collider2D triggerCollider;

		[SerializeField]
		private ParticleSystem particleDuck;

		[SerializeField]
		private SpriteRenderer spriteRenderer;

		/// <summary>
		/// Starts true, so the flag reads as scared until some duck's Start has run.
		/// </summary>
		private static bool s_wereAnyScared = true;
		public static bool WereAnyScared => s_wereAnyScared;

		private void Start()
		{
			s_wereAnyScared = false;
		}

		private void OnTriggerEnter2D(Collider2D a_collision)
		{
			PlayerComponents player = PlayerComponents.Instance;

			// if not player, ignore
			if (a_collision.gameObject.layer != player.PlayerLayer || !a_collision.CompareTag(player.BodyTag)) {
				return;
			}

			// turn off collider
			triggerCollider.enabled = false;
			// Only the collider and sprite are turned off, so the particles and feedbacks can play
			// out before the delayed destroy.
			spriteRenderer.enabled = false;

			// play FX
			particleDuck.Play();
			onScaredFeedbacks.PlayFeedbacks();

			// tell game
			s_wereAnyScared = true;

			// destroy self
			Destroy(gameObject, 6.9f);
		}

		public static void OnNewRunStart()
		{
			bool existsOne = FindObjectOfType<DuckBehaviour>();
			if (!existsOne) {
				s_wereAnyScared = true;
			}
		}
	}
}

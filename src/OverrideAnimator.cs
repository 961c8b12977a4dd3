/*
 * While forceOverrideMovement is set, sets isMoving to true on the sibling Animator every frame,
 * overriding any other value.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
	public class OverrideAnimator : MonoBehaviour
	{
		[SerializeField] private bool forceOverrideMovement;

		private Animator m_animator;

		private void Awake()
		{
			m_animator = GetComponent<Animator>();
		}

		private void Update()
		{
			if (forceOverrideMovement)
			{
				m_animator.SetBool("isMoving", forceOverrideMovement);
			}
		}
	}
}

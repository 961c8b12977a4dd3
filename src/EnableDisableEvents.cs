/*
 * Raises inspector-wired UnityEvents each time this component is enabled or disabled, so responses
 * can be hooked up without code.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
	public class EnableDisableEvents : MonoBehaviour
	{
		public UnityEvent onEnable = new UnityEvent();
		public UnityEvent onDisable = new UnityEvent();

		private void OnEnable()
		{
			onEnable?.Invoke();
		}

		private void OnDisable()
		{
			onDisable?.Invoke();
		}
	}
}

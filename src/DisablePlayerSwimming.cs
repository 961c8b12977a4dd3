/*
 * Finds every PlayerSwimmingTrigger in the scene at Start, including inactive ones, and lets
 * DisableSwimming turn off each trigger's water shader.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors {
	public class DisablePlayerSwimming : MonoBehaviour
    {
        private PlayerSwimmingTrigger[] m_swimTriggers;

		private void Start()
		{
			m_swimTriggers = FindObjectsOfType<PlayerSwimmingTrigger>(true);
		}

		/// <summary>
		/// Must run after Start, because the array is filled there.
		/// </summary>
		public void DisableSwimming()
        {
			foreach (PlayerSwimmingTrigger trigger in m_swimTriggers)
            {
				trigger.DisableWaterShader();
            }
        }
    }
}

/*
 * Destroys its own GameObject whenever this component gets disabled.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors {
	public class DestroyOnDisable : MonoBehaviour {
		private void OnDisable() {
			Destroy(gameObject);
		}
	}
}

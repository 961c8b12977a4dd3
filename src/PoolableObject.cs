using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors {
	/// <summary>
	/// Goes on every pooled prefab. An instance that is inactive is back in its pool, and
	/// ObjectPool can hand it out again.
	/// </summary>
	public class PoolableObject : MonoBehaviour {
		/// <summary>
		/// Raised when the pool hands this instance out again. It is not raised for the first use.
		/// </summary>
		public UnityAction onReuse;

		/// <summary>
		/// The Time.time when the pool last handed this instance out.
		/// </summary>
		public float LastResetTime { get; set; }

		/// <summary>
		/// Deactivates the object, which gives it back to the pool it came from.
		/// </summary>
		public void ReturnToPool() {
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Returns the object to the pool after a_delay seconds. The delay is in scaled game time
		/// when a_scaledTime is true, so a pause holds it, and in real time otherwise. If the
		/// object is deactivated first, the wait stops.
		/// </summary>
		public void ReturnToPool(float a_delay, bool a_scaledTime) {
			StartCoroutine(ReturnToPoolRoutine(a_delay, a_scaledTime));
		}

		private IEnumerator ReturnToPoolRoutine(float a_delay, bool a_scaledTime) {
			if (a_scaledTime) {
				yield return new WaitForSeconds(a_delay);
			} else {
				yield return new WaitForSecondsRealtime(a_delay);
			}
			ReturnToPool();
		}
	}
}

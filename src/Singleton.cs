/*
 * Gives each subclass one static Instance. The getter searches the scene, and if nothing is found
 * it creates a GameObject carrying the component, relying on that component's Awake to fill the
 * slot. An extra instance logs an error, pauses the editor and destroys its component in Awake.
 * OnDestroy clears the slot only for the registered instance.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors {
	public abstract class Singleton<TBehaviour> : MonoBehaviour where TBehaviour : MonoBehaviour {
		private static TBehaviour s_instance = null;
		public static TBehaviour Instance {
			get {
				if (s_instance == null) {
					// Find instance
					s_instance = FindObjectOfType<TBehaviour>();

					// If still null, create new instance
					if (s_instance == null) {
						new GameObject($"{typeof(TBehaviour).Name} Singleton", typeof(TBehaviour));
					}
				}
				return s_instance;
			}
		}

		protected virtual void Awake() {
			if (s_instance != null && FindObjectsOfType<TBehaviour>().Length > 1) {
				Debug.LogError($"There should only be one instance of \"{typeof(TBehaviour).Name}\"!", this);
				Debug.Break();
				Destroy(this);
				return;
			}

			s_instance = this as TBehaviour;
		}

		protected virtual void OnDestroy() {
			if (s_instance == this) {
				s_instance = null;
			}
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors {
	/// <summary>
	/// Keeps the instances made from each pooled prefab. GetObject hands out an inactive instance
	/// again, or instantiates a new one when every instance is in use.
	/// </summary>
	public class ObjectPool : Singleton<ObjectPool> {
		private Dictionary<PoolableObject, List<PoolableObject>> m_pools = new Dictionary<PoolableObject, List<PoolableObject>>();

		/// <summary>
		/// Hands out an instance at the prefab's own position and rotation.
		/// </summary>
		public GameObject GetObject(PoolableObject a_prefab, bool a_setActive = true) {
			return GetObject(a_prefab, a_prefab.transform.position, a_prefab.transform.rotation, a_setActive);
		}

		/// <summary>
		/// Hands out an instance at a_position, with the prefab's rotation.
		/// </summary>
		public GameObject GetObject(PoolableObject a_prefab, Vector3 a_position, bool a_setActive = true) {
			return GetObject(a_prefab, a_position, a_prefab.transform.rotation, a_setActive);
		}

		/// <summary>
		/// Hands out an instance of a_prefab at the given position and rotation. A reused instance
		/// is placed while inactive and raises onReuse. It is then activated, so its OnEnable runs
		/// again. A new instance wakes when it is instantiated. Every caller passes true or leaves
		/// a_setActive at its default. With false, the object stays inactive and so still counts
		/// as free in the pool.
		/// </summary>
		public GameObject GetObject(PoolableObject a_prefab, Vector3 a_position, Quaternion a_rotation, bool a_setActive = true) {
			if (!m_pools.TryGetValue(a_prefab, out List<PoolableObject> pool)) {
				pool = new List<PoolableObject>();
				m_pools.Add(a_prefab, pool);
			}

			// Any inactive instance is free, whether it came back through ReturnToPool or was
			// deactivated by its own script.
			PoolableObject instance = pool.Find(a_instance => !a_instance.gameObject.activeSelf);
			if (instance) {
				instance.transform.position = a_position;
				instance.transform.rotation = a_rotation;
				instance.LastResetTime = Time.time;
				instance.onReuse?.Invoke();
			} else {
				instance = Instantiate(a_prefab, a_position, a_rotation);
				instance.LastResetTime = Time.time;
				pool.Add(instance);
			}

			instance.gameObject.SetActive(a_setActive);
			return instance.gameObject;
		}

		/// <summary>
		/// Destroys every pooled instance and forgets the pools. This is called before the scene
		/// changes.
		/// </summary>
		public void DestroyAllPools() {
			foreach (List<PoolableObject> pool in m_pools.Values) {
				foreach (PoolableObject instance in pool) {
					// An instance may already be gone with a destroyed parent.
					if (instance) {
						Destroy(instance.gameObject);
					}
				}
			}
			m_pools.Clear();
		}
	}
}

// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject): fake null, the component lifecycle called by name, Instantiate,
// Destroy and the Find functions. The frame loop and the stand-in-only members live in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// Fake null rests on m_destroyed: once it is set, == null, the bool conversion and
    /// Equals(null) all treat the object as null, as in Unity, although the C# reference itself
    /// stays non-null.
    /// </summary>
    public class Object {
        private static int s_nextId = 1;
        private readonly int m_id = s_nextId++;
        internal bool m_destroyed;
        private string m_name;

        public string name {
            get { return this is Component c && !ReferenceEquals(c.gameObject, null) ? c.gameObject.name : m_name; }
            set { if (this is Component c && !ReferenceEquals(c.gameObject, null)) { c.gameObject.name = value; } else { m_name = value; } }
        }

        public int GetInstanceID() { return m_id; }
        public override string ToString() { return name; }
        public override bool Equals(object a_other) { return a_other is Object o ? this == o : a_other == null && m_destroyed; }
        public override int GetHashCode() { return m_id; }

        private static bool IsNull(Object a_object) { return ReferenceEquals(a_object, null) || a_object.m_destroyed; }
        public static bool operator ==(Object a_x, Object a_y) {
            bool xNull = IsNull(a_x), yNull = IsNull(a_y);
            if (xNull || yNull) { return xNull && yNull; }
            return ReferenceEquals(a_x, a_y);
        }
        public static bool operator !=(Object a_x, Object a_y) { return !(a_x == a_y); }
        public static implicit operator bool(Object a_object) { return !IsNull(a_object); }

        public static T Instantiate<T>(T a_original) where T : Object { return (T)Cloner.Clone(a_original, null, null, null, false); }
        public static T Instantiate<T>(T a_original, Transform a_parent) where T : Object { return (T)Cloner.Clone(a_original, null, null, a_parent, false); }
        public static T Instantiate<T>(T a_original, Vector3 a_position, Quaternion a_rotation) where T : Object { return (T)Cloner.Clone(a_original, a_position, a_rotation, null, true); }
        public static T Instantiate<T>(T a_original, Vector3 a_position, Quaternion a_rotation, Transform a_parent) where T : Object { return (T)Cloner.Clone(a_original, a_position, a_rotation, a_parent, true); }

        public static void Destroy(Object a_object) { Destroy(a_object, 0f); }
        public static void Destroy(Object a_object, float a_delay) {
            if (IsNull(a_object)) { return; }
            Engine.ScheduleDestroy(a_object, a_delay);
        }
        public static void DestroyImmediate(Object a_object) { Engine.DestroyNow(a_object); }
        public static void DontDestroyOnLoad(Object a_object) {
            GameObject go = a_object as GameObject ?? (a_object as Component)?.gameObject;
            // On a child, this flags the root of its tree to be kept, whereas Unity accepts only
            // root objects and their components and logs a warning for any other object.
            if (go != null) { go.transform.root.gameObject.m_keepOnLoad = true; }
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType<T>(false); }
        public static T FindObjectOfType<T>(bool a_includeInactive) where T : Object { return (T)Engine.Find(typeof(T), a_includeInactive).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
        public static T[] FindObjectsOfType<T>(bool a_includeInactive) where T : Object { return Engine.Find(typeof(T), a_includeInactive).Cast<T>().ToArray(); }
    }

    public class GameObject : Object {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_isPrefab;
        internal bool m_building;
        internal bool m_keepOnLoad;
        private Transform m_transform;

        public int layer;
        public string tag = "Untagged";

        public GameObject(string a_name) : this(a_name, new Type[0]) { }
        public GameObject(string a_name, params Type[] a_components) {
            name = a_name;
            m_transform = new Transform();
            Attach(m_transform);
            Engine.Register(this);
            foreach (Type type in a_components) { AddComponent(type); }
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal GameObject Root => transform.root.gameObject;
        internal bool IsPrefab => Root.m_isPrefab;
        /// <summary>Awake, OnEnable and updates reach this object: active in a live (not prefab) tree.</summary>
        internal bool IsLive => activeInHierarchy && !Root.m_isPrefab && !Root.m_building;

        internal void Attach(Component a_component) {
            a_component.m_gameObject = this;
            m_components.Add(a_component);
        }

        internal void ReplaceTransform(Transform a_new) {
            Transform old = m_transform;
            a_new.m_gameObject = this;
            a_new.CopyFrom(old);
            m_components[m_components.IndexOf(old)] = a_new;
            m_transform = a_new;
            old.m_destroyed = true;
        }

        public void SetActive(bool a_value) {
            if (m_activeSelf == a_value) { return; }
            bool wasLive = IsLive;
            m_activeSelf = a_value;
            Engine.ActivationChanged(this, wasLive);
        }

        /// <summary>
        /// Any string is compared as it is; Unity logs an error for a tag that is not defined in
        /// the project, which this stub never does.
        /// </summary>
        public bool CompareTag(string a_tag) { return tag == a_tag; }

        public Component AddComponent(Type a_type) {
            if (a_type == typeof(Transform)) { return transform; }
            if (a_type == typeof(RectTransform)) {
                if (!(transform is RectTransform)) { ReplaceTransform(new RectTransform()); }
                return transform;
            }
            foreach (RequireComponent require in a_type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (GetComponent(require.m_Type0) == null) { AddComponent(require.m_Type0); }
            }
            Component component = (Component)Activator.CreateInstance(a_type, true);
            Attach(component);
            Engine.Register(component);
            if (IsLive) { Engine.Wake(component); }
            return component;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type a_type) {
            foreach (Component c in m_components) { if (!c.m_destroyed && a_type.IsInstanceOfType(c)) { return c; } }
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public bool TryGetComponent<T>(out T a_component) { a_component = GetComponent<T>(); return a_component != null && !(a_component is Object o && o == null); }
        public T[] GetComponents<T>() { return m_components.Where(c => !c.m_destroyed && c is T).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool a_includeInactive) { return GetComponentsInChildren<T>(a_includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool a_includeInactive) {
            List<T> found = new List<T>();
            Collect(this, a_includeInactive, found);
            return found.ToArray();
        }
        public void GetComponentsInChildren<T>(bool a_includeInactive, List<T> a_result) {
            a_result.Clear();
            Collect(this, a_includeInactive, a_result);
        }
        private static void Collect<T>(GameObject a_object, bool a_includeInactive, List<T> a_found) {
            if (!a_includeInactive && !a_object.activeInHierarchy) { return; }
            a_found.AddRange(a_object.GetComponents<T>());
            foreach (Transform child in a_object.transform.Children) { Collect(child.gameObject, a_includeInactive, a_found); }
        }
        public T GetComponentInParent<T>(bool a_includeInactive) {
            for (Transform t = transform; t != null; t = t.parent) {
                if (!a_includeInactive && !t.gameObject.activeInHierarchy) { continue; }
                T found = t.gameObject.GetComponent<T>();
                if (found != null) { return found; }
            }
            return default;
        }
        public T[] GetComponentsInParent<T>(bool a_includeInactive) {
            List<T> found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent) {
                if (a_includeInactive || t.gameObject.activeInHierarchy) { found.AddRange(t.gameObject.GetComponents<T>()); }
            }
            return found.ToArray();
        }
    }

    public class Component : Object {
        internal GameObject m_gameObject;
        internal bool m_awoken;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        /// <summary>
        /// Here Component.tag can only be set; Unity's can also be read.
        /// </summary>
        public string tag { set => gameObject.tag = value; }
        public bool CompareTag(string a_tag) { return gameObject.CompareTag(a_tag); }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public bool TryGetComponent<T>(out T a_component) { return gameObject.TryGetComponent(out a_component); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool a_includeInactive) { return gameObject.GetComponentInChildren<T>(a_includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool a_includeInactive) { return gameObject.GetComponentsInChildren<T>(a_includeInactive); }
        public void GetComponentsInChildren<T>(bool a_includeInactive, List<T> a_result) { gameObject.GetComponentsInChildren(a_includeInactive, a_result); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool a_includeInactive) { return gameObject.GetComponentInParent<T>(a_includeInactive); }
        public T[] GetComponentsInParent<T>() { return gameObject.GetComponentsInParent<T>(false); }
    }

    public class Behaviour : Component {
        internal bool m_enabled = true;
        internal bool m_enableCalled;

        public bool enabled {
            get => m_enabled;
            set {
                if (m_enabled == value) { return; }
                m_enabled = value;
                if (gameObject != null && gameObject.IsLive && m_awoken) {
                    if (value) { Engine.CallEnable(this); } else { Engine.CallDisable(this); }
                }
            }
        }
        public bool isActiveAndEnabled => m_enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour {
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator a_routine) { return Engine.StartCoroutine(this, a_routine); }
        public Coroutine StartCoroutine(string a_methodName) {
            var method = GetType().GetMethod(a_methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }
        public void StopCoroutine(Coroutine a_routine) { Engine.StopCoroutine(a_routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type a_type) {
            ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(a_type, true);
            // The new asset is named after its type; in Unity a ScriptableObject made by
            // CreateInstance starts with no name set.
            asset.name = a_type.Name;
            Engine.CallMessage(asset, "Awake");
            Engine.CallMessage(asset, "OnEnable");
            return asset;
        }
    }
}

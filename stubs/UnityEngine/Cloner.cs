// Stand-in for the Unity engine's Instantiate: a new tree of new component instances whose serialized
// fields (public or [SerializeField], not [NonSerialized]) are copied; references into the source tree
// point at the copies; lists, arrays and [Serializable] classes are deep-copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    internal static class Cloner {
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object a_original, Vector3? a_position, Quaternion? a_rotation, Transform a_parent, bool a_worldPositionStays) {
            if (a_original == null) { throw new ArgumentException("The Object you want to instantiate is null."); }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (a_original is ScriptableObject asset) {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(asset.GetType(), true);
                copy.name = asset.name + "(Clone)";
                map[asset] = copy;
                CopyFields(asset, copy, map);
                return copy;
            }
            GameObject source = a_original as GameObject ?? ((Component)a_original).gameObject;
            GameObject root = CreateTree(source, map);
            root.name = source.name + "(Clone)";
            root.m_building = true;
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map)) {
                if (pair.Key is Component && !(pair.Key is Transform)) { CopyFields(pair.Key, pair.Value, map); }
            }
            if (a_parent != null) {
                root.transform.SetParent(a_parent, a_worldPositionStays && a_position == null);
            }
            if (a_position.HasValue) { root.transform.position = a_position.Value; }
            if (a_rotation.HasValue) { root.transform.rotation = a_rotation.Value; }
            bool wasLive = root.IsLive;
            root.m_building = false;
            Engine.ActivationChanged(root, wasLive);
            return (Object)map[a_original];
        }

        private static GameObject CreateTree(GameObject a_source, Dictionary<object, object> a_map) {
            GameObject copy = new GameObject(a_source.name);
            copy.m_building = true;
            copy.m_activeSelf = a_source.m_activeSelf;
            copy.layer = a_source.layer;
            copy.tag = a_source.tag;
            a_map[a_source] = copy;
            foreach (Component c in a_source.m_components) {
                if (c.m_destroyed) { continue; }
                Component cc;
                if (c is Transform t) {
                    if (t is RectTransform && !(copy.transform is RectTransform)) { copy.ReplaceTransform(new RectTransform()); }
                    cc = copy.transform;
                    cc.transform.localPosition = t.localPosition;
                    cc.transform.localRotation = t.localRotation;
                    cc.transform.localScale = t.localScale;
                    if (t is RectTransform rt) { ((RectTransform)cc).sizeDelta = rt.sizeDelta; ((RectTransform)cc).pivot = rt.pivot; }
                } else {
                    cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(cc);
                    Engine.Register(cc);
                    if (c is Behaviour b) { ((Behaviour)cc).m_enabled = b.m_enabled; }
                }
                a_map[c] = cc;
            }
            foreach (Transform child in a_source.transform.Children) {
                GameObject childCopy = CreateTree(child.gameObject, a_map);
                childCopy.m_building = false;
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static FieldInfo[] SerializedFields(Type a_type) {
            if (s_fields.TryGetValue(a_type, out FieldInfo[] cached)) { return cached; }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type type = a_type; type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType) {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) { continue; }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) { fields.Add(f); }
                }
            }
            return s_fields[a_type] = fields.ToArray();
        }

        private static void CopyFields(object a_source, object a_target, Dictionary<object, object> a_map) {
            foreach (FieldInfo f in SerializedFields(a_source.GetType())) {
                if (TryCopy(f.GetValue(a_source), a_map, 0, out object value)) { f.SetValue(a_target, value); }
            }
        }

        private static bool TryCopy(object a_value, Dictionary<object, object> a_map, int a_depth, out object a_copy) {
            a_copy = a_value;
            // Null stays null here; Unity's serializer gives a null list, array or [Serializable]
            // class field a new empty value in the clone.
            if (a_value == null || a_value is string || a_value.GetType().IsPrimitive || a_value.GetType().IsEnum) { return true; }
            if (a_value is Object unityObject) {
                if (a_map.TryGetValue(unityObject, out object mapped)) { a_copy = mapped; }
                return true;
            }
            if (a_depth > 10) { return false; }
            Type type = a_value.GetType();
            if (type.IsArray) {
                Array source = (Array)a_value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) {
                    if (TryCopy(source.GetValue(i), a_map, a_depth + 1, out object element)) { copy.SetValue(element, i); }
                }
                a_copy = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)a_value) {
                    TryCopy(item, a_map, a_depth + 1, out object element);
                    copy.Add(element);
                }
                a_copy = copy;
                return true;
            }
            if (type.IsValueType) {
                if (type.Namespace == "UnityEngine") { return true; }
                // Every field of the struct is copied here, serialized or not, even without
                // [Serializable]; Unity keeps only the serialized fields of a [Serializable]
                // struct.
                object boxed = RuntimeHelpers.GetUninitializedObject(type);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                    if (TryCopy(f.GetValue(a_value), a_map, a_depth + 1, out object fieldValue)) { f.SetValue(boxed, fieldValue); }
                }
                a_copy = boxed;
                return true;
            }
            if (type.IsSerializable && !(a_value is IDictionary)) {
                // The copy takes the value's runtime type; Unity's serializer uses the field's
                // declared type, so a derived instance comes back as the base type there.
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(a_value, copy, a_map);
                a_copy = copy;
                return true;
            }
            return false;
        }
    }
}

// Stand-in for the Unity engine's Transform and RectTransform: a parent/child hierarchy with local and
// world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// World position, rotation and scale are worked out on every read by walking up the parent
    /// chain. Divide leaves a value unchanged when a scale axis is zero, rather than dividing by
    /// it.
    /// </summary>
    public class Transform : Component, IEnumerable {
        private Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        private Vector3 m_localPosition = Vector3.zero;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;

        internal IEnumerable<Transform> Children => m_children.ToArray();

        internal void CopyFrom(Transform a_other) {
            m_localPosition = a_other.m_localPosition;
            m_localRotation = a_other.m_localRotation;
            m_localScale = a_other.m_localScale;
            m_parent = a_other.m_parent;
            if (m_parent != null) { m_parent.m_children[m_parent.m_children.IndexOf(a_other)] = this; }
            foreach (Transform child in a_other.m_children) { child.m_parent = this; m_children.Add(child); }
        }

        public Transform parent {
            get => m_parent;
        }
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;
        public Transform GetChild(int a_index) { return m_children[a_index]; }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        public void SetParent(Transform a_parent) { SetParent(a_parent, true); }
        public void SetParent(Transform a_parent, bool a_worldPositionStays) {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasLive = gameObject.IsLive;
            m_parent?.m_children.Remove(this);
            m_parent = a_parent;
            a_parent?.m_children.Add(this);
            if (a_worldPositionStays) {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = a_parent == null ? Vector3.one : a_parent.lossyScale;
                m_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            Engine.ActivationChanged(gameObject, wasLive);
        }
        private static float Divide(float a_value, float a_by) { return a_by == 0f ? a_value : a_value / a_by; }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }

        public Vector3 lossyScale {
            get {
                if (m_parent == null) { return m_localScale; }
                Vector3 p = m_parent.lossyScale;
                return new Vector3(p.x * m_localScale.x, p.y * m_localScale.y, p.z * m_localScale.z);
            }
        }
        public Quaternion rotation {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 position {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 a_point) {
            Vector3 s = lossyScale;
            return position + rotation * new Vector3(a_point.x * s.x, a_point.y * s.y, a_point.z * s.z);
        }
        public Vector3 InverseTransformPoint(Vector3 a_point) {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (a_point - position);
            return new Vector3(Divide(local.x, s.x), Divide(local.y, s.y), Divide(local.z, s.z));
        }

        public void Rotate(Vector3 a_eulers) { localRotation = localRotation * Quaternion.Euler(a_eulers); }
        public void Rotate(float a_x, float a_y, float a_z) { Rotate(new Vector3(a_x, a_y, a_z)); }
        public void RotateAround(Vector3 a_point, Vector3 a_axis, float a_angle) {
            Quaternion turn = Quaternion.AngleAxis(a_angle, a_axis);
            position = a_point + turn * (position - a_point);
            rotation = turn * rotation;
        }
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        /// <summary>
        /// This sets localPosition directly and cannot be read back; Unity's anchoredPosition is
        /// measured from the anchors and also has a getter.
        /// </summary>
        public Vector2 anchoredPosition { set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The size comes from sizeDelta alone. In Unity, sizeDelta is added to the span between
        /// the anchors, so the two agree only when the anchors meet at one point.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
        /// <summary>Bottom left, top left, top right, bottom right, in world space.</summary>
        public void GetWorldCorners(Vector3[] a_corners) {
            Rect r = rect;
            a_corners[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            a_corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            a_corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            a_corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }
    }
}

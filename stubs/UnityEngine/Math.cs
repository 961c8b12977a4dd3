// Stand-in for the Unity engine's maths types: Vector2, Vector3, Quaternion, Mathf, Color, Random,
// AnimationCurve, Bounds and Rect.
using System;

namespace UnityEngine {
    public struct Vector2 : IEquatable<Vector2> {
        public float x, y;
        public Vector2(float a_x, float a_y) { x = a_x; y = a_y; }
        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 up => new Vector2(0f, 1f);
        public static Vector2 down => new Vector2(0f, -1f);
        public static Vector2 right => new Vector2(1f, 0f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public float sqrMagnitude => x * x + y * y;
        public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? new Vector2(x / m, y / m) : zero; } }
        public static float Distance(Vector2 a_a, Vector2 a_b) { return (a_a - a_b).magnitude; }
        public static Vector2 operator +(Vector2 a_a, Vector2 a_b) { return new Vector2(a_a.x + a_b.x, a_a.y + a_b.y); }
        public static Vector2 operator -(Vector2 a_a, Vector2 a_b) { return new Vector2(a_a.x - a_b.x, a_a.y - a_b.y); }
        public static Vector2 operator -(Vector2 a_a) { return new Vector2(-a_a.x, -a_a.y); }
        public static Vector2 operator *(Vector2 a_a, float a_d) { return new Vector2(a_a.x * a_d, a_a.y * a_d); }
        public static Vector2 operator *(float a_d, Vector2 a_a) { return new Vector2(a_a.x * a_d, a_a.y * a_d); }
        public static bool operator ==(Vector2 a_a, Vector2 a_b) { return (a_a - a_b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector2 a_a, Vector2 a_b) { return !(a_a == a_b); }
        public static implicit operator Vector3(Vector2 a_v) { return new Vector3(a_v.x, a_v.y, 0f); }
        public static implicit operator Vector2(Vector3 a_v) { return new Vector2(a_v.x, a_v.y); }
        public bool Equals(Vector2 a_other) { return x == a_other.x && y == a_other.y; }
        public override bool Equals(object a_other) { return a_other is Vector2 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y); }
        public override string ToString() { return $"({x:F2}, {y:F2})"; }
    }

    public struct Vector3 : IEquatable<Vector3> {
        public float x, y, z;
        public Vector3(float a_x, float a_y, float a_z) { x = a_x; y = a_y; z = a_z; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static float Dot(Vector3 a_a, Vector3 a_b) { return a_a.x * a_b.x + a_a.y * a_b.y + a_a.z * a_b.z; }
        public static Vector3 Cross(Vector3 a_a, Vector3 a_b) {
            return new Vector3(a_a.y * a_b.z - a_a.z * a_b.y, a_a.z * a_b.x - a_a.x * a_b.z, a_a.x * a_b.y - a_a.y * a_b.x);
        }
        public static Vector3 Lerp(Vector3 a_a, Vector3 a_b, float a_t) { a_t = Mathf.Clamp01(a_t); return a_a + (a_b - a_a) * a_t; }
        public static float Angle(Vector3 a_from, Vector3 a_to) {
            float d = (float)Math.Sqrt(a_from.sqrMagnitude * a_to.sqrMagnitude);
            if (d < 1e-15f) { return 0f; }
            return (float)(Math.Acos(Mathf.Clamp(Dot(a_from, a_to) / d, -1f, 1f)) * Mathf.Rad2Deg);
        }
        public static float SignedAngle(Vector3 a_from, Vector3 a_to, Vector3 a_axis) {
            float angle = Angle(a_from, a_to);
            return Dot(a_axis, Cross(a_from, a_to)) < 0f ? -angle : angle;
        }
        public static Vector3 operator +(Vector3 a_a, Vector3 a_b) { return new Vector3(a_a.x + a_b.x, a_a.y + a_b.y, a_a.z + a_b.z); }
        public static Vector3 operator -(Vector3 a_a, Vector3 a_b) { return new Vector3(a_a.x - a_b.x, a_a.y - a_b.y, a_a.z - a_b.z); }
        public static Vector3 operator -(Vector3 a_a) { return new Vector3(-a_a.x, -a_a.y, -a_a.z); }
        public static Vector3 operator *(Vector3 a_a, float a_d) { return new Vector3(a_a.x * a_d, a_a.y * a_d, a_a.z * a_d); }
        public static Vector3 operator *(float a_d, Vector3 a_a) { return a_a * a_d; }
        public static Vector3 operator /(Vector3 a_a, float a_d) { return new Vector3(a_a.x / a_d, a_a.y / a_d, a_a.z / a_d); }
        public static bool operator ==(Vector3 a_a, Vector3 a_b) { return (a_a - a_b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 a_a, Vector3 a_b) { return !(a_a == a_b); }
        public bool Equals(Vector3 a_other) { return x == a_other.x && y == a_other.y && z == a_other.z; }
        public override bool Equals(object a_other) { return a_other is Vector3 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return $"({x:F2}, {y:F2}, {z:F2})"; }
    }

    public struct Quaternion {
        public float x, y, z, w;
        public Quaternion(float a_x, float a_y, float a_z, float a_w) { x = a_x; y = a_y; z = a_z; w = a_w; }
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion AngleAxis(float a_angle, Vector3 a_axis) {
            Vector3 n = a_axis.normalized;
            double half = a_angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }
        /// <summary>Rotates about z, then x, then y, as Unity does.</summary>
        public static Quaternion Euler(float a_x, float a_y, float a_z) {
            return AngleAxis(a_y, Vector3.up) * AngleAxis(a_x, Vector3.right) * AngleAxis(a_z, Vector3.forward);
        }
        public static Quaternion Euler(Vector3 a_euler) { return Euler(a_euler.x, a_euler.y, a_euler.z); }
        public Vector3 eulerAngles {
            get {
                float m12 = 2f * (y * z - w * x), m02 = 2f * (x * z + w * y), m22 = 1f - 2f * (x * x + y * y);
                float m10 = 2f * (x * y + w * z), m11 = 1f - 2f * (x * x + z * z);
                float ex = (float)Math.Asin(Mathf.Clamp(-m12, -1f, 1f));
                float ey = (float)Math.Atan2(m02, m22);
                float ez = (float)Math.Atan2(m10, m11);
                return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
            }
        }
        private static float Wrap(float a_degrees) {
            a_degrees %= 360f;
            if (a_degrees < 0f) { a_degrees += 360f; }
            return Math.Abs(a_degrees - 360f) < 1e-4f ? 0f : a_degrees;
        }
        public static Quaternion Inverse(Quaternion a_q) { return new Quaternion(-a_q.x, -a_q.y, -a_q.z, a_q.w); }
        public static Quaternion FromToRotation(Vector3 a_from, Vector3 a_to) {
            Vector3 axis = Vector3.Cross(a_from, a_to);
            float angle = Vector3.Angle(a_from, a_to);
            if (axis.sqrMagnitude < 1e-12f) { axis = Math.Abs(a_from.x) < 0.9f ? Vector3.Cross(a_from, Vector3.right) : Vector3.Cross(a_from, Vector3.up); }
            return AngleAxis(angle, axis);
        }
        public static Quaternion LookRotation(Vector3 a_forward, Vector3 a_up) {
            // A zero forward gives identity silently here; Unity also logs a message for it.
            if (a_forward.sqrMagnitude < 1e-12f) { return identity; }
            Quaternion toForward = FromToRotation(Vector3.forward, a_forward);
            Vector3 currentUp = toForward * Vector3.up;
            Vector3 f = a_forward.normalized;
            Vector3 wantedUp = a_up - f * Vector3.Dot(a_up, f);
            if (wantedUp.sqrMagnitude < 1e-12f) { return toForward; }
            return AngleAxis(Vector3.SignedAngle(currentUp, wantedUp, f), f) * toForward;
        }
        public static float Angle(Quaternion a_a, Quaternion a_b) {
            float dot = Math.Min(Math.Abs(a_a.x * a_b.x + a_a.y * a_b.y + a_a.z * a_b.z + a_a.w * a_b.w), 1f);
            return dot > 0.999999f ? 0f : (float)(Math.Acos(dot) * 2.0 * Mathf.Rad2Deg);
        }
        public static Quaternion operator *(Quaternion a_a, Quaternion a_b) {
            return new Quaternion(
                a_a.w * a_b.x + a_a.x * a_b.w + a_a.y * a_b.z - a_a.z * a_b.y,
                a_a.w * a_b.y + a_a.y * a_b.w + a_a.z * a_b.x - a_a.x * a_b.z,
                a_a.w * a_b.z + a_a.z * a_b.w + a_a.x * a_b.y - a_a.y * a_b.x,
                a_a.w * a_b.w - a_a.x * a_b.x - a_a.y * a_b.y - a_a.z * a_b.z);
        }
        public static Vector3 operator *(Quaternion a_q, Vector3 a_v) {
            Vector3 u = new Vector3(a_q.x, a_q.y, a_q.z);
            Vector3 t = 2f * Vector3.Cross(u, a_v);
            return a_v + a_q.w * t + Vector3.Cross(u, t);
        }
        public static bool operator ==(Quaternion a_a, Quaternion a_b) { return Angle(a_a, a_b) < 1e-3f; }
        public static bool operator !=(Quaternion a_a, Quaternion a_b) { return !(a_a == a_b); }
        public override bool Equals(object a_other) { return a_other is Quaternion q && this == q; }
        public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }
    }

    public static class Mathf {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static float Abs(float a_v) { return Math.Abs(a_v); }
        public static float Sign(float a_v) { return a_v >= 0f ? 1f : -1f; }
        public static float Min(float a_a, float a_b) { return a_a < a_b ? a_a : a_b; }
        public static int Min(int a_a, int a_b) { return a_a < a_b ? a_a : a_b; }
        public static float Max(float a_a, float a_b) { return a_a > a_b ? a_a : a_b; }
        public static int Max(int a_a, int a_b) { return a_a > a_b ? a_a : a_b; }
        public static float Clamp(float a_v, float a_min, float a_max) { return a_v < a_min ? a_min : a_v > a_max ? a_max : a_v; }
        public static float Clamp01(float a_v) { return Clamp(a_v, 0f, 1f); }
        public static float Lerp(float a_a, float a_b, float a_t) { return a_a + (a_b - a_a) * Clamp01(a_t); }
        public static float SmoothStep(float a_from, float a_to, float a_t) {
            a_t = Clamp01(a_t);
            a_t = -2f * a_t * a_t * a_t + 3f * a_t * a_t;
            return a_to * a_t + a_from * (1f - a_t);
        }
        public static float Pow(float a_f, float a_p) { return (float)Math.Pow(a_f, a_p); }
        public static float Sin(float a_f) { return (float)Math.Sin(a_f); }
        public static float Tan(float a_f) { return (float)Math.Tan(a_f); }
        public static float Atan2(float a_y, float a_x) { return (float)Math.Atan2(a_y, a_x); }
        /// <summary>Rounds halves to even, as Unity does.</summary>
        public static float Round(float a_f) { return (float)Math.Round(a_f); }
        public static int RoundToInt(float a_f) { return (int)Math.Round(a_f); }
        public static int FloorToInt(float a_f) { return (int)Math.Floor(a_f); }
        public static int CeilToInt(float a_f) { return (int)Math.Ceiling(a_f); }
        public static float Floor(float a_f) { return (float)Math.Floor(a_f); }
        public static bool Approximately(float a_a, float a_b) {
            return Math.Abs(a_b - a_a) < Math.Max(1E-06f * Math.Max(Math.Abs(a_a), Math.Abs(a_b)), float.Epsilon * 8f);
        }
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float a_r, float a_g, float a_b, float a_a) { r = a_r; g = a_g; b = a_b; a = a_a; }
        public Color(float a_r, float a_g, float a_b) : this(a_r, a_g, a_b, 1f) { }
        public static Color white => new Color(1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color blue => new Color(0f, 0f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f);
        public static Color magenta => new Color(1f, 0f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color grey => gray;
        public static Color HSVToRGB(float a_h, float a_s, float a_v) {
            if (a_s == 0f) { return new Color(a_v, a_v, a_v); }
            float h = (a_h - Mathf.Floor(a_h)) * 6f;
            int i = (int)Math.Floor(h);
            float f = h - i, p = a_v * (1f - a_s), q = a_v * (1f - a_s * f), t = a_v * (1f - a_s * (1f - f));
            switch (i % 6) {
                case 0: return new Color(a_v, t, p);
                case 1: return new Color(q, a_v, p);
                case 2: return new Color(p, a_v, t);
                case 3: return new Color(p, q, a_v);
                case 4: return new Color(t, p, a_v);
                default: return new Color(a_v, p, q);
            }
        }
        /// <summary>
        /// Channels must match exactly here, whereas Unity compares colours with a small tolerance,
        /// so nearly equal colours count as equal there.
        /// </summary>
        public static bool operator ==(Color a_x, Color a_y) { return a_x.r == a_y.r && a_x.g == a_y.g && a_x.b == a_y.b && a_x.a == a_y.a; }
        public static bool operator !=(Color a_x, Color a_y) { return !(a_x == a_y); }
        public override bool Equals(object a_other) { return a_other is Color c && this == c; }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
        public override string ToString() { return $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})"; }
    }

    /// <summary>Seedable: Engine.Seed sets the sequence.</summary>
    public static class Random {
        /// <summary>
        /// Numbers come from System.Random, so a given seed yields a different sequence than
        /// Unity's own generator.
        /// </summary>
        private static System.Random s_random = new System.Random(0);
        public static void InitState(int a_seed) { s_random = new System.Random(a_seed); }
        /// <summary>Inclusive of both ends.</summary>
        public static float Range(float a_min, float a_max) { return a_min + (float)(s_random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1)) * (a_max - a_min); }
        /// <summary>The maximum is exclusive; equal ends give the minimum.</summary>
        public static int Range(int a_min, int a_max) { return a_max <= a_min ? a_min : s_random.Next(a_min, a_max); }
        /// <summary>
        /// NextDouble never reaches 1, so this never returns 1, while Unity's value can.
        /// </summary>
        public static float value => (float)s_random.NextDouble();
        public static Vector2 insideUnitCircle {
            get {
                double angle = s_random.NextDouble() * Math.PI * 2.0, radius = Math.Sqrt(s_random.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }

    [Serializable]
    public struct Keyframe {
        public float time, value, inTangent, outTangent;
        public Keyframe(float a_time, float a_value) { time = a_time; value = a_value; inTangent = 0f; outTangent = 0f; }
    }

    [Serializable]
    public class AnimationCurve {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] a_keys) { keys = a_keys ?? new Keyframe[0]; }
        public static AnimationCurve EaseInOut(float a_timeStart, float a_valueStart, float a_timeEnd, float a_valueEnd) {
            return new AnimationCurve(new Keyframe(a_timeStart, a_valueStart), new Keyframe(a_timeEnd, a_valueEnd));
        }
        /// <summary>Hermite interpolation between keys; clamped outside them.</summary>
        public float Evaluate(float a_time) {
            if (keys == null || keys.Length == 0) { return 0f; }
            if (a_time <= keys[0].time) { return keys[0].value; }
            Keyframe last = keys[keys.Length - 1];
            if (a_time >= last.time) { return last.value; }
            for (int i = 0; i < keys.Length - 1; i++) {
                Keyframe k0 = keys[i], k1 = keys[i + 1];
                if (a_time > k1.time) { continue; }
                float dt = k1.time - k0.time;
                if (dt <= 0f) { return k1.value; }
                float t = (a_time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
                    + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
            }
            return last.value;
        }
    }

    public struct Bounds {
        public Vector3 center, size;
        public Bounds(Vector3 a_center, Vector3 a_size) { center = a_center; size = a_size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public struct Rect {
        public float x, y, width, height;
        public Rect(float a_x, float a_y, float a_width, float a_height) { x = a_x; y = a_y; width = a_width; height = a_height; }
    }
}

// Stand-in for the Unity engine's runtime services: Time, Debug, Application, Screen, QualitySettings,
// Cursor, the legacy Input, Camera, LayerMask and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    /// <summary>
    /// Time moves only through Advance, by the step it is given; Unity also caps deltaTime at
    /// Time.maximumDeltaTime, which this stub lacks.
    /// </summary>
    public static class Time {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float a_deltaTime) {
            frameCount++;
            unscaledDeltaTime = a_deltaTime;
            deltaTime = a_deltaTime * timeScale;
            time += deltaTime;
            unscaledTime += a_deltaTime;
        }

        internal static void ResetClock() {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
        }
    }

    /// <summary>Log and LogWarning print nothing; errors go to Engine.Errors and the console.</summary>
    public static class Debug {
        public static void Log(object a_message) { }
        public static void LogWarning(object a_message) { }
        public static void LogError(object a_message) {
            Engine.Errors.Add(a_message?.ToString());
            Console.Error.WriteLine("Error: " + a_message);
        }
        public static void LogError(object a_message, Object a_context) { LogError(a_message); }
        public static void LogException(Exception a_exception) { LogError(a_exception.ToString()); }
        /// <summary>Pauses the editor; there is none here.</summary>
        public static void Break() { }
    }

    public static class Application {
        private static string s_persistentDataPath;
        /// <summary>A folder for saves: the environment variable UNITY_PERSISTENT_DATA_PATH, else ./saves.</summary>
        public static string persistentDataPath {
            get {
                string path = s_persistentDataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "saves");
                Directory.CreateDirectory(path);
                return path;
            }
            internal set => s_persistentDataPath = value;
        }
        public static readonly List<string> openedUrls = new List<string>();
        /// <summary>There is no browser: the address is printed.</summary>
        public static void OpenURL(string a_url) {
            openedUrls.Add(a_url);
            Console.WriteLine("OpenURL: " + a_url);
        }
    }

    public struct Resolution {
        public int width, height;
        public int refreshRate { get; set; }
        public override string ToString() { return $"{width} x {height} @ {refreshRate}Hz"; }
    }

    public static class Screen {
        private static readonly Resolution[] s_defaultResolutions = {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 },
        };
        internal static Resolution[] s_resolutions = s_defaultResolutions;
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen = true;
        public static Resolution[] resolutions => (Resolution[])s_resolutions.Clone();
        /// <summary>
        /// This reports the size last set through SetResolution, at a fixed 60Hz; in windowed mode
        /// Unity's currentResolution gives the desktop's resolution instead.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// The new size takes effect at once here, whereas Unity applies a resolution switch only
        /// when the current frame ends.
        /// </summary>
        public static void SetResolution(int a_width, int a_height, bool a_fullScreen) {
            width = a_width;
            height = a_height;
            fullScreen = a_fullScreen;
        }
        internal static void ResetState() { width = 1920; height = 1080; fullScreen = true; s_resolutions = s_defaultResolutions; }
    }

    public static class QualitySettings {
        public static int vSyncCount = 1;
        /// <summary>
        /// The body is empty, so the quality level never changes, unlike in Unity.
        /// </summary>
        public static void SetQualityLevel(int a_index) { }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor {
        public static void SetCursor(Texture2D a_texture, Vector2 a_hotspot, CursorMode a_mode) { }
    }

    /// <summary>The legacy input: the mouse position and buttons, set by the host or a test through Engine.</summary>
    public static class Input {
        internal static readonly bool[] s_buttons = new bool[3];
        internal static readonly bool[] s_buttonsUp = new bool[3];
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButton(int a_button) { return s_buttons[a_button]; }
        public static bool GetMouseButtonUp(int a_button) { return s_buttonsUp[a_button]; }
        internal static void ResetState() {
            Array.Clear(s_buttons, 0, 3);
            Array.Clear(s_buttonsUp, 0, 3);
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>A plain screen/world mapping: the screen's centre is the camera's position, one unit is
    /// a tenth of the screen's height (an orthographic size of 5).</summary>
    public class Camera : Behaviour {
        internal static Camera s_main;
        public static Camera main {
            get {
                // The first Camera found is cached, whatever its tag; Unity's Camera.main looks
                // for an enabled camera tagged MainCamera.
                if (s_main == null) { s_main = FindObjectOfType<Camera>(); }
                return s_main;
            }
        }
        private float PixelsPerUnit => Screen.height / 10f;
        public Vector3 ScreenToWorldPoint(Vector3 a_position) {
            Vector3 p = transform.position;
            // Here a_position.z passes straight through; for an orthographic camera Unity treats
            // it as the distance in front of the camera.
            return new Vector3(p.x + (a_position.x - Screen.width / 2f) / PixelsPerUnit, p.y + (a_position.y - Screen.height / 2f) / PixelsPerUnit, a_position.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 a_position) {
            Vector3 screen = WorldToScreenPoint(a_position);
            return new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 a_position) {
            Vector3 p = transform.position;
            return new Vector3((a_position.x - p.x) * PixelsPerUnit + Screen.width / 2f, (a_position.y - p.y) * PixelsPerUnit + Screen.height / 2f, a_position.z);
        }
    }

    public struct LayerMask {
        private static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Player", "Enemy", "Wind" };
        /// <summary>
        /// Names come from this fixed list rather than from the project's settings.
        /// </summary>
        public static int NameToLayer(string a_name) { return Array.IndexOf(s_layers, a_name); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string a_header) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class TooltipAttribute : Attribute { public TooltipAttribute(string a_tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute(float a_height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a_minLines, int a_maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a_min, float a_max) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; public int order; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute {
        public Type m_Type0;
        public RequireComponent(Type a_type) { m_Type0 = a_type; }
    }
}

namespace UnityEngine.Serialization {
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute { }
}

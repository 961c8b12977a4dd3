// Stand-in for the Unity engine's assets and visual components (Sprite, Texture2D, Material, Shader,
// renderers, ParticleSystem, CanvasGroup, Animator): plain records of the values the game sets. The
// Animator keeps its current state, triggers and bools; a state lasts one second.
using System.Collections.Generic;

namespace UnityEngine {
    public class Texture : Object { }
    public class Texture2D : Texture { }

    /// <summary>Blank art: only a name.</summary>
    public class Sprite : Object {
    }

    public class Shader : Object {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        public static Shader Find(string a_name) {
            // Unlike Unity's Shader.Find, which returns null for an unknown name, this stub makes
            // and caches a shader for any name.
            if (!s_shaders.TryGetValue(a_name, out Shader shader)) { s_shaders[a_name] = shader = new Shader { name = a_name }; }
            return shader;
        }
    }

    public class Material : Object {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader a_shader) { shader = a_shader; }
        public Material(Material a_source) { shader = a_source.shader; color = a_source.color; name = a_source.name; }
    }

    public class Renderer : Component {
        private Material m_sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        private Material m_material;
        public bool enabled = true;
        public Material sharedMaterial { get => m_sharedMaterial; set { m_sharedMaterial = value; m_material = null; } }
        /// <summary>Like Unity, the first read makes an instance of the shared material for this renderer.</summary>
        public Material material {
            get {
                if (m_material == null) { m_material = new Material(m_sharedMaterial); m_sharedMaterial = m_material; }
                return m_material;
            }
            set { m_material = value; m_sharedMaterial = value; }
        }
        /// <summary>Whether a camera would draw it: enabled, active and within the main camera's view.</summary>
        public bool isVisible {
            get {
                if (!enabled || !gameObject.activeInHierarchy) { return false; }
                Camera camera = Camera.main;
                if (camera == null) { return true; }
                Vector3 viewport = camera.WorldToViewportPoint(transform.position);
                return viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
            }
        }
    }

    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class TrailRenderer : Renderer {
        public Color startColor = Color.white, endColor = Color.white;
        /// <summary>
        /// Clear does nothing in this stub; Unity's removes the trail's points.
        /// </summary>
        public void Clear() { }
    }

    public class LineRenderer : Renderer {
        private Vector3[] m_positions = new Vector3[2];
        public Color startColor = Color.white, endColor = Color.white;
        public void SetPosition(int a_index, Vector3 a_position) { m_positions[a_index] = a_position; }
    }

    public class ParticleSystem : Component {
        private readonly MainModule m_main;
        public ParticleSystem() { m_main = new MainModule(this); }
        public Color startColor = Color.white;
        public float duration = 1f;
        public bool isPlaying { get; private set; }
        public MainModule main => m_main;
        public void Play() { isPlaying = true; }
        public void Clear() { }

        /// <summary>Like Unity's, a copy of the module still changes the live system.</summary>
        public struct MainModule {
            private readonly ParticleSystem m_system;
            internal MainModule(ParticleSystem a_system) { m_system = a_system; }
            public float duration => m_system.duration;
            public Color startColor { set => m_system.startColor = value; }
        }
    }

    public class CanvasGroup : Behaviour {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public class Canvas : Behaviour { }

    public class AnimationClip : Object {
    }

    public class RuntimeAnimatorController : Object {
    }

    public struct AnimatorStateInfo {
        internal string m_name;
        public float length { get; internal set; }
        public int fullPathHash => Animator.StringToHash(m_name ?? "");
    }

    public class Animator : Behaviour {
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> m_triggers = new Dictionary<string, int>();
        internal string m_state = "";
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;

        public static int StringToHash(string a_name) {
            unchecked {
                int hash = 17;
                foreach (char c in a_name) { hash = hash * 31 + c; }
                return hash;
            }
        }

        public void Play(string a_state) { Play(a_state, 0, 0f); }
        public void Play(string a_state, int a_layer, float a_normalizedTime) { m_state = a_state; }
        /// <summary>
        /// This stub ignores a state given by hash, whereas Unity would play that state.
        /// </summary>
        public void Play(int a_stateHash, int a_layer, float a_normalizedTime) { }
        public void SetTrigger(string a_name) { m_triggers[a_name] = m_triggers.TryGetValue(a_name, out int n) ? n + 1 : 1; }
        public void SetBool(string a_name, bool a_value) { m_bools[a_name] = a_value; }
        public bool GetBool(string a_name) { return m_bools.TryGetValue(a_name, out bool value) && value; }
        /// <summary>Times the trigger was set (a record for the host and tests).</summary>
        internal int TriggerCount(string a_name) { return m_triggers.TryGetValue(a_name, out int n) ? n : 0; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int a_layer) {
            // Every state has a length of one second here, unlike Unity, where it is the playing
            // clip's length.
            return new AnimatorStateInfo { m_name = m_state, length = 1f };
        }
    }
}

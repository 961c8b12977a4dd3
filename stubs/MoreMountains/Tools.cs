// Stand-in for Feel's tools (MoreMountains.Tools): MMSoundManager records the track volumes the
// game sets (no sound plays); MMParallaxUI records resets (nothing moves).
using UnityEngine;

namespace MoreMountains.Tools {
    public enum MMSoundManagerTrack {
        Music,
        Sfx,
    }

    public class MMSoundManager : MonoBehaviour {
        private static MMSoundManager s_instance;

        static MMSoundManager() {
            Engine.Resetting += ResetState;
        }

        private float m_musicVolume = 1f;
        private float m_sfxVolume = 1f;

        /// <summary>The scene's sound manager, made on first use if there is none; it outlives scenes.</summary>
        public static MMSoundManager Instance {
            get {
                if (!s_instance) {
                    s_instance = FindObjectOfType<MMSoundManager>();
                }

                if (!s_instance) {
                    var holder = new GameObject("MMSoundManager");
                    DontDestroyOnLoad(holder);
                    s_instance = holder.AddComponent<MMSoundManager>();
                }

                return s_instance;
            }
        }

        public void SetVolumeMusic(float a_volume) {
            m_musicVolume = a_volume;
        }

        public void SetVolumeSfx(float a_volume) {
            m_sfxVolume = a_volume;
        }

        /// <summary>The volume last set for a track (1 until set); muting is not modelled.</summary>
        public float GetTrackVolume(MMSoundManagerTrack a_track, bool a_mute) {
            switch (a_track) {
                case MMSoundManagerTrack.Music:
                    return m_musicVolume;
                case MMSoundManagerTrack.Sfx:
                    return m_sfxVolume;
                default:
                    return 1f;
            }
        }

        /// <summary>Stand-in only: forgets the instance (engine reset between tests).</summary>
        internal static void ResetState() {
            s_instance = null;
        }
    }

    public class MMParallaxUI : MonoBehaviour {
        /// <summary>Stand-in record: number of Reset calls.</summary>
        public int ResetCount { get; private set; }

        public void Reset() {
            ResetCount++;
        }
    }
}

// Stand-in for Unity's Playables and Timeline (UnityEngine.Playables, UnityEngine.Timeline):
// PlayableDirector records the asset it is given and that it was played; nothing is animated.
namespace UnityEngine.Playables {
    public enum PlayState {
        Paused,
        Playing,
    }

    public abstract class PlayableAsset : ScriptableObject {
    }

    public class PlayableDirector : Behaviour {
        [SerializeField] private PlayableAsset m_playableAsset;
        private PlayState m_state = PlayState.Paused;

        public PlayableAsset playableAsset {
            get { return m_playableAsset; }
            set { m_playableAsset = value; }
        }

        public PlayState state {
            get { return m_state; }
        }

        public void Play() {
            m_state = PlayState.Playing;
        }
    }
}

namespace UnityEngine.Timeline {
    public class TimelineAsset : UnityEngine.Playables.PlayableAsset {
    }
}

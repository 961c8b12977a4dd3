// Stand-in for Unity UI (UnityEngine.UI) ScrollRect: only the scroll position the game sets and
// reads (0 is the bottom or left, 1 the top or right). No layout or dragging happens here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class ScrollRect : UIBehaviour {
        [SerializeField] private Vector2 m_normalizedPosition;

        public Vector2 normalizedPosition {
            get { return m_normalizedPosition; }
        }

        public float verticalNormalizedPosition {
            get { return m_normalizedPosition.y; }
            set { m_normalizedPosition = new Vector2(m_normalizedPosition.x, value); }
        }
    }
}

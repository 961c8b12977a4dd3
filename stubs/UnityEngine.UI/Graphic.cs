// Stand-in for Unity UI (UnityEngine.UI) graphics: Graphic and Image. They only hold the values
// the game sets and reads (colour, material, sprite, fill); nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour {
        [SerializeField] private Color m_color = Color.white;
        [SerializeField] private Material m_material;

        public virtual Color color {
            get { return m_color; }
            set { m_color = value; }
        }

        public virtual Material material {
            get { return m_material; }
            set { m_material = value; }
        }

        public RectTransform rectTransform {
            get { return transform as RectTransform; }
        }
    }

    public class Image : Graphic {
        [SerializeField] private Sprite m_sprite;
        [SerializeField] private float m_fillAmount = 1f;

        public Sprite sprite {
            get { return m_sprite; }
            set { m_sprite = value; }
        }

        /// <summary>Clamped to 0..1 like Unity's.</summary>
        public float fillAmount {
            set { m_fillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Only sizes the rect to the sprite in Unity; nothing to do here.</summary>
        public void SetNativeSize() {
        }
    }
}

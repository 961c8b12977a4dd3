// Stand-in for TextMeshPro (TMPro): TMP_Text and TextMeshProUGUI hold the text and colour the game
// sets and reads; nothing is laid out or drawn. Rich-text tags stay in the text as written.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
    public abstract class TMP_Text : Graphic {
        [SerializeField] private string m_text = string.Empty;

        public virtual string text {
            get { return m_text; }
            set { m_text = value; }
        }

        /// <summary>The alpha of color.</summary>
        public float alpha {
            get { return color.a; }
            set {
                Color current = color;
                current.a = value;
                color = current;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text {
    }
}

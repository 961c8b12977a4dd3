// Stand-in for Unity UI (UnityEngine.UI) controls: Selectable, ColorBlock, Button, Toggle, Slider.
// They hold the values the game sets and reads.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    [Serializable]
    public struct ColorBlock {
        public Color normalColor;
        public Color disabledColor;
    }

    public class Selectable : UIBehaviour {
        [SerializeField] private bool m_interactable = true;
        [SerializeField] private Graphic m_targetGraphic;
        [SerializeField] private ColorBlock m_colors = new ColorBlock {
            normalColor = Color.white,
            disabledColor = new Color(0.784f, 0.784f, 0.784f, 0.502f),
        };

        public bool interactable {
            get { return m_interactable; }
            set { m_interactable = value; }
        }

        public Image image {
            get { return m_targetGraphic as Image; }
            set { m_targetGraphic = value; }
        }

        public ColorBlock colors {
            get { return m_colors; }
        }

        /// <summary>
        /// Interactable and not blocked by a non-interactable CanvasGroup on this object or a parent.
        /// </summary>
        public virtual bool IsInteractable() {
            if (!m_interactable) {
                return false;
            }

            // Unlike Unity, which skips disabled CanvasGroups and stops climbing at one with
            // ignoreParentGroups, every group found on this object or above can block here.
            CanvasGroup[] groups = GetComponentsInParent<CanvasGroup>();
            for (int i = 0; i < groups.Length; i++) {
                if (!groups[i].interactable) {
                    return false;
                }
            }

            return true;
        }
    }

    public class Button : Selectable {
    }

    public class Toggle : Selectable {
        public Graphic graphic;

        [SerializeField] private bool m_isOn = true;

        public bool isOn {
            get { return m_isOn; }
            set { m_isOn = value; }
        }
    }

    public class Slider : Selectable {
        [SerializeField] private float m_value;

        public float value {
            get { return m_value; }
            // Unity clamps to minValue..maxValue and raises onValueChanged; this stub stores any
            // value as given.
            set { m_value = value; }
        }
    }
}

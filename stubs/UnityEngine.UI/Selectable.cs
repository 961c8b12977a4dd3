// Stand-in for Unity UI (UnityEngine.UI) controls: Selectable, ColorBlock, Button, Toggle, Slider.
// They hold the values the game sets and reads; setting Toggle.isOn or Slider.value raises
// onValueChanged when the value changes, as Unity does.
using System;
using UnityEngine.Events;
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
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> {
        }

        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] private bool m_isOn = true;

        public bool isOn {
            get { return m_isOn; }
            set {
                if (m_isOn == value) {
                    return;
                }

                m_isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable {
        [Serializable]
        public class SliderEvent : UnityEvent<float> {
        }

        [SerializeField] private float m_value;
        [SerializeField] private SliderEvent m_onValueChanged = new SliderEvent();

        public float value {
            get { return m_value; }
            set {
                if (m_value == value) {
                    return;
                }

                m_value = value;
                m_onValueChanged.Invoke(value);
            }
        }
    }
}

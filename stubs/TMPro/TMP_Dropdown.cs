// Stand-in for TextMeshPro (TMPro) TMP_Dropdown: the option list and the chosen index. Setting
// value keeps it within the options, as the real dropdown does; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
    public class TMP_Dropdown : Selectable {
        [Serializable]
        public class OptionData {
            [SerializeField] private string m_text;

            public OptionData(string a_text) {
                m_text = a_text;
            }

            public string text {
                get { return m_text; }
            }
        }

        [SerializeField] private List<OptionData> m_options = new List<OptionData>();
        [SerializeField] private int m_value;

        public List<OptionData> options {
            get { return m_options; }
        }

        public int value {
            get { return m_value; }
            set {
                if (m_options.Count == 0) {
                    return;
                }

                m_value = Math.Clamp(value, 0, m_options.Count - 1);
            }
        }

        public void ClearOptions() {
            m_options.Clear();
            m_value = 0;
        }

        public void AddOptions(List<string> a_options) {
            for (int i = 0; i < a_options.Count; i++) {
                m_options.Add(new OptionData(a_options[i]));
            }
        }

        /// <summary>Only redraws the caption in the real dropdown; nothing to do here.</summary>
        public void RefreshShownValue() {
        }
    }
}

/*
 * Recolours this object's TMP text every frame to show whether the nearest Button on this object
 * or its parents is interactable.
 */
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class TextColorButtonInteractability : MonoBehaviour
    {
        [SerializeField] private Color interactableColor = default;
        [SerializeField] private Color uninteractableColor = default;
        private Button m_parentButton = default;
        private TMP_Text m_text = default;

        private void Awake()
        {
            m_text = GetComponent<TMP_Text>();
            // Searches this object first, then its ancestors, including inactive ones.
            m_parentButton = GetComponentInParent<Button>(true);
        }

        private void Update()
        {
            m_text.color = m_parentButton.interactable ? interactableColor : uninteractableColor;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Keeps this image's color in step with a button juice's color whenever its clickable state
    /// changes.
    /// </summary>
    public class CopyClickableColor : MonoBehaviour
    {
        #region Members

        [SerializeField]
        private UIButtonJuice buttonJuiceToCopy;

        private Image m_image;

        #endregion

        #region Methods

        /// <summary>Grabs the image and adds a listener to the button juice.</summary>
        private void Awake()
        {
            m_image = GetComponent<Image>();

            // The color only updates on a change, so the image keeps its own color until the first
            // one.
            buttonJuiceToCopy.onClickableChanged += UpdateColor;
        }

        /// <summary>Copies the color to this object.</summary>
        private void UpdateColor(bool a_clickable)
        {
            m_image.color = buttonJuiceToCopy.ButtonColor;
        }

        #endregion
    }
}

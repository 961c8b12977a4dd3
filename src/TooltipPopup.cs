/*
 * Shows a tooltip above other canvas content by moving it under the scene's TooltipHolder. Each
 * frame it keeps the tooltip at its original offset and scale from the parent it started under,
 * then clamps it inside a container rect. Show must run before the first Update, since Show
 * records that parent and offset.
 */
using MoreMountains.Tools;
using NaughtyAttributes;
using TMPro;
using Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class TooltipPopup : MonoBehaviour
    {
        [SerializeField] private RectTransform container = default;
        private RectTransform m_transform = default;
        private TooltipHolder m_holder = default;
        private Transform m_initialParent = default;
        private Vector3 m_parentOffset = default;

        private void Update()
        {
            transform.position = m_initialParent.position + m_parentOffset;
            transform.localScale = m_initialParent.localScale;
            KeepOnScreen();
        }

        private void OnDisable()
        {
            Hide();
        }

        public void Show()
        {
            m_transform = GetComponent<RectTransform>();
            if (!container)
                container = GetComponentInParent<Canvas>().GetComponent<RectTransform>();

            if (!m_holder)
            {
                // Recorded only until a holder is found; once reparented, transform.parent is the
                // holder, so these values are not recomputed on later calls.
                m_initialParent = transform.parent;
                m_parentOffset = transform.position - m_initialParent.position;
                m_holder = FindObjectOfType<TooltipHolder>();

                if (!m_holder)
                    Debug.LogWarning("No tooltip holder found for \"" + gameObject.name + "\"");
            }

            // Later siblings draw over earlier ones in a Unity canvas, so moving under the holder
            // puts the tooltip above the rest of the UI.
            if (m_holder)
                transform.SetParent(m_holder.transform);

            transform.position = m_initialParent.position + m_parentOffset;
            transform.localScale = m_initialParent.localScale;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void KeepOnScreen()
        {
            // Get the world positions of the rect screen corner points
            Vector3[] corners = new Vector3[4];

            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
            // order, so indexes 0 and 2 are the opposite extremes.
            container.GetWorldCorners(corners);

            Vector3 bottomLeftCorner = corners[0];
            Vector3 topRightCorner = corners[2];

            // Get the world positions of the tooltip screen corner points
            m_transform.GetWorldCorners(corners);
            Vector3 tooltipBottomLeftCorner = corners[0];
            Vector3 tooltipTopRightCorner = corners[2];

            // Get the difference of each tooltip point from the center
            Vector3 transformPosition = m_transform.position;
            Vector3 tooltipBottomLeftDelta = transformPosition - tooltipBottomLeftCorner;
            Vector3 tooltipTopRightDelta = tooltipTopRightCorner - transformPosition;

            // Keep the tooltip corners on the page (minus tooltip's shortcomings)
            transformPosition.x = Mathf.Clamp(transformPosition.x, bottomLeftCorner.x + tooltipBottomLeftDelta.x, topRightCorner.x - tooltipTopRightDelta.x);
            transformPosition.y = Mathf.Clamp(transformPosition.y, bottomLeftCorner.y + tooltipBottomLeftDelta.y, topRightCorner.y - tooltipTopRightDelta.y);

            m_transform.position = transformPosition;
        }
    }
}

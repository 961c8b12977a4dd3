/*
 * Each frame, moves this UI element to follow a world-space target: the offset target position
 * goes through the main camera to a viewport point, which is then mapped to canvas-centred
 * anchored coordinates.
 */
using UnityEngine;


namespace Elvinor.FrogeSurvivors
{
    public class ScreenToWorldUI : MonoBehaviour
    {
        [SerializeField] Transform targetTransform = null;
        [SerializeField] RectTransform canvasTransform = null;

        [SerializeField] Vector3 offsetFromTarget = Vector3.zero;

        RectTransform m_rectTransform = null;
        Camera m_camera = null;

        void Start()
        {
            m_rectTransform = GetComponent<RectTransform>();
            m_camera = Camera.main;
        }

        void Update()
        {
            // The world offset is doubled when the screen height is not a multiple of 540: a
            // height of 1080 leaves 1080 % 540 = 0 and factor 1, while 1440 leaves 360 and factor
            // 2.
            float scaleMult = Mathf.RoundToInt(Screen.height % 540) == 0
                ? 1f : 2f;

            Vector2 viewportPosition = m_camera.WorldToViewportPoint(
                targetTransform.position + (offsetFromTarget * scaleMult));
            Vector2 newPosition = new Vector2(
                ((viewportPosition.x * canvasTransform.sizeDelta.x) -
                (canvasTransform.sizeDelta.x * 0.5f)),
                ((viewportPosition.y * canvasTransform.sizeDelta.y) -
                (canvasTransform.sizeDelta.y * 0.5f)));

            //Now set Position
            m_rectTransform.anchoredPosition = newPosition;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Makes scroll rects continuously scroll towards the selected UI element.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class AutoScrollRect : MonoBehaviour
    {
        #region Members

        /// <summary>
        /// Lerp factor per second of unscaled time; 10 closes about a sixth of the gap per frame at
        /// 60 fps, and a factor of 1 or more snaps straight to the target.
        /// </summary>
        public float           scrollSpeed           = 10f;
        public ScrollRect      scrollRect;
        public RectTransform   viewportRectTransform;
        public RectTransform   contentRectTransform;
        private RectTransform  m_selectedRectTransform;
        private float          m_targetNormalizedY;
        /// <summary>
        /// Position this script last wrote; any difference on the next frame is read as the player
        /// scrolling by hand.
        /// </summary>
        private float          m_lastNormalizedY;
        /// <summary>
        /// Set when the player scrolls mid-transition, so the same selected child is skipped until
        /// a different one is found.
        /// </summary>
        private bool           m_undoSelection;

        #endregion

        #region Methods

        /// <summary>Calls the correct scroll method.</summary>
        private void Update()
        {
            UpdateScrollToSelected();
        }

        /// <summary>Make sure the normalized positions are set when the scrollrect is opened.</summary>
        private void OnEnable()
        {
            // Syncing both values here stops the first Update from mistaking a stale last position
            // for a manual scroll.
            m_targetNormalizedY = scrollRect.verticalNormalizedPosition;
            m_lastNormalizedY   = m_targetNormalizedY;
        }

        /// <summary>Smoothly scrolls towards the currently selected UI element.</summary>
        private void UpdateScrollToSelected()
        {
            // See if the player is currently interfering with the scrollrect's position.
            if (Mathf.Approximately(scrollRect.verticalNormalizedPosition, m_lastNormalizedY))
            {
                // If the player is not manually interfering with the scroll position, smooth towards the target.
                scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition,
                                                                   m_targetNormalizedY,
                                                                   scrollSpeed * Time.unscaledDeltaTime);
                m_lastNormalizedY = scrollRect.verticalNormalizedPosition;
            }
            else
            {
                // If the player started scrolling during a transition, undo the selection and scroll to the
                // player's scroll position.
                m_lastNormalizedY = scrollRect.verticalNormalizedPosition;
                // Aiming at the player's own position ends the auto scroll instead of fighting the
                // drag.
                m_targetNormalizedY = m_lastNormalizedY;
                m_undoSelection = true;
                return;
            }

            // Update the last normalized position after we've done our math.
            m_lastNormalizedY = scrollRect.verticalNormalizedPosition;

            // Go through parent transforms until we find the direct child of the content rect transform.
            GameObject goToCheck = EventSystem.current.currentSelectedGameObject;
            bool selectedChildTransformFound = false;

            // Walks at most five parents, so a selectable nested deeper than that under a content
            // child never scrolls the list.
            for (int safetyLimit = 0; safetyLimit < 5; safetyLimit++)
            {
                if (goToCheck == null ||
                    goToCheck.transform.parent == null)
                {
                    return;
                }

                // Check to see if the selected child isn't in the content rect yet, and if it's the same
                // object as the current selected rect transform.
                if (goToCheck.transform.parent != contentRectTransform.transform ||
                    (goToCheck.GetComponent<RectTransform>() == m_selectedRectTransform &&
                     m_undoSelection == true))
                {
                    // While selection is undone, the same child is treated as not found, so
                    // climbing past it ends in a return, never a scroll.
                    goToCheck = goToCheck.transform.parent.gameObject;
                }
                else
                {
                    selectedChildTransformFound = true;
                    break;
                }
            }

            if (selectedChildTransformFound == false)
            {
                return;
            }

            m_undoSelection = false;
            m_selectedRectTransform = goToCheck.GetComponent<RectTransform>();

            // Subtract the height of the viewport and the height of the content from the distance between
            // the selected element and the top of the content, so our calculations are correct.
            Vector3 contentPosFromSelected = viewportRectTransform.localPosition - m_selectedRectTransform.localPosition;
            // Scrollable range in content units; if the content is no taller than the viewport
            // this is zero or less and the division below yields infinity or NaN.
            float contentMaxHeight = contentRectTransform.rect.height - viewportRectTransform.rect.height;
            // Height of the selected element measured up from the bottom of the content, matching
            // normalized 0 at bottom and 1 at top.
            float   selectedYPosOnContent  = (contentRectTransform.rect.height - contentPosFromSelected.y);

            // Multiply the content rect's height by the current normalized position so that we can see
            // where we are on the rect.
            float heightAtCurrentNormalized = (scrollRect.normalizedPosition.y * contentMaxHeight);

            // Get the min and max heights that are current visible.
            float topOfViewport = heightAtCurrentNormalized + viewportRectTransform.rect.height * 0.15f;
            // The band is 15% of the viewport height either side of the current scroll height;
            // e.g. a 400 tall viewport at height 300 keeps elements between 240 and 360 still.
            float bottomOfViewport = heightAtCurrentNormalized - viewportRectTransform.rect.height * 0.15f;

            float moveAmount = 0f;

            // See if the selected Y position is higher or lower than the current visible area.
            if (selectedYPosOnContent > topOfViewport)
            {
                moveAmount = selectedYPosOnContent - topOfViewport;
            }
            else if (selectedYPosOnContent < bottomOfViewport)
            {
                moveAmount = selectedYPosOnContent - bottomOfViewport;
            }
            else
            {
                // We couldn't find a reason to move in the y, so just stop here.
                return;
            }

            // Get the new normalized position and make sure it's in a valid range.
            m_targetNormalizedY = (heightAtCurrentNormalized + moveAmount) / contentMaxHeight;
            // Clamp keeps the target inside the scroll range even when the selected element sits
            // near either end.
            m_targetNormalizedY = Mathf.Clamp01(m_targetNormalizedY);
        }

        #endregion
    }
}

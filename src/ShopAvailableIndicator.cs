using UnityEngine;
using NaughtyAttributes;

namespace Elvinor.FrogeSurvivors
{
    public class ShopAvailableIndicator : MonoBehaviour
    {
        [SerializeField]
        private bool overwriteBorderPadding = false;

        [SerializeField, ShowIf("overwriteBorderPadding")]
        private Vector2 manualBorderPadding;
        private Vector2 m_borderPadding;

        private Camera m_mainCamera;

        private void Awake()
        {
            if (overwriteBorderPadding)
            {
                m_borderPadding = manualBorderPadding;
                return;
            }

            // Half the indicator's rect size as padding keeps the whole indicator on screen, since
            // it is placed by its centre.
            Rect indicatorRect = GetComponent<RectTransform>().rect;
            m_borderPadding = new Vector2(indicatorRect.width * 0.5f, indicatorRect.height * 0.5f);
        }

        private void Start()
        {
            m_mainCamera = Camera.main;
        }

        // This is a manual Awake and Start function since we only enable and disable the indicator rather than toggling the whole UI element
        // This is a tad naughty but otherwise Awake and Start would only run when needed, which would cause errors
        public void Init()
        {
            Awake();
            Start();
        }

        public void UpdatePosition(Vector2 a_shopPosition)
        {
            // Shop position and clamping are worked relative to the screen centre, then shifted
            // back.
            Vector2 screenCenter = new Vector2(Screen.width, Screen.height) * 0.5f;
            Vector2 screenShopPosition = m_mainCamera.WorldToScreenPoint(a_shopPosition);
            transform.position = GetIndicatorPosition(screenShopPosition, screenCenter);

            // Flip the indicator so it faces the side of the screen it sits on
            Vector3 scale = transform.localScale;
            // Flips only when the scale sign disagrees with the side of the screen, so a sign
            // already set is kept across calls.
            if (GetSign(scale.x) != transform.position.x > screenCenter.x)
            {
                scale.x = -scale.x;
            }
            transform.localScale = scale;
        }

        private bool GetSign(float a_value)
        {
            return a_value >= 0;
        }

        /*
         * This function does most of the magic. Rather than placing the indicator directly at the screen position,
         * we do some math magic to give the illusion that we're pointing at an object outside of the visible screen.
         * 
         * The function takes two parameters, the indicator's desired position when on screen.
         * Then it calculates how the indicator should be displayed if the shop is off-screen.
         * 
         * A border padding is added to make sure the indicator doesn't sit on the rim of the screen when off-screen.
         * This code assumes the indicator's center is the anchor (center) of the element,
         * changing this could account for the difference.
         */
        private Vector2 GetIndicatorPosition(Vector2 a_targetScreenPosition, Vector2 a_screenCenter)
        {
            // From here on the position is an offset from the screen centre.
            a_targetScreenPosition -= a_screenCenter;

            // Largest offset the indicator's centre may reach on each axis. For an 1920x1080
            // screen and a 100x50 indicator this is (910, 515).
            Vector2 extentsThatTargetFits = a_screenCenter - m_borderPadding;
            Vector2 minExtents = -extentsThatTargetFits;

            // Tan of Atan2 is y/x, the slope of the line from centre to target; it is infinite or
            // undefined when x is zero.
            float yOverXProportion = Mathf.Tan(Mathf.Atan2(a_targetScreenPosition.y, a_targetScreenPosition.x)); // From https://math.stackexchange.com/a/1316487

            // Project the position either on the left, right, top, or bottom of the screen
            if (a_targetScreenPosition.x > 0)
            {
                // Projects onto the right edge along the slope; the y uses the unpadded half
                // width, and the clamps below pull it back in.
                a_targetScreenPosition = new Vector2(extentsThatTargetFits.x, a_screenCenter.x * yOverXProportion);
            }
            else
            {
                a_targetScreenPosition = new Vector2(minExtents.x, -a_screenCenter.x * yOverXProportion);
            }

            // Clamp the selected position to ensure it's not off-screen
            if (a_targetScreenPosition.y > extentsThatTargetFits.y)
            {
                // The point would leave through the top, so it is moved along the same slope onto
                // the top edge instead.
                a_targetScreenPosition = new Vector2(extentsThatTargetFits.y / yOverXProportion, extentsThatTargetFits.y);
            }
            else if (a_targetScreenPosition.y < minExtents.y)
            {
                a_targetScreenPosition = new Vector2(minExtents.y / yOverXProportion, minExtents.y);
            }

            // Clamp the location even more for any rounding errors
            a_targetScreenPosition.x = Mathf.Max(minExtents.x, a_targetScreenPosition.x);
            // Final clamp keeps the result inside the padded extents even when the slope is
            // extreme or not a number.
            a_targetScreenPosition.x = Mathf.Min(extentsThatTargetFits.x, a_targetScreenPosition.x);
            a_targetScreenPosition.y = Mathf.Max(minExtents.y, a_targetScreenPosition.y);
            a_targetScreenPosition.y = Mathf.Min(extentsThatTargetFits.y, a_targetScreenPosition.y);
            
            // Back to screen coordinates for transform.position.
            return a_targetScreenPosition + a_screenCenter;
        }
    }
}

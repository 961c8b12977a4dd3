using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// On Awake, replaces the cursor with the assigned texture, with the hotspot at its top-left
    /// corner. With no texture assigned, the cursor is left unchanged.
    /// </summary>
    public class CursorCustomizer : MonoBehaviour
    {
        [SerializeField] private Texture2D cursorTexture;

        private void Awake()
        {
            if (!cursorTexture)
            {
                return;
            }
            
            Cursor.SetCursor(cursorTexture, Vector2.zero, CursorMode.Auto);
        }
    }
}

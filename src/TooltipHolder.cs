/*
 * Marker component that TooltipPopup looks up and reparents shown tooltips under.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class TooltipHolder : MonoBehaviour
    {
        [InfoBox("IMPORTANT: Place this object at the very bottom of the canvas' hierarchy")]
        private char m_unused;
    }
}

/*
 * Makes this object the event system's selected object whenever the pointer enters it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Elvinor.FrogeSurvivors
{
    public class SelectOnHover : EventTrigger
    {
        public override void OnPointerEnter(PointerEventData data)
        {
            EventSystem.current.SetSelectedGameObject(this.gameObject);
        }
    }
}

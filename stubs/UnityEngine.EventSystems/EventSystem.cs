// Stand-in for Unity's UI event system (UnityEngine.EventSystems): UIBehaviour, EventSystem with
// its current selection, the event data classes and EventTrigger. Only the members the game calls.
// No pointer raycasting happens here: hover and clicks are delivered by calling the handler.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour {
    }

    /// <summary>
    /// Keeps the selected UI object. The most recently enabled event system is EventSystem.current,
    /// as in Unity.
    /// </summary>
    public class EventSystem : UIBehaviour {
        private static readonly List<EventSystem> s_systems = new List<EventSystem>();

        static EventSystem() {
            Engine.Resetting += ResetState;
        }

        private GameObject m_selected;

        public static EventSystem current {
            get { return s_systems.Count > 0 ? s_systems[s_systems.Count - 1] : null; }
        }

        public GameObject currentSelectedGameObject {
            get { return m_selected; }
        }

        /// <summary>
        /// True in Unity while select/deselect events are being sent; no such events are sent here,
        /// so a selection change is never in progress when game code asks.
        /// </summary>
        public bool alreadySelecting {
            get { return false; }
        }

        public void SetSelectedGameObject(GameObject a_selected) {
            m_selected = a_selected;
        }

        protected virtual void OnEnable() {
            s_systems.Remove(this);
            s_systems.Add(this);
        }

        protected virtual void OnDisable() {
            s_systems.Remove(this);
        }

        /// <summary>Stand-in only: forgets every event system (engine reset between tests).</summary>
        internal static void ResetState() {
            s_systems.Clear();
        }
    }

    public class PointerEventData {
    }

    /// <summary>Receives pointer events; the game overrides OnPointerEnter.</summary>
    public class EventTrigger : MonoBehaviour {
        public virtual void OnPointerEnter(PointerEventData a_eventData) {
        }
    }
}

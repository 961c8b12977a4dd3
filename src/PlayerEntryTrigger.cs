/*
 * Turns 2D trigger entry and exit into UnityEvents that fire only for the player's body collider.
 * Both callbacks compare the other collider's layer and tag with those held by the
 * PlayerComponents singleton, and they return early on any mismatch.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerEntryTrigger : MonoBehaviour
    {
        public UnityEvent onTriggered = new UnityEvent();
        public UnityEvent onTriggerExited = new UnityEvent();

        private void OnTriggerEnter2D(Collider2D a_collision)
        {
            PlayerComponents playerData = Singleton<PlayerComponents>.Instance;

            // Layer and tag must both match, so player colliders on that layer without the body
            // tag are ignored.
            if (a_collision.gameObject.layer != playerData.PlayerLayer || !a_collision.CompareTag(playerData.BodyTag)) return;
            
            onTriggered?.Invoke();
        }

        private void OnTriggerExit2D(Collider2D a_collision)
        {
            PlayerComponents playerData = Singleton<PlayerComponents>.Instance;

            if (a_collision.gameObject.layer != playerData.PlayerLayer || !a_collision.CompareTag(playerData.BodyTag)) return;

            onTriggerExited?.Invoke();
        }
    }
}

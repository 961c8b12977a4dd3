/*
 * Forces the game out of any pause as soon as this object wakes.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors {
    public class ForcePlayGameOnAwake : MonoBehaviour {
        private void Awake() {
            Singleton<GameStateManager>.Instance.PlayAndForceRemoveAllPauseLayers();
        }
    } 
}

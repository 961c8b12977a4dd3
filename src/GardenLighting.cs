/*
 * Switches a lighting object on when the garden clock enters night and off when it leaves, by
 * subscribing to GardenTimeKeeper's events in Start.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors {
    public class GardenLighting : MonoBehaviour {
        [SerializeField]
        private GameObject lightingObject;

        private void Start() {
            Singleton<GardenTimeKeeper>.Instance.onNightStarted.AddListener(TurnOnLighting);
            Singleton<GardenTimeKeeper>.Instance.onNightEnded.AddListener(TurnOffLighting);
        }

        public void TurnOnLighting() {
            lightingObject.SetActive(true);
        }

        public void TurnOffLighting() {
            lightingObject.SetActive(false);
        }
    } 
}

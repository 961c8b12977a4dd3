/*
 * Lets the player fish by standing near a fish. Each frame it either starts on the closest
 * available fish within reach or, while one is being caught, cancels if the player walks too far
 * and lets go once the catch finishes. Distances are compared squared and include the player's
 * radius.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors {
    public class PlayerFishing : MonoBehaviour {
        private PlayerComponents m_playerComponents;
        private FishingManager m_fishingManager;
        private Fish m_fishBeingCaught;


        [SerializeField, Tooltip("How close the player needs to get to start fishing")]
        private float fishingStartRange = 1.25f;

        [SerializeField, Tooltip("If startRange + bufferRange is exceeded, fishing will be cancelled")]
        private float fishingCancelRangeBuffer = 0.25f;
        private void Awake() {
            m_playerComponents = Singleton<PlayerComponents>.Instance;
            m_fishingManager = Singleton<FishingManager>.Instance;
        }

        private void Update() {
            if (m_fishBeingCaught) {
                UpdateFishing();
                return;
            }

            TryFishNearest();
        }

        private void UpdateFishing() {
            //check if player is too far away for fishing
            float maxFishingDistance = m_playerComponents.PlayerRadius + fishingStartRange + fishingCancelRangeBuffer;
            maxFishingDistance *= maxFishingDistance;

            float sqrDist = ((Vector2)transform.position - (Vector2)m_fishBeingCaught.transform.position).sqrMagnitude;
            if (sqrDist > maxFishingDistance) {
                m_fishBeingCaught.CancelFishing();
                m_fishBeingCaught = null;
                return;
            }

            //catch fish when done
            if (m_fishBeingCaught.IsFinishedFishing) {
                // The finished fish is only released here; the next Update may start on another.
                m_fishBeingCaught = null;
            }
        }

        private void TryFishNearest() {
            // No new fishing starts while paused, but an ongoing one keeps being checked.
            if (Singleton<GameStateManager>.Instance.IsPaused) {
                return;
            }

            //try to fish nearest
            Vector2 position = transform.position;

            float startDistance = m_playerComponents.PlayerRadius + fishingStartRange;
            startDistance *= startDistance;

            // Only the single closest available fish is tested against the reach.
            Fish closestFish = m_fishingManager.GetClosestFish(position);
            if (!closestFish) {
                return;
            }

            float sqrDist = (position - (Vector2)closestFish.transform.position).sqrMagnitude;
            bool inReach = sqrDist < startDistance;

            if (inReach) {
                m_fishBeingCaught = closestFish;
                closestFish.StartFishing();
            }
        }
    }
}

/*
 * Copies another transform's position each frame after all Update calls.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors {
    public class FollowPosition : MonoBehaviour {
        [SerializeField]
        private Transform toFollow;

        private void LateUpdate() {
            transform.position = toFollow.position;
        }
    }
}

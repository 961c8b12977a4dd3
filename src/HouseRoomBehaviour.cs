using UnityEngine;
using NaughtyAttributes;
using MoreMountains.Feedbacks;

namespace Elvinor.FrogeSurvivors {
    /// <summary>
    /// A room that appears after enough runs or, if secret, once every achievement is done, and
    /// whose built state is saved under its id.
    /// </summary>
    public class HouseRoomBehaviour : MonoBehaviour {
        [InfoBox("DO NOT CHANGE ROOM ID", EInfoBoxType.Warning)]
        [SerializeField]
        private int roomId = 0;
        [SerializeField]
        private GameObject roomInConstruction;
        [SerializeField]
        private GameObject roomBuilt;
        [SerializeField]
        private GameObject linkedUnlocker;
        [SerializeField]
        private MMF_Player roomBuildFeedbacks;
        [SerializeField]
        private GameObject roomBlockerColliders;
        [SerializeField]
        private HouseRoomBehaviour childRoom;
        [ShowIf("IsRegularRoom")]
        [SerializeField]
        private int numRunsToUnlock = 0;
        [SerializeField]
        private bool secretRoom = false;


        [SerializeField]
        private bool m_isVisible = false;
        [SerializeField]
        private bool m_isBuilt = false;

        public bool IsBuilt => m_isBuilt;
        public bool IsVisible => m_isVisible;
        bool IsRegularRoom => !secretRoom;

        private void Awake() {
            // Defaults to not built when no save entry exists.
            m_isBuilt = ESHelper.Load<bool>(GetRoomKey(), "the.balls", false);

            //check if the room should be made visible for starters
            bool shouldAppear = Singleton<PersistentUpgrades>.Instance.GetNumRoundsPlayed() >= numRunsToUnlock;
            //make it so you cannot build the room multiple times
            linkedUnlocker.SetActive(shouldAppear && !m_isBuilt);

            //make room visible if appropriate
            if (!m_isVisible) {
                m_isVisible = shouldAppear;
            }

            //hide as default
            if (secretRoom) {
                bool unlockAllAchievements = Singleton<AchievementTracker>.Instance.IsComplete(Achievement.UnlockAllAchievements);
                m_isVisible = unlockAllAchievements;
                linkedUnlocker.SetActive(unlockAllAchievements && !m_isBuilt);
            }

            //turn both off as default if neither are possible
            roomBuilt.SetActive(false);
            roomInConstruction.SetActive(false);

            //make room visible if the sister room was built
            if (childRoom && m_isBuilt) {
                // The child may run its own Awake later and recompute its visibility from its own
                // rules.
                childRoom.MakeRoomVisible();
            }

            //visible but not built
            if (m_isVisible) {
                roomInConstruction.SetActive(true);
                roomBlockerColliders.SetActive(false);
            }

            //room was built already
            if (m_isBuilt) {
                roomBuilt.SetActive(true);
                // Built wins over in construction when both apply.
                roomInConstruction.SetActive(false);
            }
        }

        public void MakeRoomVisible() {
            // Already visible or built rooms are left as they are.
            if (m_isVisible || m_isBuilt) {
                return;
            }

            //make room visible
            m_isVisible = true;
            roomInConstruction.SetActive(true);
            roomBlockerColliders.SetActive(false);
        }

        public void BuildRoom() {
            if (m_isBuilt || !m_isVisible) {
                return;
            }

            //store room built state
            ESHelper.Save<bool>(GetRoomKey(), true, "the.balls");

            //build room effects
            m_isBuilt = true;
            roomBuildFeedbacks.PlayFeedbacks();

            //call this function on the sister room
            if (childRoom) {
                childRoom.MakeRoomVisible();
            }
        }

        string GetRoomKey() {
            return string.Concat("rmid", roomId.ToString());
        }
    } 
}

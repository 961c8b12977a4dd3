// Stand-in for Feel (MoreMountains.Feedbacks): MMFeedbacks and MMF_Player record how often they
// were played, played in reverse and stopped. Nothing is left playing, so IsPlaying
// is always false.
using UnityEngine;

namespace MoreMountains.Feedbacks {
    public class MMFeedbacks : MonoBehaviour {
        /// <summary>When set, the next play runs in reverse and clears it.</summary>
        public bool ShouldRevertOnNextPlay { get; set; }

        public bool IsPlaying {
            get { return false; }
        }

        /// <summary>Stand-in record: number of forward plays.</summary>
        public int PlayCount { get; private set; }

        /// <summary>Stand-in record: number of plays in reverse.</summary>
        public int ReversePlayCount { get; private set; }

        /// <summary>Stand-in record: number of StopFeedbacks calls.</summary>
        public int StopCount { get; private set; }

        public virtual void Initialization() {
        }

        public virtual void PlayFeedbacks() {
            if (ShouldRevertOnNextPlay) {
                ShouldRevertOnNextPlay = false;
                ReversePlayCount++;
                return;
            }

            PlayCount++;
        }

        public virtual void PlayFeedbacksInReverse() {
            ReversePlayCount++;
        }

        public virtual void StopFeedbacks() {
            StopCount++;
        }
    }

    public class MMF_Player : MMFeedbacks {
    }
}

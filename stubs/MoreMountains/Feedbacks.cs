// Stand-in for Feel (MoreMountains.Feedbacks): MMFeedbacks and MMF_Player record how often they
// were played forward. Nothing is left playing, so IsPlaying is always false.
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

        public virtual void Initialization() {
        }

        public virtual void PlayFeedbacks() {
            if (ShouldRevertOnNextPlay) {
                ShouldRevertOnNextPlay = false;
                return;
            }

            PlayCount++;
        }

        public virtual void PlayFeedbacksInReverse() {
        }

        public virtual void StopFeedbacks() {
        }
    }

    public class MMF_Player : MMFeedbacks {
    }
}

/*
 * Each frame, calls the player's watering Refill while the player stands within reach of the well.
 */
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class WaterWell : MonoBehaviour
    {
        [SerializeField] private float interactRange = 1.5f;
        [SerializeField] private MMF_Player interactFeedbacks;
        [SerializeField] private AnimationClip interactAnimation;
        
        private PlayerComponents m_playerComponents;
        private PlayerWatering m_playerWatering;
        private Animator m_animator;


        private void Awake()
        {
            m_playerComponents = Singleton<PlayerComponents>.Instance;
            m_playerWatering = m_playerComponents.PlayerWatering;
            m_animator = GetComponentInChildren<Animator>();
        }

        private void Update()
        {
            Vector2 wellPosition = transform.position;

            // The player's radius widens the reach, and squared lengths are compared. For example,
            // radius 0.5 and range 1.5 give a reach of 2, compared against 4.
            float effectiveMaxDistance = m_playerComponents.PlayerRadius + interactRange;
            if ((m_playerComponents.PlayerPosition2D - wellPosition).sqrMagnitude < effectiveMaxDistance * effectiveMaxDistance)
            {
                // Feedbacks and the animation play only when Refill returns true, and the clip
                // restarts from its beginning on each such refill.
                if(m_playerWatering.Refill())
                {
                    interactFeedbacks.PlayFeedbacks();
                    if (m_animator)
                        m_animator.Play(interactAnimation.name, -1, 0f);
                }
            }
        }
    }
}

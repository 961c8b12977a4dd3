/*
 * Holds a pet still for a random time, then hands it to wander; other states can take over only
 * after a minimum time in idle.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PetIdleState : PlayerPetState
    {
        [SerializeField]
        [Tooltip("The minimum amount of time before this state can be swapped out of")]
        private float minTimeInState = 0.5f;
        [SerializeField]
        private float minIdleDuration = 1;
        [SerializeField]
        private float maxIdleDuration = 4;

        private float m_idleTimeElapsed;
        private float m_idleDuration;


        public override void OnSwitchedTo()
        {
            base.OnSwitchedTo();

            m_idleTimeElapsed = 0;
            // Float Random.Range includes both ends, so the defaults give 1 to 4 seconds.
            m_idleDuration = Random.Range(minIdleDuration, maxIdleDuration);
            m_rigidBody.velocity = Vector2.zero;
        }

        public override void UpdateState()
        {
            m_idleTimeElapsed += Time.deltaTime;

            if (m_idleTimeElapsed > m_idleDuration)
            {
                m_owner.SwapToWander();
            }
        }

        public override bool CanBeSwitchedFrom()
        {
            // Strictly greater, so with 0.5 the pet stays idle for more than 0.5 seconds.
            return m_idleTimeElapsed > minTimeInState;
        }
    }
}

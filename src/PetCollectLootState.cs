/*
 * Sends a pet to a randomly chosen active currency drop, steering toward the drop's position as
 * captured at entry, and returns it to idle once within stopping distance or when the drop is gone
 * or deactivated.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{ 
    public class PetCollectLootState : PlayerPetActionState
    {
        private Transform m_target;
        private Vector2 m_targetFixedPosition;

        public override void OnSwitchedTo()
        {
            base.OnSwitchedTo();

            SetMovement();
        }

        public override void UpdateState()
        {
            base.UpdateState();

            if (!m_isActiveState)
            {
                return;
            }

            if (!m_target || !m_target.gameObject.activeSelf)
            {
                m_owner.SwapToIdle();
                return;
            }

            Vector2 pathToTarget = m_targetFixedPosition - (Vector2)transform.position;

            if (pathToTarget.sqrMagnitude <= (stoppingDistance * stoppingDistance))
            {
                m_owner.SwapToIdle();
                return;
            }

            m_rigidBody.velocity = pathToTarget.normalized * m_owner.MoveSpeed;
        }

        public override bool ShouldSwitchTo()
        {
            // This check is not frame-throttled; it only needs at least one active drop.
            return !m_isActiveState && Time.time > m_lastTimeFinished + m_cooldownDuration && RunCurrencyDrop.ActiveDrops.Count > 0;
        }

        public override void OnStateTimeLimitReached()
        {
            m_owner.SwapToWander();
        }


        private void SetMovement()
        {
            if (RunCurrencyDrop.ActiveDrops.Count <= 0)
            {
                m_owner.SwapToIdle();
                return;
            }

            // Integer Random.Range excludes the upper bound, so with three drops the index is 0, 1
            // or 2.
            int targetIndex = Random.Range(0, RunCurrencyDrop.ActiveDrops.Count);
            m_target = RunCurrencyDrop.ActiveDrops[targetIndex].transform;
            // Captured once, so a drop that moves afterwards is not followed.
            m_targetFixedPosition = m_target.position;
        }
    }
}

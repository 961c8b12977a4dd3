/*
 * Moves a pet in a single direction chosen on entry, biased back toward home when it has strayed
 * too far, and returns it to idle after a random duration. Home is the player or the farm,
 * resolved once on first entry unless HomeTransform was already assigned.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PetWanderState : PlayerPetState
    {
        public enum HomeTarget
        {
            Farm,
            Player
        }

        [SerializeField]
        [Tooltip("The minimum amount of time before this state can be swapped out of")]
        private float minTimeInState = 0.5f;

        [SerializeField]
        protected HomeTarget homeTarget = HomeTarget.Farm;
        [SerializeField]
        private float minWanderDuration = 0.75f;
        [SerializeField]
        private float maxWanderDuration = 2.5f;
        [SerializeField]
        private float maxDistanceFromHome = 4;

        public Transform HomeTransform { get; set; }

        private float m_wanderDuration;
        private float m_wanderTimeElapsed;


        public override void OnSwitchedTo()
        {
            base.OnSwitchedTo();

            if (!HomeTransform)
            {
                if (homeTarget == HomeTarget.Player)
                {
                    HomeTransform = Singleton<PlayerComponents>.Instance.PlayerTransform;
                }
                else if (homeTarget == HomeTarget.Farm)
                {
                    HomeTransform = Singleton<PlayerFarm>.Instance.transform;
                }
            }

            m_wanderTimeElapsed = 0;
            m_wanderDuration = Random.Range(minWanderDuration, maxWanderDuration);
            StartMovement();
        }

        public override void UpdateState()
        {
            m_wanderTimeElapsed += Time.deltaTime;

            if (m_wanderTimeElapsed > m_wanderDuration)
            {
                m_owner.SwapToIdle();
            }
        }


        private void StartMovement()
        {
            Vector2 currentPosition = transform.position;
            Vector2 homePosition = HomeTransform.position;
            Vector2 movementDir = homePosition - currentPosition;
            Vector2 selectedDir;

            // Compared squared: with maxDistanceFromHome 4, a pet 5 units away (25 > 16) heads
            // home.
            if ((currentPosition - homePosition).sqrMagnitude > maxDistanceFromHome * maxDistanceFromHome)
            {
                // Points at home with up to 20 degrees of random deviation either way, rotating
                // about the z axis in the XY plane.
                selectedDir = Quaternion.AngleAxis(Random.Range(-20f, 20f), Vector3.forward) * movementDir.normalized;
            }
            else
            {
                selectedDir = Random.insideUnitCircle;
            }

            // Velocity is set only here, on entry; UpdateState just times the wander.
            m_rigidBody.velocity = selectedDir.normalized * m_owner.MoveSpeed;
        }

        public override bool CanBeSwitchedFrom()
        {
            // Strictly greater than minTimeInState, so other states wait more than 0.5 seconds by
            // default.
            return m_wanderTimeElapsed > minTimeInState;
        }
    }
}

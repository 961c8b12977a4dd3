using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Base for a pet's action state that adds a time limit and a cooldown to PlayerPetState.
    /// Entering arms a countdown of maxStateDuration, and each UpdateState reduces it and calls
    /// OnStateTimeLimitReached once it goes below zero. Leaving picks a random cooldown length and
    /// records the finish time, which subclasses can compare with Time.time in ShouldSwitchTo.
    /// </summary>
    public abstract class PlayerPetActionState : PlayerPetState
    {
        [Tooltip("After this duration, the pet will be forced into another state (prevents getting stuck indefinitely)")]
        [SerializeField] protected float maxStateDuration = 10f;
        [SerializeField] protected float stoppingDistance = 0.2f;
        
        [Header("Cooldown")]
        [SerializeField] protected float minCooldownDuration = 1.5f;
        [SerializeField] protected float maxCooldownDuration = 3f;

        /// <summary>
        /// Starting at negative infinity means any cooldown comparison passes before the state has
        /// ever finished.
        /// </summary>
        protected float m_lastTimeFinished = float.NegativeInfinity;

        protected float m_cooldownDuration;
        protected float m_stateChangeCountdown;

        public abstract bool ShouldSwitchTo();

        public abstract void OnStateTimeLimitReached();
        

        public override void OnSwitchedTo()
        {
            base.OnSwitchedTo();

            m_stateChangeCountdown = maxStateDuration;
        }

        public override void OnSwitchedFrom()
        {
            base.OnSwitchedFrom();

            // Rolled on every exit; with the defaults, the next cooldown falls between 1.5 and 3
            // seconds.
            m_cooldownDuration = Random.Range(minCooldownDuration, maxCooldownDuration);
            m_lastTimeFinished = Time.time;
        }

        public override void UpdateState()
        {
            m_stateChangeCountdown -= Time.deltaTime;

            // This fires again on every frame while the countdown stays negative, until the
            // subclass switches away.
            if (m_stateChangeCountdown < 0f)
            {
                OnStateTimeLimitReached();
            }
        }

        public override bool CanBeSwitchedFrom() => true;
    }
}

using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Base for pet states attached alongside a PlayerPet. OnSwitchedTo finds the owner and
    /// Rigidbody2D on first entry, plays the state's main clip through the owner if one is
    /// assigned, and marks the state active. OnSwitchedFrom clears that flag.
    /// </summary>
    public abstract class PlayerPetState : MonoBehaviour
    {
        [SerializeField] private AnimationClip mainAnimation;

        public AnimationClip MainAnimation => mainAnimation;
            
        protected PlayerPet m_owner;
        protected Rigidbody2D m_rigidBody;

        protected bool m_isActiveState;

        public abstract void UpdateState();

        public abstract bool CanBeSwitchedFrom();

        public virtual void OnSwitchedTo()
        {
            // Looked up on entry rather than in Awake, so these references exist from the first
            // switch onward and later entries reuse them.
            if (!m_owner)
            {
                m_owner = GetComponent<PlayerPet>();
            }

            if (!m_rigidBody)
            {
                m_rigidBody = GetComponent<Rigidbody2D>();
            }

            // A state without a main clip keeps whatever animation was already playing.
            if (mainAnimation)
            {
                m_owner.PlayAnimation(mainAnimation);
            }

            m_isActiveState = true;
        }

        public virtual void OnSwitchedFrom()
        {
            m_isActiveState = false;
        }
    }
}

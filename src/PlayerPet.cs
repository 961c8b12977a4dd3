/*
 * Drives a pet through a small state machine of PlayerPetState components on the same GameObject:
 * idle, wander and an action state. Awake collects the states and Start enters idle. Each Update
 * runs the current state and turns the sprite toward horizontal movement. It then switches to the
 * action state if the current state allows leaving and the action state asks to take over. States
 * call PlayAnimation, SwapToIdle and SwapToWander to move between each other, and read-only
 * properties expose the serialized data for selection and menus.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerPet : MonoBehaviour
    {
        [Tooltip("Probability of appearing as an option, relative to other pets")]
        [SerializeField] private int dropWeight = 100;

        [InfoBox("NOTE: Make sure all pet variants are added to 'allPets' on Prefabs/PersistentManagers/SelectedPetCosmeticHolder")]
        [SerializeField] private PetType petType;
        [SerializeField] private string petName;
        [SerializeField] private bool unlockedByDefault;

        [SerializeField] private float moveSpeed = 1.3f;
        [SerializeField] protected Animator animator;
        [SerializeField] protected SpriteRenderer spriteRenderer;

        [SerializeField][TextArea] private string description;

        protected Rigidbody2D m_rigidbody;

        private PlayerPetState m_currentState;

        protected PetIdleState m_idleState;
        protected PetWanderState m_wanderState;
        protected PlayerPetActionState m_actionState;

        public bool UnlockedByDefault => unlockedByDefault;
        public float MoveSpeed => moveSpeed;
        public bool IsFlippedX => spriteRenderer.flipX;
        public PetType PetType => petType;
        public int DropWeight => dropWeight;
        public string PetName => petName;
        public string Description => description;

        /// <summary>
        /// Reads the SpriteRenderer found by GetComponent on this object, not the serialized
        /// spriteRenderer field, so the two can differ if the renderer lives on a child.
        /// </summary>
        public Sprite PetSprite => GetComponent<SpriteRenderer>().sprite;

        public PlayerPetState CurrentState
        {
            get => m_currentState;
            // Exits the old state before entering the new one; the null check covers the first
            // assignment, made from Start.
            set
            {
                if (m_currentState) m_currentState.OnSwitchedFrom();

                //Set + Setup State
                m_currentState = value;

                m_currentState.OnSwitchedTo();
            }
        }

        protected virtual void Awake()
        {
            m_rigidbody = GetComponent<Rigidbody2D>();
            m_idleState = GetComponent<PetIdleState>();
            m_wanderState = GetComponent<PetWanderState>();
            m_actionState = GetComponent<PlayerPetActionState>();
        }

        private void Start()
        {
            CurrentState = m_idleState;
        }

        protected virtual void Update()
        {
            // The state updates first, so if it swaps itself during the update, the newly set
            // state is the one checked below.
            m_currentState.UpdateState();

            //Flip based on velocity
            if (Mathf.Abs(m_rigidbody.velocity.x) > 0.1f)
            {
                spriteRenderer.flipX = m_rigidbody.velocity.x < 0;
            }

            // The action state takes over only when both agree: the current state permits leaving
            // and the action state's own condition holds.
            if (m_currentState.CanBeSwitchedFrom() && m_actionState.ShouldSwitchTo())
            {
                CurrentState = m_actionState;
            }
        }

        public void PlayAnimation(AnimationClip a_animation)
        {
            animator.Play(a_animation.name);
        }

        public void SwapToIdle()
        {
            CurrentState = m_idleState;
        }

        public void SwapToWander()
        {
            CurrentState = m_wanderState;
        }
    }
}

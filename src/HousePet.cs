/*
 * Runs a decorative pet that alternates between idle and wander phases on its own countdown. It
 * borrows the animator controller and the two clips from a PlayerPet prefab. Start gets the chosen
 * house pet from the SelectedPetCosmeticsHolder singleton and passes it to SetPetData, which moves
 * the pet back to its spawn point and begins idling. Update counts down and, once the countdown
 * drops below zero, switches to the other phase. Each phase sets its own random length and
 * velocity.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class HousePet : MonoBehaviour
    {
        [Header("Idle State")]
        [SerializeField] private float minIdleDuration = 2.2f;
        [SerializeField] private float maxIdleDuration = 3.0f;

        [Header("Wander State")]
        [SerializeField] private float minWanderDuration = 0.6f;
        [SerializeField] private float maxWanderDuration = 1.2f;
        [SerializeField] private float wanderSpeed = 1f;

        /// <summary>
        /// True during the idle phase; Update reads it to choose which phase comes next.
        /// </summary>
        private bool m_isIdle;

        /// <summary>
        /// Seconds left in the current phase, reduced by Time.deltaTime each frame and refilled by
        /// StartIdle or StartWander.
        /// </summary>
        private float m_stateCountdown;

        private PlayerPet m_linkedPetPrefab;

        private Rigidbody2D m_rigidbody;
        private Animator m_animator;

        private AnimationClip m_idleAnim;
        private AnimationClip m_wanderAnim;

        private Vector3 m_spawnPos;

        private SpriteRenderer m_spriteRenderer;

        private void Awake()
        {
            m_rigidbody = GetComponent<Rigidbody2D>();
            m_animator = GetComponent<Animator>();
            m_spriteRenderer = GetComponent<SpriteRenderer>();

            // Captured before any wandering, so SetPetData can return the pet here whenever its
            // prefab changes.
            m_spawnPos = transform.position;
        }

        private void Start()
        {
            SelectedPetCosmeticsHolder holder = Singleton<SelectedPetCosmeticsHolder>.Instance;

            holder.HousePetEnabled();

            SetPetData(holder.HousePet);
        }

        private void Update()
        {
            m_stateCountdown -= Time.deltaTime;

            if (m_stateCountdown < 0f)
            {
                if (m_isIdle)
                {
                    StartWander();
                }
                else
                {
                    StartIdle();
                }
            }
        }

        public void SetPetData(PlayerPet a_petPrefab)
        {
            // A prefab with the same pet name as the linked one counts as no change, so the
            // current phase and position are kept.
            if (m_linkedPetPrefab && m_linkedPetPrefab.PetName == a_petPrefab.PetName) return;

            m_linkedPetPrefab = a_petPrefab;

            transform.position = m_spawnPos;

            m_animator.runtimeAnimatorController = a_petPrefab.GetComponent<Animator>().runtimeAnimatorController;

            m_idleAnim = a_petPrefab.GetComponent<PetIdleState>().MainAnimation;
            m_wanderAnim = a_petPrefab.GetComponent<PetWanderState>().MainAnimation;

            StartIdle();
        }

        public void StartIdle()
        {
            m_isIdle = true;

            // The float overload of Random.Range includes both ends, so with the defaults an idle
            // phase lasts 2.2 to 3.0 seconds.
            m_stateCountdown = Random.Range(minIdleDuration, maxIdleDuration);

            m_animator.Play(m_idleAnim.name);

            m_rigidbody.velocity = Vector2.zero;
        }

        public void StartWander()
        {
            m_isIdle = false;

            m_stateCountdown = Random.Range(minWanderDuration, maxWanderDuration);

            m_animator.Play(m_wanderAnim.name);

            // Normalizing the random point gives a random heading at a fixed speed; for example,
            // wanderSpeed 1 moves one unit per second.
            m_rigidbody.velocity = Random.insideUnitCircle.normalized * wanderSpeed;

            // Headings that are almost vertical keep the previous facing instead of flipping on
            // tiny x values.
            if (Mathf.Abs(m_rigidbody.velocity.x) > 0.1f)
            {
                m_spriteRenderer.flipX = m_rigidbody.velocity.x < 0;
            }

        }
    }
}

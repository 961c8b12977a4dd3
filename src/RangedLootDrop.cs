/*
 * Shared behaviour for pickups drawn to the player. Every few frames an active drop checks whether
 * the player or a pet is within pickup range. If so, it starts a coroutine that pushes it away
 * from the player, pulls it in, calls the subclass's ProvidePlayerReward and returns it to the
 * pool. Disabling the object stops that coroutine, so a drop pooled mid-flight gives no reward.
 */
using MoreMountains.Feedbacks;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public abstract class RangedLootDrop : MonoBehaviour
    {
        public UnityAction onCollectionStart;

        [Header("Movement")]
        [SerializeField] protected float moveAwayDuration = 0.3f;
        [SerializeField] protected float moveAwaySpeed = 3.75f;
        [SerializeField] protected float moveToPlayerSpeed = 15f;
        [SerializeField] protected float maxTravelTime = 0.3f;

        [Header("Feedbacks")]
        [SerializeField] private MMF_Player collectionStartFeedbacks;
        [SerializeField] private MMF_Player collectionFinishedFeedbacks;

        protected const int MAX_FRAME_CHECK_FREQUENCY = 10;
        /// <summary>
        /// The counter is static on this base type, so experience, currency and weapon drops all
        /// draw from the same sequence of slots.
        /// </summary>
        protected static int s_frameFreqencyCounter = 0;

        protected TrailRenderer m_trailRenderer;
        protected int m_frameCheckFreqency;
        protected PoolableObject m_poolable;
        protected bool m_canBeCollected = true;
        protected bool m_isBeingCollected;
        protected PlayerComponents m_playerData;
        protected PlayerPetManager m_petManager;

        public bool IsBeingCollected => m_isBeingCollected;

        protected virtual void Awake()
        {
            m_trailRenderer = GetComponent<TrailRenderer>();
            m_poolable = GetComponent<PoolableObject>();
            m_playerData = Singleton<PlayerComponents>.Instance;
            m_petManager = Singleton<PlayerPetManager>.Instance;

            // Each new drop takes the next slot 0..9 and the counter wraps, so range checks are
            // spread over ten frames.
            m_frameCheckFreqency = s_frameFreqencyCounter;
            ++s_frameFreqencyCounter;

            if (s_frameFreqencyCounter >= MAX_FRAME_CHECK_FREQUENCY)
            {
                s_frameFreqencyCounter = 0;
            }

            // A reused drop has already been placed when onReuse is raised, so clearing the trail
            // keeps it from streaking from its last position. Drops without a PoolableObject are
            // never reused.
            if (m_poolable)
            {
                m_poolable.onReuse += ResetTrail;
            }
            // Subscribed in Awake, which runs once per object, so pooled reuse does not stack
            // handlers.
            onCollectionStart += PlayCollectionStartFeedbacks;
        }

        protected virtual void OnDisable()
        {
            // Stopping coroutines ends any flight or collection in progress, and clearing the flag
            // lets the drop be collected again after reuse.
            StopAllCoroutines();
            m_isBeingCollected = false;
        }

        protected abstract void ProvidePlayerReward();

        protected virtual void Update()
        {
            // Range checks run only on frames that FrameFrequencyCheck assigns to this drop's
            // slot, and are skipped while paused or already collecting.
            if (!FrameFrequencyCheck.ShouldRun(MAX_FRAME_CHECK_FREQUENCY, m_frameCheckFreqency))
            {
                return;
            }
            if (!CanBeCollected() || m_isBeingCollected || Singleton<GameStateManager>.Instance.IsPaused)
            {
                return;
            }
            if (m_playerData.IsWithinPickupRange(transform.position) || m_petManager.AreAnyWithinPickupRange(transform.position))
            {
                StartBeingCollected();
            }
        }

        private void ResetTrail()
        {
            if (m_trailRenderer)
            {
                m_trailRenderer.Clear();
            }
        }

        private void PlayCollectionStartFeedbacks()
        {
            if (collectionStartFeedbacks)
            {
                collectionStartFeedbacks.PlayFeedbacks();
            }
        }

        public void StartBeingCollected()
        {
            // Unity cannot start a coroutine on an inactive object, hence the activeInHierarchy
            // test.
            if (m_isBeingCollected || !gameObject.activeInHierarchy || !gameObject)
            {
                return;
            }
            StartCoroutine(MoveToPlayerRoutine());
        }

        protected virtual bool CanBeCollected()
        {
            return m_canBeCollected;
        }

        private IEnumerator MoveToPlayerRoutine()
        {
            // Everything up to the first yield runs inside StartCoroutine, so the flag below is
            // set before StartBeingCollected returns, and a second call in the same frame is
            // ignored.
            onCollectionStart?.Invoke();
            // for multiframe lerping toward the player
            m_isBeingCollected = true;

            // move away from the player
            float moveAwayCountdown = moveAwayDuration;
            Vector3 toPlayer;
            while (moveAwayCountdown > 0.0f)
            {
                moveAwayCountdown -= Time.deltaTime;
                toPlayer = Singleton<PlayerComponents>.Instance.PlayerPosition2D - (Vector2)transform.position;
                // Moving along the negated direction to the player pushes the drop away; with the
                // defaults it travels 3.75 units per second for 0.3 seconds, about 1.1 units.
                transform.position += (-toPlayer.normalized) * (moveAwaySpeed * Time.deltaTime);
                yield return null;
            }

            // lerp toward the player
            Vector2 thisPosition = transform.position;
            Vector2 playerPosition = Singleton<PlayerComponents>.Instance.PlayerPosition2D;
            toPlayer = playerPosition - thisPosition;
            float elapsedTravelTime = 0.0f;
            // Stops within 0.4 units of the player (0.16 squared) or after maxTravelTime; the
            // reward below is given in either case.
            while (toPlayer.sqrMagnitude > 0.16f && elapsedTravelTime < maxTravelTime)
            {
                // Each frame covers a fraction moveToPlayerSpeed * deltaTime of the remaining gap,
                // for example 15 * 0.016 = 0.24; Lerp clamps that fraction at 1.
                transform.position = Vector3.Lerp(thisPosition, playerPosition, moveToPlayerSpeed * Time.deltaTime);
                thisPosition = transform.position;
                playerPosition = Singleton<PlayerComponents>.Instance.PlayerPosition2D;
                toPlayer = playerPosition - thisPosition;
                elapsedTravelTime += Time.deltaTime;
                yield return null;
            }

            // reward to collision with player
            if (collectionFinishedFeedbacks)
            {
                collectionFinishedFeedbacks.PlayFeedbacks();
            }
            ProvidePlayerReward();

            // return to the object pool
            m_isBeingCollected = false;
            if (m_poolable)
            {
                m_poolable.ReturnToPool();
            }
        }
    }
}

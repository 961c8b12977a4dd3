/*
 * Drives one pooled fishing spot from spawn to catch. OnEnable resets its state and adds it to a
 * static list of active spots, which OnDisable leaves. After StartFishing, Update accumulates time
 * until the stat-adjusted duration passes. OnFinishedFishing then reports the catch to
 * FishingManager, stops the fishing visuals, plays the caught feedbacks and drops loot.
 * OnFeedbacksEnd returns the object to its pool.
 */
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class Fish : MonoBehaviour
    {
        /// <summary>
        /// Shared by all instances; holds only spots that are currently enabled.
        /// </summary>
        public static List<Fish> SpawnedFish => s_spawnedFish;

        public FishRarity Rarity => rarity;
        public CompendiumEntryProps EntryData => fishCompendiumData;
        public int DropProbability => dropProbability;
        public bool IsFinishedFishing { get; private set; }
        /// <summary>
        /// Cleared when the catch completes and set again only when the object is re-enabled.
        /// </summary>
        public bool IsAvailable { get; private set; }


        [SerializeField] private FishRarity rarity;
        [SerializeField] private CompendiumEntryProps fishCompendiumData;
        [SerializeField]
        [Tooltip("Probability of this fish type being picked when placing an fishing spot")]
        private int dropProbability = 100;
        
        [SerializeField] private float baseYield = 200;

        [SerializeField]
        [Tooltip("Time that it takes to fully fish")]
        private float baseDuration = 3;

        [Header("Animation")]
        [SerializeField] private Animator fishingSpotAnimator;
        [SerializeField] private FishingAnimation fishingAnimation;
        [SerializeField] private bool canFlipFishingAnimationX;

        [Header("Feedbacks")]
        [SerializeField] private MMF_Player spawnFeedbacks;
        [SerializeField] private MMF_Player fishingStartFeedbacks;
        [SerializeField] private MMF_Player fishCaughtFeedbacks;

        private Animator m_fishingAnimator;
        private PoolableObject m_poolable;
        private static List<Fish> s_spawnedFish = new List<Fish>(20);
        private float m_fishingTimeElapsed = 0;
        private bool m_isBeingFished;
        private PlayerComponents m_playerData;


        private void Awake()
        {
            m_poolable = GetComponent<PoolableObject>();

            // The fishing animation starts hidden and is shown only while fishing is in progress.
            m_fishingAnimator = fishingAnimation.GetComponent<Animator>();
            m_fishingAnimator.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            m_playerData = Singleton<PlayerComponents>.Instance;

            // Per-catch state is reset here so a reused instance starts a fresh catch.
            IsFinishedFishing = false;
            m_fishingTimeElapsed = 0;
            s_spawnedFish.Add(this);
            IsAvailable = true;
            fishingSpotAnimator.gameObject.SetActive(true);
            fishingSpotAnimator.ResetCurrentAnimation();
        }

        private void OnDisable()
        {
            s_spawnedFish.Remove(this);
        }

        private void Update()
        {
            if (!m_isBeingFished) return;

            if(canFlipFishingAnimationX)
                fishingAnimation.SetFlipX(m_playerData.PlayerPosition2D.x < transform.position.x);
            
            m_fishingTimeElapsed += Time.deltaTime;
            // The duration is recomputed every frame from the FishingSpeed stat, so stat changes
            // during a catch apply at once. The catch completes on the first frame whose elapsed
            // time exceeds it.
            float effectiveDuration = Singleton<PlayerStats>.Instance.GetPercentageStatInverseResult(baseDuration, StatType.FishingSpeed);
            if (m_fishingTimeElapsed > effectiveDuration)
                OnFinishedFishing();
        }


        public void StartFishing()
        {
            // Repeated calls while already fishing are ignored, so the animation and start
            // feedbacks do not restart.
            if (m_isBeingFished) return;

            m_isBeingFished = true;
            m_fishingAnimator.gameObject.SetActive(true);
            m_fishingAnimator.ResetCurrentAnimation();

            fishingStartFeedbacks.PlayFeedbacks();
        }

        public void CancelFishing()
        {
            m_isBeingFished = false;
            m_fishingAnimator.gameObject.SetActive(false);
            fishingStartFeedbacks.StopFeedbacks();
        }

        private void OnFinishedFishing()
        {
            // Keeps the same catch from being reported twice.
            if (IsFinishedFishing) return;

            IsAvailable = false;
            Singleton<FishingManager>.Instance.FishCaught(this);
            // Clears the in-progress flag so Update stops counting once the catch is done.
            CancelFishing();

            IsFinishedFishing = true;
            fishCaughtFeedbacks.PlayFeedbacks();

            EmitLoot();
        }

        public void OnFeedbacksEnd()
        {
            m_poolable.ReturnToPool();
        }

        private void EmitLoot()
        {
            float effectiveYield = Singleton<PlayerStats>.Instance.GetPercentageStatResult(baseYield, StatType.FishingYield);

            DropType dropType = Singleton<FishingManager>.Instance.FishReward;
            int numLoot = 1;
            // With a single drop the whole effective yield goes into it. More drops would split it
            // evenly, for example 300 over 3 drops gives 100 each.
            float individualYield = effectiveYield / numLoot;

            for (int i = 0; i < numLoot; ++i)
            {
                // Each drop lands at a random point within 0.4 units of the spot; drop types other
                // than Exp and RunCurrency emit nothing.
                Vector2 offset = (Vector2)transform.position + Random.insideUnitCircle * 0.4f;
                if (dropType == DropType.Exp) Singleton<ExpEmitter>.Instance.EmitLoot(offset, individualYield, true);
                else if (dropType == DropType.RunCurrency) Singleton<RunCurrencyEmitter>.Instance.EmitLoot(offset, individualYield, true);
            }
        }
    }
}

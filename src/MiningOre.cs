/*
 * An ore the player mines by staying nearby. While mining is active, time adds up until it passes
 * the base duration adjusted by the mining speed stat. The ore then reports itself to
 * MiningOreManager, drops its yield as five loot pickups and returns to its pool. Every enabled
 * ore registers in a static live list that the manager searches. StartMining and CancelMining show
 * or hide the mining animation; cancelling does not reset progress, which only restarts when the
 * ore is enabled again.
 */
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class MiningOre : MonoBehaviour
    {
        /// <summary>
        /// Shared by all ores. OnEnable adds to it and OnDisable removes from it.
        /// </summary>
        private static List<MiningOre> s_liveOres = new List<MiningOre>(20); 
        public static List<MiningOre> LiveOres => s_liveOres;
        
        [SerializeField]
        //Probabilities on each ore type are used relative to each other, e.g. 50, 50, 0, 0
        [Tooltip("Probability of this ore type being picked when placing an ore")]
        private int dropProbability = 100;
        [SerializeField]
        private OreRarity rarity;
        public OreRarity Rarity => rarity;

        [SerializeField] 
        private CompendiumEntryProps oreCompendiumData;
        public CompendiumEntryProps EntryData => oreCompendiumData;
     
        [SerializeField]
        //in coins
        private float baseYield = 300f;
        [SerializeField]
        [Tooltip("Time that it takes to fully mine")]
        private float baseDuration = 3f;

        [Header("Animation")]
        [SerializeField]
        private MiningAnimation miningAnimation;
        [SerializeField]
        private bool canFlipAnimationX;

        [Header("Feedbacks")]
        [SerializeField]
        private MMF_Player spawnFeedbacks;
        [SerializeField]
        private MMF_Player miningStrikeFeedbacks;
        [SerializeField]
        private MMF_Player oreBreakFeedbacks;

        public bool IsFinishedMining { get; private set; }

        private PoolableObject m_poolable;
        
        private float m_miningTimeElapsed;
        public int DropProbability => dropProbability;
        private bool m_isBeingMined;

        private Animator m_miningAnimator;

        private PlayerComponents m_playerData;

        private void Awake()
        {
            m_poolable = GetComponent<PoolableObject>();
            m_miningAnimator = miningAnimation.GetComponent<Animator>();
            // The animation object starts hidden and is only shown while mining.
            m_miningAnimator.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            m_playerData = PlayerComponents.Instance;

            IsFinishedMining = false;
            // Progress restarts each time the ore is enabled.
            m_miningTimeElapsed = 0f;
            s_liveOres.Add(this);
        }

        private void OnDisable()
        {
            s_liveOres.Remove(this);
        }

        private void Update()
        {
            if (!m_isBeingMined)
            {
                return;
            }

            if (canFlipAnimationX)
            {
                // Flips the animation when the player is to the left of the ore.
                miningAnimation.SetFlipX(m_playerData.PlayerPosition2D.x < transform.position.x);
            }

            m_miningTimeElapsed += Time.deltaTime;
            // Worked out again every frame, so a stat change also affects an ore already being
            // mined.
            float miningTime = PlayerStats.Instance.GetPercentageStatInverseResult(baseDuration, StatType.MiningSpeed);
            if (m_miningTimeElapsed > miningTime)
            {
                OnFinishedMining();
            }
        }

        public void StartMining()
        {
            m_isBeingMined = true;
            m_miningAnimator.gameObject.SetActive(true);
            m_miningAnimator.ResetCurrentAnimation();
        }

        public void CancelMining()
        {
            m_isBeingMined = false;
            m_miningAnimator.gameObject.SetActive(false);
        }

        private void OnFinishedMining()
        {
            //for safety, we WILL check
            if (IsFinishedMining)
            {
                return;
            }

            // The manager counts the ore before CancelMining hides the animation and the ore
            // returns to its pool.
            MiningOreManager.Instance.OreMined(this);
            CancelMining();
            
            // PlayerMining checks IsFinishedMining, so setting it here lets PlayerMining let go of
            // this ore.
            IsFinishedMining = true;
            oreBreakFeedbacks.PlayFeedbacks();
            EmitLoot();
            // The last step, after the feedback and the loot have used this ore's position.
            m_poolable.ReturnToPool();
        }

        private void EmitLoot()
        {
            float finalLootAmount = PlayerStats.Instance.GetPercentageStatResult(baseYield, StatType.MiningYield);
            DropType rewardType = MiningOreManager.Instance.OreReward;

            // The yield is split evenly across five drops; a yield of 300 gives five drops of 60.
            int numDrops = 5;
            float amountPerDrop = finalLootAmount / numDrops;
            for (int i = 0; i < numDrops; i++)
            {
                // Scatters each drop within 0.4 units of the ore.
                Vector2 emitPosition = (Vector2)transform.position + Random.insideUnitCircle * 0.4f;
                // Reward types other than run currency and exp drop nothing.
                if (rewardType == DropType.RunCurrency)
                {
                    RunCurrencyEmitter.Instance.EmitLoot(emitPosition, amountPerDrop);
                }
                else if (rewardType == DropType.Exp)
                {
                    ExpEmitter.Instance.EmitLoot(emitPosition, amountPerDrop);
                }
            }
        }
        
        /// <summary>
        /// Called through an animation event when the hit-point of the mining motion occurs
        /// </summary>
        public void OnMiningStrike()
        {
            miningStrikeFeedbacks.PlayFeedbacks();
        }
    }
}

/*
 * Starts and stops the player's mining each frame. With no current ore, it finds the closest live
 * ore and starts mining it if the ore is within the player's radius plus the start range. With a
 * current ore, it cancels when the player moves beyond that range plus a buffer, and lets go once
 * the ore reports it is finished. The gap between the start and cancel ranges keeps mining from
 * switching on and off at the edge.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Player component that initializes ore mining
    /// </summary>
    public class PlayerMining : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("How close the player needs to get to start mining")]
        private float miningStartRange = 1.25f;
        [SerializeField]
        [Tooltip("If startRange + bufferRange is exceeded, mining will be cancelled")]
        private float miningCancelRangeBuffer = 0.5f;

        private PlayerComponents m_playerComponents;
        private MiningOreManager m_oreManager;
        private MiningOre m_oreBeingMined;

        private void Awake()
        {
            m_playerComponents = PlayerComponents.Instance;
            m_oreManager = MiningOreManager.Instance;
        }

        private void Update()
        {
            if (m_oreBeingMined)
            {
                UpdateMining();
                // No search happens in a frame where an ore is held, even if that ore is released
                // during the frame.
                return;
            }
            
            TryMineNearest();
        }
        
        private void UpdateMining()
        {
            float maxMiningDistance = m_playerComponents.PlayerRadius + miningStartRange + miningCancelRangeBuffer;
            // Squared to compare with sqrMagnitude. A radius of 0.5, start range 1.25 and buffer
            // 0.5 give 2.25, which squares to 5.0625.
            maxMiningDistance *= maxMiningDistance;
            if (((Vector2)transform.position - (Vector2)m_oreBeingMined.transform.position).sqrMagnitude > maxMiningDistance)
            {
                //went out of bounds, cancel
                m_oreBeingMined.CancelMining();
                m_oreBeingMined = null;
                return;
            }

            if (m_oreBeingMined.IsFinishedMining)
            {
                //Keep running until we call TryMineNearest again
                m_oreBeingMined = null;
            }
        }

        private void TryMineNearest()
        {
            // No new mining starts while paused, but UpdateMining still tracks an ore already
            // being mined.
            if (GameStateManager.Instance.IsPaused)
            {
                return;
            }

            Vector2 playerPosition = transform.position;
            float maxMiningDistance = m_playerComponents.PlayerRadius + miningStartRange;
            maxMiningDistance *= maxMiningDistance;
            
            // Only the single closest ore is checked; if it is out of range, no farther ore is
            // tried.
            MiningOre closestOre = m_oreManager.GetClosestOre(playerPosition);
            if (!closestOre)
            {
                return;
            }

            float sqrDistance = (playerPosition - (Vector2)closestOre.transform.position).sqrMagnitude;
            // The ore must be strictly inside the start range; exactly at the limit does not
            // count.
            if (sqrDistance < maxMiningDistance)
            {
                m_oreBeingMined = closestOre;
                closestOre.StartMining();
            }
        }
    }
}

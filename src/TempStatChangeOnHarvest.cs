/*
 * Each crop harvest grants a temporary stack of the stat bonus lasting statDuration seconds.
 * Update counts every stack down on its own and removes the bonus as each one expires, so two
 * harvests 10 s apart give a double bonus from 10 s to 30 s.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class TempStatChangeOnHarvest : CustomLevelReward
    {
        [SerializeField] private StatType stat;
        [SerializeField] private float statAmount;
        [SerializeField] private float statDuration = 30f;

        /// <summary>
        /// One countdown per active stack; 50 is only the starting capacity, not a cap.
        /// </summary>
        private List<float> m_durationCountdowns = new List<float>(50);
        private int m_currentStacks;
        public int GetCurrentStacks => m_currentStacks;

        private void Start()
        {
            m_currentStacks = 0;
            Singleton<FarmingPlotManager>.Instance.onCropHarvest += OnCropHarvest;
        }

        private void Update()
        {
            for (int i = 0; i < m_durationCountdowns.Count; i++)
            {
                m_durationCountdowns[i] -= Time.deltaTime;
                if (m_durationCountdowns[i] < 0)
                {
                    Singleton<PlayerStats>.Instance.AddModifier(-statAmount, stat, false, false);
                    // After RemoveAt the next entry shifts into slot i, so i is stepped back to
                    // check that entry too.
                    m_durationCountdowns.RemoveAt(i);
                    m_currentStacks--;
                    i--;
                }
            }
        }

        private void OnCropHarvest(FarmingPlot a_plot)
        {
            Singleton<PlayerStats>.Instance.AddModifier(statAmount, stat, false, false);
            m_durationCountdowns.Add(statDuration);
            m_currentStacks++;
        }
    }
}

/*
 * Keeps a running effectiveness total per stat, which is read back through GetModifier. Adding
 * only accumulates; nothing is pushed into PlayerStats here.
 */
using System.Collections.Generic;

namespace Elvinor.FrogeSurvivors
{
    public class EffectivenessStatChange : CustomStatChange
    {
        private Dictionary<StatType, float> m_stats = new Dictionary<StatType, float>();

        public override float GetModifier(StatType a_mainStat, StatType a_otherStat = StatType.None)
        {
            if (!m_stats.ContainsKey(a_mainStat))
            {
                return 0f;
            }

            return m_stats[a_mainStat];
        }

        /// <summary>
        /// A call with a single argument binds to this overload rather than the virtual one,
        /// because C# prefers the candidate that needs no default arguments. Both return the same
        /// stored value, or 0.
        /// </summary>
        public float GetModifier(StatType a_stat)
        {
            if (m_stats.TryGetValue(a_stat, out float retVal))
            {
                return retVal;
            }

            return 0f;
        }

        public override void AddModifier(float a_modifier, StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            if (m_stats.ContainsKey(a_statToChange))
            {
                m_stats[a_statToChange] += a_modifier;
            }
            else
            {
                m_stats.Add(a_statToChange, a_modifier);
            }
        }

        public override string GetStatChangeId(StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            return ((int)a_statToChange) + "eff";
        }

        public override string GetStatChangeLine(float a_amount, StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            // Always shown as a helpful percentage, whatever the stat's own settings: 0.1 reads
            // "+10% effectiveness to future" followed by the stat name.
            return GetStatChangeAmountText(a_amount, StatModification.Percentage, StatHelpfulness.Positive) + "effectiveness to future " + GetStatName(a_statToChange) + " changes";
        }
    }
}

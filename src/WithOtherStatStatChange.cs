/*
 * Makes one stat grow in proportion to another. Entries map a main stat to the other stats it
 * scales with, each with a factor per unit. AddModifier stores the factor and at once applies it
 * to the other stat's current value; OnStatChanged later applies the factor to each change of that
 * other stat. Amounts scaled by an absolute stat are multiplied by 100 before they reach
 * PlayerStats.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class WithOtherStatStatChange : CustomStatChange
    {
        //All upgrade changes here are scaled by one of these stats
        private Dictionary<StatType, Dictionary<StatType, float>> m_stats = new Dictionary<StatType, Dictionary<StatType, float>>();

        public override float GetModifier(StatType a_mainStat, StatType a_otherStat = StatType.None)
        {
            // Returns 0 unless both the main stat and that specific other stat have an entry.
            if (!m_stats.TryGetValue(a_mainStat, out Dictionary<StatType, float> dependantStats) || !dependantStats.TryGetValue(a_otherStat, out float addValue))
            {
                return 0f;
            }

            return addValue;
        }

        //Modifier: the percentage per other stat that this stat should have
        public override void AddModifier(float a_modifier, StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            // A missing or identical second stat is rejected with a logged error, and nothing is
            // stored or applied.
            if (a_otherStat == StatType.None)
            {
                Debug.LogError("Must supply a second stat when adding a " + StatChangeType.WithOtherStat.ToString() + " modifier");
                return;
            }

            if (a_statToChange == a_otherStat)
            {
                Debug.LogError("Tried to add " + StatChangeType.WithOtherStat.ToString() + " with two of the same stat");
                return;
            }

            if (!m_stats.ContainsKey(a_statToChange))
            {
                m_stats.Add(a_statToChange, new Dictionary<StatType, float>());
            }

            if (!m_stats[a_statToChange].ContainsKey(a_otherStat))
            {
                m_stats[a_statToChange].Add(a_otherStat, a_modifier);
            }
            else
            {
                // Repeat additions for the same pair sum their factors.
                m_stats[a_statToChange][a_otherStat] += a_modifier;
            }

            //And I need to update the stat to reflect its current value of the other stats
            ApplyInitialStatChanges(a_modifier, a_statToChange, a_otherStat);
        }

        //Try to see if we have an entry on how the changed stat affects our stats
        public void OnStatChanged(float a_amountChanged, StatType a_changedStat)
        {
            foreach (KeyValuePair<StatType, Dictionary<StatType, float>> item in m_stats)
            {
                if (item.Value.ContainsKey(a_changedStat))
                {
                    // Each change is multiplied by the factor tied to it, so a factor of 0.02 on a
                    // change of 5 passes 0.1 on before scaling.
                    ApplyStatChanges(a_amountChanged * item.Value[a_changedStat], item.Key, a_changedStat);
                }
            }
        }

        private void ApplyInitialStatChanges(float a_modifier, StatType a_statToChange, StatType a_otherStat)
        {
            //Apply stat changes using their current stats
            PlayerStats ps = Singleton<PlayerStats>.Instance;
            float dependantStatValue;
            // Absolute other stats are read through GetStatModifier and percentage ones through
            // GetBaseAdd. Only the newly added factor is applied, because earlier factors were
            // applied when they were added.
            if (PlayerStat.GetStatInfo(a_otherStat).ModificationType == StatModification.Absolute)
            {
                dependantStatValue = ps.GetStatModifier(a_otherStat);
            }
            else
            {
                dependantStatValue = ps.GetBaseAdd(a_otherStat);
            }
            ApplyStatChanges(a_modifier * dependantStatValue, a_statToChange, a_otherStat);
        }

        private void ApplyStatChanges(float a_amountChanged, StatType a_statToChange, StatType a_otherStat)
        {
            if (PlayerStat.GetStatInfo(a_otherStat).ModificationType == StatModification.Absolute)
            {
                // Worked through: a factor of 0.02 with an absolute other stat at 5 gives 0.1,
                // which is sent on as 10. A percentage other stat's amount is sent unscaled.
                a_amountChanged *= 100f;
            }
            Singleton<PlayerStats>.Instance.AddModifier(a_amountChanged, a_statToChange, true, true);
        }

        public override string GetStatChangeId(StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            // The ID pairs both enum values, so main 3 and other 7 give "3per7".
            return ((int)a_statToChange) + "per" + ((int)a_otherStat);
        }

        public override string GetStatChangeLine(float a_amount, StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            // The other stat's unit is shown as one: "+1 " for absolute stats, while 1/100 renders
            // as "+1%" for percentage stats.
            float otherStatAmount = PlayerStat.GetStatInfo(a_otherStat).ModificationType == StatModification.Absolute ? 1f : 1 / 100f;
            return GetStatChangeAmountText(a_amount, a_statToChange) + GetStatName(a_statToChange) + " per " + GetStatChangeAmountText(otherStatAmount, a_otherStat) + GetStatName(a_otherStat);
        }
    }
}

/*
 * Defines the contract for kinds of stat change: each kind stores or forwards modifiers, builds a
 * string ID that tells its display lines apart, and renders a coloured rich-text line. The helpers
 * turn an amount into a signed, coloured figure based on the stat's modification type and
 * helpfulness. CustomEventTriggerStatChange keeps a per-stat total that is pushed into PlayerStats
 * each time OnEventTriggered runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public abstract class CustomStatChange
    {
        public abstract float GetModifier(StatType a_mainStat, StatType a_otherStat = StatType.None);
        public abstract void AddModifier(float a_modifier, StatType a_statToChange, StatType a_otherStat = StatType.None);

        //Id is used in the StatChangesDisplay to identify reward lines
        public abstract string GetStatChangeId(StatType a_statToChange, StatType a_otherStat = StatType.None);

        public abstract string GetStatChangeLine(float a_amount, StatType a_statToChange, StatType a_otherStat = StatType.None);

        protected string GetStatName(StatType a_stat)
        {
            return PlayerStat.GetStatInfo(a_stat).StatName;
        }

        protected string GetStatChangeAmountText(float a_amount, StatType a_stat, bool a_includeTrailingSpace = true)
        {
            PlayerStat statInfo = PlayerStat.GetStatInfo(a_stat);
            return GetStatChangeAmountText(a_amount, statInfo.ModificationType, statInfo.StatIncreaseHelpfulness, a_includeTrailingSpace);
        }

        protected string GetStatChangeAmountText(float a_amount, StatModification a_modificationType, StatHelpfulness a_statIncreaseHelpfulness, bool a_includeTrailingSpace = true)
        {
            string color;
            // An increase to a stat where more is better, or a decrease where less is better, is
            // helpful, and zero counts as helpful for both. Any other pairing uses the harmful
            // colour.
            if ((a_statIncreaseHelpfulness == StatHelpfulness.Positive && a_amount >= 0) || (a_statIncreaseHelpfulness == StatHelpfulness.Negative && a_amount <= 0))
            {
                color = CustomStatOption.helpfulStatHex;
            }
            else
            {
                color = CustomStatOption.harmfulStatHex;
            }
            string retVal = string.Empty;
            retVal += $"<color={color}>";
            // Negative amounts already carry a minus sign from formatting, so only zero and above
            // get a plus; 0 shows as "+0".
            if (a_amount >= 0)
            {
                retVal += "+";
            }
            if (a_modificationType == StatModification.Absolute)
            {
                retVal += $"{a_amount.ToString("0.##")}";
            }
            else
            {
                // Percentages are fractions shown to one decimal place: 0.1234 becomes 123.4
                // tenths, rounds to 123, and shows as "12.3%".
                retVal += $"{(Mathf.RoundToInt((a_amount * 100f) * 10f) * 0.1f)}%";
            }
            retVal += $"</color>";
            if (a_includeTrailingSpace)
            {
                retVal += " ";
            }
            return retVal;
        }
    }

    public abstract class CustomEventTriggerStatChange : CustomStatChange
    {
        protected Dictionary<StatType, float> m_stats = new Dictionary<StatType, float>();

        public override float GetModifier(StatType a_mainStat, StatType a_otherStat = StatType.None)
        {
            if (!m_stats.ContainsKey(a_mainStat))
            {
                return 0f;
            }

            return m_stats[a_mainStat];
        }

        public override void AddModifier(float a_modifier, StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            if (m_stats.ContainsKey(a_statToChange))
            {
                m_stats[a_statToChange] += a_modifier;
                return;
            }
            m_stats.Add(a_statToChange, a_modifier);
        }

        /// <summary>
        /// Pushes every accumulated per-stat total into PlayerStats in one pass. The totals are
        /// kept, so each later trigger applies them again.
        /// </summary>
        public void OnEventTriggered()
        {
            PlayerStats playerStats = Singleton<PlayerStats>.Instance;
            foreach (KeyValuePair<StatType, float> item in m_stats)
            {
                playerStats.AddModifier(item.Value, item.Key, false, true);
            }
        }
    }
}

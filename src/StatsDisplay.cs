/*
 * Builds a rich-text list of every player stat into a TMP_Text each time the component is enabled,
 * colouring each value by whether its change helps or harms the player. Rerolls take their value
 * from the PerLevel stat handler instead of from PlayerStats.
 */
using UnityEngine;
using TMPro;
using System;

namespace Elvinor.FrogeSurvivors
{
    public class StatsDisplay : MonoBehaviour
    {
        [SerializeField]
        private GameObject rootObject;

        [SerializeField]
        private TMP_Text display;

        private void OnEnable()
        {
            UpdateAllStats();
        }

        private void UpdateAllStats()
        {
            PlayerStats playerStats = Singleton<PlayerStats>.Instance;

            string statsString = String.Empty;
            foreach (StatType statType in Enum.GetValues(typeof(StatType)))
            {
                // None and Amount are skipped, so only real stats produce lines.
                if (statType == StatType.None || statType == StatType.Amount) continue;

                PlayerStat statInfo = PlayerStat.GetStatInfo(statType);
                string statLine = String.Empty;
                string statPostFix = String.Empty;

                float statModifier = playerStats.GetStatModifier(statType);
                // For Rerolls the shown modifier is the PerLevel handler's total for that stat.
                if (statInfo.StatType == StatType.Rerolls)
                {
                    statModifier = Singleton<CustomStatChangeManager>.Instance
                        .GetStatChanger(StatChangeType.PerLevel)
                        .GetModifier(StatType.Rerolls, StatType.None);
                }

                // Start color tag
                statLine += "<color=";
                // Color gray if no change (equality)
                if (statModifier > 0.0001f) statLine += statInfo.StatIncreaseHelpfulness == StatHelpfulness.Positive ? CustomStatOption.helpfulStatHex : CustomStatOption.harmfulStatHex;
                else if (statModifier < -0.0001f) statLine += statInfo.StatIncreaseHelpfulness == StatHelpfulness.Positive ? CustomStatOption.harmfulStatHex : CustomStatOption.helpfulStatHex;
                else statLine += CustomStatOption.neutralStatHex;
                // Finish color tag
                statLine += ">";

                // Default-type stats show as signed percentages with one decimal: 0.1234 times
                // 1000 is 123.4, rounds to 123, then times 0.1 gives +12.3%. Other stats add the
                // base value and round to a whole number, so a base of 10 plus 2.6 shows 13.
                if (statInfo.ModificationType == default)
                {
                    // Add "+" to positive numbers
                    statLine += statModifier >= 0 ? "+" : "";
                    statPostFix += "%";
                    statModifier = Mathf.RoundToInt(statModifier * 100 * 10) * 0.1f;
                }
                else
                {
                    statModifier += playerStats.GetBaseValue(statType);
                    statModifier = Mathf.RoundToInt(statModifier);
                }

                statPostFix += "</color>";

                // line-height=0 before the newline keeps the right-aligned value on the same
                // visual row as the left-aligned name, and the 0.# format drops a trailing .0.
                statsString += $"<align=left>{statInfo.StatName}<line-height=0>\n<align=right>{statLine}{String.Format("{0:0.#}", statModifier)}{statPostFix}<line-height=1.35em>\n";

                switch (statType)
                {
                    // One-line stats 
                    case StatType.GemGain:
                    case StatType.Knockback:
                    case StatType.FishSpawns:
                        // These stats get an extra short blank line after them.
                        statsString += "<line-height=0.75em>\n";
                        break;
                    default: break;
                }
            }

            display.text = statsString;
        }
    }
}

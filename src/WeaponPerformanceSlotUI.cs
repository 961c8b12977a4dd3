/*
 * Builds one weapon's rich-text tooltip: total damage and DPS, then one row per weapon stat, each
 * with its label on the left and its value on the right.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace Elvinor.FrogeSurvivors
{
    public class WeaponPerformanceSlotUI : MonoBehaviour
    {
        public Image weaponImage;
        public TMP_Text weaponLevel;
        public TMP_Text damageTooltip;

        public void UpdateTooltip(int a_damage, int a_dps, PlayerWeapon a_weapon)
        {
            // Each <line-height=0> before a newline puts the right-aligned value on the same
            // visual line as its left-aligned label; <line-height=1.30em> restores the spacing for
            // the next row.
            damageTooltip.text =
$"<align=left>Damage: <line-height=0>" +
$"\n<align=right>{a_damage}" +

$"<line-height=1.30em>" +
$"\n<align=left>DPS:    <line-height=0>" +
$"\n<align=right>{a_dps}" +

$"<line-height=1.30em>" +
$"\n\n" +
GetStatLine(StatType.Amount,            a_weapon.CurrentAmountMod + a_weapon.BaseAmount, true) +
GetStatLine(StatType.Piercing,          Mathf.Min(999f, a_weapon.CurrentPiercingMod + a_weapon.BasePiercing), true) +
GetStatLine(StatType.Damage,            a_weapon.CurrentDamageMod) +
GetStatLine(StatType.AttackFrequency,   a_weapon.CurrentFrequencyMod) +
GetStatLine(StatType.CritChance,        a_weapon.CurrentCritChanceMod) +
GetStatLine(StatType.CritDamage,        a_weapon.CurrentCritDamageMod) +
GetStatLine(StatType.ProjectileSpeed,   a_weapon.CurrentProjectileSpeedMod) +
GetStatLine(StatType.AttackDuration,    a_weapon.CurrentDurationMod) +
GetStatLine(StatType.AttackSize,        a_weapon.CurrentSizeMod) +
GetStatLine(StatType.Knockback,         a_weapon.CurrentKnockbackMod);
        }

        private string GetStatLine(StatType a_stat, float a_statMod, bool a_isInt = false)
        {
            var stat = PlayerStat.GetStatInfo(a_stat);
            string statLine =
$"<align=left>{stat.StatName}<line-height=0>" +
$"\n<align=right>";

            statLine += "<color=";
            // Only a modifier above 0.0001 gets the helpful colour; zero and negative values get
            // the neutral colour.
            if (a_statMod > 0.0001f)
            {
                statLine += CustomStatOption.helpfulStatHex;
            }
            else
            {
                statLine += CustomStatOption.neutralStatHex;
            }
            statLine += ">";

            if (a_isInt)
            {
                statLine += Mathf.RoundToInt(a_statMod);
            }
            else
            {
                // A fractional modifier is shown as a percentage, so 0.25 becomes "+25%".
                statLine += "+";
                statLine += Mathf.RoundToInt(a_statMod * 100);
                statLine += "%";
            }

            statLine += "</color>";
            statLine += "<line-height=1.30em>\n";
            return statLine;
        }
    }
}

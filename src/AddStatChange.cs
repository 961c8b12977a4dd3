/*
 * A stat change kind that writes straight into PlayerStats and keeps no storage of its own, so
 * reading and adding both act on the player's modifier for the main stat. The second stat
 * parameter is ignored throughout.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class AddStatChange : CustomStatChange
    {
        public override float GetModifier(StatType a_mainStat, StatType a_otherStat = StatType.None)
        {
            return Singleton<PlayerStats>.Instance.GetStatModifier(a_mainStat);
        }

        public override void AddModifier(float a_modifier, StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            Singleton<PlayerStats>.Instance.AddModifier(a_modifier, a_statToChange, false, true);
        }

        public override string GetStatChangeId(StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            // The ID is the stat's enum value followed by "add", so a value of 3 gives "3add".
            return ((int)a_statToChange) + "add";
        }

        public override string GetStatChangeLine(float a_amount, StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            return GetStatChangeAmountText(a_amount, a_statToChange) + GetStatName(a_statToChange);
        }
    }
}

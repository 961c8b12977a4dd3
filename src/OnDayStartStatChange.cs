/*
 * Labels an accumulated per-stat change as applying at the start of each day. The "dayS" ID suffix
 * keeps its display lines apart from other kinds for the same stat.
 */
namespace Elvinor.FrogeSurvivors
{
    public class OnDayStartStatChange : CustomEventTriggerStatChange
    {
        public override string GetStatChangeId(StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            return ((int)a_statToChange) + "dayS";
        }

        public override string GetStatChangeLine(float a_amount, StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            return GetStatChangeAmountText(a_amount, a_statToChange) + GetStatName(a_statToChange) + " at the start of each day";
        }
    }
}

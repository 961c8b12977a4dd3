/*
 * Labels an accumulated per-stat change as triggered by collecting an apple. Its ID, "3appleP" for
 * an enum value of 3, keeps these lines apart from other kinds for the same stat.
 */
namespace Elvinor.FrogeSurvivors
{
    public class OnApplePickupStatChange : CustomEventTriggerStatChange
    {
        public override string GetStatChangeId(StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            return ((int)a_statToChange) + "appleP";
        }

        public override string GetStatChangeLine(float a_amount, StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            return GetStatChangeAmountText(a_amount, a_statToChange) + GetStatName(a_statToChange) + " when an apple is collected";
        }
    }
}

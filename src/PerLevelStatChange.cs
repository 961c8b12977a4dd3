/*
 * An accumulated per-stat change applied in full on every level-up. The level number passed to
 * OnLevelUp is ignored, and the "lv" ID suffix separates its display lines.
 */
namespace Elvinor.FrogeSurvivors
{
    public class PerLevelStatChange : CustomEventTriggerStatChange
    {
        public void OnLevelUp(int a_level)
        {
            OnEventTriggered();
        }

        public override string GetStatChangeId(StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            return ((int)a_statToChange) + "lv";
        }

        public override string GetStatChangeLine(float a_amount, StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            return GetStatChangeAmountText(a_amount, a_statToChange) + GetStatName(a_statToChange) + " on level up";
        }
    }
}

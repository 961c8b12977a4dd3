/*
 * An accumulated per-stat change applied in full each time a weapon is harvested. The "wpH" ID
 * suffix separates its display lines from other kinds for the same stat.
 */
namespace Elvinor.FrogeSurvivors
{
    public class OnWeaponHarvestStatChange : CustomEventTriggerStatChange
    {
        /// <summary>
        /// The plot argument is ignored; it only lets the method take a FarmingPlot.
        /// </summary>
        public void OnWeaponHarvest(FarmingPlot a_plot)
        {
            OnEventTriggered();
        }

        public override string GetStatChangeId(StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            return ((int)a_statToChange) + "wpH";
        }

        public override string GetStatChangeLine(float a_amount, StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            return GetStatChangeAmountText(a_amount, a_statToChange) + GetStatName(a_statToChange) + " when a weapon is harvested";
        }
    }
}

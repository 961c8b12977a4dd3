/*
 * An accumulated per-stat change applied in full each time a crop is harvested. The "cropH" ID
 * suffix separates its display lines from other kinds for the same stat.
 */
namespace Elvinor.FrogeSurvivors
{
    public class OnCropHarvestStatChange : CustomEventTriggerStatChange
    {
        /// <summary>
        /// The plot argument is ignored; it only lets the method take a FarmingPlot.
        /// </summary>
        public void OnCropHarvest(FarmingPlot a_plot)
        {
            OnEventTriggered();
        }

        public override string GetStatChangeId(StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            return ((int)a_statToChange) + "cropH";
        }

        public override string GetStatChangeLine(float a_amount, StatType a_statToChange, StatType a_otherStat = StatType.None)
        {
            return GetStatChangeAmountText(a_amount, a_statToChange) + GetStatName(a_statToChange) + " when a crop is harvested";
        }
    }
}

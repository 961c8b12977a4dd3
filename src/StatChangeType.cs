/*
 * Three enums describing a stat change: how it applies, whether it helps, and whether its amount
 * is a percentage or an absolute value.
 */
namespace Elvinor.FrogeSurvivors
{
    public enum StatChangeType
    {
        /// <summary>
        /// All three enums number from 0, so unset fields read as Add, Positive and Percentage.
        /// </summary>
        Add,
        Effectiveness,
        PerLevel,
        WithOtherStat,
        OnCropHarvest,
        OnWeaponHarvest,
        OnOreMined,
        OnFishCaught,
        OnDayStart,
        OnApplePickup,
    }

    public enum StatHelpfulness
    {
        Positive,
        Negative,
        Neutral,
    }

    public enum StatModification
    {
        Percentage,
        Absolute,
    }
}

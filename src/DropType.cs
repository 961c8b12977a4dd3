/*
 * Drop kinds; Exp is 0 and so is the default of an unset DropType.
 */
namespace Elvinor.FrogeSurvivors
{
    public enum DropType
    {
        Exp,
        RunCurrency,
        MetaCurrency,
        WeaponDrop,
    }
}

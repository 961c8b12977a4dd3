/*
 * Fish rarities 1 to 5, with 0 reserved as Invalid for unset values.
 */
namespace Elvinor.FrogeSurvivors
{
    public enum FishRarity
    {
        Invalid = 0,
        Common = 1,
        Uncommon = 2,
        Rare = 3,
        Epic = 4,
        Legendary = 5,
    }
}

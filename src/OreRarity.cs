/*
 * Ore rarities 1 to 4, with 0 as Invalid; unlike FishRarity, there is no Legendary.
 */
namespace Elvinor.FrogeSurvivors
{
    public enum OreRarity
    {
        Invalid = 0,
        Common = 1,
        Uncommon = 2,
        Rare = 3,
        Epic = 4,
    }
}

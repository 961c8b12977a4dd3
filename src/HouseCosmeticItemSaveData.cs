/*
 * Unlocked and selected flags for one house cosmetic item; both default to false.
 */
namespace Elvinor.FrogeSurvivors
{
    public struct HouseCosmeticItemSaveData
    {
        public bool unlocked;
        public bool selected;
    }
}

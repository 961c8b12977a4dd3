/*
 * Level-up reward rarities, numbered 0 (Common) through 4 (Legendary).
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public enum LevelUpRewardRarity
    {
        Common,
        Uncommon,
        Rare,
        Epic,
        Legendary,
    }
}

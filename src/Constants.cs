/*
 * Holds shared layer indices, a tag and scene names. The layer fields are resolved once through
 * LayerMask.NameToLayer when the class is initialized, and are -1 for any name the project does
 * not define.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public static class Constants
    {
        public static readonly int playerLayer = LayerMask.NameToLayer("Player");
        public static readonly int enemyLayer = LayerMask.NameToLayer("Enemy");
        public static readonly int windLayer = LayerMask.NameToLayer("Wind");

        public static readonly string playerSpriteTag = "PlayerSprite";

        public static readonly string MAIN_MENU_SCENE_NAME = "MainMenu";
        public static readonly string GARDEN_SCENE_NAME = "Garden";
        public static readonly string HOUSE_MENU_SCENE_NAME = "HouseInterior";
        public static readonly string FIRST_LEVEL_SCENE_NAME = "SummerGameplay";
    }
}

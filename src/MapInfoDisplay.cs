/*
 * Fills the map preview panel from an EnemyWavesProps. A map locked behind an achievement shows a
 * blocked image, its name and the achievement's condition followed by " to unlock"; an unlocked
 * map shows its own image, name and description.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class MapInfoDisplay : MonoBehaviour
    {
        [SerializeField] private Image mapImage;
        [SerializeField] private TMP_Text mapNameDisplay;
        [SerializeField] private TMP_Text mapInfoDisplayDisplay;
        
        [SerializeField] private Sprite achievementBlockedSprite;

        public void UpdateMap(EnemyWavesProps a_mapData)
        {
            if (a_mapData.IsAchievementLocked())
            {
                mapImage.sprite = achievementBlockedSprite;

                mapNameDisplay.text = a_mapData.MapName;
                // For an achievement-locked map, the unlock condition replaces the map
                // description.
                mapInfoDisplayDisplay.text = a_mapData.AchievementData.condition + " to unlock";
                return;
            }
            
            mapImage.sprite = a_mapData.MapSprite;

            mapNameDisplay.text = a_mapData.MapName;
            mapInfoDisplayDisplay.text = a_mapData.MapDescription;
        }
    }
}

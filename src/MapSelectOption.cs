/*
 * Represents one clickable map entry bound to an EnemyWavesProps asset. On enable it shows the map
 * image, or a blocked sprite when the map is achievement-locked. It ignores clicks on a locked map
 * and forwards clicks and hovers to the MapSelectMenu it finds on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class MapSelectOption : MonoBehaviour
    {
        [SerializeField] private EnemyWavesProps mapProps;
        
        [SerializeField] private Image mapImage;
        [SerializeField] private Sprite achievementBlockedSprite;

        private MapSelectMenu m_mapSelect;

        private void Awake()
        {
            m_mapSelect = FindObjectOfType<MapSelectMenu>(true);
        }


        private void OnEnable()
        {
            // The lock is checked on every enable, so a newly unlocked map shows its image the
            // next time the entry is shown.
            if (mapProps.IsAchievementLocked())
            {
                mapImage.sprite = achievementBlockedSprite;
                return;
            }
            mapImage.sprite = mapProps.MapSprite;
        }

        public void OnSelected()
        {
            if (mapProps.IsAchievementLocked())
            {
                return;
            }
            m_mapSelect.OnMapSelected(mapProps);
        }

        public void OnHover()
        {
            if (!m_mapSelect)
            {
                // Runs the lookup from Awake again when the menu has not been found yet, before
                // forwarding the hover.
                Awake();
            }
            m_mapSelect.OnMapHovered(mapProps);
        }
    }   
}

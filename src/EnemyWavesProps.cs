/*
 * Map asset that holds the global enemy multipliers, the map's spawn waves, and its display and
 * unlock data. EnemySpawner instantiates a copy of the selected asset, sorts its waves and applies
 * the multipliers to each wave. The remaining properties give the map's name, scene, sprite,
 * description and unlock state.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NaughtyAttributes;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    [CreateAssetMenu(fileName = "New EnemyWavesProps", menuName = "Custom Props/EnemyWavesProps", order = 0)]
    public class EnemyWavesProps : ScriptableObject
    {
        [SerializeField] private float globalSpawnAmountMultiplier = 1f;
        [SerializeField] private float globalHealthMultiplier = 1f;
        [SerializeField] private float globalDamageMultiplier = 1f;
        [SerializeField] private float globalMoveSpeedMultiplier = 1f;
        [SerializeField] private float globalEnemyYieldMultiplier = 1f;
        [SerializeField] private float metaCurrencyMultiplier = 1f;
        [SerializeField] private List<SpawnWave> spawnWaves = new List<SpawnWave>();

        [SerializeField] private MapType mapType;
        [SerializeField] private Sprite mapSprite;
        [SerializeField] private string mapDescription;
        [SerializeField, Scene] private string sceneToLoad;
        [SerializeField] private Achievement unlockCondition;

        public List<SpawnWave> SpawnWaves { get => spawnWaves; }
        /// <summary>
        /// Inserts a space before an uppercase letter that follows a lowercase one, or before an
        /// uppercase letter (not at the start) that begins a lowercase run. A name such as
        /// DarkSwamp becomes "Dark Swamp", and ABCSwamp becomes "ABC Swamp".
        /// </summary>
        public string MapName { get => Regex.Replace(mapType.ToString(), "((?<=\\p{Ll})\\p{Lu})|((?!\\A)\\p{Lu}(?>\\p{Ll}))", " $0"); }
        public MapType MapType { get => mapType; }
        public string SceneToLoad { get => sceneToLoad; }
        public Sprite MapSprite { get => mapSprite; }
        public string MapDescription { get => mapDescription; }
        /// <summary>
        /// Looks up the tracker on every access.
        /// </summary>
        public AchievementInstance AchievementData { get => AchievementTracker.Instance.GetAchievementData(unlockCondition); }

        public bool IsAchievementLocked()
        {
            // Achievement.None means the map is always unlocked, and the check short-circuits so
            // the tracker is not queried.
            return unlockCondition != Achievement.None && !AchievementData.isComplete;
        }

        public float GlobalSpawnAmountMultiplier { get => globalSpawnAmountMultiplier; }
        public float GlobalHealthMultiplier { get => globalHealthMultiplier; }
        public float GlobalDamageMultiplier { get => globalDamageMultiplier; }
        public float GlobalMoveSpeedMultiplier { get => globalMoveSpeedMultiplier; }
        public float GlobalEnemyYieldMultiplier { get => globalEnemyYieldMultiplier; }
        public float MetaCurrencyMultiplier { get => metaCurrencyMultiplier; }
    }
}

/*
 * Describes a playable character as an asset: its prefab, Character value, unlocking achievement,
 * custom level rewards and stats. The lock state is looked up from AchievementTracker on each
 * call, and the display name is built from the enum value's text.
 */
using NaughtyAttributes;
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class BaseCharacterProps : ScriptableObject
    {
        public StatValuePair[] baseStats = new StatValuePair[0];
    }

    [CreateAssetMenu(fileName = "New CharacterProps", menuName = "Custom Props/CharacterProps", order = 0)]
    public class CharacterProps : ScriptableObject
    {
        public AchievementInstance AchievementData => Singleton<AchievementTracker>.Instance.GetAchievementData(unlockCondition);

        public GameObject characterPrefab;
        public Character character;
        public Achievement unlockCondition = Achievement.None;

        public CustomLevelReward[] customFunctionalityPrefabs = new CustomLevelReward[0];

        public CustomStatOption[] characterStats = new CustomStatOption[0];

        public bool IsAchievementLocked()
        {
            // A character whose unlockCondition is None is never locked, and no achievement
            // lookup is made for it.
            return unlockCondition != Achievement.None && !AchievementData.isComplete;
        }

        public string GetCharacterName()
        {
            // A space goes only between a lowercase letter and the capital after it, so AbCd
            // becomes "Ab Cd", while a run of capitals or digits stays joined.
            return Regex.Replace(character.ToString(), "([a-z])([A-Z])", "$1 $2");
        }
    }
}

/*
 * Holds the run's stat modifiers per StatType and the rules for turning them into final values.
 * Awake builds a zero modifier and an empty callback slot for every stat except None, then applies
 * starting stats from persistent upgrade tiers and the selected character. AddModifier is the path
 * that changes a modifier here: it scales by the stat's effectiveness, clamps to the stat's
 * limits, fires that stat's callbacks and passes the applied change on to linked stats. PlayerStat
 * supplies per-stat limits and display names, and the static percentage helpers turn a modifier
 * into a scaled value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerStats : Singleton<PlayerStats>
    {
        /// <summary>
        /// Modifier per stat, starting at 0; through GetPercentageStatResult a value of 0.25 scales
        /// a base by 1.25.
        /// </summary>
        private Dictionary<StatType, float> m_statModifiers = new Dictionary<StatType, float>();

        [SerializeField] private BaseCharacterProps baseStatData;
        [SerializeField] private int startRerollsPerLevel = 2;

        /// <summary>
        /// One combined delegate per stat, null until something registers through
        /// AddStatChangeCallback.
        /// </summary>
        private Dictionary<StatType, UnityAction> statChangeCallbacks = new Dictionary<StatType, UnityAction>();

        public Dictionary<StatType, float> StatModifiers => m_statModifiers;

        protected override void Awake()
        {
            base.Awake();

            foreach (StatType statType in System.Enum.GetValues(typeof(StatType)))
            {
                // None gets no entries, so passing None to AddModifier, GetStatModifier or
                // AddStatChangeCallback throws on the missing key.
                if (statType == StatType.None) continue;
                m_statModifiers.Add(statType, 0);
                statChangeCallbacks.Add(statType, null);
            }

            // Runs after the loop, so both dictionaries already hold every stat when anything
            // reads or registers against them.
            InitAchievementCallbacks();
            ApplyStartingStats();
        }

        public void AddModifier(float a_modifier, StatType a_stat, bool a_fromOtherStat = false, bool a_useEffModifier = true)
        {
            CustomStatChangeManager changeManager = Singleton<CustomStatChangeManager>.Instance;

            if (a_useEffModifier)
            {
                // Effectiveness for this stat, floored at -1 so the factor 1 + eff is never
                // negative: eff 0.5 turns 10 into 15, and eff -3 is raised to -1, which turns any
                // change into 0.
                float effModifier = Mathf.Max(-1f, ((EffectivenessStatChange)changeManager.GetStatChanger(StatChangeType.Effectiveness)).GetModifier(a_stat));
                a_modifier *= 1f + effModifier;
            }

            float oldValue = m_statModifiers[a_stat];
            // Clamped against the PlayerStat limits, ±999.99 for percentage stats and the full
            // float range for absolute ones.
            float valueAfterChange = GetClampedValueForStat(m_statModifiers[a_stat] + a_modifier, a_stat);
            m_statModifiers[a_stat] = valueAfterChange;

            // The change actually applied after clamping, which can be smaller than the requested
            // amount; this is what linked stats receive.
            float statDifferenceAfterChange = valueAfterChange - oldValue;

            // Fires after the new value is stored, so callbacks reading GetStatModifier see the
            // updated number.
            statChangeCallbacks[a_stat]?.Invoke();

            //Only stat changes NOT triggered from other stat changes can trigger other stat changes
            if (!a_fromOtherStat)
            {
                ((WithOtherStatStatChange)changeManager.GetStatChanger(StatChangeType.WithOtherStat)).OnStatChanged(statDifferenceAfterChange, a_stat);
            }
        }

        /// <summary>
        /// Goes through the main overload with its defaults, so effectiveness scaling and
        /// linked-stat propagation both apply.
        /// </summary>
        public void AddModifier(StatValuePair a_statValue)
        {
            AddModifier(a_statValue.value, a_statValue.statType);
        }

        public float GetStatModifier(StatType a_stat)
        {
            return m_statModifiers[a_stat];
        }

        public float GetBaseAdd(StatType a_stat)
        {
            // Plain sum of base and modifier, for example base 100 with modifier 20 gives 120.
            return GetBaseValue(a_stat) + GetStatModifier(a_stat);
        }

        public float GetBasePercentageStatResult(StatType a_stat)
        {
            return GetPercentageStatResult(GetBaseValue(a_stat), a_stat);
        }

        public float GetPercentageStatResult(float a_baseValue, StatType a_stat)
        {
            return GetPercentageStatResult(a_baseValue, GetStatModifier(a_stat));
        }

        public float GetPercentageStatInverseResult(float a_baseValue, StatType a_stat)
        {
            return GetPercentageStatInverseResult(a_baseValue, GetStatModifier(a_stat));
        }

        /// <summary>
        /// Positive modifiers multiply and zero or negative ones divide, so a positive base stays
        /// positive: base 10 gives 15 at 0.5, 10 at 0 and about 6.67 at -0.5.
        /// </summary>
        public static float GetPercentageStatResult(float a_base, float a_modifier)
        {
            if (a_modifier > 0)
            {
                return a_base * (1 + a_modifier);
            }
            else
            {
                return a_base / (1 + Mathf.Abs(a_modifier));
            }
        }

        /// <summary>
        /// Mirror of GetPercentageStatResult: base 10 gives about 6.67 at 0.5, 10 at 0 and 15 at
        /// -0.5.
        /// </summary>
        public static float GetPercentageStatInverseResult(float a_base, float a_modifier)
        {
            if (a_modifier > 0)
            {
                return a_base / (1 + a_modifier);
            }
            else
            {
                return a_base * (1 + Mathf.Abs(a_modifier));
            }
        }

        public void AddStatChangeCallback(UnityAction a_callback, StatType a_stat)
        {
            // Delegate += works on the null starting slot, so the first registration simply
            // becomes the stored delegate.
            statChangeCallbacks[a_stat] += a_callback;
        }

        private float GetClampedValueForStat(float a_value, StatType a_stat)
        {
            return PlayerStat.GetStatInfo(a_stat).Limits.GetClampedValue(a_value);
        }

        public float GetBaseValue(StatType a_stat)
        {
            float baseValue = 0;

            // The first entry matching the stat wins; a stat with no entry has a base value of 0.
            for (int i = 0; i < baseStatData.baseStats.Length; i++)
            {
                if (baseStatData.baseStats[i].statType == a_stat)
                {
                    baseValue = baseStatData.baseStats[i].value;
                    break;
                }
            }

            return baseValue;
        }

        private void InitAchievementCallbacks()
        {
            AchievementTracker tracker = Singleton<AchievementTracker>.Instance;
            tracker.InitStatAchievementCallbacks();
        }

        /// <summary>
        /// Builds starting stats in a fixed order: clears the change manager, sets rerolls per
        /// level, spawns the character's custom functionality in gameplay scenes only, applies
        /// non-effectiveness persistent upgrades and character stats, and only then the
        /// effectiveness ones, so effectiveness changes land after every other starting change.
        /// </summary>
        private void ApplyStartingStats()
        {
            CustomStatChangeManager changeManager = Singleton<CustomStatChangeManager>.Instance;

            List<PersistentStatUpgrade> effectivenessUpgrades = new List<PersistentStatUpgrade>();
            List<CustomStatOption> effectivenessOptions = new List<CustomStatOption>();

            PersistentUpgrades persistentUpgrades = Singleton<PersistentUpgrades>.Instance;
            changeManager.ClearAllStats();

            changeManager.GetStatChanger(StatChangeType.PerLevel).AddModifier(startRerollsPerLevel, StatType.Rerolls, StatType.None);

            if (!Singleton<GameStateManager>.Instance.IsInNonGameplayScene)
            {
                foreach (CustomLevelReward customReward in Singleton<CharacterSelectionHolder>.Instance.SelectedCharacterProps.customFunctionalityPrefabs)
                {
                    Singleton<CustomRewardHolder>.Instance.SpawnReward(customReward);
                }
            }

            foreach (KeyValuePair<PersistentStatUpgrade, int> item in persistentUpgrades.Variables.upgradeTiers)
            {
                if (item.Key.statData.statChangeType == StatChangeType.Effectiveness)
                {
                    effectivenessUpgrades.Add(item.Key);
                    continue;
                }

                // Stat value times saved tier, so an upgrade still at tier 0 adds nothing.
                float upgradeAmount = persistentUpgrades.GetUpgradeModifier(item.Key);
                changeManager.AddModifier(upgradeAmount, item.Key.statData);
            }

            foreach (CustomStatOption statOption in Singleton<CharacterSelectionHolder>.Instance.SelectedCharacterProps.characterStats)
            {
                if (statOption.statChangeType == StatChangeType.Effectiveness)
                {
                    effectivenessOptions.Add(statOption);
                    continue;
                }

                statOption.ApplyStatChange();
            }

            foreach (PersistentStatUpgrade upgrade in effectivenessUpgrades)
            {
                float upgradeAmount = persistentUpgrades.GetUpgradeModifier(upgrade);
                changeManager.AddModifier(upgradeAmount, upgrade.statData);
            }

            foreach (CustomStatOption option in effectivenessOptions)
            {
                option.ApplyStatChange();
            }
        }
    }

    [System.Serializable]
    public class StatValuePair
    {
        public StatType statType;
        public float value;

        public StatValuePair(StatType a_type, float a_value)
        {
            statType = a_type;
            value = a_value;
        }
    }

    public class StatList : List<StatType>
    {

    }

    /// <summary>
    /// Every member except None needs an AddStatInfo entry, since GetStatInfo and the clamping in
    /// AddModifier look it up.
    /// </summary>
    public enum StatType
    {
        None,

        //Base Stats
        MaxHealth,
        HealthRegen,
        Resistance,
        MoveSpeed,
        PickupRange,
        ExpGain,
        CoinGain,
        GemGain,
        CritChance,
        CritDamage,

        //Combat Stats
        Damage,
        AttackFrequency,
        AttackDuration,
        Amount,
        Piercing,
        ProjectileSpeed,
        AttackSize,
        Knockback,

        //Farming Stats
        PlantingSpeed,
        WateringSpeed,
        WateringRange,
        WaterCapacity,

        CropThirst,
        CropYield,
        CropGrowthSpeed,

        MiningSpeed,
        MiningYield,
        OreSpawns,

        FishingSpeed,
        FishingYield,
        FishSpawns,

        //Non-positive stats
        ShopPrices,
        EnemySpawns,
        EnemyHealth,
        EnemyDamage,
        EnemySpeed,

        //Item Effects
        AppleHealing,
        AppleSpawns,

        Rerolls,

        EnemyLootYield
    }

    public class PlayerStat
    {
        /// <summary>
        /// Filled all at once on the first lookup of any stat not yet present.
        /// </summary>
        private static Dictionary<StatType, PlayerStat> s_statsInfo = new Dictionary<StatType, PlayerStat>();

        public static PlayerStat GetStatInfo(StatType a_stat)
        {
            // InitAllStatInfos uses Add, so it must only run against an empty dictionary; a stat
            // left out of it would trigger a second run that throws on the keys already present.
            if(!s_statsInfo.ContainsKey(a_stat))
            {
                InitAllStatInfos();
            }

            return s_statsInfo[a_stat];
        }

        static void InitAllStatInfos()
        {
            // Base Stats
            AddStatInfo(StatType.MaxHealth, StatModification.Absolute, StatHelpfulness.Positive);
            AddStatInfo(StatType.HealthRegen, StatModification.Absolute, StatHelpfulness.Positive);
            AddStatInfo(StatType.Resistance, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.MoveSpeed, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.PickupRange, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.ExpGain, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.CoinGain, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.GemGain, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.CritChance, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.CritDamage, StatModification.Percentage, StatHelpfulness.Positive);

            // Combat Stats
            AddStatInfo(StatType.Damage, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.AttackFrequency, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.AttackDuration, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.Amount, StatModification.Absolute, StatHelpfulness.Positive);
            AddStatInfo(StatType.Piercing, StatModification.Absolute, StatHelpfulness.Positive);
            AddStatInfo(StatType.ProjectileSpeed, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.AttackSize, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.Knockback, StatModification.Percentage, StatHelpfulness.Positive);

            // Farming stats
            AddStatInfo(StatType.PlantingSpeed, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.WateringSpeed, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.WateringRange, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.WaterCapacity, StatModification.Absolute, StatHelpfulness.Positive);

            AddStatInfo(StatType.CropThirst, StatModification.Percentage, StatHelpfulness.Negative);
            AddStatInfo(StatType.CropYield, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.CropGrowthSpeed, StatModification.Percentage, StatHelpfulness.Positive);

            AddStatInfo(StatType.MiningSpeed, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.MiningYield, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.OreSpawns, StatModification.Percentage, StatHelpfulness.Positive);

            AddStatInfo(StatType.FishingSpeed, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.FishingYield, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.FishSpawns, StatModification.Percentage, StatHelpfulness.Positive);

            // Non-positive stats
            AddStatInfo(StatType.ShopPrices, StatModification.Percentage, StatHelpfulness.Negative);
            AddStatInfo(StatType.EnemySpawns, StatModification.Percentage, StatHelpfulness.Negative);
            AddStatInfo(StatType.EnemyHealth, StatModification.Percentage, StatHelpfulness.Negative);
            AddStatInfo(StatType.EnemyDamage, StatModification.Percentage, StatHelpfulness.Negative);
            AddStatInfo(StatType.EnemySpeed, StatModification.Percentage, StatHelpfulness.Negative);

            // Item stats
            AddStatInfo(StatType.AppleHealing, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.AppleSpawns, StatModification.Percentage, StatHelpfulness.Positive);
            AddStatInfo(StatType.Rerolls, StatModification.Absolute, StatHelpfulness.Positive);

            //Misc
            AddStatInfo(StatType.EnemyLootYield, StatModification.Percentage, StatHelpfulness.Positive);
        }

        static void AddStatInfo(StatType a_stat, StatModification a_modification, StatHelpfulness a_statIncreaseHelpfulness = StatHelpfulness.Positive)
        {
            // Percentage stats are bounded to ±999.99; absolute stats get the whole float range
            // below.
            MinMaxValue limits = new MinMaxValue(-999.99f, 999.99f);

            if (a_modification == StatModification.Absolute)
            {
                limits = new MinMaxValue(float.MinValue, float.MaxValue);
            }

            // Inserts a space wherever a lowercase letter is followed by an uppercase one, so
            // CropGrowthSpeed becomes "Crop Growth Speed", while single words such as Damage are
            // unchanged.
            string statName = System.Text.RegularExpressions.Regex.Replace(a_stat.ToString(), "([a-z])([A-Z])", "$1 $2");
            s_statsInfo.Add(a_stat, new PlayerStat(a_stat, a_modification, a_statIncreaseHelpfulness, limits, statName));
        }

        public PlayerStat(StatType a_type, StatModification a_modification, StatHelpfulness a_statIncreaseHelpfulness, MinMaxValue a_limits, string a_statName)
        {
            StatType = a_type;
            ModificationType = a_modification;
            StatIncreaseHelpfulness = a_statIncreaseHelpfulness;
            Limits = a_limits;
            StatName = a_statName;
        }

        public StatType StatType { get; private set; }

        public StatModification ModificationType { get; private set; }

        public StatHelpfulness StatIncreaseHelpfulness { get; private set; }

        public MinMaxValue Limits { get; private set; }

        public string StatName { get; private set; }
    }
}

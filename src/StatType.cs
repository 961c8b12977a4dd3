namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Implicit ordinals from 0, so inserting a member shifts every later value.
    /// </summary>
    public enum StatChangeType
    {
        Add,
        Effectiveness,
        PerLevel,
        WithOtherStat,
        OnCropHarvest,
        OnWeaponHarvest,
        OnOreMined,
        OnFishCaught,
        OnDayStart,
        OnApplePickup,
    }

    public enum StatHelpfulness
    {
        Positive,
        Negative,
        Neutral,
    }

    /// <summary>
    /// Percentage is ordinal 0 and therefore the default value.
    /// </summary>
    public enum StatModification
    {
        Percentage,
        Absolute,
    }

    public enum StatType
    {
        /// <summary>
        /// None is -1, so MaxHealth is 0 and the rest count up from it; a default-initialised
        /// StatType is MaxHealth, not None.
        /// </summary>
        None = -1,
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
        Damage,
        AttackFrequency,
        AttackDuration,
        Amount,
        Piercing,
        ProjectileSpeed,
        AttackSize,
        Knockback,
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
        ShopPrices,
        EnemySpawns,
        EnemyHealth,
        EnemyDamage,
        EnemySpeed,
        AppleHealing,
        AppleSpawns,
        Rerolls,
        EnemyLootYield,
    }
}

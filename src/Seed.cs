/*
 * Asset holding a plantable seed's growth, watering and yield settings, growth sprites and shop
 * data. The shop methods scale base cost and quantity linearly with the number of days passed from
 * TimeKeeper, so day one gives the base values.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    [CreateAssetMenu(fileName = "New SeedProps", menuName = "Custom Props/SeedProps", order = 0)]
    public class Seed : ScriptableObject
    {
        public const float MIN_GROWTH_TIME = 0f;
        public const float MAX_GROWTH_TIME =  140f;

        public const float MIN_WATER_FREQ = 0f;
        public const float MAX_WATER_FREQ = 60f;

        public const float MIN_YIELD =    0f;
        public const float MAX_YIELD = 1000f;

        [InfoBox("IMPORTANT: Be sure to add new seeds to the BuyableSeeds SO if you want them to appear in the shop")]
        public string seedName;
        public SeedType seedType;
        public Sprite seedBagSprite;
        public Sprite growthStartSprite;
        public Sprite growthMidSprite;
        public Sprite growthFinishSprite;

        [Tooltip("Total time to grow in seconds")]
        public float growthTime = 30;

        [Tooltip("How often water is required in seconds")]
        public float waterFrequency = 11;

        [ShowIf("IsExp")]
        [Tooltip("Amount of reward to be provided upon harvesting")]
        public float cropYield = 1f;

        [ShowIf("IsWeapon")]
        public PlayerWeapon weaponPrefab;

        public Color plantTint = Color.white;

        [Header("Shop Data")]
        public int dropProbabilityWeight = 100;
        [Tooltip("Base cost in shop")]
        public int baseCost = 10;
        public int baseShopQuantity = 10;
        public float dailyBaseCostMultiplier = 1f;
        public float dailyBaseQuantityMultiplier = 1.2f;

        public bool IsExp => seedType == SeedType.Exp;
        public bool IsWeapon => seedType == SeedType.Weapon;


        public int GetAdjustedCost()
        {
            // Adds (multiplier - 1) of the base cost for each day after the first, then applies
            // the ShopPrices stat and rounds. For example, base 10 with multiplier 1.5 on day 3
            // gives 10 + 10 * 0.5 * 2 = 20 before the stat.
            float dayAdjustedCost = baseCost + baseCost * (dailyBaseCostMultiplier - 1f) * (Singleton<TimeKeeper>.Instance.NumDaysPassed - 1);
            return Mathf.RoundToInt(Singleton<PlayerStats>.Instance.GetPercentageStatResult(dayAdjustedCost, StatType.ShopPrices));
        }

        public int GetAdjustedSeedQuantity()
        {
            return GetDaySeedQuantity(Singleton<TimeKeeper>.Instance.NumDaysPassed);
        }

        public int GetPreviousDaySeedQuantity()
        {
            return GetDaySeedQuantity(Singleton<TimeKeeper>.Instance.NumDaysPassed - 1);
        }

        private int GetDaySeedQuantity(int a_numDaysPassed)
        {
            // Uses the same linear growth as cost, capped at 999. With the defaults of 10 and 1.2,
            // day 4 gives 10 + 10 * 0.2 * 3 = 16, and the previous-day query on day 1 gives 8.
            float dayAdjustedQuantity = baseShopQuantity + baseShopQuantity * (dailyBaseQuantityMultiplier - 1f) * (a_numDaysPassed - 1);
            return Mathf.Min(Mathf.RoundToInt(dayAdjustedQuantity), 999);
        }
    }
}

/*
 * Runs one weapon: on a repeating cooldown it activates attack hitboxes, turns the weapon toward
 * the owner's facing, and deals damage, crits and knockback when a registered hitbox reports a
 * hit. Update counts the cooldown down and, once it drops below zero with no attack running,
 * starts AttackRoutine. That routine uses either the child hitboxes gathered in Awake or pooled
 * copies of hitboxPrefab, then restarts the cooldown, either at once or after every child hitbox
 * it used has switched off. Stat values combine this weapon's own modifiers with the shared
 * PlayerStats modifiers. OnEquipt must run before the first unpaused Update, because Update and
 * LevelUp write to the UI slot it assigns. Level credits build toward level-ups, and each level-up
 * hands the next queued reward option to a popup.
 */
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// Meant to be added on the same gameobject as a playercomponents script
    /// </summary>
    public class PlayerWeapon : MonoBehaviour
    {
        /// <summary>
        /// Read only by TryWeaponMaxLevelAchievements to choose which achievement to complete.
        /// </summary>
        [SerializeField] 
        private WeaponType weaponType;

        public WeaponType WeaponType => weaponType;

        [SerializeField] 
        private Sprite weaponSprite;

        public Sprite WeaponSprite => weaponSprite;

        public bool IsOwned { get; set; }


        /// <summary>
        /// None leaves the transform's rotation alone. Horizontal follows the owner's
        /// HorizontalAngle, and AllDirections follows LookAngle; in both cases rotationOffset is
        /// added first.
        /// </summary>
        [SerializeField, Tooltip("Determines how/if the weapon will be rotated around the player depending on their move direction")] 
        private RotationType rotationType;
        enum RotationType
        {
            None,
            Horizontal,
            AllDirections,
        }

        [SerializeField, Tooltip("A constant offset in degrees of the rotation angle (ex. 180 would flip rotation to opposite)")]
        private float rotationOffset;

        /// <summary>
        /// Only the part above 1 is scaled by the CritDamage stat. For 1.5, DamageEnemy scales 0.5
        /// and adds 1 back.
        /// </summary>
        [SerializeField]
        private float baseCritDamageMultiplier = 1.5f;

        [SerializeField] 
        private float baseDamage = 5f;

        /// <summary>
        /// StartCooldown takes the reciprocal of the modified value. For example, a modified
        /// frequency of 2 gives a 0.5 s cooldown.
        /// </summary>
        [SerializeField, Tooltip("Number of attacks per second (equivalent to 1 / attackCooldown)")] 
        private float baseFrequency = 1.5f;

        [SerializeField] 
        private float baseDuration = 0.3f;

        /// <summary>
        /// Only this weapon's Amount modifier is added, not the player-wide one. The sum is rounded
        /// and floored at MIN_AMOUNT.
        /// </summary>
        [SerializeField] 
        private float baseAmount = 1;

        /// <summary>
        /// The total Piercing modifier is added here as a flat count and is not capped. For
        /// example, base 2 with +1 gives 3, and the result is floored at MIN_PIERCING.
        /// </summary>
        [SerializeField, Tooltip(">= 999 means infinite piercing")] 
        private int basePiercing = 999;

        [SerializeField] 
        private float baseAttackSize = 1f;

        [SerializeField] 
        private float baseKnockback = 0.2f;

        /// <summary>
        /// A value of 1 means one guaranteed crit. Any amount above 1 buys extra crit rolls on the
        /// same hit; see DamageEnemy.
        /// </summary>
        [Header("Base Stats")] 
        [SerializeField] 
        private float baseCritChance;

        /// <summary>
        /// Passed, after modification, as the speed argument of each hitbox's SetMovement.
        /// </summary>
        [SerializeField] 
        private float baseSpeed;

        /// <summary>
        /// Copied in Awake into m_levelUpRewards. If it is left unset, that list stays empty and
        /// AddLevelCredit ignores every credit.
        /// </summary>
        [SerializeField]
        private WeaponLevelRewardsPairList levelUpRewardOptionsSO;

        [SerializeField, Tooltip("If true, all hitboxes will use the same look direction, determined when the first hitbox becomes active")]
        private bool consistentHitboxLookDirection;

        [SerializeField, Tooltip("If true, cooldown for the next activation start right when attack begins, otherwise waits until all hitboxes are deactivated. NOTE: REQUIRES POOLABLE PREFAB SET BELOW")]
        private bool cooldownStartsImmediately;

        /// <summary>
        /// Only used when cooldownStartsImmediately is set. Each projectile is then fetched from
        /// ObjectPool, and the child-hitbox count no longer limits the amount.
        /// </summary>
        [SerializeField, ShowIf(nameof(cooldownStartsImmediately))]
        private PoolableObject hitboxPrefab;

        [Header("Other Data")]
        [SerializeField] private float subsequentHitboxDelay = 0.1f;
        [SerializeField] private int numHitboxesBeforeDelay = 1;

        /// <summary>
        /// Every PlayerAttackHitbox under this object, inactive ones included, in
        /// GetComponentsInChildren order. AttackRoutine uses the first numProjectiles entries.
        /// </summary>
        List<PlayerAttackHitbox> m_attackHitboxes = new List<PlayerAttackHitbox>();
        List<WeaponLevelRewardsPair> m_levelUpRewards = new List<WeaponLevelRewardsPair>();
        PlayerStats m_playerStats;
        
        float m_currentCooldownTotal;
        /// <summary>
        /// Starting above zero delays the first attack by roughly 0.1 s of unpaused time.
        /// </summary>
        float m_cooldownCountdown = 0.1f;
        bool m_isActive;

        int m_currentLevel;
        int m_levelCredits;
        /// <summary>
        /// Grows by CREDITS_REQUIRED_INCREASE_PER_LEVEL after each level, so levels 1 to 5 need 2,
        /// 3, 4, 5 and 6 credits.
        /// </summary>
        int m_levelCreditsRequired = 2;
        int m_numHitboxesSinceDelay;

        const float MIN_DAMAGE = 1f;
        const int MIN_AMOUNT = 1;
        const int MIN_PIERCING = 0;
        const int CREDITS_REQUIRED_INCREASE_PER_LEVEL = 1;
        /// <summary>
        /// IsMaxLevel and the achievement check compare against this. AddLevelCredit instead stops
        /// leveling once the reward list runs out.
        /// </summary>
        const int MAX_LEVEL = 5;

        public int CurrentLevel => m_currentLevel;

        /// <summary>
        /// These expose this weapon's modifiers only, without the player-wide ones.
        /// </summary>
        public float CurrentAmountMod => GetWeaponStatModifier(StatType.Amount);
        public float CurrentCritChanceMod => GetWeaponStatModifier(StatType.CritChance);
        public float CurrentCritDamageMod => GetWeaponStatModifier(StatType.CritDamage);
        public float CurrentDamageMod => GetWeaponStatModifier(StatType.Damage);
        public float CurrentFrequencyMod => GetWeaponStatModifier(StatType.AttackFrequency);
        public float CurrentDurationMod => GetWeaponStatModifier(StatType.AttackDuration);
        public float CurrentPiercingMod => GetWeaponStatModifier(StatType.Piercing);
        public float CurrentProjectileSpeedMod => GetWeaponStatModifier(StatType.ProjectileSpeed);
        public float CurrentSizeMod => GetWeaponStatModifier(StatType.AttackSize);
        public float CurrentKnockbackMod => GetWeaponStatModifier(StatType.Knockback);
        public bool IsMaxLevel => m_currentLevel >= MAX_LEVEL;
        public int LevelCredits => m_levelCredits;

        public float BaseAmount => baseAmount;
        public float BasePiercing => basePiercing;
        public float BaseCritMultiplier => baseCritDamageMultiplier;

        [SerializeField, TextArea]
        string weaponDescription;
        public string Description => weaponDescription;

        public float TotalDamage { get; private set; }
        public float TimeEquipt { get; private set; }

        /// <summary>
        /// Average damage per second since OnEquipt. The 0.001 keeps the divisor above zero on the
        /// equip frame; for example, 500 damage over 100 s gives about 5.
        /// </summary>
        public float TotalDps => TotalDamage / (Time.time + 0.001f - TimeEquipt);

        /// <summary>
        /// Holds one entry per StatType except None, added in Awake. Looking up None throws
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<StatType, float> m_statModifiers = new Dictionary<StatType, float>();

        PlayerMovement m_owner;

        WeaponCooldownUI m_cooldownUI;

        private void Awake()
        {
            if (levelUpRewardOptionsSO)
            {
                m_levelUpRewards = new List<WeaponLevelRewardsPair>(levelUpRewardOptionsSO.m_rewardsList);
            }
            
            // Every stat starts at 0 so later += updates and lookups always find a key.
            foreach (StatType statType in System.Enum.GetValues(typeof(StatType)))
            {
                if (statType == StatType.None)
                    continue;
                m_statModifiers.Add(statType, 0f);
            }

            m_attackHitboxes = new List<PlayerAttackHitbox>(GetComponentsInChildren<PlayerAttackHitbox>(true));
            // PlayerComponents.Instance must already be set up when this Awake runs.
            m_owner = PlayerComponents.Instance.PlayerObject.GetComponent<PlayerMovement>();
            m_playerStats = PlayerStats.Instance;
            IsOwned = true;
            
            // initialized items should be off to start
            for (var i = 0; i < m_attackHitboxes.Count; i++)
            {
                // Starting them inactive lets AttackRoutine treat activeSelf as "this hitbox is
                // still running".
                m_attackHitboxes[i].gameObject.SetActive(false);
            }
        }

        void Start()
        {
            // Init runs in Start, so every hitbox has finished its own Awake. Indices start at 1.
            for (var i = 0; i < m_attackHitboxes.Count; i++)
            {
                m_attackHitboxes[i].Init(i + 1, this);
            }
        }

        void Update()
        {
            // While paused, neither rotation nor the cooldown advances.
            if (GameStateManager.Instance.IsPaused)
                return;

            if (rotationType == RotationType.AllDirections)
            {
                UpdateRotation(m_owner.LookAngle + rotationOffset);
            }
            else if (rotationType == RotationType.Horizontal)
            {
                UpdateRotation(m_owner.HorizontalAngle + rotationOffset);
            }

            // In immediate mode, StartCooldown runs synchronously inside StartCoroutine. The
            // countdown is therefore reset before the decrement below.
            if (!m_isActive && m_cooldownCountdown < 0)
            {
                StartAttack();
            }

            // In waiting mode the countdown keeps going negative during an attack until
            // StartCooldown resets it.
            m_cooldownCountdown -= Time.deltaTime;
            // Shows the elapsed fraction of the cooldown. For example, a total of 0.5 with 0.2
            // left gives 1 - 0.4 = 0.6.
            m_cooldownUI.cooldownFill.fillAmount =  Mathf.Clamp01(1 - (m_cooldownCountdown / m_currentCooldownTotal));
        }

        private void OnDestroy()
        {
            // The hitbox objects are destroyed along with the weapon. Entries already destroyed
            // are skipped but still removed.
            while(m_attackHitboxes.Count > 0)
            {
                if (m_attackHitboxes[0])
                {
                    Destroy(m_attackHitboxes[0].gameObject);
                }
                m_attackHitboxes.RemoveAt(0);
            }
        }

        public void RegisterHitboxHits(PlayerAttackHitbox a_hitbox)
        {
            // Registering the same hitbox twice adds a second subscription, so each of its hits
            // would call DamageEnemy twice.
            a_hitbox.onHit += DamageEnemy;
        }

        public void OnEquipt(bool a_showPopup)
        {
            TimeEquipt = Time.time;
            // The returned slot is used by Update for the cooldown fill and by LevelUp for the
            // level text.
            m_cooldownUI = OwnedWeaponsUI.Instance.FillSlot(weaponSprite);
            m_cooldownUI.weaponLevelDisplay.text = string.Empty;
            if (a_showPopup)
                NewWeaponPopup.Instance.ShowPopup(this);
        }

        void StartAttack()
        {
            if (m_isActive)
                return;
            StartCoroutine(AttackRoutine());
        }

        IEnumerator AttackRoutine()
        {
            // Set before the first yield so that Update cannot start a second routine while this
            // one runs.
            m_isActive = true;

            if (cooldownStartsImmediately)
            {
                StartCooldown();
            }

            // activate max number of attacks as allowed by stats
            var numProjectiles = Mathf.RoundToInt(baseAmount + GetWeaponStatModifier(StatType.Amount));
            numProjectiles = Mathf.Max(MIN_AMOUNT, numProjectiles);
            // Child hitboxes are reused by index, so the count is clamped to how many exist.
            if (!cooldownStartsImmediately && numProjectiles > m_attackHitboxes.Count)
            {
                Debug.LogWarning("Tried to activate more hitboxes than exists on weapon " + gameObject.name);
                numProjectiles = m_attackHitboxes.Count;
            }

            // With consistentHitboxLookDirection set, the first direction is kept. Otherwise it is
            // re-read each iteration, and it can change between delayed spawns because Update
            // keeps rotating the weapon.
            var lookDirection = transform.right;

            m_numHitboxesSinceDelay = 0;
            for (var i = 0; i < numProjectiles; i++)
            {
                if (!consistentHitboxLookDirection)
                {
                    lookDirection = transform.right;
                }

                //options to activate attacks when cooldown countdowns vs at end of attack
                PlayerAttackHitbox hitboxToActivate;
                if (cooldownStartsImmediately)
                {
                    // find available poolable object and setup
                    hitboxToActivate = ObjectPool.Instance.GetObject(hitboxPrefab, true).GetComponent<PlayerAttackHitbox>();
                    // Pooled hitboxes always get index 1.
                    hitboxToActivate.Init(1, this);
                }
                else
                {
                    // use existing items
                    hitboxToActivate = m_attackHitboxes[i];
                }
                
                hitboxToActivate.UpdateTransform(transform, GetTotalModifiedStat(baseAttackSize, StatType.AttackSize));
                var piercing = Mathf.Max(MIN_PIERCING, Mathf.RoundToInt(basePiercing + GetTotalStatModifier(StatType.Piercing)));
                hitboxToActivate.Activate(GetTotalModifiedStat(baseDuration, StatType.AttackDuration), piercing);
                hitboxToActivate.SetMovement(lookDirection, GetTotalModifiedStat(baseSpeed, StatType.ProjectileSpeed));
                
                m_numHitboxesSinceDelay++;
                // A delay of 0.0001 s or less activates every hitbox in the same frame.
                if (subsequentHitboxDelay > 0.0001f && m_numHitboxesSinceDelay >= numHitboxesBeforeDelay)
                {
                    m_numHitboxesSinceDelay = 0;
                    yield return new WaitForSeconds(subsequentHitboxDelay);
                }
            }

            // Checks only the child hitboxes this attack used, once per frame, until all of them
            // are inactive.
            if (!cooldownStartsImmediately)
            {
                bool areAnyActive = true;

                // wait for all attacks to expire
                while (areAnyActive)
                {
                    areAnyActive = false;
                    for (var i = 0; i < numProjectiles; i++)
                    {
                        if (m_attackHitboxes[i].gameObject.activeSelf)
                        {
                            areAnyActive = true;
                            break;
                        }
                    }

                    yield return null;
                }

                StartCooldown();
            }
            
            m_isActive = false;
        }

        void StartCooldown()
        {
            // The same reciprocal is stored for the UI fill in Update.
            m_currentCooldownTotal = 1 / GetTotalModifiedStat(baseFrequency, StatType.AttackFrequency);
            m_cooldownCountdown = m_currentCooldownTotal;
        }

        void DamageEnemy(GameObject a_enemyObject)
        {
            var damage = GetTotalModifiedStat(baseDamage, StatType.Damage);
            // Damage is floored at MIN_DAMAGE before crits are applied.
            damage = Mathf.Max(damage, MIN_DAMAGE);

            var numCritChances = baseCritChance + GetTotalStatModifier(StatType.CritChance);
            var numCrits = 0;

            // loop handles chances greater than 100%
            do
            {
                // The loop always rolls at least once. A chance of 1.3 always crits first, leaving
                // 0.3 for a second roll. A chance of 0 never beats the smallest roll of 0.00001.
                if (numCritChances < Random.Range(0.00001f, 0.99999f))
                    break;
                numCrits++;
                numCritChances -= 1;
            } while (numCritChances > 0);

            if(numCrits == 3)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.HitTripleCrit);
            }
            
            // For example, base 1.5 gives a bonus of 0.5. If that stays unmodified, the multiplier
            // is 1.5, and two crits give 1 + 2 × 0.5 = 2.0. The Max keeps the multiplier at least
            // 1.
            var critMultiplier = Mathf.Max(1, 1 + GetTotalModifiedStat(baseCritDamageMultiplier - 1, StatType.CritDamage));
            var critDamageMultiplier = 1 + (numCrits * (critMultiplier - 1));

            damage *= critDamageMultiplier;

            // The hit object needs both Health and Enemy components.
            a_enemyObject.GetComponent<Health>().TakeDamage(damage);
            var totalKnockback = GetTotalModifiedStat(baseKnockback, StatType.Knockback);
            a_enemyObject.GetComponent<Enemy>().TakeKnockback(totalKnockback);

            // Crit damage is included in TotalDamage and therefore in TotalDps.
            TotalDamage += damage;
            DamageNumberSpawner.Instance.SpawnDamageNumber(a_enemyObject.transform.position, damage, numCrits);
        }

        void UpdateRotation(float a_newAngle)
        {
            // Rotates about Z, so the weapon turns in the 2D plane.
            transform.rotation = Quaternion.AngleAxis(a_newAngle, Vector3.forward);
        }


        #region Leveling & Payouts


        public void AddLevelCredit()
        {
            // When no reward options remain, credits are ignored. This is what stops further
            // level-ups.
            if (m_levelUpRewards.Count <= 0)
                return;
            
            m_levelCredits++;
            if (m_levelCredits >= m_levelCreditsRequired)
            {
                LevelUp();
            }
        }

        public void LevelUp()
        {
            // LevelUp is public and reads m_levelUpRewards[0], so a direct call needs a non-empty
            // list and a prior OnEquipt.
            m_currentLevel += 1;
            m_levelCredits = 0;
            m_levelCreditsRequired += CREDITS_REQUIRED_INCREASE_PER_LEVEL;

            m_cooldownUI.weaponLevelDisplay.text = m_currentLevel.ToString();

            var nextPayout = m_levelUpRewards[0];

            WeaponLevelUpPopup.Instance.ShowPopup(this, nextPayout);

            // Removed after the popup gets it, so the next level offers the next queued entry.
            m_levelUpRewards.RemoveAt(0);

            // Matches only the exact level, so the achievement check runs once.
            if(m_currentLevel == MAX_LEVEL)
            {
                TryWeaponMaxLevelAchievements();
            }
        }

        public void ApplyLevelUpReward(WeaponLevelReward a_reward)
        {
            foreach (var statChange in a_reward.statChanges)
            {
                // Each change adds to the weapon's existing modifier rather than replacing it.
                ApplyStatChange(statChange);
            }
        }

        void ApplyStatChange(StatValuePair a_statChange)
        {
            SetWeaponStatModifier(a_statChange.statType, a_statChange.value);
        }


        #endregion


        #region Stat Getters

        MinMaxValue GetStatLimit(StatType a_type)
        {
            return PlayerStat.GetStatInfo(a_type).Limits;
        }

        float GetTotalCappedStat(StatType a_type)
        {
            var totalModifier = GetTotalStatModifier(a_type);
            // The sum of weapon and player modifiers is clamped to that stat's limits.
            return GetStatLimit(a_type).GetClampedValue(totalModifier);
        }

        float GetTotalStatModifier(StatType a_type)
        {
            // Weapon modifier plus player-wide modifier, not capped. Piercing and crit chance use
            // this raw sum.
            return m_statModifiers[a_type] + m_playerStats.StatModifiers[a_type];
        }

        float GetWeaponStatModifier(StatType a_type)
        {
            return m_statModifiers[a_type];
        }

        void SetWeaponStatModifier(StatType a_type, float a_change)
        {
            m_statModifiers[a_type] += a_change;
        }

        float GetTotalModifiedStat(float a_baseValue, StatType a_type)
        {
            // The base value is combined with the capped total through
            // PlayerStats.GetPercentageStatResult.
            return PlayerStats.GetPercentageStatResult(a_baseValue, GetTotalCappedStat(a_type));
        }


        #endregion


        #region Achievements
        
        /// <summary>
        /// weaponType holds a single value, so at most one branch completes an achievement.
        /// </summary>
        void TryWeaponMaxLevelAchievements()
        {
            if (weaponType == WeaponType.TongueLash)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxTongueLash);
            }

            else if (weaponType == WeaponType.ToadOil)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxToadOil);
            }

            if (weaponType == WeaponType.TadpoleSpew)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxTadpoleSpew);
            }

            if (weaponType == WeaponType.BonkHammer)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxBonkHammer);
            }

            if (weaponType == WeaponType.Haybale)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxHaybale);
            }

            if (weaponType == WeaponType.Katana)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxKatana);
            }

            if (weaponType == WeaponType.MowerBlade)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxMowerBlade);
            }

            if (weaponType == WeaponType.WaterBeam)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxWaterBeam);
            }

            if (weaponType == WeaponType.WeedWacker)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxWeedWacker);
            }

            if(weaponType == WeaponType.Bombs)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxBombs);
            }

            if(weaponType == WeaponType.Pitchfork)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxPitchfork);
            }

            if(weaponType == WeaponType.Boomerang)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxBoomerang);
            }

            if(weaponType == WeaponType.LawnMower)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxLawnmower);
            }

            if (weaponType == WeaponType.BouncyBall)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxBouncyBall);
            }

            if (weaponType == WeaponType.MoleTurret)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxMoleTurret);
            }

            if (weaponType == WeaponType.CrowBoom)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxScarecrow);
            }

            if (weaponType == WeaponType.FairyDance)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxFairyDance);
            }

            if (weaponType == WeaponType.Yoyo)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxYoyo);
            }

            if (weaponType == WeaponType.WoodAxe)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxWoodAxe);
            }

            if (weaponType == WeaponType.TwinScythes)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.MaxTwinScythes);
            }
        }

        #endregion
    }
}

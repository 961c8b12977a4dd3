/*
 * Maps each StatChangeType to one CustomStatChange handler kept in a singleton's dictionary, and
 * lets serialized CustomStatOption entries reach their handler through it. InitStatChangers
 * creates every handler in one pass the first time a lookup or a run start needs them. When
 * GameStateManager raises onRunBegin, the event-driven handlers are subscribed to gameplay events:
 * player experience, farming, mining, fishing, apple pickups and the day cycle. They therefore
 * receive those calls only once a run has begun.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MoreMountains.Feedbacks;
using NaughtyAttributes;

namespace Elvinor.FrogeSurvivors
{
    [Serializable]
    public class CustomStatOption
    {
        public StatChangeType statChangeType;
        public StatType statToChange;

        [ShowIf("UsesTwoTypes"), AllowNesting] 
        public StatType otherStat;

        public float statValue;

        /// <summary>
        /// True only for WithOtherStat, which is the case where otherStat is shown in the inspector
        /// and feeds the handler as a second stat.
        /// </summary>
        public bool UsesTwoTypes => statChangeType == StatChangeType.WithOtherStat;

        // Used in level up event
        public static string helpfulStatHex = "#00B000";
        public static string harmfulStatHex = "#B00000";
        public static string neutralStatHex = "#000000";
        
        /// <summary>
        /// Each of the methods below looks up the handler for statChangeType on every call and
        /// forwards both stat types; otherStat is passed even when UsesTwoTypes is false.
        /// </summary>
        public string GetStatChangeLine()
        {
            return Singleton<CustomStatChangeManager>.Instance
                .GetStatChanger(statChangeType)
                .GetStatChangeLine(statValue, statToChange, otherStat);
        }

        public string GetStatChangeId()
        {
            return Singleton<CustomStatChangeManager>.Instance
                .GetStatChanger(statChangeType)
                .GetStatChangeId(statToChange, otherStat);
        }

        public void ApplyStatChange()
        {
            Singleton<CustomStatChangeManager>.Instance
                .GetStatChanger(statChangeType)
                .AddModifier(statValue, statToChange, otherStat);
        }

        /// <summary>
        /// Passes -statValue to the same handler, so a statValue of 0.2 adds a modifier of -0.2
        /// instead of 0.2.
        /// </summary>
        public void ApplyOppositeStatChange()
        {
            Singleton<CustomStatChangeManager>.Instance
                .GetStatChanger(statChangeType)
                .AddModifier(-statValue, statToChange, otherStat);
        }
    }

    public class CustomStatChangeManager : Singleton<CustomStatChangeManager>
    {
        Dictionary<StatChangeType, CustomStatChange> m_customStatChanges = new Dictionary<StatChangeType, CustomStatChange>();

        protected override void Awake()
        {
            base.Awake();
            // Subscribes in Awake, so the GameStateManager instance must already be reachable when
            // this object wakes; HookUpCallbacks then runs on each run begin.
            Singleton<GameStateManager>.Instance.onRunBegin += HookUpCallbacks;
        }

        public void ClearAllStats()
        {
            // Clearing first is what forces a rebuild, since InitStatChangers skips its work
            // whenever an Add entry exists.
            m_customStatChanges.Clear();
            InitStatChangers();
        }

        private void HookUpCallbacks()
        {
            // Ensures every handler exists before the casts below index the dictionary.
            InitStatChangers();

            PlayerComponents playerComponents = Singleton<PlayerComponents>.Instance;
            FarmingPlotManager farmingManager = Singleton<FarmingPlotManager>.Instance;
            MiningOreManager miningManager = Singleton<MiningOreManager>.Instance;
            FishingManager fishingManager = Singleton<FishingManager>.Instance;
            TimeKeeper dayKeeper = Singleton<TimeKeeper>.Instance;
            // Level up
            PlayerExp playerExp = playerComponents.PlayerExp;
            // Each line casts the stored handler back to its concrete class to reach its event
            // method; this relies on InitStatChangers storing exactly that class under each key.
            playerExp.onPreLevelUp += ((PerLevelStatChange)m_customStatChanges[StatChangeType.PerLevel]).OnLevelUp;

            // Farming harvest
            farmingManager.onCropHarvest += ((OnCropHarvestStatChange)m_customStatChanges[StatChangeType.OnCropHarvest]).OnCropHarvest;
            farmingManager.onWeaponHarvest += ((OnWeaponHarvestStatChange)m_customStatChanges[StatChangeType.OnWeaponHarvest]).OnWeaponHarvest;
            
            // Mining ore mined
            miningManager.onOreMined += ((OnOreMinedStatChange)m_customStatChanges[StatChangeType.OnOreMined]).OnEventTriggered;

            // Fish caught
            fishingManager.onFishCaught += ((OnFishCaughtStatChange)m_customStatChanges[StatChangeType.OnFishCaught]).OnEventTriggered;
            
            // Apple eaten
            PlayerHealth playerHealth = playerComponents.PlayerHealth;
            playerHealth.onAppleCollected += ((OnApplePickupStatChange)m_customStatChanges[StatChangeType.OnApplePickup]).OnEventTriggered;
            
            // Day start (Night end)
            dayKeeper.onNightEnded.AddListener(((OnDayStartStatChange)m_customStatChanges[StatChangeType.OnDayStart]).OnEventTriggered);
        }

        /// <summary>
        /// Creates the handlers lazily, so calls from CustomStatOption also work before any run has
        /// begun.
        /// </summary>
        public CustomStatChange GetStatChanger(StatChangeType a_changeType)
        {
            if (!m_customStatChanges.ContainsKey(a_changeType))
            {
                InitStatChangers();
            }

            return m_customStatChanges[a_changeType];
        }

        private void InitStatChangers()
        {
            // Add is the first entry inserted, so its presence is taken to mean the table is
            // filled; without this check a second call would throw on Dictionary.Add's duplicate
            // keys.
            if (m_customStatChanges.ContainsKey(StatChangeType.Add)) return;

            m_customStatChanges.Add(StatChangeType.Add, new AddStatChange());
            m_customStatChanges.Add(StatChangeType.Effectiveness, new EffectivenessStatChange());
            m_customStatChanges.Add(StatChangeType.PerLevel, new PerLevelStatChange());
            m_customStatChanges.Add(StatChangeType.WithOtherStat, new WithOtherStatStatChange());
            m_customStatChanges.Add(StatChangeType.OnCropHarvest, new OnCropHarvestStatChange());
            m_customStatChanges.Add(StatChangeType.OnWeaponHarvest, new OnWeaponHarvestStatChange());
            m_customStatChanges.Add(StatChangeType.OnOreMined, new OnOreMinedStatChange());
            m_customStatChanges.Add(StatChangeType.OnFishCaught, new OnFishCaughtStatChange());
            m_customStatChanges.Add(StatChangeType.OnDayStart, new OnDayStartStatChange());
            m_customStatChanges.Add(StatChangeType.OnApplePickup, new OnApplePickupStatChange());
        }

        // Convenience, for calling events directly
        public void AddModifier(CustomStatOption a_option)
        {
            AddModifier(a_option.statValue, a_option);
        }

        /// <summary>
        /// Lets callers pass an amount other than the option's own statValue, such as a negated
        /// one, while keeping its change type and both stats.
        /// </summary>
        public void AddModifier(float a_modifier, CustomStatOption a_option)
        {
            GetStatChanger(a_option.statChangeType).AddModifier(a_modifier, a_option.statToChange, a_option.otherStat);
        }
    }
}

/*
 * Keeps the player's cross-run progress in memory and mirrors each change to a save file through
 * ESHelper. Loading happens in Awake and again on Init, reading currency, selected character,
 * rounds played and one tier per upgrade listed in upgradeProps, each defaulting to 0 when absent.
 * Every setter updates UpgradeVariables and saves that single field at once under its own key.
 * Start hooks AddRoundPlayed to the start of each run, and OnDisable passes the save file name to
 * ESHelper.StoreCachedFile.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class UpgradeVariables
    {
        public int currency;
        public Character character;
        /// <summary>
        /// Only upgrades listed in upgradeProps get entries, so GetStatTier and GetUpgradeModifier
        /// throw for any other asset.
        /// </summary>
        public Dictionary<PersistentStatUpgrade, int> upgradeTiers = new Dictionary<PersistentStatUpgrade, int>();
        public int roundsPlayed;
    }

    public class PersistentUpgrades : Singleton<PersistentUpgrades>
    {
        public const string SAVE_FILE_NAME = "the.balls";
        private const string CURRENCY_KEY_NAME = "currency";
        private const string CHARACTER_KEY_NAME = "char";
        private const string ROUNDS_PLAYED_KEY_NAME = "numRoundsPlayed";

        [SerializeField] private PersistentStatUpgrade[] upgradeProps = { };

        private UpgradeVariables m_upgradeVars = new UpgradeVariables();

        public UpgradeVariables Variables => m_upgradeVars;
        public int Currency => m_upgradeVars.currency;

        protected override void Awake()
        {
            base.Awake();
            Debug.Log(Application.persistentDataPath);
            TryLoadSaveData();
        }

        private void Start()
        {
            Singleton<GameStateManager>.Instance.onRunBegin += AddRoundPlayed;
        }

        private void OnDisable()
        {
            StoreCachedFile();
        }

        public static void StoreCachedFile()
        {
            ESHelper.StoreCachedFile(SAVE_FILE_NAME);
        }

        public void Init()
        {
            TryLoadSaveData();
        }

        public float GetUpgradeModifier(PersistentStatUpgrade a_upgrade)
        {
            // Per-tier value times current tier, for example a stat value of 0.1 at tier 3 gives
            // 0.3, and tier 0 gives 0.
            return a_upgrade.statData.statValue * m_upgradeVars.upgradeTiers[a_upgrade];
        }

        public int GetNumRoundsPlayed()
        {
            return m_upgradeVars.roundsPlayed;
        }

        public int GetStatTier(PersistentStatUpgrade a_upgrade)
        {
            return m_upgradeVars.upgradeTiers[a_upgrade];
        }

        public bool ChangeStatTier(PersistentStatUpgrade a_upgrade, int a_tierChange)
        {
            return TrySetStatTier(a_upgrade, GetStatTier(a_upgrade) + a_tierChange);
        }

        public void ChangeCurrency(int a_currencyChange)
        {
            m_upgradeVars.currency += a_currencyChange;

            // Balance never goes below zero: 30 minus 50 ends at 0, not -20.
            if (m_upgradeVars.currency < 0) m_upgradeVars.currency = 0;

            SaveField(m_upgradeVars.currency, CURRENCY_KEY_NAME);
        }

        private bool TrySetStatTier(PersistentStatUpgrade a_upgrade, int a_newTier)
        {
            // Accepts 0 to maxTier inclusive; with maxTier 5, tier 5 plus 1 gives 6 and is refused
            // with nothing changed or saved.
            if (a_newTier > a_upgrade.maxTier || a_newTier < 0) return false;

            
            m_upgradeVars.upgradeTiers[a_upgrade] = a_newTier;
            // Keyed by the upgrade's id, so two upgrades sharing an id would read and write one
            // saved entry.
            SaveField(m_upgradeVars.upgradeTiers[a_upgrade], a_upgrade.GetStatUpgradeId());
            Debug.Log($"{a_upgrade.GetStatUpgradeId()} stat tier set to {a_newTier}");

            return true;
        }

        public void SetCharacter(Character a_newCharacter)
        {
            m_upgradeVars.character = a_newCharacter;
            // Character is saved as its integer value and cast back on load.
            SaveField((int)m_upgradeVars.character, CHARACTER_KEY_NAME);
        }

        public void AddRoundPlayed()
        {
            m_upgradeVars.roundsPlayed++;
            SaveField(m_upgradeVars.roundsPlayed, ROUNDS_PLAYED_KEY_NAME);
        }

        private void SaveField<T>(T a_value, string a_keyName)
        {
            ESHelper.Save(a_keyName, a_value, SAVE_FILE_NAME);
        }

        private void TryLoadSaveData()
        {
            m_upgradeVars.currency = ESHelper.Load(CURRENCY_KEY_NAME, SAVE_FILE_NAME, 0);
            m_upgradeVars.character = (Character)ESHelper.Load(CHARACTER_KEY_NAME, SAVE_FILE_NAME, 0);
            m_upgradeVars.roundsPlayed = ESHelper.Load(ROUNDS_PLAYED_KEY_NAME, SAVE_FILE_NAME, 0);

            // Cleared first so a reload through Init does not Add keys already present; a
            // duplicate asset in upgradeProps would still make Add throw.
            m_upgradeVars.upgradeTiers.Clear();

            foreach (PersistentStatUpgrade upgradeObject in upgradeProps)
            {
                int tier = ESHelper.Load(upgradeObject.GetStatUpgradeId(), SAVE_FILE_NAME, 0);
                m_upgradeVars.upgradeTiers.Add(upgradeObject, tier);
            }
        }
    }
}

using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    //If you are in battle and at low hp, you want your crops to be getting the bonus too, so this is applied continuously.
    public class StatChangePerMissingHealth : CustomLevelReward
    {
        [SerializeField] private StatType stat;
        [SerializeField] private float amountPerMissingPercent;

        private PlayerHealth m_playerHealth;

        private float m_lastAmountApplied = 0;

        private void Start()
        {
            m_playerHealth = Singleton<PlayerComponents>.Instance.PlayerHealth;
            m_playerHealth.onDamaged += OnCurrentHealthChanged;
            m_playerHealth.onHealthAdded += OnCurrentHealthChanged;

            m_lastAmountApplied = 0;
            OnCurrentHealthChanged(0f);
        }

        private void OnCurrentHealthChanged(float a_value = 0f)
        {
            // Removes the previous amount before adding the new one, so the bonus is always the
            // current missing health and never stacks.
            Singleton<PlayerStats>.Instance.AddModifier(-m_lastAmountApplied, stat, false, false);

            // For example, at 40 of 100 health with 0.5 per percent the bonus is 60 × 0.5 = 30.
            float amountToApply = (1 - (m_playerHealth.CurrentHealth / m_playerHealth.MaxHealth)) * 100 * amountPerMissingPercent;
            Singleton<PlayerStats>.Instance.AddModifier(amountToApply, stat, false, false);
            m_lastAmountApplied = amountToApply;
        }
    }
}

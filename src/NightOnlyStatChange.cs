/*
 * Grants a stat bonus only at night, adding it when night starts and taking it back when night
 * ends.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class NightOnlyStatChange : CustomLevelReward
    {
        [SerializeField] private StatType stat;
        [SerializeField] private float statAmount;

        private void Start()
        {
            TimeKeeper tk = Singleton<TimeKeeper>.Instance;
            tk.onNightStarted.AddListener(OnNightStart);
            tk.onNightEnded.AddListener(OnNightEnd);
            // Starting during the night applies the bonus at once, so the coming night end has a
            // matching amount to remove.
            if (tk.IsNightTime)
            {
                OnNightStart();
            }
        }

        private void OnNightStart()
        {
            Singleton<PlayerStats>.Instance.AddModifier(statAmount, stat, false, false);
        }

        private void OnNightEnd()
        {
            Singleton<PlayerStats>.Instance.AddModifier(-statAmount, stat, false, false);
        }
    }
}

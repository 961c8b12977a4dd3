/*
 * Grants a stat bonus only during the day, adding it when night ends and removing it when night
 * starts.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class DayOnlyStatChange : CustomLevelReward
    {
        [SerializeField] private StatType stat;
        [SerializeField] private float statAmount;

        private void Start()
        {
            TimeKeeper tk = Singleton<TimeKeeper>.Instance;
            tk.onNightStarted.AddListener(OnNightStart);
            tk.onNightEnded.AddListener(OnNightEnd);
            // Starting during the day applies the bonus at once, so the next night start has a
            // matching amount to take back; starting at night waits for the night to end.
            if (tk.IsDayTime)
            {
                OnNightEnd();
            }
        }

        private void OnNightStart()
        {
            Singleton<PlayerStats>.Instance.AddModifier(-statAmount, stat, false, false);
        }

        private void OnNightEnd()
        {
            Singleton<PlayerStats>.Instance.AddModifier(statAmount, stat, false, false);
        }
    }
}

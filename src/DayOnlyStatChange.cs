using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class DayOnlyStatChange : CustomLevelReward
    {
        [SerializeField] private StatType stat;
        [SerializeField] private float statAmount;

        private void Start()
        {
            TimeKeeper tk = Singleton<TimeKeeper>.Instance;
            tk.onNightStarted.AddListener(new UnityAction(OnNightStart));
            tk.onNightEnded.AddListener(new UnityAction(OnNightEnd));
            // If it is already day when this starts, the bonus is granted now, so the next night's
            // removal matches it.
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

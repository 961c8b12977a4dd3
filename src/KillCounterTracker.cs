using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors {
    /// <summary>
    /// Counts enemy kills for this tracker's lifetime and grants the ten thousand kill achievement.
    /// </summary>
    public class KillCounterTracker : MonoBehaviour {
        public UnityAction onKillCounted = null;

        private int m_numKills = 0;

        public int NumKills => m_numKills;

        void Start() {
            EnemySpawner spawner = Singleton<EnemySpawner>.Instance;
            spawner.onEnemyKilled += OnKill;
        }

        void OnKill() {
            m_numKills++;
            onKillCounted?.Invoke();

            // Fires on every kill from the ten thousandth on, so completion must tolerate repeats.
            if (m_numKills >= 10000) {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Reach10kKills);
            }
        }
    } 
}

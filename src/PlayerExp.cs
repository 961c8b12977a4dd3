/*
 * Tracks the player's experience and level and runs the level-up sequence. AddExp scales incoming
 * exp by the ExpGain stat and, once the bar meets its requirement, starts a coroutine that plays
 * the level-up animation, then advances levels one at a time, raising the requirement and firing
 * onPreLevelUp and onPostLevelUp around a wait for unpause. Exp arriving while a level-up is
 * pending goes into a reserve that is fed back through AddExp when the coroutine ends.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using static Elvinor.FrogeSurvivors.AnimatorExtensions;

namespace Elvinor.FrogeSurvivors
{
    /// <summary>
    /// An extra requirement step: when the level reached equals levelThreshold, expIncrease is
    /// added on top of the usual per-level increase.
    /// </summary>
    [Serializable]
    public class ExpThresholdIncrease
    {
        public int levelThreshold;
        public float expIncrease;
    }

    public class PlayerExp : MonoBehaviour
    {
        public UnityAction<float> onExpAdded;
        public UnityAction<int> onPreLevelUp;
        public UnityAction<int> onPostLevelUp;
        public float CurrentAmount => m_currentAmount;
        public int CurrentLevel => m_currentLevel;
        public float CurrentLevelRequirement => m_currentLevelRequirement;

        [SerializeField]
        private float firstLevelRequirement = 150;
        [Header("Level Up Exp Requirement Increase")]
        [SerializeField]
        private float expLevelIncreaseAddAmount = 500;
        [SerializeField]
        private ExpThresholdIncrease[] levelExpThresholds = new ExpThresholdIncrease[0];
        [SerializeField]
        private Animator levelUpAnimator;
        private int m_currentLevel = 1;
        private float m_currentAmount = 0;
        private float m_reserveAmount = 0;
        private float m_currentLevelRequirement;
        private Coroutine m_levelUpRoutine;

        private void Awake()
        {
            levelUpAnimator.gameObject.SetActive(false);
            m_currentLevelRequirement = firstLevelRequirement;
            // Every onPreLevelUp opens the level-up menu; the routine then waits until the game is
            // unpaused before continuing.
            onPreLevelUp += (int unused) => { Singleton<LevelUpMenu>.Instance.OnLevelUp(); };
        }

        public void AddExp(float a_amount)
        {
            // While a level-up is waiting, new exp goes into the reserve so the bar does not fill
            // beyond its requirement; it is scaled by ExpGain when the reserve is added again.
            if (m_currentAmount >= m_currentLevelRequirement)
            {
                m_reserveAmount += a_amount;
            }
            else
            {
                a_amount = Singleton<PlayerStats>.Instance.GetPercentageStatResult(a_amount, StatType.ExpGain);
                m_currentAmount += a_amount;
                onExpAdded?.Invoke(a_amount);
                if (m_currentAmount >= m_currentLevelRequirement)
                {
                    // overFlow is the exp beyond the requirement, e.g. 170 against 150 gives 20;
                    // the null check keeps only one level-up routine running.
                    float overFlow = m_currentAmount - m_currentLevelRequirement;

                    if(m_levelUpRoutine == null)
                    {
                        m_levelUpRoutine = StartCoroutine(LevelUpRoutine(overFlow));
                    }

                }
            }
        }

        private IEnumerator LevelUpRoutine(float a_overFlow)
        {
            levelUpAnimator.gameObject.SetActive(true);
            levelUpAnimator.ResetCurrentAnimation();
            // The wait lasts one length of the level-up animator's current state, read after
            // resetting it.
            yield return new WaitForSeconds(levelUpAnimator.GetCurrentAnimationInfo().length);
            levelUpAnimator.gameObject.SetActive(false);

            float overFlow = a_overFlow;
            do
            {
                //level up
                m_currentLevel++;
                // With first requirement 150 and add amount 500, reaching 170 exp starts level 2
                // at 20 exp with a requirement of 650, plus any threshold bonus for level 2.
                m_currentAmount = overFlow;
                m_currentLevelRequirement += expLevelIncreaseAddAmount;
                for (int i = 0; i < levelExpThresholds.Length; i++)
                {
                    if (levelExpThresholds[i].levelThreshold == m_currentLevel)
                    {
                        m_currentLevelRequirement += levelExpThresholds[i].expIncrease;
                    }
                }

                TryLevelUpAchievements();

                //Notify Levelup
                onPreLevelUp?.Invoke(m_currentLevel);
                yield return new WaitUntil(() => !Singleton<GameStateManager>.Instance.IsPaused);

                onPostLevelUp?.Invoke(m_currentLevel);

                // The loop repeats only while the carried amount still meets the new requirement;
                // e.g. an overflow of 1000 at requirement 650 repeats once, starting level 3 with
                // 350 exp.
                overFlow -= m_currentLevelRequirement;

            } while (m_currentAmount >= m_currentLevelRequirement);

            m_levelUpRoutine = null;
            // The reserve is cleared before AddExp so the reserved amount is scaled and added only
            // once, even if that call starts a new routine.
            float reserveAmount = m_reserveAmount;
            m_reserveAmount = 0;
            AddExp(reserveAmount);
        }

        private void TryLevelUpAchievements()
        {
            // Only the exact levels 50, 70 and 90 complete an achievement, checked once for each
            // level gained.
            if (m_currentLevel == 50)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.ReachLevel50);
            }
            else if (m_currentLevel == 70)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.ReachLevel70);
            }
            else if (m_currentLevel == 90)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.ReachLevel90);
            }
        }
    }
}

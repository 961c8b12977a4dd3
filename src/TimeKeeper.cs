/*
 * Drives a run's day cycle from Update: each day counts up to dayLengthSeconds, turns to night
 * past its midpoint, then pauses for a between-days break before the next day starts. After
 * totalNumDays days it waits lastDayEndedDuration more and declares the win. UnityEvents announce
 * each phase change, and the timer and clock hand refresh while a day runs. On the last day's end
 * and on the win it checks run conditions and grants achievements, and nothing advances while
 * GameStateManager reports a pause.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class TimeKeeper : Singleton<TimeKeeper>
    {
        [SerializeField]
        private TMP_Text timerDisplay;

        [SerializeField]
        private TMP_Text dayDisplay;

        /// <summary>
        /// Length of one day including its night half; night starts past half of it and the clock
        /// hand makes one full turn over it.
        /// </summary>
        [SerializeField]
        private float dayLengthSeconds = 120;

        /// <summary>
        /// Neither the run timer nor the day clock advances while this break runs.
        /// </summary>
        [SerializeField]
        [Tooltip("The downtime between days where no enemies spawn but the shop opens")]
        private float betweenDaysLengthSeconds = 10;

        /// <summary>
        /// With 15, the cycle ends when the 15th day's time runs out and CurrentDay would become
        /// 16.
        /// </summary>
        [SerializeField]
        private int totalNumDays = 15;

        [SerializeField]
        private Transform clockArmPivot;

        [SerializeField]
        [Tooltip("Time after the last day has ended before the game completes")]
        private float lastDayEndedDuration = 15;

        /// <summary>
        /// onNightEnded fires when a day's time runs out and the break begins, and onNewDayStart
        /// fires when that break ends, so they mark separate moments.
        /// </summary>
        public UnityEvent onNewDayStart = new UnityEvent();
        public UnityEvent onNightStarted = new UnityEvent();
        public UnityEvent onNightEnded = new UnityEvent();
        public UnityEvent onLastDayEnded = new UnityEvent();
        public UnityEvent onGameWon = new UnityEvent();

        /// <summary>
        /// Run clock shown on the timer; it is frozen during breaks and snapped to whole days at
        /// each day change.
        /// </summary>
        private float m_elapsedTime;
        /// <summary>
        /// Seconds into the current day, reset to 0 at each day change.
        /// </summary>
        private float m_dayTimeElapsed;
        private float m_endOfGameTimeElapsed;
        private float m_betweenDaysTimeElapsed;

        /// <summary>
        /// Completed days; CurrentDay is this plus one.
        /// </summary>
        private int m_numDaysPassed;

        private bool m_isNight;
        private bool m_isBetweenDays;
        /// <summary>
        /// m_isPastLastDay switches Update into the end-of-game countdown, and m_isGameFinished
        /// makes onGameWon fire only once.
        /// </summary>
        private bool m_isPastLastDay;
        private bool m_isGameFinished;

        public float TotalTimeElapsed => m_elapsedTime;
        public float DayTimeElapsed => m_dayTimeElapsed;
        public float DayLengthSeconds => dayLengthSeconds;

        public int CurrentDay => m_numDaysPassed + 1;
        public bool IsDayTime => !m_isNight;
        public bool IsNightTime => m_isNight;
        public int NumDaysPassed => m_numDaysPassed;
        public bool IsPastLastDay => m_isPastLastDay;


        /// <summary>
        /// Adds the achievement listeners, then tells GameStateManager that a new run has started.
        /// </summary>
        private void Start()
        {
            // Add achievement callbacks 
            onGameWon.AddListener(TryGameWinAchievements);
            onLastDayEnded.AddListener(TryLastDayEndAchievements);

            Singleton<GameStateManager>.Instance.OnNewRunStarted();
        }

        private void Update()
        {
            // A pause freezes every phase, including the break and the end countdown.
            if (Singleton<GameStateManager>.Instance.IsPaused) return;

            // Past the last day no day time is counted; with a duration of 15, onGameWon fires on
            // the first frame where more than 15 seconds have gathered.
            if (m_isPastLastDay)
            {
                m_endOfGameTimeElapsed += Time.deltaTime;
                if (m_endOfGameTimeElapsed > lastDayEndedDuration && !m_isGameFinished)
                {
                    m_isGameFinished = true;
                    onGameWon?.Invoke();
                }

                return;
            }

            // During the break the timer display isn't refreshed and only the break's own clock
            // advances.
            if (m_isBetweenDays)
            {
                m_betweenDaysTimeElapsed += Time.deltaTime;
                if (m_betweenDaysTimeElapsed >= betweenDaysLengthSeconds)
                {
                    m_isBetweenDays = false;
                    onNewDayStart?.Invoke();
                }

                return;
            }

            m_elapsedTime += Time.deltaTime;
            m_dayTimeElapsed += Time.deltaTime;

            UpdateDisplay();

            // With a 120-second day, night starts on the first frame past 60 seconds and the day
            // ends on the first frame at or past 120.
            if (m_dayTimeElapsed >= dayLengthSeconds && !m_isBetweenDays)
            {
                StartNewDay();
            }
            else if (!m_isNight && m_dayTimeElapsed > dayLengthSeconds * 0.5f)
            {
                m_isNight = true;
                onNightStarted?.Invoke();
            }
        }

        private void UpdateDisplay()
        {
            // Adding 0.1 seconds shifts where the mm:ss text changes over, so 59.95 elapsed
            // seconds already shows 01:00.
            timerDisplay.text = TimeSpan.FromSeconds(m_elapsedTime + 0.1f).ToString(@"mm\:ss");

            // Lerp clamps its fraction to 0..1, so the hand turns from 0 to -360 degrees about z
            // over one day, reaching -180 at the midpoint.
            float clockHandAngle = Mathf.Lerp(0, -360, m_dayTimeElapsed / dayLengthSeconds);
            clockArmPivot.localRotation = Quaternion.Euler(0, 0, clockHandAngle);
        }

        private void StartNewDay()
        {
            // Counts the finished day before testing the limit; with totalNumDays 15, finishing
            // the 15th day makes CurrentDay 16 and ends the cycle.
            ++m_numDaysPassed;

            if (CurrentDay > totalNumDays)
            {
                // Flags and clocks are left untouched on this path, so IsNightTime keeps the value
                // it had at the end of the last day.
                m_isPastLastDay = true;

                onLastDayEnded?.Invoke();
                return;
            }

            m_isNight = false;
            m_isBetweenDays = true;
            m_betweenDaysTimeElapsed = 0;
            m_dayTimeElapsed = 0;
            // Snaps the run clock to whole days, dropping any time the last frame ran past the
            // day's length; 120-second days give 240 after the second day.
            m_elapsedTime = dayLengthSeconds * m_numDaysPassed;

            dayDisplay.text = $"Day {CurrentDay}";

            // Raised as the break begins, after the day display already shows the new day.
            onNightEnded?.Invoke();
        }

        private void TryLastDayEndAchievements()
        {
            // The search includes inactive objects; the achievement needs CurrentHealth divided by
            // MaxHealth to be at most 0.1.
            PlayerHealth playerHealth = FindObjectOfType<PlayerHealth>(true);
            if (playerHealth.CurrentHealth / playerHealth.MaxHealth <= 0.1f)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinUnder10PercentHealth);
            }

            // Reads a flag on the DuckBehaviour type itself, so it covers every duck instead of
            // one instance.
            if (!DuckBehaviour.WereAnyScared)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.DontScareDucks);
            }
        }

        /// <summary>
        /// Runs through onGameWon, which fires once per run; each check is independent, so one win
        /// can grant many achievements.
        /// </summary>
        private void TryGameWinAchievements()
        {
            // Health
            if (!FindObjectOfType<PlayerHealth>(true).TookAnyDamage)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.HitlessRun);
            }

            // Wealth
            if (FindObjectOfType<PlayerRunCurrency>(true).Amount >= 500_000)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Reach500kCoins);
            }

            // Not dying to first wave
            if (!Singleton<EnemySpawner>.Instance.AnyFirstWaveDeaths)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinWithoutFirstWaveKill);
            }

            // The weapon checks cascade: with 2 weapons the 4-or-less, 3-or-less and 2-or-less
            // achievements are all granted, and with 1 weapon all four are.
            WeaponManager fullWeaponInventory = Singleton<WeaponManager>.Instance;
            // Wrap in if statements since event runs per achievement
            if (fullWeaponInventory.NumWeapons <= 4)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Win4OrLessWeapons);
            }

            if (fullWeaponInventory.NumWeapons <= 3)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Win3OrLessWeapons);
            }

            if (fullWeaponInventory.NumWeapons <= 2)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Win2OrLessWeapons);
            }

            if (fullWeaponInventory.NumWeapons <= 1)
            {
                Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.Win1Weapon);
            }

            // Set only by the tier IV maps and read by the character switch below to also grant
            // that character's max win.
            bool wonAnyMaxDifficulty = false;

            MapType mapType = Singleton<MapSelectionHolder>.Instance.MapWaves.MapType;
            // A MapType without a case here grants no map achievement and leaves the flag false.
            switch (mapType)
            {
                case MapType.SummerI: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinSummer1); break;
                case MapType.SummerII: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinSummer2); break;
                case MapType.SummerIII: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinSummer3); break;
                case MapType.SummerIV: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinSummer4);
                    wonAnyMaxDifficulty = true;
                    break;
                case MapType.SpringI: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinSpring1); break;
                case MapType.SpringII: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinSpring2); break;
                case MapType.SpringIII: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinSpring3); break;
                case MapType.SpringIV: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinSpring4);
                    wonAnyMaxDifficulty = true;
                    break;
                case MapType.AutumnI: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinAutumn1); break;
                case MapType.AutumnII: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinAutumn2); break;
                case MapType.AutumnIII: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinAutumn3); break;
                case MapType.AutumnIV: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinAutumn4);
                    wonAnyMaxDifficulty = true;
                    break;
                case MapType.WinterI: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinWinter1); break;
                case MapType.WinterII: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinWinter2); break;
                case MapType.WinterIII: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinWinter3); break;
                case MapType.WinterIV: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinWinter4);
                    wonAnyMaxDifficulty = true;
                    break;
            }

            // Each character case grants its win achievement, plus its max win when a tier IV map
            // was won.
            Character character = Singleton<CharacterSelectionHolder>.Instance.SelectedCharacterProps.character;
            switch (character)
            {
                case Character.Joe: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinJoe);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinJoe);
                    break;
                case Character.Penelhoppe: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinPenelhoppe);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinPenelhoppe);
                    break;
                case Character.Squeegee: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinSqueegee);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinSqueegee);
                    break;
                case Character.Collier: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinCollier);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinCollier);
                    break;
                case Character.Finn: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinFinn);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinFinn);
                    break;
                case Character.Swifty: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinSwifty);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinSwifty);
                    break;
                case Character.Stripe: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinStripe);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinStripe);
                    break;
                case Character.DrHopps: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinDrHopps);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinDrHopps);
                    break;
                case Character.JamesPond: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinJamesPond);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinJamesPond);
                    break;
                case Character.HueMann: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinHueMann);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinHueMann);
                    break;
                case Character.Pumpkin: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinPumpkin);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinPumpkin);
                    break;
                case Character.Billybob: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinBillybob);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinBillybob);
                    break;
                case Character.Bubba: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinBubba);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinBubba);
                    break;
                case Character.GregFromAccounting: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinGregFromAccounting);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinGregFromAccounting);
                    break;
                case Character.Furog: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinFurog);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinFurog);
                    break;
                case Character.Mignon: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinMignon);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinMignon);
                    break;
                case Character.Plotty: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinPlotty);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinPlotty);
                    break;
                case Character.Bean: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinBean);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinBean);
                    break;
                case Character.Sprout: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinSprout);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinSprout);
                    break;
                case Character.Truffle: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinTruffle);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinTruffle);
                    break;
                case Character.SirHopselot: Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.WinSirHopselot);
                    if (wonAnyMaxDifficulty) Singleton<AchievementTracker>.Instance.CompleteAchievement(Achievement.MaxWinSirHopselot);
                    break;
            }
        }
    }
}

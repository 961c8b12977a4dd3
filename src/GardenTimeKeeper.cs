/*
 * Holds the garden's date and time, copied from the system clock in Start. Update raises
 * onNightStarted or onNightEnded once each time the current hour crosses into or out of the night
 * window. Day and hour lengths are exposed so callers can turn the time into a fraction of the
 * day.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace Elvinor.FrogeSurvivors {
    public class GardenTimeKeeper : Singleton<GardenTimeKeeper> {
        public UnityEvent onNightStarted = new UnityEvent();
        public UnityEvent onNightEnded = new UnityEvent();

        [SerializeField]
        private int m_currentMinute;
        [Header("Time Constants")]
        [SerializeField]
        private float dayLengthHours = 24f;
        [SerializeField]
        private float hourLengthMinutes = 60f;
        [Header("Time Triggers")]
        [Space(10)]
        [SerializeField]
        private int nightStartHour = 20;
        [SerializeField]
        private int nightEndHour = 8;

        bool m_isNight = false;
        [Header("DEBUGGING SHIT")]
        [Space(10)]
        [SerializeField] private int m_currentMonth = 4;
        [SerializeField] private int m_currentDay = 13;
        [SerializeField]
        private int m_currentHour = 12;
        

        public float DayLengthHours => dayLengthHours;
        public float HourLengthMinutes => hourLengthMinutes;

        public int CurrentMonth => m_currentMonth;
        public int CurrentDay => m_currentDay;
        public int CurrentHour => m_currentHour;
        public int CurrentMinute => m_currentMinute;

        public bool IsDayTime => !m_isNight;
        public bool IsNightTime => m_isNight;

        private void Start() {
            //set the date to right now
            m_currentMonth = DateTime.Now.Month;
            m_currentDay = DateTime.Now.Day;
            m_currentHour = DateTime.Now.Hour;
            m_currentMinute = DateTime.Now.Minute;
        }

        private void Update() {
            // The window wraps past midnight: with 20 and 8, hours 20 to 23 and 0 to 7 are night
            // and 8 to 19 are day. m_isNight starts false, so a night hour raises onNightStarted
            // on the first Update.
            if ((m_currentHour >= nightStartHour || m_currentHour < nightEndHour) && !m_isNight) {
                m_isNight = true;
                onNightStarted?.Invoke();
                return;
            }

            if (m_currentHour >= nightEndHour && m_currentHour < nightStartHour && m_isNight) {
                m_isNight = false;
                onNightEnded?.Invoke();
            }
        }

        private void UpdateDisplay() {
        }
    } 
}

/*
 * Fills a TMP dropdown with the localization system's available locales once they have loaded, and
 * applies the chosen one. Options are added in locale-list order, so a dropdown index maps
 * directly to the AvailableLocales index that SetLocale expects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using System;

namespace Elvinor.FrogeSurvivors {
    public class LocaleSelector : MonoBehaviour {
        TMP_Dropdown m_dropdown;
        Coroutine m_changeLocaleRoutine;


        private void Start() {
            m_dropdown = GetComponent<TMP_Dropdown>();
            StartCoroutine(PrepareLocalesRoutine());
        }

        public void SetLocale(int a_localeIndex) {
            if (m_changeLocaleRoutine != null) {
                // Requests made while a change is in progress are dropped, not queued.
                return;
            }

            m_changeLocaleRoutine = StartCoroutine(ChangeLocaleRoutine(a_localeIndex));
        }

        private IEnumerator ChangeLocaleRoutine(int a_localeIndex) {
            // Waits for localization to finish initializing before the locale list is indexed.
            yield return LocalizationSettings.InitializationOperation;
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[a_localeIndex];

            m_changeLocaleRoutine = null;
        }

        public void PrepareLocales() {
            m_dropdown.ClearOptions();

            List<Locale> locales = LocalizationSettings.AvailableLocales.Locales;
            var stringifiedLocaleNames = new List<string>();

            for (int i = 0; i < locales.Count; i++) {
                stringifiedLocaleNames.Add(locales[i].LocaleName);
            }

            m_dropdown.AddOptions(stringifiedLocaleNames);
            // Preselects the position of the currently active locale.
            m_dropdown.value = locales.IndexOf(LocalizationSettings.SelectedLocale);
            m_dropdown.RefreshShownValue();
        }

        IEnumerator PrepareLocalesRoutine() {
            // Polls every frame until at least one locale is available.
            yield return new WaitUntil(() => 
            { return LocalizationSettings.AvailableLocales.Locales.Count > 0; });

            PrepareLocales();
        }
    } 
}

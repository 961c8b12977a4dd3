// Stand-in for Unity Localization (UnityEngine.Localization and .Settings): Locale, the list of
// available locales (filled by the host or a test), the selected locale and an initialization
// operation that a coroutine can yield; it is already finished, since nothing loads here.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Localization.Settings;

namespace UnityEngine.Localization {
    public class Locale : ScriptableObject {
        [SerializeField] private string m_localeName;

        public string LocaleName {
            get { return m_localeName; }
            set { m_localeName = value; }
        }
    }
}

namespace UnityEngine.Localization.Settings {
    public class LocalesProvider {
        private readonly List<Locale> m_locales = new List<Locale>();

        public List<Locale> Locales {
            get { return m_locales; }
        }
    }

    /// <summary>A finished operation: yielding it in a coroutine resumes at once.</summary>
    public sealed class LocalizationInitializationOperation : IEnumerator {
        public object Current {
            get { return null; }
        }

        public bool MoveNext() {
            return false;
        }

        public void Reset() {
        }
    }

    public class LocalizationSettings {
        private static LocalesProvider s_availableLocales = new LocalesProvider();
        private static Locale s_selectedLocale;

        static LocalizationSettings() {
            Engine.Resetting += ResetState;
        }

        public static LocalesProvider AvailableLocales {
            get { return s_availableLocales; }
        }

        public static Locale SelectedLocale {
            get { return s_selectedLocale; }
            set { s_selectedLocale = value; }
        }

        public static LocalizationInitializationOperation InitializationOperation {
            get { return new LocalizationInitializationOperation(); }
        }

        /// <summary>Stand-in only: no locales and none selected (engine reset between tests).</summary>
        internal static void ResetState() {
            s_availableLocales = new LocalesProvider();
            s_selectedLocale = null;
        }
    }
}

// Stand-in for Unity Gaming Services: Unity.Services.Core (UnityServices, its initialization
// state) and Unity.Services.Analytics (AnalyticsService, ConsentCheckException). Nothing goes over
// the network: initialization finishes at once and analytics calls are recorded in memory, where
// tests read them (AnalyticsService.Instance.DataCollectionStarted, .CustomEvents); an event counts
// as sent, and is recorded, only while data collection runs.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core {
    public enum ServicesInitializationState {
        Uninitialized,
        Initialized,
    }

    public static class UnityServices {
        private static ServicesInitializationState s_state = ServicesInitializationState.Uninitialized;

        static UnityServices() {
            UnityEngine.Engine.Resetting += ResetState;
        }

        public static ServicesInitializationState State {
            get { return s_state; }
        }

        /// <summary>Finishes at once and sets State to Initialized.</summary>
        public static Task InitializeAsync() {
            s_state = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }

        /// <summary>Stand-in only: back to Uninitialized (engine reset between tests).</summary>
        internal static void ResetState() {
            s_state = ServicesInitializationState.Uninitialized;
        }
    }
}

namespace Unity.Services.Analytics {
    public class ConsentCheckException : Exception {
    }

    /// <summary>Stand-in record of one CustomData call.</summary>
    public sealed class RecordedAnalyticsEvent {
        public RecordedAnalyticsEvent(string a_name, IDictionary<string, object> a_data) {
            Name = a_name;
            Data = a_data;
        }

        public string Name { get; }
        public IDictionary<string, object> Data { get; }
    }

    /// <summary>The analytics service behind AnalyticsService.Instance.</summary>
    public sealed class AnalyticsServiceInstance {
        private readonly List<RecordedAnalyticsEvent> m_customEvents = new List<RecordedAnalyticsEvent>();

        public string PrivacyUrl {
            get { return "https://unity.com/legal/game-player-and-app-user-privacy-policy"; }
        }

        /// <summary>Stand-in record: StartDataCollection was called, and StopDataCollection not since.</summary>
        public bool DataCollectionStarted { get; private set; }

        /// <summary>Stand-in record: each CustomData event sent while data collection ran, oldest first.</summary>
        public IReadOnlyList<RecordedAnalyticsEvent> CustomEvents {
            get { return m_customEvents; }
        }

        public void StartDataCollection() {
            DataCollectionStarted = true;
        }

        public void StopDataCollection() {
            DataCollectionStarted = false;
        }

        public void CustomData(string eventName, IDictionary<string, object> eventParams) {
            if (!DataCollectionStarted) {
                return;
            }

            var copy = new Dictionary<string, object>(eventParams);
            m_customEvents.Add(new RecordedAnalyticsEvent(eventName, copy));
        }
    }

    public static class AnalyticsService {
        private static AnalyticsServiceInstance s_instance = new AnalyticsServiceInstance();

        static AnalyticsService() {
            UnityEngine.Engine.Resetting += ResetState;
        }

        public static AnalyticsServiceInstance Instance {
            get { return s_instance; }
        }

        /// <summary>Stand-in only: a fresh service with nothing recorded (engine reset between tests).</summary>
        internal static void ResetState() {
            s_instance = new AnalyticsServiceInstance();
        }
    }
}

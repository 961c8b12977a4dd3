using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elvinor.FrogeSurvivors.Tests {
    /// <summary>
    /// Base of every test: a reset engine, a fresh save folder, the invariant culture and the game's
    /// static state as it was at start.
    /// </summary>
    public abstract class GameTest : IDisposable {
        private static readonly Dictionary<FieldInfo, object> s_initialStatics = SnapshotStatics();
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected GameTest() {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Reset();
            ResetStatics();
            Directory.CreateDirectory(SaveFolder);
            Engine.SetDataPath(SaveFolder);
        }

        public virtual void Dispose() {
            Engine.Reset();
            ResetStatics();
            try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
        }

        private static IEnumerable<FieldInfo> GameStatics() {
            return typeof(Singleton<>).Assembly.GetTypes()
                .Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral);
        }

        private static Dictionary<FieldInfo, object> SnapshotStatics() {
            Dictionary<FieldInfo, object> snapshot = new Dictionary<FieldInfo, object>();
            foreach (FieldInfo f in GameStatics()) {
                object value = f.GetValue(null);
                snapshot[f] = value is ICollection || value is UnityEngine.Object ? null : value;
            }
            return snapshot;
        }

        /// <summary>Empties the game's static lists and puts its other static values back.</summary>
        protected static void ResetStatics() {
            foreach (KeyValuePair<FieldInfo, object> pair in s_initialStatics) {
                object value = pair.Key.GetValue(null);
                if (value is IList list && !list.IsFixedSize) { list.Clear(); }
                else if (value is IDictionary dictionary) { dictionary.Clear(); }
                else if (value is ICollection && value.GetType().GetMethod("Clear") != null) { value.GetType().GetMethod("Clear").Invoke(value, null); }
                else if (!pair.Key.IsInitOnly) { pair.Key.SetValue(null, pair.Value); }
            }
        }

        /// <summary>A scene object whose fields are set before it wakes (Engine.Load), like the scene loader does.</summary>
        protected static T Scene<T>(string a_name = null, Transform a_parent = null) where T : Component {
            return Engine.SceneObject(a_name ?? typeof(T).Name, a_parent).AddComponent<T>();
        }

        protected static void NoErrors() {
            Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
        }
    }
}

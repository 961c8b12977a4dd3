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

        /// <summary>A new launch on the same save folder: the scene unloads (each object's OnDisable saves) and the game's statics start over.</summary>
        protected void Relaunch() {
            Engine.Reset();
            ResetStatics();
            Engine.SetDataPath(SaveFolder);
        }

        protected static readonly Sprite s_icon = new Sprite(), s_blocked = new Sprite();

        /// <summary>An achievement asset, with s_icon and s_blocked as its icons.</summary>
        protected static AchievementInstance Cheevo(Achievement a_achievement, string a_condition = "", int a_gems = 0, string a_reward = "", bool a_hidden = false) {
            AchievementInstance instance = ScriptableObject.CreateInstance<AchievementInstance>();
            instance.achievement = a_achievement;
            instance.condition = a_condition;
            instance.unlockReward = a_reward;
            instance.metaCurrencyReward = a_gems;
            instance.isHiddenFromMenu = a_hidden;
            instance.icon = s_icon;
            instance.blockedIcon = s_blocked;
            return instance;
        }

        /// <summary>The persistent tracker listing the given achievements, plus the hidden unlock-all one it completes by itself.</summary>
        protected static AchievementTracker Tracker(params AchievementInstance[] a_cheevos) {
            return Engine.Set(Scene<AchievementTracker>(), "achievementInstances", a_cheevos.Append(Cheevo(Achievement.UnlockAllAchievements, a_hidden: true)).ToList());
        }

        /// <summary>A pet prefab with its look and the idle and wander states; the caller adds its action state.</summary>
        protected static PlayerPet PetPrefab(string a_name, PetType a_type) {
            GameObject prefab = Engine.Prefab(a_name);
            SpriteRenderer sprite = prefab.AddComponent<SpriteRenderer>();
            sprite.sprite = new Sprite();
            Animator animator = prefab.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController();
            prefab.AddComponent<Rigidbody2D>();
            Engine.Set(prefab.AddComponent<PetIdleState>(), "mainAnimation", new AnimationClip { name = a_name + "Idle" });
            Engine.Set(prefab.AddComponent<PetWanderState>(), "mainAnimation", new AnimationClip { name = a_name + "Walk" });
            PlayerPet pet = prefab.AddComponent<PlayerPet>();
            Engine.Set(pet, "petName", a_name);
            Engine.Set(pet, "petType", a_type);
            Engine.Set(pet, "animator", animator);
            return Engine.Set(pet, "spriteRenderer", sprite);
        }

        protected static void NoErrors() {
            Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
        }
    }
}

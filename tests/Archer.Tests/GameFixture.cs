// Test helper: boots a fresh game per test (fresh save folder, engine reset, the scripts' static state reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Archer.Tests
{
    public static class GameFixture
    {
        /// <summary>
        /// A snapshot of every static field in the game from before the first boot. `empty` marks a
        /// collection that held nothing then, so it can be emptied again even when its field is
        /// readonly.
        /// </summary>
        static List<(FieldInfo field, object value, bool empty)> initialStatics;

        public static string NewSaveDir()
        {
            // A new folder on every call, so a save never carries over from another test unless
            // the same folder is passed back in.
            var dir = Path.Combine(Path.GetTempPath(), "archer-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // Boots the game as a new start of the app; the same saveDir again = the player's next start.
        public static string Boot(string saveDir = null)
        {
            // Taken once, on the first boot, before any game code has filled the statics. Every
            // later boot restores from this same snapshot.
            initialStatics ??= ReadStatics();
            EngineLoop.Reset();
            UnityEngine.AddressableAssets.Addressables.ClearCache();   // configs the last game changed
            ResetStatics();
            // A test that moved the server day must not leave the next boot on that day.
            GameServer.DayOffset = 0;
            return Host.Game.Boot(saveDir ?? NewSaveDir());
        }

        // A tap through the host that must not be refused; whether a node shows; a node's text.
        public static string Click(string path)
        {
            string output = Host.Game.Run("click " + path);
            Assert.DoesNotContain("refused", output);
            Assert.DoesNotContain("no such node", output);
            return output;
        }

        public static bool Shown(string path) => Host.Game.Find(path) is GameObject go && go.activeInHierarchy;
        public static string Text(string path) => Host.Game.Find(path).GetComponent<UnityEngine.UI.Text>().text;

        // The game's static fields (singletons' instances, UIManager's caches, ...) as they were before any game ran.
        static List<(FieldInfo, object, bool)> ReadStatics()
        {
            // Open generic definitions are skipped because their static fields can't be read
            // without type arguments. Compiler-generated types are skipped too.
            var game = typeof(GameMain).Assembly.GetTypes()
                .Where(t => !t.ContainsGenericParameters && !t.IsDefined(typeof(CompilerGeneratedAttribute), false));
            // Walking up the base types reaches constructed bases such as
            // MonoSingleton<AudioManager>. GetTypes never returns those, and they hold the
            // per-type statics. Distinct drops bases that several types share.
            var types = game.SelectMany(t => Chain(t)).Distinct();
            // Constants can't be set, so they are left out. Arrays never count as `empty`.
            return types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral)
                .Select(f => { var v = f.GetValue(null); return (f, v, v is ICollection c && c is not Array && c.Count == 0); }).ToList();
        }

        static IEnumerable<Type> Chain(Type t)
        {
            // The walk stops at the first base outside the game assembly, so the engine's own
            // statics are never touched.
            for (; t != null && t.Assembly == typeof(GameMain).Assembly; t = t.BaseType)
                if (!t.ContainsGenericParameters) yield return t;
        }

        static void ResetStatics()
        {
            foreach (var (field, value, empty) in initialStatics)
            {
                // A readonly field keeps the object it already holds. Only the Clear below can
                // reset its contents.
                if (!field.IsInitOnly) field.SetValue(null, value);
                // The snapshot holds the same collection object the game kept filling, so Clear
                // empties the live cache. A collection with no parameterless Clear is left as it
                // is.
                if (empty) value.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);   // a cache that started empty
            }
        }
    }
}

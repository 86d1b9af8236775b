using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using WelmeVex.Components;
using WelmeVex.Components.Pooling;
using WelmeVex.Factory;
using WelmeVex.Helpers.Enums;
using WelmeVex.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelmeVex.Tests
{
    /// <summary>
    /// Starts the game as the host does, on a new data folder, and keeps what it prints.
    /// </summary>
    public class Play
    {
        /// <summary>
        /// Everything the game prints, in order. Assertions search it by substring.
        /// </summary>
        public readonly List<string> Lines = new List<string>();
        public readonly Game Game;
        public readonly string Data;

        /// <summary>
        /// Uses the default seed that Options carries.
        /// </summary>
        public Play(string prefs = null, string data = null, params string[] script) : this(new Options().Seed, prefs, data, script)
        {
        }

        /// <summary>Starts with this random seed, as <c>--seed</c> does.</summary>
        public Play(int seed, string prefs, string data = null, params string[] script)
        {
            // A new folder per play keeps saved prefs and captures from leaking between tests.
            Data = data ?? NewFolder();
            // Prefs are written before Game.Start so the game loads them at startup.
            if (prefs != null) File.WriteAllText(Path.Combine(Data, "PlayerPrefs.json"), prefs);
            Game = Game.Start(new Options { DataFolder = Data, Seed = seed }, Lines.Add);
            Game.Script = InputScript.Parse(script);
        }

        /// <summary>Saved progress with every tutorial done.</summary>
        public const string TutorialsDone = "{\"Ints\":{\"WaveTutorialComplete\":1,\"RiseTutorialComplete\":1,\"DiveTutorialComplete\":1}}";

        public static string NewFolder()
        {
            // A GUID in "N" form gives 32 hex digits and a unique folder. Folders are not deleted
            // afterwards.
            string folder = Path.Combine(Path.GetTempPath(), "welmevex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public Play Run(float seconds)
        {
            Game.Run(seconds);
            return this;
        }

        /// <summary>Runs frame by frame until the condition holds; fails after the limit (simulated seconds).</summary>
        public Play RunUntil(Func<bool> condition, float limit = 30f)
        {
            // The condition is checked before each frame, so nothing runs if it already holds. The
            // limit counts simulated time, not wall time.
            for (float time = 0f; !condition(); time += Game.FrameTime)
            {
                Assert.True(time < limit, "condition not met in time");
                Game.Run(Game.FrameTime);
            }
            return this;
        }

        /// <summary>Runs until the raft has respawned and sails.</summary>
        public Play RunUntilAlive() => RunUntil(() => Game.Scene?.Raft.CharacterState == CharacterState.Alive);

        /// <summary>Takes an object from its pool, as the game's spawners do, and puts it where the test needs it.</summary>
        public static KeyedPoolable Place(string key, Vector3 position)
        {
            // The object is taken from its pool under the factory's key, as the spawners do. Only
            // then is its position set, as a local position.
            var poolable = ComponentManager.Instance.GetPooledComponent<KeyedPoolable>(PoolableKeyFactory.Get(key));
            poolable.transform.localPosition = position;
            return poolable;
        }

        public bool Printed(string text) => Lines.Exists(line => line.Contains(text));

        /// <summary>The type of each wave, in the order they spawned.</summary>
        public IEnumerable<string> WaveTypes() => Lines.Where(line => line.Contains("  wave ")).Select(line => line.Split(' ').SkipWhile(w => w != "wave").ElementAt(1));
    }

    /// <summary>
    /// A bare engine with the game's static state reset, for tests of single parts.
    /// </summary>
    public static class Bare
    {
        public static void Reset()
        {
            // Engine and game statics are process-wide, which is why the assembly runs tests one
            // at a time.
            Engine.Reset();
            Game.ResetStatics();
            // A fresh data path keeps saves from the previous test out of this one.
            Application.persistentDataPath = Play.NewFolder();
        }

        public static T Add<T>(string name, Action<T> set = null) where T : Component
        {
            var go = new GameObject(name);
            // The object stays inactive while the component is added and set up, so Awake and
            // OnEnable see the values set by the caller.
            go.SetActive(false);
            var component = go.AddComponent<T>();
            set?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        public static void Frames(int count)
        {
            // Each frame advances the engine by one game frame time.
            for (int i = 0; i < count; i++) Engine.Frame(Game.FrameTime);
        }
    }
}

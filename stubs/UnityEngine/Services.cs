// Stand-in for the Unity engine: scene loading, and the services a device offers that are
// not rebuilt here. Social (Game Center / Play Games) never signs in; the Android bridge
// records the calls it is given, answers java.io.File.exists from this machine's files,
// and prints the intent that startActivity would send.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public string id => "0";
            public string userName => string.Empty;
            public bool authenticated => false;
            public IUserProfile[] friends => new IUserProfile[0];

            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("Social: sign-in refused (stand-in: no sign-in service)");
                callback(false);
            }

            public void LoadFriends(Action<bool> callback) => callback(false);
        }

        class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public UserScope userScope { get; set; }
            public TimeScope timeScope { get; set; }
            public IScore localUserScore => null;
            public IScore[] scores => new IScore[0];

            public void LoadScores(Action<bool> callback) => callback(false);
        }

        static ILocalUser user = new LocalUser();

        public static ILocalUser localUser => user;

        internal static void Reset() => user = new LocalUser();

        public static ILeaderboard CreateLeaderboard() => new Leaderboard();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log($"Social: score {score} for {board} refused (not signed in)");
            callback?.Invoke(false);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback) => callback(new IAchievement[0]);

        public static void ShowLeaderboardUI() => Debug.Log("Social: no leaderboard UI (not signed in)");

        public static void ShowAchievementsUI() => Debug.Log("Social: no achievements UI (not signed in)");
    }

    public class AndroidJavaObject
    {
        static readonly Dictionary<string, string> statics = new Dictionary<string, string>
        {
            ["android.content.Intent.ACTION_SEND"] = "android.intent.action.SEND",
            ["android.content.Intent.EXTRA_SUBJECT"] = "android.intent.extra.SUBJECT",
            ["android.content.Intent.EXTRA_TITLE"] = "android.intent.extra.TITLE",
            ["android.content.Intent.EXTRA_STREAM"] = "android.intent.extra.STREAM"
        };

        protected readonly string className;
        readonly object[] arguments;

        /// <summary>The calls this object was given, in order.</summary>
        public List<string> Calls { get; } = new List<string>();

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            arguments = args;
        }

        public override string ToString() => arguments.Length > 0 ? $"{className}({string.Join(", ", arguments)})" : className;

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
            if (methodName == "startActivity") Debug.Log($"Android: startActivity {string.Join("; ", ((AndroidJavaObject)args[0]).Calls)}");
        }

        /// <summary>
        /// No Java runs except for java.io.File.exists, which checks this machine's file system
        /// using the constructor's first argument. Any other call gives default, or this same
        /// object when an AndroidJavaObject is asked for.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            if (className == "java.io.File" && methodName == "exists") return (T)(object)File.Exists((string)arguments[0]);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)this : default(T);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            if (typeof(T) != typeof(AndroidJavaObject)) return default(T);
            string argument = args.Length == 1 && args[0] is AndroidJavaObject file && file.className == "java.io.File" ? "file://" + file.arguments[0] : string.Join(", ", args);
            return (T)(object)new AndroidJavaObject($"{className}.{methodName}", argument);
        }

        /// <summary>
        /// Only the four Intent fields in the table map to real values. Any other string field
        /// gives back its own dotted name.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            string name = $"{className}.{fieldName}";
            if (typeof(T) == typeof(string)) return (T)(object)(statics.TryGetValue(name, out var value) ? value : name);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T);
        }

        void Record(string methodName, object[] args) => Calls.Add($"{methodName}({string.Join(", ", args.Select(a => a?.ToString()))})");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
        static readonly Dictionary<AsyncOperation, int> targets = new Dictionary<AsyncOperation, int>();

        // How fast a load's progress rises, per second of real time.
        const float LoadSpeed = 1.5f;

        /// <summary>Stand-in only: the host says how a scene is built.</summary>
        public static void RegisterScene(int sceneBuildIndex, Action build) => builders[sceneBuildIndex] = build;

        /// <summary>Builds a scene at once, in place of the scene that was loaded.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (var go in Engine.GameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null) Object.Destroy(go);
            }
            Debug.Log($"SceneManager: building scene {sceneBuildIndex}");
            // An index that was never registered throws KeyNotFoundException, where Unity logs an
            // error.
            builders[sceneBuildIndex]();
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var operation = new AsyncOperation();
            loading.Add(operation);
            targets[operation] = sceneBuildIndex;
            return operation;
        }

        // Progress rises to 0.9, waits for allowSceneActivation, then the scene is built.
        internal static void Advance(float deltaTime)
        {
            foreach (var operation in loading.ToArray())
            {
                float progress = Mathf.Min(0.9f, operation.progress + deltaTime * LoadSpeed);
                if (Mathf.FloorToInt(progress * 10f) != Mathf.FloorToInt(operation.progress * 10f)) Debug.Log($"SceneManager: loading scene {targets[operation]}: {progress:P0}");
                operation.progress = progress;
                if (progress < 0.9f || !operation.allowSceneActivation) continue;
                loading.Remove(operation);
                LoadScene(targets[operation]);
                operation.progress = 1f;
                operation.isDone = true;
            }
        }

        internal static void Reset()
        {
            builders.Clear();
            loading.Clear();
            targets.Clear();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserScope
    {
        Global,
        FriendsOnly
    }

    public enum TimeScope
    {
        Today,
        Week,
        AllTime
    }

    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        IUserProfile[] friends { get; }
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
    }

    public interface IScore
    {
        long value { get; }
        string userID { get; }
    }

    public interface IAchievement
    {
        string id { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        UserScope userScope { get; set; }
        TimeScope timeScope { get; set; }
        IScore localUserScore { get; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }
}

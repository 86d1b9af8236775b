// Stand-in for the Unity engine: the device. Input, screen and application values are
// fed by the host; Debug prints to standard output; PlayerPrefs are kept in a file in the
// persistent data folder; Resources serves the prefabs the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Space, Return, Escape, Backspace, Tab, LeftBracket, RightBracket,
        UpArrow, DownArrow, LeftArrow, RightArrow
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3];
        static readonly bool[] previousButtons = new bool[3];
        static float scrollWheel;

        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];

        /// <summary>Stand-in only: the host presses or releases a key.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) keys.Add(key);
            else keys.Remove(key);
        }

        /// <summary>Stand-in only: the host presses or releases a mouse button.</summary>
        public static void SetMouseButton(int button, bool down) => buttons[button] = down;

        /// <summary>Stand-in only: the host turns the mouse wheel (for one frame).</summary>
        public static void SetScrollWheel(float value) => scrollWheel = value;

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !previousKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !keys.Contains(key) && previousKeys.Contains(key);

        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttons[button] && !previousButtons[button];
        public static bool GetMouseButtonUp(int button) => !buttons[button] && previousButtons[button];

        // Only the scroll wheel moves; every other axis rests at 0.
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scrollWheel : 0f;

        /// <summary>
        /// Only "Submit" is mapped here, to Return or Space pressed this frame, and any other name
        /// gives false. Unity instead reads the buttons defined in its Input Manager and throws for
        /// a name that is not defined there.
        /// </summary>
        public static bool GetButtonDown(string button)
        {
            return button == "Submit" && (GetKeyDown(KeyCode.Return) || GetKeyDown(KeyCode.Space));
        }

        internal static void EndFrame()
        {
            previousKeys.Clear();
            previousKeys.UnionWith(keys);
            Array.Copy(buttons, previousButtons, buttons.Length);
            scrollWheel = 0f;
        }

        internal static void Reset()
        {
            keys.Clear();
            previousKeys.Clear();
            Array.Clear(buttons, 0, buttons.Length);
            Array.Clear(previousButtons, 0, previousButtons.Length);
            scrollWheel = 0f;
            mousePosition = Vector3.zero;
            touches = new Touch[0];
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; }

        /// <summary>
        /// Here the new size applies at once and the fullscreen argument is ignored. Unity switches
        /// resolution at the end of the current frame and applies the fullscreen flag.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor,
        WebGLPlayer
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string version { get; set; } = "1.0";
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "WelmeVex");
        public static bool isShowingSplashScreen { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;

        // Writes the (blank) frame as a PNG file in the persistent data folder.
        public static void CaptureScreenshot(string filename)
        {
            Png.Write(Path.Combine(persistentDataPath, filename), Screen.width, Screen.height);
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; }

        /// <summary>Stand-in only: where log lines go (standard output unless the host says otherwise).</summary>
        public static Action<string> Output = Console.WriteLine;

        public static void Log(object message) => Output(message?.ToString() ?? "Null");

        public static void LogError(object message)
        {
            Engine.Errors++;
            Output("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Engine.Errors++;
            Output(exception.ToString());
        }
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedPath;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (store == null || loadedPath != FilePath)
                {
                    loadedPath = FilePath;
                    store = File.Exists(loadedPath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedPath)) : new Store();
                }
                return store;
            }
        }

        internal static void Reset()
        {
            store = null;
            loadedPath = null;
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out var value) ? value : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.Floats.TryGetValue(key, out var value) ? value : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out var value) ? value : defaultValue;
        public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);

        /// <summary>
        /// Each setter here writes the whole store to the file at once. Unity keeps changes in
        /// memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Remove(key);
            Data.Ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            Data.Floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Data.Strings[key] = value;
            Save();
        }

        static void Remove(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> registered = new Dictionary<string, List<Object>>();

        /// <summary>Stand-in only: the host registers a prefab (or asset) under a Resources path.</summary>
        public static void Register(string path, Object asset)
        {
            if (!registered.TryGetValue(path, out var list)) registered[path] = list = new List<Object>();
            list.Add(asset);
        }

        /// <summary>
        /// Only assets registered under exactly this path string are found here. Unity instead
        /// loads every matching asset inside the Resources folder that the path names.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var results = new List<T>();
            if (!registered.TryGetValue(path, out var assets)) return results.ToArray();
            foreach (var asset in assets)
            {
                if (asset is T found) results.Add(found);
                else if (asset is GameObject go && go.GetComponent<T>() is T component) results.Add(component);
            }
            return results.ToArray();
        }

        internal static void Reset() => registered.Clear();
    }
}

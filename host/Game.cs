/*
 * Runs the game without a real engine loop or display and logs what a player would see. Start
 * resets the engine and the game's statics, routes the engine's debug lines, text changes, sounds
 * and animator parameters into Print, registers the loader and game scenes, and loads scene 0. Run
 * then steps fixed frames: scripted input is applied before each Engine.Frame, and after it the
 * watchers compare the world with what they last saw and print only the changes, plus a status
 * line each simulated second. Animator Show/Hide changes fill the shown table, and Click uses it,
 * so a button only works while its panel is shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using WelmeVex.Components;
using WelmeVex.Components.Audio;
using WelmeVex.Components.Managers;
using WelmeVex.Components.Pooling;
using WelmeVex.Components.UI;
using WelmeVex.Components.World;
using WelmeVex.Components.World.Config;
using WelmeVex.Data.EventData.Gesture;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Host
{
    /// <summary>
    /// Does the engine's part: builds the scenes, feeds scripted input, runs the player loop
    /// one simulated frame at a time and prints what a player would see.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// One frame at 60 frames per second, about 0.0167 s. Run advances time by exactly this
        /// step, and half of it serves as the tolerance when comparing times.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        readonly Action<string> output;
        readonly Options options;
        /// <summary>
        /// Fingers currently down, by finger id, as set by script "touch" lines. lastFingers is the
        /// previous frame's copy, and SetTouches compares the two to pick each touch phase.
        /// </summary>
        readonly Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2>();
        readonly Dictionary<int, Vector2> lastFingers = new Dictionary<int, Vector2>();
        /// <summary>
        /// Keys the script pressed this frame. ApplyInput releases them at the start of the next
        /// frame, so a "key" line holds its key down for exactly one frame.
        /// </summary>
        readonly List<KeyCode> releases = new List<KeyCode>();
        /// <summary>
        /// Last write time seen for each PNG name, so WatchFiles reports a file only when it is new
        /// or rewritten.
        /// </summary>
        readonly Dictionary<string, DateTime> files = new Dictionary<string, DateTime>();
        /// <summary>
        /// Whether each animator's panel is showing, by animator name. Click treats a name that has
        /// never been seen as hidden.
        /// </summary>
        readonly Dictionary<string, bool> shown = new Dictionary<string, bool>();
        /// <summary>
        /// Index of the next unapplied Script line. It only moves forward, so Script must be in
        /// time order, which InputScript.Parse ensures.
        /// </summary>
        int nextLine;
        /// <summary>
        /// Time of the next status line. It starts at 1 s and grows by exactly 1 each time a status
        /// line is printed.
        /// </summary>
        float nextStatus = 1f;
        /// <summary>
        /// When to print the single raft report that follows an input, or a negative value when
        /// none is pending.
        /// </summary>
        float reportRaftAt = -1f;

        /// <summary>
        /// Assigned after Start. Replacing the list later does not reset nextLine.
        /// </summary>
        public List<InputScript.Line> Script = new List<InputScript.Line>();
        public GameScene Scene { get; private set; }
        public string Music { get; private set; } = "-";

        Game(Options options, Action<string> output)
        {
            this.options = options;
            this.output = output;
        }

        /// <summary>Starts the program: a new engine and game state, the settings, then scene 0.</summary>
        public static Game Start(Options options, Action<string> output)
        {
            var game = new Game(options, output);
            // The engine and the statics are reset before anything else is set, so a second Start
            // in the same process begins like a fresh run.
            Engine.Reset();
            ResetStatics();
            // A fixed seed makes random choices repeat for the same seed and script.
            UnityEngine.Random.seed = options.Seed;
            Application.platform = options.Platform;
            Application.systemLanguage = options.Language;
            // The path is made absolute so that the folder WatchFiles lists is the one the game
            // writes to.
            Application.persistentDataPath = Path.GetFullPath(options.DataFolder);
            Directory.CreateDirectory(Application.persistentDataPath);
            // Records PNGs already in the folder without printing them, so only files written
            // during this run are reported.
            game.WatchFiles(false);
            Screen.SetResolution(1920, 1080, false);
            Screen.dpi = 0f;
            Debug.isDebugBuild = false;
            Debug.Output = line => game.Print(line);
            UnityEngine.UI.Text.Changed += game.OnTextChanged;
            AudioSource.Played += game.OnSoundPlayed;
            Animator.Changed += (animator, parameter, value) =>
            {
                game.Print($"animator {animator.name}: {parameter}{(value ? "" : " off")}");
                // Show true marks the panel shown. Show false, or any Hide change, marks it
                // hidden.
                if (parameter == "Show" || parameter == "Hide") game.shown[animator.name] = parameter == "Show" && value;
            };

            // The localization table is read from the program's own folder, not the working
            // folder. One Settings instance is shared by both scene builders.
            var settings = new Settings(Path.Combine(AppContext.BaseDirectory, "localization.tsv"));
            SceneManager.RegisterScene(0, () => LoaderScene.Build(settings));
            // Scene 1 is built only when the game loads it. Only then are Scene set and the event
            // printer subscribed, and until then the watchers skip their scene checks.
            SceneManager.RegisterScene(1, () =>
            {
                game.Scene = GameScene.Build(settings);
                EventManager.Global.Subscribe(new InputEvents(game), InputEvents.Names.Keys.ToArray());
            });
            SceneManager.LoadScene(0);
            return game;
        }

        // A new program run: the game's static state as a fresh process has it.
        public static void ResetStatics()
        {
            ComponentManager.Instance = null;
            EventManager.Global = null;
            // Each static non-public field of CachedPlayerPrefs gets a new instance of its own
            // type. Its type therefore needs a parameterless constructor.
            foreach (var field in typeof(CachedPlayerPrefs).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                field.SetValue(null, Activator.CreateInstance(field.FieldType));
            }
            // UIHelper's two swipe distances are found by name and zeroed. The names must match
            // its private static fields.
            foreach (var name in new[] { "_swipeDistance", "_skillSwipeDistance" })
            {
                typeof(UIHelper).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
            }
        }

        /// <summary>
        /// Each line is prefixed with unscaled time, right-aligned to 7 characters with two
        /// decimals: 3.5 s prints as "   3.50  ".
        /// </summary>
        public void Print(string line) => output($"{Time.unscaledTime,7:F2}  {line}");

        /// <summary>Runs the player loop for this many seconds of (simulated) real time.</summary>
        public void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            // Stopping half a frame early keeps float drift from adding a frame. Example: Run(1)
            // from 0 stops after 60 frames, since 60 × 0.01667 ≈ 1.0 is not below 0.99167.
            while (Time.unscaledTime < end - FrameTime / 2f)
            {
                // Input goes in before the frame so the game reads it in the same frame.
                // UpdateTouches runs after the frame so the next frame compares against this
                // frame's finger positions.
                ApplyInput();
                Engine.Frame(FrameTime);
                UpdateTouches();
                WatchSpawns();
                WatchFiles(true);
                WatchWeather();
                WatchQuestImages();
                if (reportRaftAt > 0f && Time.unscaledTime >= reportRaftAt - 1e-4f && Scene != null)
                {
                    // Each report prints once. A new input within 0.2 s pushes the report later,
                    // so a burst of inputs gives a single report.
                    reportRaftAt = -1f;
                    Print($"raft angle {Scene.Raft.BodyAngle:F0} y {Scene.Raft.transform.localPosition.y:F1}{(Scene.Raft.IsFloating ? " floating" : "")}{(Scene.Raft.Jump ? " holding" : "")}");
                }
                if (Time.unscaledTime >= nextStatus - 1e-4f)
                {
                    // Stepping nextStatus by 1, rather than resetting it from the current time,
                    // keeps status lines on whole seconds.
                    nextStatus += 1f;
                    PrintStatus();
                }
            }
        }

        /// <summary>Presses a UI button and calls its target, as its onClick would, when the game shows its panel.</summary>
        public void Click(string name)
        {
            // An unknown button name throws KeyNotFoundException.
            var button = Scene.Buttons[name];
            if (!shown.GetValueOrDefault(button.Panel))
            {
                Print($"click {name}: not shown");
                return;
            }
            // Press and release happen in one call. localScale.x is read between them so the log
            // shows the button's press feedback, then Target runs as onClick would.
            var data = new PointerEventData(EventSystem.current);
            button.Button.OnPointerDown(data);
            float pressed = button.Button.transform.localScale.x;
            button.Button.OnPointerUp(data);
            Print($"click {name} (scale {pressed:F2} -> {button.Button.transform.localScale.x:F2})");
            button.Target();
        }

        void ApplyInput()
        {
            // Releases the keys pressed on the previous frame.
            foreach (var key in releases) Input.SetKey(key, false);
            releases.Clear();
            // Lines due within half a frame count as due now, so "5.0 down" fires on the frame at
            // about 5.0. Lines due together apply in script order within one frame.
            while (nextLine < Script.Count && Script[nextLine].Time <= Time.unscaledTime + FrameTime / 2f)
            {
                var line = Script[nextLine++];
                Print("input " + line.Text);
                reportRaftAt = Time.unscaledTime + 0.2f;
                switch (line.Action)
                {
                    case "down":
                    // The button index is optional and defaults to 0. The button stays pressed or
                    // released until another line changes it.
                    case "up": Input.SetMouseButton(line.Args.Length > 0 ? (int)line.Number(0) : 0, line.Action == "down"); break;
                    case "wheel": Input.SetScrollWheel(line.Number(0)); break;
                    case "move": Input.mousePosition = new Vector3(line.Number(0), line.Number(1), 0f); break;
                    case "key":
                        // Key names match case-insensitively, and an unknown name throws
                        // ArgumentException.
                        var key = Enum.Parse<KeyCode>(line.Args[0], true);
                        Input.SetKey(key, true);
                        releases.Add(key);
                        break;
                    case "click": Click(line.Args[0]); break;
                    case "focus": Engine.SendFocus(bool.Parse(line.Args[0])); break;
                    case "screen": Screen.SetResolution((int)line.Number(0), (int)line.Number(1), false); break;
                    case "touch":
                        int finger = (int)line.Number(0);
                        // "touch 0 up" lifts finger 0. Any other form puts the finger down at x y,
                        // or moves it there.
                        if (line.Args[1] == "up") fingers.Remove(finger);
                        else fingers[finger] = new Vector2(line.Number(1), line.Number(2));
                        break;
                }
            }
            // Runs after all due lines so this frame's touches reflect every touch line applied.
            SetTouches();
        }

        // Fingers on the screen become this frame's touches; the first finger also drives the mouse, as on a device.
        void SetTouches()
        {
            // With no fingers now or last frame, Input.touches and the mouse are left alone, so
            // mouse-only scripts are unaffected.
            if (fingers.Count == 0 && lastFingers.Count == 0) return;
            var touches = new List<Touch>();
            foreach (var finger in fingers)
            {
                bool began = !lastFingers.TryGetValue(finger.Key, out var last);
                // Phase example: a finger new this frame is Began with zero delta. If it stays at
                // the same point it is Stationary. Moving it from (500,400) to (520,400) makes it
                // Moved with delta (20,0).
                var phase = began ? TouchPhase.Began : finger.Value != last ? TouchPhase.Moved : TouchPhase.Stationary;
                touches.Add(new Touch { fingerId = finger.Key, position = finger.Value, deltaPosition = began ? Vector2.zero : finger.Value - last, deltaTime = FrameTime, phase = phase });
            }
            foreach (var finger in lastFingers)
            {
                // A lifted finger is reported once as Ended at its last position. On the next
                // frame it is no longer in lastFingers.
                if (!fingers.ContainsKey(finger.Key)) touches.Add(new Touch { fingerId = finger.Key, position = finger.Value, deltaTime = FrameTime, phase = TouchPhase.Ended });
            }
            Input.touches = touches.ToArray();
            // Only finger id 0 drives the mouse: it moves the pointer, and lifting it releases
            // mouse button 0.
            if (fingers.TryGetValue(0, out var first)) Input.mousePosition = first;
            Input.SetMouseButton(0, fingers.ContainsKey(0));
        }

        void UpdateTouches()
        {
            lastFingers.Clear();
            foreach (var finger in fingers) lastFingers[finger.Key] = finger.Value;
            // SetTouches returns early once both tables are empty, so this clearing keeps the last
            // Ended touch from being read again.
            if (fingers.Count == 0) Input.touches = new Touch[0];
        }

        // Prints the input events the game broadcasts, with their data: nothing in the game hears most of them.
        class InputEvents : IEventSubscriber
        {
            /// <summary>
            /// Maps each event constant's integer value to its field name, from the public fields
            /// of the three event types. ToDictionary throws if two of those values are equal.
            /// </summary>
            public static readonly Dictionary<int, string> Names = new[] { typeof(EventType.Touch), typeof(EventType.Touch.UI), typeof(EventType.Game) }
                .SelectMany(type => type.GetFields()).ToDictionary(field => (int)field.GetValue(null), field => field.Name);
            readonly Game game;

            public InputEvents(Game game) => this.game = game;
            public IList<int> SubscribedEvents { get; } = new List<int>();
            public IList<int> GlobalSubscribedEvents { get; } = new List<int>();

            /// <summary>
            /// Touch, swipe and zoom data add their details. Any other data prints the event name
            /// only.
            /// </summary>
            public void OnEvent(int eventName, object data) => game.Print($"event {Names[eventName]}" + (data switch
            {
                TouchData touch => $" at {touch.Position}",
                SwipeGestureData swipe => $" delta {swipe.SwipeDelta} in {swipe.Duration:F3}s",
                ZoomGestureData zoom => $" zoom {zoom.ZoomDelta:F1}",
                _ => "",
            }));
        }

        static readonly string[] Spawned = { Prefabs.Bomb, Prefabs.Iceberg, Prefabs.Pentapus, Prefabs.Stingray, Prefabs.Fish, Prefabs.Bird, "shark" };
        static readonly string[] Scenery = { Prefabs.Mountain, Prefabs.BackMountain, Prefabs.Island, Prefabs.Cloud };
        /// <summary>
        /// Poolables counted as in play. A "spawn" line prints only when one enters this set.
        /// </summary>
        readonly HashSet<KeyedPoolable> onScreen = new HashSet<KeyedPoolable>();
        readonly HashSet<WaveData> waves = new HashSet<WaveData>();
        SharkState shark;

        // Hazards and collectables as they come into play.
        void WatchSpawns()
        {
            var active = new HashSet<KeyedPoolable>();
            foreach (var poolable in UnityEngine.Object.FindObjectsOfType<KeyedPoolable>())
            {
                // Skips other keys, objects back in their pool, and anything below y -100.
                if (Array.IndexOf(Spawned, poolable.UniqueKey) < 0 || poolable.Pooled || poolable.transform.position.y < -100f) continue;
                active.Add(poolable);
                if (onScreen.Add(poolable)) Print($"spawn {poolable.UniqueKey} at {poolable.transform.position}");
            }
            // Drops objects no longer active, so a pooled object reused later is reported again as
            // a new spawn.
            onScreen.IntersectWith(active);
            // Before the game scene exists, only spawns are tracked.
            if (Scene == null) return;
            foreach (var wave in WaveManager.Instance.GetWaves())
            {
                if (waves.Add(wave)) Print($"wave {wave.WaveType} width {wave.WaveDimension.x:F0} height {wave.WaveDimension.y:F0} spacing {wave.Spacing:F0}");
            }
            // Removes waves that are gone, so each new wave prints once.
            waves.IntersectWith(WaveManager.Instance.GetWaves());
            // The shark prints only when its state differs from the last one seen.
            if (Scene.Shark.State == shark) return;
            shark = Scene.Shark.State;
            Print($"shark {shark} at {Scene.Shark.transform.position}");
        }

        // PNG files the game writes to the data folder: screenshots and the share image.
        void WatchFiles(bool print)
        {
            // Lists only the folder's top level.
            foreach (var file in new DirectoryInfo(Application.persistentDataPath).GetFiles("*.png"))
            {
                if (files.TryGetValue(file.Name, out var written) && written == file.LastWriteTimeUtc) continue;
                files[file.Name] = file.LastWriteTimeUtc;
                if (print) Print($"file {file.Name} written ({file.Length} bytes)");
            }
        }

        /// <summary>
        /// Last printed weather line. It starts null, so the first check in the game scene prints.
        /// </summary>
        string weather;

        // Theme and weather as a player sees them, when they change: the shared ocean material's color (shifting until it
        // reaches the theme's own), rain and snow playing, lightning arcs on screen, mountain caps shown.
        void WatchWeather()
        {
            var themes = ThemeManager.Instance;
            if (Scene == null || themes == null || WorldManager.Instance == null) return;
            var color = themes.SharedTheme.GetMaterials("Ocean").Materials[0].color;
            var target = themes.GetTheme(themes.SharedTheme.Name).GetMaterials("Ocean").Materials[0].color;
            // The sum of channel differences above 0.001 counts as shifting. Example: current
            // (0.2,0.5,0.8) against Storm's (0.1,0.2,0.3) differs by 0.9, so it is shifting.
            bool shifting = Mathf.Abs(color.r - target.r) + Mathf.Abs(color.g - target.g) + Mathf.Abs(color.b - target.b) > 0.001f;
            int arcs = WorldManager.Instance.Lightning.transform.childCount;
            // Caps count as shown when any active Themeable carries the MountainCap tag.
            bool caps = UnityEngine.Object.FindObjectsOfType<Themeable>().Any(themeable => themeable.Tag == ThemeableTag.MountainCap);
            string state = $"theme {themes.SharedTheme.Name}{(shifting ? " shifting" : "")} | rain {(WorldManager.Instance.RainParticles.Particles.isPlaying ? "on" : "off")} " +
                           $"snow {(WorldManager.Instance.SnowParticles.Particles.isPlaying ? "on" : "off")} | lightning arcs {arcs} | caps {(caps ? "shown" : "hidden")}";
            // The ocean color is left out of the comparison so a gradual color change does not
            // print every frame. Only the shifting flag and the other fields trigger a line.
            if (state == weather) return;
            weather = state;
            Print($"{state} | ocean color {color.r:F2} {color.g:F2} {color.b:F2}");
        }

        readonly Dictionary<UnityEngine.UI.Image, bool> lit = new Dictionary<UnityEngine.UI.Image, bool>();

        // The game-over screen's quest ticks and stars while its quest animation runs: lit (alpha 1) or faded again.
        void WatchQuestImages()
        {
            var overlay = Scene?.GameOver;
            if (overlay == null || !overlay.Animator.GetBool("Quest"))
            {
                // Clearing between animations means the next animation records each image's first
                // state silently, instead of printing it.
                lit.Clear();
                return;
            }
            foreach (var image in overlay.Ticks.Concat(overlay.Stars))
            {
                bool on = image.color.a >= 1f;
                // The first sighting only records the state. Later transitions across alpha 1
                // print "lit" or "faded".
                if (lit.TryGetValue(image, out bool was) && was != on) Print($"image {image.name} {(on ? "lit" : "faded")}");
                lit[image] = on;
            }
        }

        void OnTextChanged(Component text, string value)
        {
            // The distance text is skipped here; the status line prints it each second.
            if (Scene != null && text == Scene.DistanceText) return;
            Print($"text {text.name}: {value.Replace("\n", " / ")}");
        }

        void OnSoundPlayed(AudioSource source)
        {
            // Any clip played on the music group becomes the Music shown in status lines. This is
            // recorded even when sound lines are off.
            if (Scene != null && source.outputAudioMixerGroup == Scene.MusicGroup) Music = source.clip.name;
            if (options.Sounds) Print($"sound {source.clip?.name} volume {source.volume:F2} pitch {source.pitch:F2}");
        }

        void PrintStatus()
        {
            // Before the game scene and world exist, the status line only reports loading.
            if (Scene == null || WorldManager.Instance == null)
            {
                Print("status loading");
                return;
            }
            var world = WorldManager.Instance;
            var raft = world.Character;
            var camera = Camera.main;
            SoundManager.Instance.AudioMixer.GetFloat("WorldLowpassCutoffFrequency", out float lowpass);
            SoundManager.Instance.AudioMixer.GetFloat("WorldVolume", out float volume);
            var counts = new SortedDictionary<string, int>();
            foreach (var poolable in UnityEngine.Object.FindObjectsOfType<KeyedPoolable>())
            {
                // Counts scenery by key. SortedDictionary keeps the printed order fixed from one
                // status line to the next.
                if (Array.IndexOf(Scenery, poolable.UniqueKey) >= 0) counts[poolable.UniqueKey] = counts.TryGetValue(poolable.UniqueKey, out int n) ? n + 1 : 1;
            }
            // "top" is the tallest current wave height, or 0 with no waves. The ghost part appears
            // only while the ghost is alive.
            Print($"status scale {Time.timeScale:F2} | {world.GameState} {raft.CharacterState} | distance {Scene.DistanceText.text} speed {world.CharacterVelocity:F1} | " +
                  $"raft y {raft.transform.localPosition.y:F1} angle {raft.BodyAngle:F0}{(raft.IsFloating ? " floating" : "")} | score {(int)GameLayer.Instance.Score} | " +
                  $"theme {ThemeManager.Instance.SharedTheme.Name} | music {Music} lowpass {lowpass:F0} world {volume:F0}dB | camera y {camera.transform.position.y:F1} fov {camera.fieldOfView:F1} | " +
                  $"ocean flow {WaveManager.Instance.Ocean.FlowOffset.x:F0} waves {WaveManager.Instance.GetWaves().Count} top {WaveManager.Instance.GetWaves().Select(w => w.WaveDimension.y).DefaultIfEmpty(0f).Max():F0} | {onScreen.Count} in play | scenery {string.Join(" ", counts.Select(c => $"{c.Key} {c.Value}"))} | " +
                  $"game time {Time.time:F2}{(Scene.Ghost.Floatable.CharacterState == CharacterState.Alive ? $" | ghost {Scene.Ghost.PlayerText.text} x {Scene.Ghost.transform.localPosition.x:F0}" : "")}");
        }
    }
}

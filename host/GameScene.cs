/*
 * Builds the game's scene hierarchy from code: LoaderScene.Build makes one loader object, and
 * GameScene.Build creates every manager, character, camera and UI panel and wires their fields
 * from a Settings object. Each top-level object comes from Root, which creates it inactive and
 * appends it to a wake list. Children made by Child and Ui hang under those roots and stay
 * inactive with them. Only after BuildAll has assigned every field does Build activate the roots
 * in creation order and then start the looping audio sources. Builders also fill public fields
 * such as Raft, Whale and Camera that later builders read, so the call order inside BuildAll
 * matters.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Fenvelia.Components.Managers;
using Scripts.Fenvelia.Components.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelmeVex.Components;
using WelmeVex.Components.Animators;
using WelmeVex.Components.Audio;
using WelmeVex.Components.Cameras;
using WelmeVex.Components.Characters;
using WelmeVex.Components.Characters.Config;
using WelmeVex.Components.Managers;
using WelmeVex.Components.Touch;
using WelmeVex.Components.UI;
using WelmeVex.Components.World;
using WelmeVex.Components.World.Config;
using WelmeVex.Helpers.Enums;
using WelmeVex.Managers;

namespace WelmeVex.Host
{
    /// <summary>
    /// Scene 0: the loader, which loads scene 1 asynchronously.
    /// </summary>
    public static class LoaderScene
    {
        /// <summary>
        /// Receives the same Settings object the game scene uses, but only its Localizations are
        /// read here.
        /// </summary>
        public static void Build(Settings settings)
        {
            var loader = new GameObject("Loader");
            // The object is deactivated before the component is added, so LoaderOverlay does not
            // start up until Localizations is assigned; activating it two lines later runs its
            // startup with the field already set.
            loader.SetActive(false);
            loader.AddComponent<LoaderOverlay>().Localizations = settings.Localizations;
            loader.SetActive(true);
        }
    }

    /// <summary>
    /// Scene 1: every component the game offers a player, joined as the code expects. Each
    /// object is built inactive and woken in the order the scripts need: ComponentManager and
    /// the global EventManager first, managers before the objects that use them.
    /// </summary>
    public class GameScene
    {
        /// <summary>
        /// One clickable button as the UI builder records it: the BaseButton component, the action
        /// a click should run, and the name of the panel that owns it.
        /// </summary>
        public class UIButton
        {
            public BaseButton Button;
            public Action Target;
            public string Panel;
        }

        /// <summary>
        /// Keyed by the button name without its "Button" suffix, e.g. "Retry"; AddButton writes
        /// through the indexer, so a repeated name replaces the earlier entry.
        /// </summary>
        public readonly Dictionary<string, UIButton> Buttons = new Dictionary<string, UIButton>();
        /// <summary>
        /// Set by BuildUI to the same label that GameLayer receives as its distance text.
        /// </summary>
        public Text DistanceText;
        public AudioMixerGroup MusicGroup;
        /// <summary>
        /// The character fields are filled by BuildRaft, BuildWhale, BuildShark and BuildGhost and
        /// read by later builders: WorldManager takes Raft, Whale and Shark, and ChaseCamera takes
        /// Raft, so those builders must run first.
        /// </summary>
        public Raft Raft;
        public Whale Whale;
        public Shark Shark;
        public Ghost Ghost;
        public GameOverOverlay GameOver;
        /// <summary>
        /// Set by BuildCameras to the Camera on the MainCamera root.
        /// </summary>
        public Camera Camera;

        /// <summary>
        /// Every object made by Root, in creation order; Build activates them in exactly this order
        /// after everything is configured.
        /// </summary>
        readonly List<GameObject> wakeOrder = new List<GameObject>();
        /// <summary>
        /// Audio sources made by Loop; they are started only after all roots are active.
        /// </summary>
        readonly List<AudioSource> loops = new List<AudioSource>();
        /// <summary>
        /// Set once in Build so the builder methods can read configuration without passing it
        /// around.
        /// </summary>
        Settings settings;
        /// <summary>
        /// Set in BuildUI to the stretched RectTransform that every panel hangs from.
        /// </summary>
        RectTransform canvas;

        /// <summary>
        /// Static factory: the returned scene already has all objects built, woken, and its loop
        /// sources playing.
        /// </summary>
        public static GameScene Build(Settings settings)
        {
            var scene = new GameScene { settings = settings, MusicGroup = settings.MusicGroup };
            // Prefabs.Build receives the same settings and runs before any scene object is made;
            // BuildAll reads many Prefabs keys.
            Prefabs.Build(settings);
            scene.BuildAll();
            // Activation follows the Root call order, so ComponentManager wakes first, then the
            // global EventManager, then the remaining managers, characters, cameras and UI.
            foreach (var go in scene.wakeOrder) go.SetActive(true);
            // AudioSource.Play needs an active object, so this loop runs after the wake loop; Loop
            // sets each volume to 0, so the sources start silent.
            foreach (var source in scene.loops) source.Play();
            return scene;
        }

        /// <summary>
        /// Shorthand that forwards to Prefabs.Set; every call here uses its return value as the
        /// configured component, so a component can be configured and assigned in one expression.
        /// </summary>
        static T Set<T>(T component, Action<T> set) => Prefabs.Set(component, set);

        /// <summary>
        /// Used only for top-level objects: each is created inactive and queued for waking, so
        /// components added to it or its children hold off their startup until Build activates it.
        /// </summary>
        GameObject Root(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            wakeOrder.Add(go);
            return go;
        }

        /// <summary>
        /// Passing false to SetParent keeps local values, so position is relative to the parent and
        /// defaults to its origin; the child stays inactive in the hierarchy while its root is
        /// inactive.
        /// </summary>
        static GameObject Child(string name, Transform parent, Vector3 position = default(Vector3))
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            return go;
        }

        /// <summary>
        /// The steps are ordered so that Raft, Whale, Shark, bolt, rain and snow exist before the
        /// WorldManager setup reads them, and Raft exists before ChaseCamera targets it.
        /// </summary>
        void BuildAll()
        {
            // ComponentManager and the global EventManager are the first two roots, so they wake
            // before anything that may use them.
            Root("ComponentManager").AddComponent<ComponentManager>();
            Root("Events").AddComponent<EventManager>().IsGlobal = true;

            // TimeManager and SoundManager are both handed the same settings.Mixer.
            Set(Root("Time").AddComponent<TimeManager>(), t => { t.MinRate = 0.1f; t.AudioMixer = settings.Mixer; });

            var sound = Root("Sound");
            Set(sound.AddComponent<SoundManager>(), s =>
            {
                s.AudioMixer = settings.Mixer;
                // The world lowpass range runs from 22000 Hz, about the top of human hearing, down
                // to 600 Hz.
                s.WorldLowpassMaxFrequency = 22000f;
                s.WorldLowpassMinFrequency = 600f;
                // Both sound makers are children of the Sound root, so they wake with it; they
                // share the Prefabs.Sound key but send audio to different mixer groups, world and
                // UI.
                s.SharedSoundMaker = Set(Child("Shared", sound.transform).AddComponent<SoundMaker>(), m => { m.SoundKey = Prefabs.Sound; m.MixerGroup = settings.WorldGroup; });
                s.UISoundMaker = Set(Child("UI", sound.transform).AddComponent<UISounds>(), m => { m.SoundKey = Prefabs.Sound; m.MixerGroup = settings.UIGroup; m.Button = settings.Button; });
            });

            Root("Localization").AddComponent<LocalizationManager>().Localizations = settings.Localizations;
            Set(Root("Social").AddComponent<SocialManager>(), s =>
            {
                // The minimum ghost score delta is 10, and the bot and plain maxima are both 250.
                s.GhostMinScoreDelta = 10;
                s.GhostMaxBotScoreDelta = 250;
                s.GhostMaxScoreDelta = 250;
                s.GhostData = settings.Bots;
            });
            // QuestManager and ActionManager are both built with Log enabled.
            Set(Root("Quests").AddComponent<QuestManager>(), q => { q.LevelQuests = settings.Quests; q.Log = true; });
            // ActionManager tuning: every depth value is negative, both minimum durations are 0.5,
            // and the three link-wave groups share a 1 second interval with angles of 20, 20 and
            // 25.
            Set(Root("Actions").AddComponent<ActionManager>(), a =>
            {
                a.Log = true;
                a.SinkDepth = -8f; a.SinkOffsetHeight = 5f;
                a.MinDiveDuration = 0.5f; a.DiveDepth = -10f; a.DiveEndDepth = -3f; a.DiveDistanceFactor = 1f; a.DiveDepthFactor = -1f;
                a.MinGlideDuration = 0.5f; a.GlideDistanceFactor = 1f; a.GlideDurationFactor = 5f;
                a.JumpHeightFactor = 0.5f; a.JumpDistanceFactor = 0.5f; a.JumpClearanceFactor = 0.5f;
                a.MaxChainInterval = 3f;
                a.GlideLinkWaveInterval = 1f; a.GlideLinkWaveAngle = 20f; a.DropLinkWaveInterval = 1f; a.DropLinkWaveAngle = 20f;
                a.DiveLinkWaveInterval = 1f; a.DiveLinkWaveAngle = 25f; a.MinHeightWaveLink = 10f;
            });
            // GameManager gets no configuration here; as a root it wakes after every manager above
            // it.
            Root("Game").AddComponent<GameManager>();

            var weather = Root("Weather");
            // Rain and snow hang under the Weather root and differ only in their x velocity range:
            // rain -30 to -10, snow -15 to -5.
            var rain = Weather("Rain", weather.transform, new Vector2(-30f, -10f));
            var snow = Weather("Snow", weather.transform, new Vector2(-15f, -5f));

            // The root is positioned at (0, 90, -220) before it wakes, and the Lightning component
            // is kept as bolt for WorldManager.
            var lightning = Root("Lightning");
            lightning.transform.localPosition = new Vector3(0f, 90f, -220f);
            var bolt = Set(lightning.AddComponent<Lightning>(), l =>
            {
                l.LightningArcKey = Prefabs.Arc; l.MaxAngle = 25f;
                l.ArcLengthPerScale = 10f; l.MinArcScale = 0.5f; l.MaxArcScale = 1.5f;
                l.MinX = -60f; l.MaxX = 160f; l.EndHeight = 0f;
                l.ArcDuration = 0.4f; l.MinStrikeInterval = 3f; l.MaxStrikeInterval = 8f;
                l.ThunderSounds = settings.Thunder; l.AudioGroup = settings.WorldGroup; l.SoundKey = Prefabs.Sound;
            });

            // The three creatures must be built before the World root, because its WorldManager
            // setup reads Raft, Whale and Shark.
            BuildRaft();
            BuildWhale();
            BuildShark();

            var world = Root("World");
            Set(world.AddComponent<WorldManager>(), w =>
            {
                w.LevelConfig = settings.Level; w.Config = settings.World;
                w.Character = Raft; w.Whale = Whale; w.Shark = Shark; w.Lightning = bolt;
                w.RainParticles = rain; w.SnowParticles = snow;
                w.MetersPerPoint = 0.2f; w.StartingDistance = 0f; w.MinTrackRange = -260f;
                // Back mountains spawn further back (z 350 against 180) and get a lower world
                // velocity factor (0.15 against 0.35) than front mountains.
                w.BackMountainSpawnPosition = new Vector3(300f, 0f, 350f); w.MountainSpawnPosition = new Vector3(260f, 0f, 180f);
                w.BackMountainWorldVelocityFactor = 0.15f; w.MountainWorldVelocityFactor = 0.35f;
                w.MountainMinSpacing = 30f; w.MountainMaxSpacing = 80f; w.MountainStartRange = 500f;
                w.MountainKey = Prefabs.Mountain; w.BackMountainKey = Prefabs.BackMountain;
                w.BombKey = Prefabs.Bomb; w.PentapusKey = Prefabs.Pentapus; w.MantarayKey = Prefabs.Stingray; w.IcebergKey = Prefabs.Iceberg;
                w.FishSpawnPositionMin = new Vector3(220f, -14f, -52f); w.FishSpawnPositionMax = new Vector3(240f, -6f, -48f);
                w.FishSpacing = 8f; w.FishKey = Prefabs.Fish;
                w.BirdSpawnPosition = new Vector3(230f, 0f, -50f); w.MinBirdHeight = 12f; w.MaxBirdHeight = 28f;
                w.MinBirdClearance = 6f; w.MaxBirdClearance = 14f; w.BirdKey = Prefabs.Bird;
                w.TransparentOceanDepth = -4f; w.MinOceanOpacity = 0.4f; w.MaxOceanOpacity = 1f; w.OceanOpacityRate = 1f;
                w.IcebergMaxX = 150f; w.IcebergMinX = -30f;
                w.MantaraySpawnPositionMin = new Vector3(230f, -12f, -52f); w.MantaraySpawnPositionMax = new Vector3(250f, -4f, -48f);
                // Two spawn configs: islands use IntervalType.Space with intervals of 400 to 900,
                // clouds use IntervalType.Time with 6 to 12; each picks 1 to 3 or 1 to 2 items
                // within its position, spacing and scale ranges.
                w.WorldSpawnConfigs = new List<WorldItemConfig>
                {
                    Settings.Make<WorldItemConfig>(c =>
                    {
                        c.PoolableKey = Prefabs.Island; c.MinCount = 1; c.MaxCount = 3; c.IntervalType = IntervalType.Space;
                        c.MinInterval = 400f; c.MaxInterval = 900f; c.MinSpacing = new Vector3(30f, 0f, 10f); c.MaxSpacing = new Vector3(60f, 0f, 40f);
                        c.MinPosition = new Vector3(260f, 0f, 60f); c.MaxPosition = new Vector3(280f, 0f, 120f);
                        c.MinRotation = 0f; c.MaxRotation = 360f; c.MinScale = new Vector3(20f, 6f, 20f); c.MaxScale = new Vector3(50f, 12f, 40f);
                    }),
                    Settings.Make<WorldItemConfig>(c =>
                    {
                        c.PoolableKey = Prefabs.Cloud; c.MinCount = 1; c.MaxCount = 2; c.IntervalType = IntervalType.Time;
                        c.MinInterval = 6f; c.MaxInterval = 12f; c.MinSpacing = new Vector3(40f, 5f, 0f); c.MaxSpacing = new Vector3(80f, 10f, 20f);
                        c.MinPosition = new Vector3(260f, 70f, 250f); c.MaxPosition = new Vector3(280f, 110f, 300f);
                        // Clouds get a fixed rotation of 0, whereas islands take any rotation from
                        // 0 to 360.
                        c.MinRotation = 0f; c.MaxRotation = 0f; c.MinScale = new Vector3(30f, 8f, 10f); c.MaxScale = new Vector3(60f, 16f, 20f);
                    }),
                };
            });

            // Moon, Sun and the two ambience loops are children of the Themes root; both loops
            // start silent like every source made by Loop.
            var themes = Root("Themes");
            Set(themes.AddComponent<ThemeManager>(), t =>
            {
                t.Themes = settings.Themes;
                t.Moon = Child("Moon", themes.transform);
                t.Sun = Child("Sun", themes.transform);
                t.ShiftDuration = 3f;
                t.ThemeChangeInterval = 25f;
                t.RainSounds = Loop(Child("RainSound", themes.transform), settings.Rain);
                t.ThunderSounds = Loop(Child("StormSound", themes.transform), settings.ThunderAmbience);
                t.ShaderProperties = settings.Shaders;
            });
            // The sky sits at z 500, scaled to 2000 by 800, with only a MeshRenderer and a
            // Themeable keyed "Sky".
            var sky = Root("Sky");
            sky.transform.localPosition = new Vector3(0f, 0f, 500f);
            sky.transform.localScale = new Vector3(2000f, 800f, 1f);
            sky.AddComponent<MeshRenderer>();
            sky.AddComponent<Themeable>().ThemeKey = "Sky";

            var waves = Root("Waves");
            // The ocean child is created before WaveManager so its OceanMesh can be assigned
            // inside the setup, with renderer and filter added on the same object.
            var ocean = Child("Ocean", waves.transform);
            Set(waves.AddComponent<WaveManager>(), w =>
            {
                w.Ocean = Set(ocean.AddComponent<OceanMesh>(), o =>
                {
                    o.AutoBuild = true;
                    o.Config = settings.Ocean;
                    o.MeshRenderer = ocean.AddComponent<MeshRenderer>();
                    o.MeshFilter = ocean.AddComponent<MeshFilter>();
                });
                w.FlattenWaveSpeed = 15f; w.WaveSoundKey = Prefabs.WaveSound; w.WaveConfigs = settings.Waves;
                // Pitch, volume and height each get a base and a maximum: 0.7 to 1.4, 0.3 to 1,
                // and 5 to 45.
                w.MaxPitch = 1.4f; w.BasePitch = 0.7f; w.MaxVolume = 1f; w.BaseVolume = 0.3f; w.MaxHeight = 45f; w.BaseHeight = 5f;
            });
            ocean.AddComponent<Themeable>().ThemeKey = "Ocean";

            // Ghost, cameras and UI come after the world; the camera setup reads Raft, and BuildUI
            // makes its own EventSystem and Canvas roots.
            BuildGhost();
            BuildCameras();
            BuildUI();

            var input = Root("Input");
            input.AddComponent<TouchManager>();
            input.AddComponent<KeyManager>();
            // Screenshot resolutions cover landscape 1920x1080, 2048x1536 and portrait 1080x1920.
            input.AddComponent<ScreenshotManager>().Resolutions = new List<Vector2> { new Vector2(1920f, 1080f), new Vector2(2048f, 1536f), new Vector2(1080f, 1920f) };
            // Analytics is enabled with debug events turned on.
            Set(Root("Analytics").AddComponent<AnalyticsManager>(), a => { a.EnableAnalytics = true; a.DebugEvents = true; });
            // Music is the final root, so the Orchestrator wakes last; its tempo and bar count
            // come from settings.
            Set(Root("Music").AddComponent<Orchestrator>(), o =>
            {
                o.AudioGroup = settings.MusicGroup;
                o.AudioTracks = settings.Music;
                o.BPM = settings.BPM;
                o.Bars = settings.Bars;
                o.TransitionDuration = 2f;
            });
        }

        /// <summary>
        /// Builds one weather particle child under parent; velocityRange.x and .y become the
        /// minimum and maximum of the particles' x velocity over lifetime.
        /// </summary>
        WeatherParticles Weather(string name, Transform parent, Vector2 velocityRange)
        {
            var go = Child(name, parent);
            var particles = go.AddComponent<ParticleSystem>();
            // Particle system modules are handles onto the system, so setting x on this local copy
            // changes the system itself.
            var module = particles.velocityOverLifetime;
            module.x = new ParticleSystem.MinMaxCurve { constantMin = velocityRange.x, constantMax = velocityRange.y };
            return Set(go.AddComponent<WeatherParticles>(), w =>
            {
                w.Particles = particles;
                // The minimum and maximum positions share y 60 and z -60 and differ only in x, 40
                // against 120.
                w.MinVelocityPosition = new Vector3(40f, 60f, -60f);
                w.MaxVelocityPosition = new Vector3(120f, 60f, -60f);
            });
        }

        // A looping source that plays on awake (the game only sets its volume).
        AudioSource Loop(GameObject go, AudioClip clip)
        {
            // Each source is registered in loops so Build starts it after waking, and volume 0
            // keeps it silent until something else raises it.
            var source = go.AddComponent<AudioSource>();
            loops.Add(source);
            source.clip = clip;
            source.loop = true;
            source.volume = 0f;
            return source;
        }

        /// <summary>
        /// FloatableParticles is added to the given object itself, not to a child.
        /// </summary>
        FloatableParticles Particles(GameObject go) => go.AddComponent<FloatableParticles>();

        /// <summary>
        /// Shared floatable setup for the raft and the ghost; only the velocity config differs, and
        /// motion, gravity, surface tension, buoyancy, rotation and particle configs all come from
        /// settings.
        /// </summary>
        void Configure(Floatable floatable, GameObject body, VelocityConfig velocity)
        {
            floatable.Particles = Particles(floatable.gameObject);
            floatable.Body = body;
            floatable.MotionConfig = settings.Motion;
            floatable.GravityConfig = settings.Gravity;
            floatable.SurfaceTensionConfig = settings.SurfaceTension;
            floatable.BuoyancyConfig = settings.Buoyancy;
            floatable.RotationConfig = settings.Rotation;
            floatable.VelocityConfig = velocity;
            floatable.ParticleConfig = settings.Particles;
        }

        void BuildRaft()
        {
            var go = Root("Raft");
            // The raft root is scaled 6 by 1 by 3, and the collider's own size of (1, 3, 1) is set
            // separately.
            go.transform.localScale = new Vector3(6f, 1f, 3f);
            go.AddComponent<Collider>().size = new Vector3(1f, 3f, 1f);
            // Sail pivot, sailor and model hang under Body, which Configure passes as the
            // floatable's body; the breathe effect hangs under the root instead, 2 units up.
            var body = Child("Body", go.transform);
            var pivot = Child("SailPivot", body.transform, new Vector3(0f, 1f, 0f));
            var sailor = Child("Sailor", body.transform, new Vector3(0f, 2f, 0f));
            var model = Child("RaftModel", body.transform);
            var breathe = Child("Breathe", go.transform, new Vector3(0f, 2f, 0f));
            breathe.AddComponent<ParticleSystem>();
            // SnapOnRise, the glide loop and the sail pivot are raft-only; the ghost gets just the
            // slide loop.
            Raft = Set(go.AddComponent<Raft>(), r =>
            {
                Configure(r, body, settings.RaftVelocity);
                r.SnapOnRise = true;
                r.SoundConfig = settings.Sound;
                r.GlideSound = Loop(Child("GlideSound", go.transform), settings.Glide);
                r.WaterSlideSound = Loop(Child("SlideSound", go.transform), settings.WaterSlide);
                r.BreatheParticles = Set(breathe.AddComponent<ParticleAnimator>(), p => p.UniqueKey = "breathe");
                r.CharacterConfig = settings.Character;
                r.ControlConfig = settings.Control;
                r.SailPivot = pivot;
                r.SailorAnimator = sailor.AddComponent<Animator>();
                r.RaftAnimator = model.AddComponent<Animator>();
                r.FloatSailPivotRotation = new Vector3(-30f, 0f, 0f);
                r.PivotRotationSpeed = 90f;
            });
        }

        void BuildWhale()
        {
            var go = Root("Whale");
            go.transform.localPosition = new Vector3(-120f, -20f, -50f);
            var body = Child("WhaleBody", go.transform);
            var animator = body.AddComponent<Animator>();
            // Registers the Attack clip events in time order: start at 0, peak 0.5, splash 0.8,
            // hit water 1.2, tail whip 1.5, end 1.8; WhaleEvents is added later to this same body
            // object, next to the Animator.
            foreach (var (delay, method) in new[] { (0f, "OnAttackStart"), (0.5f, "OnAttackPeak"), (0.8f, "OnSplash"), (1.2f, "OnHitWater"), (1.5f, "OnTailWhip"), (1.8f, "OnAttackEnd") })
            {
                animator.AddEvent("Attack", delay, method);
            }
            animator.AddEvent("Reset", 1.5f, "OnResetFinish");
            // The hit trigger is a separate child offset (20, 10, 0) from the root, with its own
            // Collidable marked Whale; the same collider and collidable are handed to Whale below.
            var hit = Child("WhaleCollider", go.transform, new Vector3(20f, 10f, 0f));
            var collider = hit.AddComponent<Collider>();
            collider.isTrigger = true;
            collider.size = new Vector3(14f, 24f, 12f);
            var collidable = hit.AddComponent<Collidable>();
            collidable.CollidableType = CollidableType.Whale;
            Whale = Set(go.AddComponent<Whale>(), w =>
            {
                w.Particles = Particles(go);
                w.MaxVelocityPosition = new Vector3(-130f, -25f, -50f);
                w.MinVelocityPosition = new Vector3(-20f, -10f, -50f);
                w.SwimVelocity = 30f; w.MaxVelocity = 60f; w.MinVelocity = 22f;
                w.Animator = animator;
                w.SplashParticleKey = Prefabs.Splash; w.RippleParticleKey = Prefabs.Ripple;
                w.SplashParticleOffset = new Vector3(10f, 10f, 0f); w.RippleParticleOffset = new Vector3(15f, 10f, 0f);
                w.EmergeDelay = 3f; w.AvoidIcebergOffset = new Vector3(-40f, -10f, 0f);
                w.Collider = collider; w.Collidable = collidable;
                w.AudioGroup = settings.WorldGroup; w.WhipSound = settings.WhaleWhip; w.SplashSound = settings.WhaleSplash; w.GrowlSound = settings.WhaleGrowl;
            });
            // The event and collider relays are added only after Whale exists, since both take a
            // reference to it.
            body.AddComponent<WhaleEvents>().Whale = Whale;
            hit.AddComponent<WhaleCollider>().Whale = Whale;
        }

        void BuildShark()
        {
            var go = Root("Shark");
            // Unlike the whale's, the shark's trigger and Collidable sit on its root, which is
            // scaled 8 by 4 by 4.
            go.transform.localScale = new Vector3(8f, 4f, 4f);
            go.AddComponent<Collider>().isTrigger = true;
            var body = Child("SharkBody", go.transform);
            var animator = body.AddComponent<Animator>();
            // Shark attack events: OnExitWater at 0.1 and OnEnterWater at 0.9 on the Attack clip.
            animator.AddEvent("Attack", 0.1f, "OnExitWater");
            animator.AddEvent("Attack", 0.9f, "OnEnterWater");
            // Only the shark's Collidable gets close-call settings; the whale's sets just its
            // type.
            var collidable = Set(go.AddComponent<Collidable>(), c => { c.CollidableType = CollidableType.Shark; c.CloseCallDistance = 8f; c.CloseCallTriggerPosition = -6f; });
            Shark = Set(go.AddComponent<Shark>(), s =>
            {
                s.UniqueKey = "shark";
                s.Animator = animator;
                s.Particles = Set(Particles(go), p => { p.SplashParticleKey = Prefabs.Splash; p.RippleParticleKey = Prefabs.Ripple; });
                s.SwimVelocity = 25f; s.StartAttackVelocity = 40f; s.AttackVelocity = 70f;
                s.SpawnRotation = new Vector3(0f, -90f, 0f);
                // Shark path positions: spawn at x 220, wait at x 80, submerge from there straight
                // down to y -60, and attack from (15, -12, -130) to (-15, 12, 30).
                s.SpawnPosition = new Vector3(220f, -25f, -150f);
                s.WaitPosition = new Vector3(80f, -6f, -150f);
                s.SubmergePosition = new Vector3(80f, -60f, -150f);
                s.AttackRotation = new Vector3(0f, 0f, 0f);
                s.AttackStartPosition = new Vector3(15f, -12f, -130f);
                s.AttackEndRotation = new Vector3(-20f, 0f, 0f);
                s.AttackEndPosition = new Vector3(-15f, 12f, 30f);
                s.SplashParticleOffset = new Vector3(0f, 0f, 6f);
                s.RippleParticleOffset = new Vector3(0f, 0f, -6f);
                s.Collidable = collidable;
                s.AudioGroup = settings.WorldGroup; s.GrowlSound = settings.SharkGrowl; s.SplashSound = settings.SharkSplash;
            });
            body.AddComponent<SharkEvents>().Shark = Shark;
        }

        void BuildGhost()
        {
            var go = Root("Ghost");
            go.transform.localScale = new Vector3(6f, 1f, 3f);
            // The ghost starts parked at y -300, the same point as its DeadPosition, with the
            // raft's 6 by 1 by 3 scale.
            go.transform.localPosition = new Vector3(0f, -300f, -50f);
            var body = Child("Body", go.transform);
            var sailor = Child("GhostSailor", body.transform, new Vector3(0f, 2f, 0f));
            var model = Child("GhostRaftModel", body.transform);
            // The ghost's floating is a plain Floatable configured like the raft but with
            // settings.GhostVelocity, and it is handed to Ghost through its Floatable field.
            var floatable = Set(go.AddComponent<Floatable>(), f =>
            {
                Configure(f, body, settings.GhostVelocity);
                f.SoundConfig = settings.Sound;
                f.WaterSlideSound = Loop(Child("SlideSound", go.transform), settings.WaterSlide);
            });
            Ghost = Set(go.AddComponent<Ghost>(), g =>
            {
                g.Floatable = floatable;
                g.SailorAnimator = sailor.AddComponent<Animator>();
                g.RaftAnimator = model.AddComponent<Animator>();
                g.Velocity = 20f; g.PlayerDefeatVelocity = -30f;
                g.DeadPosition = new Vector3(0f, -300f, -50f);
                g.SpawnPosition = new Vector3(160f, 0f, -50f);
                g.EndPosition = -10f;
                // Name and score are 3D TextMesh children 8 and 6 units above the ghost, so they
                // move with it.
                g.PlayerText = Child("GhostName", go.transform, new Vector3(0f, 8f, 0f)).AddComponent<TextMesh>();
                g.ScoreText = Child("GhostScore", go.transform, new Vector3(0f, 6f, 0f)).AddComponent<TextMesh>();
                g.CrashDuration = 2f;
                g.DefeatedText = "DEFEATED";
                g.TopScoreText = "TOP SCORE";
                g.VictoryTextOffset = 6f;
                g.TextKey = Prefabs.RewardText;
            });
        }

        void BuildCameras()
        {
            var go = Root("MainCamera");
            // The MainCamera tag is what Unity's Camera.main looks up.
            go.tag = "MainCamera";
            Camera = go.AddComponent<Camera>();
            // ChaseCamera targets Raft; offsets come in min/max pairs for speed and height, plus
            // fixed start, spawn and game-over targets, each with its own acceleration and
            // velocity.
            Set(go.AddComponent<ChaseCamera>(), c =>
            {
                c.Camera = Camera;
                c.Acceleration = 40f; c.ChaseLimit = 1f; c.MaxVelocity = 80f; c.MinCharacterHeight = -30f;
                c.MinPosition = new Vector3(0f, -20f, 0f);
                c.MinSpeedOffset = new Vector3(10f, 12f, -120f); c.MaxSpeedOffset = new Vector3(30f, 18f, -170f);
                c.MinHeightOffset = Vector3.zero; c.MaxHeightOffset = new Vector3(0f, 10f, -30f);
                c.MinHeightRotationOffset = new Vector3(4f, 0f, 0f); c.MaxHeightRotationOffset = new Vector3(14f, 0f, 0f);
                c.DragOffset = new Vector3(15f, 0f, 0f); c.DragOffsetVelocity = 20f; c.DragCancelVelocity = 30f; c.Deadzone = 4f;
                c.MinHeight = 0f; c.MaxHeight = 60f; c.Lookahead = new Vector3(20f, 0f, 0f);
                c.Target = Raft;
                c.StartTarget = new Vector3(0f, 40f, -160f); c.SpawnTarget = new Vector3(0f, 12f, -150f); c.GameOverTarget = new Vector3(0f, 25f, -170f);
                c.GameOverAcceleration = 20f; c.GameOverVelocity = 15f; c.SpawnAcceleration = 30f; c.SpawnVelocity = 25f;
                c.IntroAcceleration = 10f; c.IntroVelocity = 10f; c.OffsetVelocity = 40f; c.GameOverDuration = 2f;
            });
            // MainCameraController's camera list holds only this camera, with resolutions
            // 1920x1080 and 1280x720 landscape and 1080x1920 portrait.
            Set(go.AddComponent<MainCameraController>(), c =>
            {
                c.PrimaryCamera = Camera;
                c.Cameras = new List<Camera> { Camera };
                c.Resolutions = new List<Vector2> { new Vector2(1920f, 1080f), new Vector2(1280f, 720f), new Vector2(1080f, 1920f) };
            });
            // The capture camera is its own root; the Share button reaches it through
            // CaptureCamera.Instance.
            Root("CaptureCamera").AddComponent<CaptureCamera>();
        }

        #region UI

        /// <summary>
        /// With both anchors on one point, anchoredPosition is an offset from that point and
        /// sizeDelta is the full size; e.g. anchor (0.5, 1) measures position from the parent's top
        /// centre. The element is not a root, so it wakes with the root it hangs under.
        /// </summary>
        RectTransform Ui(string name, Transform parent, Vector2 anchor, Vector2 position, Vector2 size)
        {
            var go = new GameObject(name);
            var rect = go.AddComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.anchorMin = rect.anchorMax = anchor;
            rect.anchoredPosition = position;
            rect.sizeDelta = size;
            return rect;
        }

        Text Label(string name, Transform parent, Vector2 anchor, Vector2 position, int fontSize = 40)
        {
            // The label's rectangle is 600 wide and 1.5 times the font size high, e.g. 60 for the
            // default 40, or 90 for 60.
            return Set(Ui(name, parent, anchor, position, new Vector2(600f, fontSize * 1.5f)).gameObject.AddComponent<Text>(), t => t.fontSize = fontSize);
        }

        /// <summary>
        /// Every picture is a 40 by 40 image anchored at its parent's centre.
        /// </summary>
        Image Picture(string name, Transform parent, Vector2 position) => Ui(name, parent, new Vector2(0.5f, 0.5f), position, new Vector2(40f, 40f)).gameObject.AddComponent<Image>();

        // A button on a panel: a click reaches it only while the panel's animator shows it.
        void AddButton(string name, Transform parent, Vector2 anchor, Vector2 position, Action target, bool blocks = false, string panel = null)
        {
            // Each button is 160 by 120, with an Image added before the BaseButton.
            var rect = Ui(name + "Button", parent, anchor, position, new Vector2(160f, 120f));
            rect.gameObject.AddComponent<Image>();
            // The UIBlock tag is set only when blocks is true, and in this scene only the Pause
            // button passes it.
            if (blocks) rect.gameObject.tag = "UIBlock";
            // Panel defaults to the parent's object name, e.g. Retry on the GameOver panel gets
            // "GameOver"; Pause passes "GameLayer" even though its parent is the canvas.
            Buttons[name] = new UIButton { Button = rect.gameObject.AddComponent<BaseButton>(), Target = target, Panel = panel ?? parent.name };
        }

        // Three quest lines with their ticks and three stars, as the overlays show them.
        (Text[], Image[], Image[]) QuestLines(string prefix, Transform parent)
        {
            var quests = new Text[3];
            var ticks = new Image[3];
            var stars = new Image[3];
            // For i = 0, 1, 2: quest labels at y 0, -100, -200 in font 32, ticks at x 320 on the
            // same rows, and stars in a row at x -60, 0, 60 and y 150; names run Quest1 to Quest3
            // after the prefix, e.g. "Pause.Quest2".
            for (int i = 0; i < 3; i++)
            {
                quests[i] = Label($"{prefix}.Quest{i + 1}", parent, new Vector2(0.5f, 0.5f), new Vector2(0f, -100f * i), 32);
                ticks[i] = Picture($"{prefix}.Tick{i + 1}", parent, new Vector2(320f, -100f * i));
                stars[i] = Picture($"{prefix}.Star{i + 1}", parent, new Vector2(-60f + 60f * i, 150f));
            }
            return (quests, ticks, stars);
        }

        void BuildUI()
        {
            // EventSystem and Canvas are roots, so they wake after the cameras and before Input.
            Root("EventSystem").AddComponent<EventSystem>();
            var root = Root("Canvas");
            canvas = root.AddComponent<RectTransform>();
            // Anchors spanning 0 to 1 with a zero sizeDelta stretch the canvas rect over its
            // parent.
            canvas.anchorMin = Vector2.zero;
            canvas.anchorMax = Vector2.one;
            canvas.sizeDelta = Vector2.zero;
            root.AddComponent<UIEvents>();
            var center = new Vector2(0.5f, 0.5f);

            // The layers are sized for a 1920 by 1080 layout and centred on the canvas.
            var layer = Ui("GameLayer", canvas, center, Vector2.zero, new Vector2(1920f, 1080f));
            // The quest panel is anchored at the top centre of the game layer and holds the star
            // group and the quest-complete label and tick.
            var questPanel = Ui("QuestPanel", layer, new Vector2(0.5f, 1f), Vector2.zero, new Vector2(900f, 120f));
            var starGroup = Ui("QuestStars", questPanel, center, Vector2.zero, new Vector2(200f, 60f));
            var gameLayer = Set(layer.gameObject.AddComponent<GameLayer>(), g =>
            {
                g.Animator = layer.gameObject.AddComponent<Animator>();
                // The distance label is stored both in GameLayer and in the scene's DistanceText
                // field.
                g.DistanceText = DistanceText = Label("Game.Distance", layer, new Vector2(0.5f, 1f), new Vector2(0f, -60f), 60);
                g.PointsText = Label("Game.Points", layer, new Vector2(0f, 1f), new Vector2(200f, -60f));
                g.DebugText = Label("Game.Debug", layer, new Vector2(0f, 0f), new Vector2(200f, 60f), 20);
                g.BaseChainText = Label("Game.Chain", layer, new Vector2(0f, 1f), new Vector2(300f, -160f), 36);
                g.QuestCanvas = questPanel.gameObject.AddComponent<CanvasGroup>();
                g.StarGroup = starGroup;
                // Three stars spaced 50 apart around the star group's centre.
                g.Stars = new[] { Picture("Game.Star1", starGroup, new Vector2(-50f, 0f)), Picture("Game.Star2", starGroup, Vector2.zero), Picture("Game.Star3", starGroup, new Vector2(50f, 0f)) };
                g.FadeStarAlpha = 0.3f; g.QuestShowY = -150f; g.QuestSpacing = 40f; g.QuestCrossFadeDuration = 0.4f; g.QuestDuration = 3f;
                g.Quest = Label("Game.QuestComplete", questPanel, center, Vector2.zero, 36);
                g.Tick = Picture("Game.QuestTick", questPanel, new Vector2(300f, 0f));
                g.ScorePerDistance = 1f;
                // Scoring weights: 1 per distance unit, 10 each per glide, dive and fish, 25 per
                // bird, and a chain bonus of 0.5.
                g.PointsPerGlide = 10f; g.PointsPerDive = 10f; g.PointsPerBird = 25f; g.PointsPerFish = 10f; g.BonusPerChain = 0.5f;
                g.ChainOffset = new Vector2(0f, -50f); g.AnimateInChainOffset = new Vector2(-80f, 0f);
                g.ChainShowDuration = 0.3f; g.ChainHideDuration = 0.5f;
            });

            var intro = Ui("Intro", canvas, center, Vector2.zero, new Vector2(1920f, 1080f));
            intro.gameObject.AddComponent<IntroLayer>().Animator = intro.gameObject.AddComponent<Animator>();

            // The tutorial is built before the game-over overlay because GameOverOverlay keeps a
            // reference to it.
            var tutorialPanel = Ui("Tutorial", canvas, center, Vector2.zero, new Vector2(1200f, 400f));
            var tutorial = Set(tutorialPanel.gameObject.AddComponent<TutorialOverlay>(), t =>
            {
                t.Animator = tutorialPanel.gameObject.AddComponent<Animator>();
                t.TutorialText = Label("Tutorial.Prompt", tutorialPanel, center, Vector2.zero, 48);
                t.TapLookahead = 40f; t.DiveLookahead = 30f;
                t.DiveFishMinX = 20f; t.DiveFishMaxX = 120f;
                t.GlideHeight = 20f; t.DiveDepth = -15f;
            });

            var over = Ui("GameOver", canvas, center, Vector2.zero, new Vector2(1920f, 1080f));
            var overQuests = Ui("GameOver.Quests", over, center, new Vector2(0f, -150f), new Vector2(1000f, 400f));
            // Game-over quest lines hang under a 1000 by 400 sub-panel 150 below centre, which
            // also carries the CanvasGroup used as QuestCanvas.
            var (quests, ticks, stars) = QuestLines("GameOver", overQuests);
            var gameOver = GameOver = Set(over.gameObject.AddComponent<GameOverOverlay>(), g =>
            {
                g.TutorialOverlay = tutorial;
                g.Animator = over.gameObject.AddComponent<Animator>();
                g.Animator.AddEvent("Show", 0.5f, "OnGameOverShow");
                g.Animator.AddEvent("Quest", 1f, "OnQuestShow");
                g.Distance = Label("GameOver.Distance", over, center, new Vector2(0f, 400f), 60);
                g.Style = Label("GameOver.Style", over, center, new Vector2(-300f, 300f));
                g.Birds = Label("GameOver.Birds", over, center, new Vector2(0f, 300f));
                g.Fish = Label("GameOver.Fish", over, center, new Vector2(300f, 300f));
                g.Score = Label("GameOver.Score", over, center, new Vector2(0f, 220f), 60);
                g.Tip = Label("GameOver.Tip", over, center, new Vector2(0f, 140f), 32);
                g.Level = Label("GameOver.Level", overQuests, center, new Vector2(0f, 250f));
                g.Stars = stars; g.Quests = quests; g.Ticks = ticks;
                g.QuestCanvas = overQuests.gameObject.AddComponent<CanvasGroup>();
                g.FadeDuration = 0.4f; g.LevelUpDuration = 1f; g.FadeAlpha = 0.4f; g.QuestScale = 1.4f; g.TickSpacing = 30f;
            });
            // Buttons are added after their overlay exists so its methods can be targets; Share,
            // Leaderboard and Achievements reach their singletons through Instance only when
            // clicked.
            AddButton("Retry", over, new Vector2(0.5f, 0f), new Vector2(0f, 120f), gameOver.OnRetry);
            AddButton("PlayTutorial", over, new Vector2(0.5f, 0f), new Vector2(-250f, 120f), gameOver.OnPlayTutorial);
            AddButton("Share", over, new Vector2(0.5f, 0f), new Vector2(250f, 120f), () => CaptureCamera.Instance.ShareScreenshot());
            AddButton("Leaderboard", over, new Vector2(1f, 0f), new Vector2(-250f, 120f), () => SocialManager.Instance.ShowLeaderboard());
            AddButton("Achievements", over, new Vector2(1f, 0f), new Vector2(-80f, 120f), () => SocialManager.Instance.ShowAchievements());

            var pausePanel = Ui("Pause", canvas, center, Vector2.zero, new Vector2(1920f, 1080f));
            // Pause reuses QuestLines with the prefix "Pause", so its quest, tick and star objects
            // follow the game-over layout.
            var (pauseQuests, pauseTicks, pauseStars) = QuestLines("Pause", pausePanel);
            var pause = Set(pausePanel.gameObject.AddComponent<PauseOverlay>(), p =>
            {
                p.AutoPause = true;
                p.Animator = pausePanel.gameObject.AddComponent<Animator>();
                p.Level = Label("Pause.Level", pausePanel, center, new Vector2(0f, 250f));
                p.Stars = pauseStars; p.Quests = pauseQuests; p.Ticks = pauseTicks;
                p.FadeAlpha = 0.4f;
            });
            // Continue and both language buttons sit on the pause panel, and language switching
            // goes through LocalizationManager.Instance.
            AddButton("Continue", pausePanel, new Vector2(0.5f, 0f), new Vector2(0f, 120f), pause.Continue);
            AddButton("NextLanguage", pausePanel, new Vector2(1f, 0f), new Vector2(-80f, 120f), () => LocalizationManager.Instance.Next());
            AddButton("PreviousLanguage", pausePanel, new Vector2(0f, 0f), new Vector2(80f, 120f), () => LocalizationManager.Instance.Previous());
            // The Pause button is a direct child of the canvas, not of GameLayer, yet it is
            // recorded under panel "GameLayer" and tagged UIBlock.
            AddButton("Pause", canvas, new Vector2(1f, 1f), new Vector2(-90f, -70f), pause.Pause, blocks: true, panel: "GameLayer");

            // Orientation is the last root BuildUI creates, so it wakes just before Input,
            // Analytics and Music.
            Root("Orientation").AddComponent<OrientationTracker>();
        }

        #endregion
    }
}

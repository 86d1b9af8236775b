/*
 * Creates the game's assets in code, and Game.Start passes one instance to both scene builders.
 * Field initializers build the standalone pieces: silent clips of fixed length, tuning configs,
 * wave types, quests, ghost bots and shader properties. The constructor body runs after them and
 * builds what needs instance members or the file path: mixer groups, music tracks, the sound
 * config, localizations read from a tab-separated table, and themes. Each ScriptableObject goes
 * through Make, which creates it, names it after its type and then lets a lambda fill it in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using WelmeVex.Components.Audio;
using WelmeVex.Components.Characters.Config;
using WelmeVex.Components.World.Config;
using WelmeVex.Data;
using WelmeVex.Data.Assets;
using WelmeVex.Helpers.Enums;

namespace WelmeVex.Host
{
    /// <summary>
    /// The game's assets in their plainest working form: the ScriptableObject configs, quests,
    /// localizations, themes, ghost bots, audio clips (a length, no sound) and materials.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// The name is set before set runs, so a lambda can override it, as WaveOf, QuestsOf and
        /// Theme do.
        /// </summary>
        public static T Make<T>(Action<T> set) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = typeof(T).Name;
            set(asset);
            return asset;
        }

        /// <summary>
        /// A mono, non-streamed clip at 44100 Hz. The sample count is truncated: 0.6 s gives 26460
        /// samples.
        /// </summary>
        public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

        /// <summary>
        /// The shader is looked up by name. The material gets a main color, a secondary color in
        /// _FogColor, and opacity 1.
        /// </summary>
        public static Material Material(string shader, string name, Color color, Color secondary = default(Color))
        {
            var material = new Material(Shader.Find(shader)) { name = name };
            material.SetColor("_Color", color);
            material.SetColor("_FogColor", secondary);
            material.SetFloat("_Opacity", 1f);
            return material;
        }

        #region Audio

        /// <summary>
        /// The mixer and its three groups belong to this instance. The groups are created in the
        /// constructor because they refer to Mixer.
        /// </summary>
        public readonly AudioMixer Mixer = new AudioMixer { name = "Master" };
        public readonly AudioMixerGroup MusicGroup, WorldGroup, UIGroup;
        /// <summary>
        /// Each clip has only a name and a length.
        /// </summary>
        public readonly AudioClip TouchWater = Clip("touch water", 0.6f), EnterWater = Clip("splash in", 0.8f), ExitWater = Clip("splash out", 0.8f);
        public readonly AudioClip Hit = Clip("hit", 0.7f), Glide = Clip("glide wind", 4f), WaterSlide = Clip("water slide", 4f), WaveSound = Clip("wave", 5f);
        public readonly AudioClip BombBlast = Clip("bomb blast", 1.5f), SharkGrowl = Clip("shark growl", 1.2f), SharkSplash = Clip("shark splash", 1f);
        public readonly AudioClip WhaleWhip = Clip("whale whip", 0.8f), WhaleSplash = Clip("whale splash", 1.2f), WhaleGrowl = Clip("whale growl", 1.5f);
        public readonly AudioClip PentapusAttack = Clip("pentapus attack", 1f), StingrayAttack = Clip("stingray attack", 1f);
        public readonly AudioClip BirdCollect = Clip("bird caw", 0.5f), FishCollect = Clip("fish splash", 0.5f), Button = Clip("button click", 0.2f);
        public readonly AudioClip[] Thunder = { Clip("thunder 1", 3f), Clip("thunder 2", 3.5f) };
        public readonly AudioClip Rain = Clip("rain", 10f), ThunderAmbience = Clip("storm", 10f);

        // Four bars at 120 BPM each loop is 8 seconds long; the clips ring on past it.
        public readonly float BPM = 120f, Bars = 4f;
        /// <summary>
        /// Built in the constructor, because a field initializer cannot read BPM and Bars, which
        /// are instance fields.
        /// </summary>
        public readonly AudioTrack[] Music;

        #endregion

        #region Configs

        /// <summary>
        /// Run speed starts at 30 and stays between 20 and 90.
        /// </summary>
        public readonly WorldConfig World = Make<WorldConfig>(c =>
        {
            c.InitialVelocity = 30f;
            c.MinVelocity = 20f;
            c.MaxVelocity = 90f;
        });

        /// <summary>
        /// Ocean mesh is 400 by 200 with vertices every 20 units.
        /// </summary>
        public readonly OceanMeshConfig Ocean = Make<OceanMeshConfig>(c =>
        {
            c.Size = new Vector3(400f, 0f, 200f);
            c.VertexSpacing = new Vector3(20f, 0f, 20f);
            c.VertexHeight = 1.5f;
            c.MinVelocity = 0.5f;
            c.MaxVelocity = 1.5f;
            c.FlowResetDistance = 40f;
            c.WaveDepth = 150f;
            c.WaveOffsetPosition = new Vector3(120f, 0f, -50f);
        });

        /// <summary>
        /// Most hazards use a min/max interval, a difficulty factor and a retry interval.
        /// Difficulty grows up to 10000 distance, and each hazard has its own first distance: bombs
        /// at 300, sharks 500, icebergs 700.
        /// </summary>
        public readonly LevelConfig Level = Make<LevelConfig>(c =>
        {
            c.MaxDifficultyDistance = 10000f;
            c.FishMinInterval = 5f; c.FishMaxInterval = 9f; c.FishIntervalFactor = 0.8f; c.MinFish = 2f; c.MaxFish = 5f;
            c.BirdMinInterval = 6f; c.BirdMaxInterval = 10f; c.BirdIntervalFactor = 0.8f; c.MinBirds = 1f; c.MaxBirds = 4f;
            c.BombMinDistance = 300f; c.BombMinInterval = 6f; c.BombMaxInterval = 10f; c.BombIntervalFactor = 0.6f; c.BombRetryInterval = 2f;
            c.MinSharkDistance = 500f; c.SharkMinInterval = 8f; c.SharkMaxInterval = 14f; c.SharkIntervalFactor = 0.6f; c.SharkRetryInterval = 2f;
            c.MinPentapusWaveHeight = 12f; c.PentapusWaveOffset = new Vector3(0f, 2f, 0f);
            // Pentapus and stingray (not held back by the tutorial) come after a first run's tutorial ends.
            c.MinPentapusDistance = 1800f; c.PentapusMinInterval = 10f; c.PentapusMaxInterval = 16f; c.PentapusIntervalFactor = 0.6f; c.PentapusRetryInterval = 2f;
            c.MinMantarayDistance = 2200f; c.MantarayMinInterval = 10f; c.MantarayMaxInterval = 16f; c.MantarayIntervalFactor = 0.6f; c.MantarayRetryInterval = 2f;
            c.MinIcebergDistance = 700f; c.IcebergMinWaveHeight = 10f;
            c.IcebergMinHeightFactor = 0.6f; c.IcebergMaxHeightFactor = 1.2f; c.IcebergMinWidthFactor = 0.8f; c.IcebergMaxWidthFactor = 1.4f;
            c.IcebergMaxHeight = 30f; c.IcebergMaxWidth = 40f;
            c.IcebergMinInterval = 10f; c.IcebergMaxInterval = 16f; c.IcebergIntervalFactor = 0.6f;
            c.IcebergHeightFactor = 1.3f; c.IcebergWidthFactor = 1.2f; c.IcebergRetryInterval = 2f;
            c.IcebergMinOffsetFactor = 0.6f; c.IcebergMaxOffsetFactor = 1f; c.IcebergOffsetDifficultyFactor = 1.2f;
            c.WaveSpacingFactor = 0.7f; c.WaveWidthFactor = 1.1f; c.WaveHeightFactor = 1.3f; c.WaveProfileFactor = 1f;
            c.WhaleMinVelocityFactor = 1.3f;
        });

        /// <summary>
        /// WaveOf takes arguments in this order: random pool, probability, probability factor,
        /// width, height ratio, profile, spacing, then optional stacking. Example: Rolling waves
        /// are in the random pool with probability 2, widths 70–110, spacing 20–40, and may stack
        /// from 3000 with probability 0.2.
        /// </summary>
        public readonly List<WaveConfig> Waves = new List<WaveConfig>
        {
            WaveOf(WaveType.Start, false, 0f, 0f, 110f, 110f, 0.16f, 0.16f, 0.5f, 0.5f, 60f, 60f),
            // The tutorial's waves: gentle glide waves lift the speed past 40, where launch (Tsunami) waves come.
            WaveOf(WaveType.Glide, false, 0f, 0f, 120f, 140f, 0.1f, 0.12f, 0.45f, 0.55f, 20f, 40f),
            WaveOf(WaveType.Tsunami, false, 0f, 0f, 120f, 140f, 0.2f, 0.24f, 0.45f, 0.55f, 50f, 70f),
            WaveOf(WaveType.Normal, true, 3f, 0.6f, 70f, 100f, 0.08f, 0.14f, 0.45f, 0.55f, 20f, 50f),
            WaveOf(WaveType.Swell, true, 3f, 0.6f, 90f, 140f, 0.1f, 0.16f, 0.45f, 0.6f, 20f, 50f),
            WaveOf(WaveType.Rolling, true, 2f, 1.5f, 70f, 110f, 0.15f, 0.22f, 0.4f, 0.55f, 20f, 40f, true, 3000f, 0.2f, 2f),
            WaveOf(WaveType.Mega, true, 0.6f, 2.5f, 140f, 180f, 0.2f, 0.28f, 0.45f, 0.55f, 40f, 60f),
            WaveOf(WaveType.Launcher, true, 1f, 1.5f, 60f, 80f, 0.25f, 0.32f, 0.35f, 0.45f, 30f, 50f),
        };

        /// <summary>
        /// Each wave config is named "&lt;type&gt; wave". Stacking defaults to off.
        /// </summary>
        static WaveConfig WaveOf(WaveType type, bool random, float probability, float probabilityFactor, float minWidth, float maxWidth, float minRatio, float maxRatio,
                               float minProfile, float maxProfile, float minSpacing, float maxSpacing, bool stack = false, float stackDistance = 0f, float stackProbability = 0f, float stackFactor = 1f)
        {
            return Make<WaveConfig>(c =>
            {
                c.name = type + " wave";
                c.WaveType = type; c.RandomPool = random; c.Probability = probability; c.ProbabilityFactor = probabilityFactor;
                c.MinWidth = minWidth; c.MaxWidth = maxWidth; c.MinRatio = minRatio; c.MaxRatio = maxRatio;
                c.MinProfile = minProfile; c.MaxProfile = maxProfile; c.MinSpacing = minSpacing; c.MaxSpacing = maxSpacing;
                c.AllowStack = stack; c.MinStackDistance = stackDistance; c.StackProbability = stackProbability; c.StackProbabilityFactor = stackFactor;
            });
        }

        /// <summary>
        /// Rocking speed is 4–10, with rotation limits per axis.
        /// </summary>
        public readonly MotionConfig Motion = Make<MotionConfig>(c =>
        {
            c.MinRockSpeed = 4f;
            c.MaxRockSpeed = 10f;
            c.MaxRockRotation = new Vector3(4f, 0f, 3f);
        });

        /// <summary>
        /// Gravity is -60, scaled by 0.05–0.9 while floating.
        /// </summary>
        public readonly GravityConfig Gravity = Make<GravityConfig>(c =>
        {
            c.Gravity = -60f;
            c.FloatMinGravityFactor = 0.05f;
            c.FloatMaxGravityFactor = 0.9f;
        });

        /// <summary>
        /// Tension is set at three points each, for normal and stopping tension and for range;
        /// speed 30–70 scales the tension boost up to 1.5.
        /// </summary>
        public readonly SurfaceTensionConfig SurfaceTension = Make<SurfaceTensionConfig>(c =>
        {
            c.MinSurfaceTension = 40f; c.MidSurfaceTension = 120f; c.MaxSurfaceTension = 250f;
            c.MinStoppingSurfaceTension = 40f; c.MidStoppingSurfaceTension = 120f; c.MaxStoppingSurfaceTension = 250f;
            c.MinSurfaceTensionRange = 0f; c.MidSurfaceTensionRange = 2f; c.MaxSurfaceTensionRange = 6f;
            c.SnapSlideAngleRange = 25f; c.SnapSlideVelocityRange = 15f;
            c.TensionBoostStartSpeed = 30f; c.TensionBoostEndSpeed = 70f; c.TensionBoostFactor = 1.5f;
            c.AngleBoostFactor = 2f; c.JumpWaveVelocityFactor = 1f; c.JumpCharacterVelocityFactor = 0.5f;
        });

        // A dive from about 40 high (sliding down while gliding) passes DiveBuoyancyDepth and sinks nose down
        // until taps tilt the raft up and the dive buoyancy lifts it.
        public readonly BuoyancyConfig Buoyancy = Make<BuoyancyConfig>(c =>
        {
            // Dive buoyancy of 150 starts at depth 7 and holds between -20° and 20° body angle.
            c.DragFactor = 3f; c.MinDrag = 0f; c.MaxDrag = 50f; c.MaxWaterVelocity = 70f;
            c.MinBuoyancyFactor = 0.5f; c.NegativeAngleMinBuoyancyFactor = 0.7f; c.BuoyancyFactorAngleRange = 60f;
            c.MinBuoyancy = 70f; c.MaxBuoyancy = 220f; c.BuoyancyMinRange = 0f; c.BuoyancyMaxRange = 10f;
            c.DiveBuoyancy = 150f; c.DiveBuoyancyDepth = 7f; c.MaxDiveBuoyancyAngle = 20f; c.MinDiveBuoyancyAngle = -20f;
        });

        /// <summary>
        /// Body angle is held between -60 and 50 degrees, and the float angle between -40 and 25.
        /// </summary>
        public readonly RotationConfig Rotation = Make<RotationConfig>(c =>
        {
            c.MaxWaterRotationHeight = 4f; c.WaterRotationSpeed = 90f; c.UnderWaterRotationSpeed = 15f; c.FloatRotationSpeed = 60f;
            c.MinAirRotationSpeed = 10f; c.MaxAirRotationSpeed = 40f; c.MaxAirRotationSpeedHeight = 60f;
            c.MaxBodyAngle = 50f; c.MinBodyAngle = -60f; c.MaxFloatAngle = 25f; c.DefaultFloatAngle = 0f; c.MinFloatAngle = -40f;
        });

        /// <summary>
        /// The raft moves relative to the world. Accelerations and decelerations are set separately
        /// for surface, inside a wave, submerged and floating.
        /// </summary>
        public readonly VelocityConfig RaftVelocity = Make<VelocityConfig>(c =>
        {
            c.VelocityMode = VelocityMode.WorldRelative; c.RelativeVelocity = 0f;
            c.UpwardsAcceleration = -4f; c.UpwardsAccelerationVelocityFactor = 0.05f;
            c.DownwardsAcceleration = 6f; c.DownwardsAccelerationVelocityFactor = 0.25f;
            c.AccelerationRange = 2f; c.AccelerationHeight = 0.5f;
            c.SurfaceDeceleration = -6f; c.InWaveDeceleration = -10f; c.SubmergedDeceleration = -6f;
            c.FloatMinDeceleration = -1f; c.FloatDefaultDeceleration = -2f; c.FloatMaxDeceleration = -6f;
            c.FloatMinVelocity = -70f; c.FloatDefaultVelocity = 0f; c.FloatMaxVelocity = 6f;
            c.MaxDecelerationDepth = 20f;
        });

        /// <summary>
        /// The ghost sets only VelocityMode None; every other field keeps its default.
        /// </summary>
        public readonly VelocityConfig GhostVelocity = Make<VelocityConfig>(c => c.VelocityMode = VelocityMode.None);

        public readonly FloatableParticleConfig Particles = Make<FloatableParticleConfig>(c =>
        {
            c.SplashVelocity = 12f; c.SplashInterval = 0.3f; c.SplashParticleKey = "splash"; c.SplashPerVelocity = 2f;
            c.RippleVelocity = -5f; c.RippleInterval = 0.6f; c.RipplePerVelocity = 1f; c.RippleOffset = new Vector3(0f, 0.2f, 0f);
            c.RippleParticleKey = "ripple"; c.HitParticleKey = "hit"; c.CrashParticleKey = "crash";
        });

        /// <summary>
        /// Set in the constructor because it refers to the clip and group instance fields.
        /// </summary>
        public readonly SoundConfig Sound;

        /// <summary>
        /// The character spawns at y 10, can be hit within heights -6 to 14 above velocity 12, and
        /// drowns below -45.
        /// </summary>
        public readonly CharacterConfig Character = Make<CharacterConfig>(c =>
        {
            c.RespawnAcceleration = 20f;
            c.VulnerableVelocity = 12f; c.VulnerableMinHeight = -6f; c.VulnerableMaxHeight = 14f;
            c.SpawnPosition = new Vector3(0f, 10f, -50f);
            c.VulnerablePosition = new Vector3(0f, 0f, -50f);
            c.DestroyPosition = new Vector3(0f, -300f, -50f);
            c.DestroyDuration = 1.5f;
            c.DrownDepth = -45f; c.DrownBuoyancy = -20f;
        });

        /// <summary>
        /// Taps count when 0.15–0.6 s apart and tilt 8–20° each. Floating needs a 0.25 s hold.
        /// </summary>
        public readonly FloatableControlConfig Control = Make<FloatableControlConfig>(c =>
        {
            c.MinTapInterval = 0.15f; c.MaxTapInterval = 0.6f;
            c.MinManualRotationSpeed = 60f; c.MaxManualRotationSpeed = 240f; c.ManualRotationSpeedFactor = 30f;
            c.MinAnglePerTap = 8f; c.MaxAnglePerTap = 20f;
            c.MaxFloatVelocity = 40f; c.FloatHoldTime = 0.25f;
            c.FloatMinClearance = 1f; c.FloatMinHeight = 2f;
            c.FloatAngleScreenFactor = 0.15f; c.FloatAngleScreenInch = 0.6f;
            c.FloatRockSpeedMultiplier = 2f; c.FloatRockAngleMultiplier = 2f;
        });

        #endregion

        #region Game data

        /// <summary>
        /// Set in the constructor because it reads the file path argument.
        /// </summary>
        public readonly LocalizationPack Localizations;

        /// <summary>
        /// Eight levels with three quests each. Some quests add up across runs (chained) and some
        /// must be done in one run.
        /// </summary>
        public readonly List<QuestAsset> Quests = new List<QuestAsset>
        {
            QuestsOf(1, Q(QuestType.SailDistance, 150f), Q(QuestType.FishCollected, 3f), Q(QuestType.GlideDistance, 20f)),
            QuestsOf(2, Q(QuestType.WavesJumped, 3f), Q(QuestType.BirdsCollected, 2f), Q(QuestType.OverBomb, 1f)),
            QuestsOf(3, Q(QuestType.DiveUnder, 2f), Q(QuestType.AvoidWhale, 1f), Q(QuestType.SpiritScoreTotal, 500f, chained: true)),
            QuestsOf(4, Q(QuestType.UnderShark, 1f), Q(QuestType.SailDistance, 600f, singleRun: true), Q(QuestType.SpiritChainCount, 3f, chained: true)),
            QuestsOf(5, Q(QuestType.GlideOver, 3f, chained: true), Q(QuestType.AerialWaveCatch, 2f), Q(QuestType.UnderPentapus, 1f)),
            QuestsOf(6, Q(QuestType.AvoidStingray, 1f), Q(QuestType.DiveDistance, 2f, chained: true), Q(QuestType.AerialWaveDrop, 1f)),
            QuestsOf(7, Q(QuestType.SpiritScoreChain, 200f, chained: true), Q(QuestType.DiveWaveCatch, 1f), Q(QuestType.OverShark, 1f)),
            QuestsOf(8, Q(QuestType.UnderBomb, 2f), Q(QuestType.FishCollected, 10f, singleRun: true), Q(QuestType.BirdsCollected, 5f, singleRun: true)),
        };

        /// <summary>
        /// Quests default to neither chained nor single-run.
        /// </summary>
        static Quest Q(QuestType type, float amount, bool chained = false, bool singleRun = false) => new Quest { Type = type, Amount = amount, Chained = chained, SingleRun = singleRun };

        static QuestAsset QuestsOf(int level, params Quest[] quests) => Make<QuestAsset>(c =>
        {
            c.name = "Level " + level;
            c.Level = level;
            c.Quests = quests;
        });

        /// <summary>
        /// Ghost bots in ascending score order.
        /// </summary>
        public readonly List<GhostData> Bots = new List<GhostData>
        {
            new GhostData { PlayerName = "Kai", Score = 150 },
            new GhostData { PlayerName = "Nora", Score = 400 },
            new GhostData { PlayerName = "Ilse", Score = 800 },
            new GhostData { PlayerName = "Tomas", Score = 1500 },
        };

        /// <summary>
        /// Lists the two color properties that Material sets on the one shader used.
        /// </summary>
        public readonly List<ShaderProperties> Shaders = new List<ShaderProperties>
        {
            new ShaderProperties { Name = "WelmeVex/Flat", Properties = new List<string> { "_Color", "_FogColor" } },
        };

        /// <summary>
        /// Set in the constructor because Theme is an instance method, which a field initializer
        /// cannot call.
        /// </summary>
        public readonly List<ThemeAsset> Themes;

        #endregion

        public Settings(string localizationFile)
        {
            MusicGroup = new AudioMixerGroup { name = "Music", audioMixer = Mixer };
            WorldGroup = new AudioMixerGroup { name = "World", audioMixer = Mixer };
            UIGroup = new AudioMixerGroup { name = "UI", audioMixer = Mixer };
            // Starting mixer values, which Game's status line reads back.
            Mixer.SetFloat("WorldLowpassCutoffFrequency", 22000f);
            Mixer.SetFloat("WorldVolume", 0f);
            // Loop length in seconds: 4 bars × 4 beats / 120 BPM × 60 = 8 s. Each track clip lasts
            // 10 s.
            float loop = Bars * 4f / BPM * 60f;
            // The tracks start at speeds 0, 35 and 48.
            Music = new[]
            {
                new AudioTrack { Audio = Clip("track calm", loop + 2f), StartVelocity = 0f },
                new AudioTrack { Audio = Clip("track swift", loop + 2f), StartVelocity = 35f },
                new AudioTrack { Audio = Clip("track wild", loop + 2f), StartVelocity = 48f },
            };
            Sound = Make<SoundConfig>(c =>
            {
                c.SoundKey = "sound"; c.HitAudioGroup = WorldGroup; c.AudioGroup = WorldGroup;
                c.TouchWaterSound = TouchWater; c.EnterWaterSound = EnterWater; c.ExitWaterSound = ExitWater; c.HitSound = Hit; c.HitVolume = 1f;
                c.SplashEnterMinVolume = 0.2f; c.SplashEnterMaxVolume = 1f; c.SplashExitMinVolume = 0.2f; c.SplashExitMaxVolume = 1f;
                c.SplashMinVelocity = 5f; c.SplashMaxVelocity = 40f; c.SplashInterval = 0.3f;
                c.EnterWaterSplashVelocity = -12f; c.ExitWaterSplashVelocity = 12f;
                c.GlideVolumeVelocity = 1f; c.GlideMinVolume = 0f; c.GlideMaxVolume = 1f;
                c.SlideVolumeVelocity = 5f; c.SlideMinVolume = 0.1f; c.SlideMaxVolume = 0.8f; c.SlideMinPitch = 0.8f; c.SlideMaxPitch = 1.3f; c.MaxSlideVelocity = 40f;
                c.WorldLowpassMinDepth = 1f; c.WorldLowpassMaxDepth = 10f; c.WorldLowpassFactor = 0.1f;
            });
            // LoadLocalizations throws if the file is missing or malformed, which stops Settings
            // from being built.
            Localizations = Make<LocalizationPack>(c => c.Localizations = LoadLocalizations(localizationFile));
            // Only Storm has rain and lightning, and only Winter has snow and mountain caps.
            Themes = new List<ThemeAsset>
            {
                Theme("Day", new Color(0.2f, 0.5f, 0.8f), new Color(0.6f, 0.8f, 1f), new Color(0.3f, 0.5f, 0.3f), new Color(0.9f, 0.9f, 0.9f), new Vector3(-80f, -40f, 300f), new Vector3(60f, 90f, 300f), 1f),
                Theme("Storm", new Color(0.1f, 0.2f, 0.3f), new Color(0.25f, 0.25f, 0.3f), new Color(0.2f, 0.25f, 0.2f), new Color(0.8f, 0.8f, 0.8f), new Vector3(40f, 60f, 300f), new Vector3(60f, -40f, 300f), 0.6f, rain: true, lightning: true),
                Theme("Winter", new Color(0.3f, 0.45f, 0.6f), new Color(0.8f, 0.85f, 0.9f), new Color(0.5f, 0.55f, 0.6f), new Color(1f, 1f, 1f), new Vector3(-60f, 70f, 300f), new Vector3(80f, 40f, 300f), 0.8f, snow: true, caps: true),
            };
        }

        ThemeAsset Theme(string name, Color ocean, Color sky, Color mountain, Color cap, Vector3 moon, Vector3 sun, float sunScale, bool rain = false, bool snow = false, bool lightning = false, bool caps = false)
        {
            return Make<ThemeAsset>(c =>
            {
                // Both the asset name and the theme's Name become the theme name. Game looks
                // themes up by Name.
                c.name = c.Name = name;
                c.Colors = new[] { new ThemeColorMapping { Key = "Sky", Color = sky } };
                c.Materials = new[]
                {
                    new ThemeMaterialMapping { Key = "Ocean", Materials = new[] { Material("WelmeVex/Flat", name + " ocean", ocean, sky) } },
                    new ThemeMaterialMapping { Key = "Sky", Materials = new[] { Material("WelmeVex/Flat", name + " sky", sky, sky) } },
                    new ThemeMaterialMapping { Key = "Mountain", Materials = new[] { Material("WelmeVex/Flat", name + " mountain", mountain, sky) } },
                    new ThemeMaterialMapping { Key = "Cap", Materials = new[] { Material("WelmeVex/Flat", name + " cap", cap, sky) }, Tag = ThemeableTag.MountainCap },
                };
                // Sun scale example: 0.6 gives (18, 18, 0.6).
                c.MoonPosition = moon; c.SunPosition = sun; c.SunScale = sunScale * new Vector3(30f, 30f, 1f);
                c.Rain = rain; c.Snow = snow; c.Lightning = lightning; c.MountainCaps = caps;
            });
        }

        // One localization per column of the file: a row per text, "\n" for a line break.
        static List<Localization> LoadLocalizations(string file)
        {
            // Row 0 is the header: its first cell is skipped and each later cell names a language.
            var rows = File.ReadAllLines(file);
            var languages = rows[0].Split('\t');
            var localizations = new List<Localization>();
            for (int column = 1; column < languages.Length; column++)
            {
                // Language names must match the Languages enum exactly; parsing is case-sensitive
                // and throws on an unknown name.
                var localization = Make<Localization>(c => c.LocalizationId = Enum.Parse<Languages>(languages[column]));
                localization.name = languages[column];
                for (int row = 1; row < rows.Length; row++)
                {
                    var cells = rows[row].Split('\t');
                    // Rows with fewer than two cells, such as blank lines, are skipped. Every
                    // other row needs a cell for each language column.
                    if (cells.Length < 2) continue;
                    // The first cell must name a public field of Localization. A literal
                    // backslash-n in the text becomes a line break.
                    typeof(Localization).GetField(cells[0]).SetValue(localization, cells[column].Replace("\\n", "\n"));
                }
                localizations.Add(localization);
            }
            return localizations;
        }
    }
}

/*
 * Spawns, moves, flattens and recycles the waves that shape the ocean, and answers height queries
 * against them. ProcessWaves is the per-frame entry point, called from the ocean's Animate loop.
 * It spawns a wave once the last one has travelled far enough in, flattens waves after drowning or
 * game over, and steps them left, removing any past the ocean's left edge. Positions are kept
 * relative to the ocean, and the Absolute variants add the ocean's local position and FlowOffset.
 * Removed WaveData objects go to WaveCache with their sound stopped, and the next spawn reuses
 * them.
 */
using System.Collections.Generic;
using WelmeVex.Components.Audio;
using WelmeVex.Components.Managers;
using WelmeVex.Components.World.Config;
using WelmeVex.Factory;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;
using UnityEngine;

namespace WelmeVex.Components.World
{
    public class WaveManager : BaseComponent
    {
        #region Properties
        public OceanMesh Ocean;
        public float FlattenWaveSpeed;
        public string WaveSoundKey;
        public List<WaveConfig> WaveConfigs;
        public float MaxPitch;
        public float BasePitch;
        public float MaxVolume;
        public float BaseVolume;
        public float MaxHeight;
        public float BaseHeight;
        /// <summary>
        /// Counts waves spawned during the rise tutorial. SpawnStartWave resets it.
        /// </summary>
        protected int TutorialGlideWave;
        /// <summary>
        /// Active waves in spawn order, so the last entry is the most recent wave, which SpawnWaves
        /// measures against.
        /// </summary>
        protected List<WaveData> Waves = new List<WaveData>(10);
        /// <summary>
        /// Reused result buffer for GetWavesAtPosition. Every call clears and refills this same
        /// list, so callers must finish with it before the next call.
        /// </summary>
        protected List<WaveData> MatchingWaves = new List<WaveData>(4);
        /// <summary>
        /// Recycled WaveData objects waiting for GetWaveData.
        /// </summary>
        protected List<WaveData> WaveCache = new List<WaveData>(10);
        static int[] EventTypes = new int[] { };
        public static WaveManager Instance { get; private set; }
        #endregion

        #region Methods
        public List<WaveData> GetWaves()
        {
            return Waves;
        }
        #endregion

        #region SubscribeEvents()
        public override void SubscribeEvents()
        {
            base.SubscribeEvents();
            EventManager.Global.Subscribe(this, EventTypes);
        }
        #endregion

        #region OnEvent()
        public override void OnEvent(int eventName, object data)
        {
        }
        #endregion

        #region Unity Methods
        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }
        #endregion

        #region Core Methods
        protected WaveData GetWaveData()
        {
            WaveData wave = null;
            if (WaveCache.Count > 0)
            {
                // Pops the most recently cached wave. The spawn methods overwrite its fields.
                wave = WaveCache.QLast();
                WaveCache.QRemoveLast();
            }
            else
            {
                wave = new WaveData();
            }

            return wave;
        }

        protected void ApplyWaveSound(WaveData wave)
        {
            // Only a wave without a sound gets one, so a reused wave whose sound was cleared in
            // CacheWaveData receives a fresh pooled sound.
            if (wave.Sound == null)
            {
                wave.Sound = ComponentManager.Instance.GetPooledComponent<Sound>(PoolableKeyFactory.Get(WaveSoundKey));
                wave.Sound.transform.localPosition = GetAbsolutePositionFromPosition(wave.WavePeakPosition);
                // Pitch and volume scale with wave height between BaseHeight and MaxHeight, and
                // Mathf.Lerp clamps the fraction to 0..1. Example: BaseHeight 2, MaxHeight 10 and
                // height 6 give 0.5, the midpoint of each range.
                wave.Sound.AudioSource.pitch = Mathf.Lerp(BasePitch, MaxPitch, (wave.WaveDimension.y - BaseHeight) / (MaxHeight - BaseHeight));
                wave.Sound.AudioSource.volume = Mathf.Lerp(BaseVolume, MaxVolume, (wave.WaveDimension.y - BaseHeight) / (MaxHeight - BaseHeight));
                wave.Sound.AudioSource.Play();
            }
        }

        protected void CacheWaveData(WaveData wave)
        {
            if (wave.Sound)
            {
                // The sound is stopped and its reference dropped before caching, so the reused
                // wave starts without one.
                wave.Sound.Stop();
                wave.Sound = null;
            }
            WaveCache.Add(wave);
        }

        /// <summary>
        /// This is the wave offset as relative to the ocean position.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public Vector3 GetWaveOffsetAtAbsolutePosition(Vector3 position)
        {
            Vector3 relativePosition = GetPositionFromAbsolutePosition(position);
            return GetWaveOffsetAtPosition(relativePosition);
        }

        public Vector3 GetPositionFromAbsolutePosition(Vector3 position)
        {
            // Inverse of GetAbsolutePositionFromPosition. Subtracting the ocean's local position
            // and current FlowOffset gives coordinates that match OceanMesh vertex points.
            return position - Ocean.transform.localPosition - Ocean.FlowOffset;
        }

        public Vector3 GetAbsolutePositionFromPosition(Vector3 position)
        {
            return position + Ocean.transform.localPosition + Ocean.FlowOffset;
        }

        public Vector3 GetWaveOffsetAtPosition(Vector3 position)
        {
            // Overlapping waves add their heights, and a position outside every wave's span gets
            // zero.
            List<WaveData> waves = GetWavesAtPosition(position);

            Vector3 offset = Vector3.zero;
            for (int index = 0; index < waves.Count; index++)
            {
                offset += GetWaveOffsetAtPosition(position, waves[index]);
            }

            return offset;
        }

        public Vector3 GetWaveOffsetAtPosition(Vector3 position, WaveData wave)
        {
            // direction.x >= 0 means the position is left of the peak, and that side is measured
            // against the front distance width*profile. The right side uses width*(1-profile).
            // Example: width 20 and profile 0.4 give 8 to the left and 12 to the right, so a point
            // 4 left of the peak passes 0.5 to the x ease.
            Vector3 direction = wave.WavePeakPosition - position;
            float waveFrontDistance = wave.WaveDimension.x * wave.WaveProfile;
            float waveBackDistance = wave.WaveDimension.x * (1f - wave.WaveProfile);

            float absDirectionX = Mathf.Abs(direction.x);
            float absDirectionZ = Mathf.Abs(direction.z);

            // The z fall-off is normalized by WaveDimension.z. Both factors go through
            // MathfExtensions.EaseInOut with end values 1 and 0, and their product scales the
            // height into a purely vertical offset.
            float zOffset = MathfExtensions.EaseInOut(1f, 0f, absDirectionZ / wave.WaveDimension.z, 0.5f, 2, 2);
            float xOffset = MathfExtensions.EaseInOut(1f, 0f, absDirectionX / (direction.x >= 0f ? waveFrontDistance : waveBackDistance), 0.5f, 2, 2);

            return zOffset * xOffset * wave.WaveDimension.y * Vector3.up;
        }

        public Vector3 GetWaveOffsetAtAbsolutePosition(Vector3 position, WaveData wave)
        {
            // A null wave contributes nothing.
            if (wave == null) { return Vector3.zero; }
            return GetWaveOffsetAtPosition(GetPositionFromAbsolutePosition(position), wave);
        }

        public WaveData GetStartWave()
        {
            for (int index = 0; index < Waves.Count; index++)
            {
                // Returns the first Start wave, or null once none remains.
                if (Waves[index].WaveType == WaveType.Start) { return Waves[index]; }
            }

            return null;
        }

        public List<WaveData> GetWavesAtAbsolutePosition(Vector3 position)
        {
            return GetWavesAtPosition(GetPositionFromAbsolutePosition(position));
        }

        public List<WaveData> GetWavesAtPosition(Vector3 position)
        {
            MatchingWaves.Clear();

            for (int index = 0; index < Waves.Count; index++)
            {
                WaveData wave = Waves[index];

                // Matches when x lies between profile*width left of the peak and (1-profile)*width
                // right of it, inclusive. z is not tested.
                if (position.x >= wave.WavePeakPosition.x - wave.WaveProfile * wave.WaveDimension.x && position.x <= wave.WavePeakPosition.x + (1f - wave.WaveProfile) * wave.WaveDimension.x)
                {
                    MatchingWaves.Add(wave);
                }
            }

            return MatchingWaves;
        }

        public void OffsetWaves(Vector3 flowOffset)
        {
            for (int index = 0; index < Waves.Count; index++)
            {
                Waves[index].WavePeakPosition += flowOffset;
            }
        }

        public void StepWaves(float deltaTime)
        {
            for (int index = 0; index < Waves.Count; index++)
            {
                WaveData wave = Waves[index];
                wave.WavePeakPosition += wave.WaveVelocity * deltaTime * Vector3.right;
                // Every wave got a sound from ApplyWaveSound when it spawned, and that sound
                // follows the peak.
                wave.Sound.transform.localPosition = GetAbsolutePositionFromPosition(wave.WavePeakPosition);

                // A wave is removed once its right edge passes the ocean's left edge. With Size.x
                // 100, width 20 and profile 0.5, that happens when the peak x drops below -60.
                // index-- keeps the following wave from being skipped after RemoveAt.
                if (wave.WavePeakPosition.x + wave.WaveDimension.x * (1f - wave.WaveProfile) < -Ocean.Config.Size.x / 2f)
                {
                    Waves.RemoveAt(index);
                    CacheWaveData(wave);
                    index--;
                }
            }
        }

        /// <summary>
        /// This controls the spawning, flattening and movement of waves.
        /// </summary>
        /// <param name="deltaTime"></param>
        public void ProcessWaves(float deltaTime)
        {
            // Spawning stops once the character is no longer alive, while existing waves keep
            // moving.
            if (WorldManager.Instance.Character.CharacterState == CharacterState.Alive)
            {
                SpawnWaves();
            }

            // Game over flattens at full speed and drowning at half speed. Otherwise heights are
            // left alone.
            if (WorldManager.Instance.GameState == GameState.GameOver)
            {
                FlattenWaves(FlattenWaveSpeed, deltaTime);
            }
            else if (WorldManager.Instance.Character.CharacterState == CharacterState.Drowned)
            {
                FlattenWaves(FlattenWaveSpeed / 2, deltaTime);
            }

            StepWaves(Time.deltaTime);
        }

        /// <summary>
        /// Once the score has been submitted, flatten the waves of the ocean in a climbing fashion.
        /// </summary>
        public void FlattenWaves(float flattenSpeed, float deltaTime)
        {
            for (int index = 0; index < Waves.Count; index++)
            {
                WaveData wave = Waves[index];

                float startWaveY = wave.WaveDimension.y;
                // Height drops by flattenSpeed*deltaTime and is clamped at 0. For example, speed 5
                // at 0.02 s lowers it by 0.1 per frame.
                wave.WaveDimension = wave.WaveDimension.Y(Mathf.Max(0f, startWaveY - flattenSpeed * deltaTime));
            }
        }

        /// <summary>
        /// Spawn the wave that initiates the GameStart process. 
        /// </summary>
        public void SpawnStartWave()
        {
            // Resetting the counter restarts the rise-tutorial sequence in SpawnWaves.
            TutorialGlideWave = 0;
            WaveConfig config = GetWaveConfig(WaveType.Start);

            WaveData wave = GetWaveData();
            wave.WaveType = WaveType.Start;
            // Uses the maximum width, ratio, spacing and profile of the Start config, so the start
            // wave is always the same.
            wave.WaveDimension = new Vector3(config.MaxWidth, config.MaxWidth * config.MaxRatio, Ocean.Config.WaveDepth);
            // The peak starts half a width beyond the right edge at Size.x/2, so the wave enters
            // from the right while moving left at -20.
            wave.WavePeakPosition = (Ocean.Config.Size.x + config.MaxWidth) / 2f * Vector3.right + Ocean.Config.WaveOffsetPosition;
            wave.WaveVelocity = -20f;
            wave.Spacing = config.MaxSpacing;
            wave.WaveProfile = config.MaxProfile;

            ApplyWaveSound(wave);

            Waves.Add(wave);
        }

        /// <summary>
        /// Controls the spawning of waves with determined parameters from the difficulty system. 
        /// </summary>
        public void SpawnWaves()
        {
            WaveData previousWave = Waves.QLast();

            // A new wave is due when there is none, or when the last one is more than half its
            // width plus its spacing inside the right edge. Example: Size.x 100, width 20 and
            // spacing 10 mean the next spawns once the previous peak x falls below 30.
            if (previousWave == null || (((Ocean.Config.Size.x / 2f) - previousWave.WavePeakPosition.x) > (previousWave.WaveDimension.x / 2.0f + previousWave.Spacing)))
            {
                float width = 0f;
                float height = 0;
                float spacing = 0f;
                float velocity = -20f;
                float waveParam = Random.value;
                float profile = Random.Range(0.45f, 0.55f);

                WaveType waveType;
                // Until the wave tutorial is done, characters slower than 40 get Glide waves and
                // faster ones Tsunami. Until the rise tutorial is done, the first of four waves is
                // Tsunami and the next three Swell. After that, types are drawn by weight.
                if (!LocalDataHelper.WaveTutorialComplete)
                {
                    waveType = WorldManager.Instance.CharacterVelocity < 40f ? WaveType.Glide : WaveType.Tsunami;
                }
                else if (!LocalDataHelper.RiseTutorialComplete && TutorialGlideWave < 4)
                {
                    if (TutorialGlideWave == 0) { waveType = WaveType.Tsunami; }
                    else { waveType = WaveType.Swell; }
                    TutorialGlideWave++;
                }
                else
                {
                    waveType = GetRandomWaveType();
                }

                WaveConfig config = GetWaveConfig(waveType);

                // Each size value is drawn from the config's range and scaled by the level's
                // difficulty factor. Height is a ratio of the already scaled width.
                width = Random.Range(config.MinWidth, config.MaxWidth) *
                    WorldManager.Instance.GetDifficultyFactor(WorldManager.Instance.LevelConfig.WaveWidthFactor);

                height = width * Random.Range(config.MinRatio, config.MaxRatio) *
                    WorldManager.Instance.GetDifficultyFactor(WorldManager.Instance.LevelConfig.WaveHeightFactor);

                spacing = Random.Range(config.MinSpacing, config.MaxSpacing) *
                    WorldManager.Instance.GetDifficultyFactor(WorldManager.Instance.LevelConfig.WaveSpacingFactor);

                profile = Random.Range(config.MinProfile, config.MaxProfile) *
                    WorldManager.Instance.GetDifficultyFactor(WorldManager.Instance.LevelConfig.WaveProfileFactor);

                WaveData wave = GetWaveData();
                wave.WaveType = waveType;
                wave.WaveDimension = new Vector3(width, height, Ocean.Config.WaveDepth);
                wave.WavePeakPosition = (Ocean.Config.Size.x + width) / 2f * Vector3.right + Ocean.Config.WaveOffsetPosition;
                wave.WaveVelocity = velocity;
                wave.Spacing = spacing;

                // A stacked wave gets spacing -0.35*width, so the next wave is due while this one
                // is still only 0.15*width inside the edge. With width 20 and Size.x 100, spacing
                // is -7 and the next spawns once the peak drops below 47.
                if (config.AllowStack && WorldManager.Instance.Distance >= config.MinStackDistance && Random.value < (config.StackProbability * WorldManager.Instance.GetDifficultyFactor(config.StackProbabilityFactor, config.MinStackDistance)))
                {
                    wave.Spacing = -width * 0.35f;
                }

                // A non-stackable wave that follows a stacked one is pushed further right by
                // width/2 minus the negative spacing. For example, width 16 after spacing -7 moves
                // it 15 to the right.
                if (!config.AllowStack && previousWave != null && previousWave.Spacing < 0f)
                {
                    wave.WavePeakPosition = wave.WavePeakPosition + (width / 2f - previousWave.Spacing) * Vector3.right;
                }

                wave.WaveProfile = profile;

                ApplyWaveSound(wave);

                Waves.Add(wave);
            }
        }

        protected WaveConfig GetWaveConfig(WaveType waveType)
        {
            for (int index = 0; index < WaveConfigs.Count; index++)
            {
                // Returns the first config for the type, or null when there is none.
                if (WaveConfigs[index].WaveType == waveType) { return WaveConfigs[index]; }
            }
            return null;
        }

        /// <summary>
        /// Rudiment select a random appropriate wave for spawning based on the current level probability.
        /// </summary>
        /// <returns></returns>
        protected WaveType GetRandomWaveType()
        {
            // Weighted pick over RandomPool configs, where each weight is Probability times its
            // difficulty factor. Example: weights 1 and 3 give a total of 4, and a pick of 2.5
            // misses [0,1] and falls in [1,4], the second config.
            float totalProb = 0f;
            for (int index = 0; index < WaveConfigs.Count; index++)
            {
                WaveConfig config = WaveConfigs[index];
                if (!config.RandomPool) { continue; }
                totalProb += config.Probability * WorldManager.Instance.GetDifficultyFactor(config.ProbabilityFactor);
            }

            float pick = totalProb * Random.value;
            float counter = 0f;

            for (int index = 0; index < WaveConfigs.Count; index++)
            {
                WaveConfig config = WaveConfigs[index];
                if (!config.RandomPool) { continue; }

                float probability = config.Probability * WorldManager.Instance.GetDifficultyFactor(config.ProbabilityFactor);
                // Both range ends are inclusive, so a pick exactly on a boundary goes to the
                // earlier config.
                if (pick >= counter && pick <= counter + probability) { return config.WaveType; }

                counter += probability;
            }

            // Reached when nothing matched, for example when the random pool is empty.
            return WaveType.Swell;
        }
        #endregion
    }
}

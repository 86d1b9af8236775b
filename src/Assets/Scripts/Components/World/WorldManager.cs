/*
 * Drives an endless ocean run. FixedUpdate adds the current velocity to a travelled distance, and
 * Start launches long-lived coroutines that poll that distance, GameState, the wave data from
 * WaveManager and per-hazard timestamps, then pull objects from the component pool to place
 * hazards and scenery. Hazard timers are set by the SetNext helpers, whose random intervals are
 * scaled by GetDifficultyFactor as distance grows. Spawned hazards, fish and birds go into
 * TrackedObjects, which TrackObjects prunes once they scroll past MinTrackRange and which the
 * iceberg and fish queries scan. Global events switch GameState and reset timers, and a
 * four-second start delay fires the game-began event and then calls Retry.
 */
namespace WelmeVex.Components.World {
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Config;
    using Helpers.Enums;
    using Characters;
    using Managers;
    using Factory;
    using Wait = Helpers.Constants.Wait;
    using Pooling;
    using Helpers;

    /// <summary>
    /// Scene-wide controller reached through the static Instance, which Awake assigns, so a
    /// later-awakened copy replaces an earlier one.
    /// </summary>
    public class WorldManager : BaseComponent {
        public static WorldManager Instance { get; private set; }
        public LevelConfig LevelConfig;
        public Raft Character;
        public Whale Whale;
        public Shark Shark;
        public Lightning Lightning;
        public float MetersPerPoint;
        public float StartingDistance;
        public WeatherParticles RainParticles;
        public WeatherParticles SnowParticles;

        public WorldConfig Config;
        public GameState GameState;

        //Tracking Config
        public float MinTrackRange;

        #region Interval Parameters
        /// <summary>
        /// Set from Config.InitialVelocity in Start and later changed only through SetVelocity or
        /// ModifyVelocity. WorldVelocity is its negation, the speed scenery and hazards move
        /// relative to the raft.
        /// </summary>
        public float CharacterVelocity { get; private set; }
        public float WorldVelocity { get { return -CharacterVelocity; } }
        /// <summary>
        /// Accumulated in FixedUpdate and reset to StartingDistance in OnSpawned. DistanceInMeters
        /// truncates toward zero: Distance 123.9 with MetersPerPoint 0.5 gives 61.95, which becomes
        /// 61.
        /// </summary>
        public float Distance { get; private set; }
        public int DistanceInMeters { get { return (int)(Distance * MetersPerPoint); } }

        /// <summary>
        /// Each read draws a fresh random value, so two reads differ. Example: a range of 4 to 6
        /// drawing 5, with a difficulty factor of 0.5 at full difficulty, gives 2.5 seconds.
        /// </summary>
        protected float IcebergInterval { get { return (Random.Range(LevelConfig.IcebergMinInterval, LevelConfig.IcebergMaxInterval) * GetDifficultyFactor(LevelConfig.IcebergIntervalFactor, LevelConfig.MinIcebergDistance)); } }
        protected float IcebergRetryInterval { get { return LevelConfig.IcebergRetryInterval; } }

        protected float BombInterval { get { return (Random.Range(LevelConfig.BombMinInterval, LevelConfig.BombMaxInterval) * GetDifficultyFactor(LevelConfig.BombIntervalFactor, LevelConfig.BombMinDistance)); } }
        protected float BombRetryInterval { get { return LevelConfig.BombRetryInterval; } }

        protected float SharkInterval { get { return (Random.Range(LevelConfig.SharkMinInterval, LevelConfig.SharkMaxInterval) * GetDifficultyFactor(LevelConfig.SharkIntervalFactor, LevelConfig.MinSharkDistance)); } }
        protected float SharkRetryInterval { get { return LevelConfig.SharkRetryInterval; } }

        protected float PentapusInterval { get { return (Random.Range(LevelConfig.PentapusMinInterval, LevelConfig.PentapusMaxInterval) * GetDifficultyFactor(LevelConfig.PentapusIntervalFactor, LevelConfig.MinPentapusDistance)); } }
        protected float PentapusRetryInterval { get { return LevelConfig.PentapusRetryInterval; } }

        protected float MantarayInterval { get { return (Random.Range(LevelConfig.MantarayMinInterval, LevelConfig.MantarayMaxInterval) * GetDifficultyFactor(LevelConfig.MantarayIntervalFactor, LevelConfig.MinMantarayDistance)); } }
        protected float MantarayRetryInterval { get { return LevelConfig.MantarayRetryInterval; } }

        /// <summary>
        /// Fish and bird intervals pass no minimum distance, so their difficulty ramps from
        /// distance zero instead of from a hazard's unlock distance.
        /// </summary>
        protected float FishInterval { get { return (Random.Range(LevelConfig.FishMinInterval, LevelConfig.FishMaxInterval) * GetDifficultyFactor(LevelConfig.FishIntervalFactor)); } }
        protected float BirdInterval { get { return (Random.Range(LevelConfig.BirdMinInterval, LevelConfig.BirdMaxInterval) * GetDifficultyFactor(LevelConfig.BirdIntervalFactor)); } }
        #endregion

        #region World Item Spawning
        public Vector3 BackMountainSpawnPosition;
        public Vector3 MountainSpawnPosition;
        public float BackMountainWorldVelocityFactor;
        public float MountainWorldVelocityFactor;
        public float MountainMinSpacing;
        public float MountainMaxSpacing;
        public float MountainStartRange;

        public string MountainKey;
        public string BackMountainKey;
        public string BombKey;
        public string PentapusKey;
        public string MantarayKey;
        public string IcebergKey;

        public Vector3 FishSpawnPositionMin;
        public Vector3 FishSpawnPositionMax;
        public float FishSpacing;
        public string FishKey;

        public Vector3 BirdSpawnPosition;
        public float MinBirdHeight;
        public float MaxBirdHeight;
        public float MinBirdClearance;
        public float MaxBirdClearance;
        public string BirdKey;

        public float TransparentOceanDepth;
        public float MinOceanOpacity;
        public float MaxOceanOpacity;
        public float OceanOpacityRate;

        public float IcebergMaxX;
        public float IcebergMinX;

        public Vector3 MantaraySpawnPositionMin;
        public Vector3 MantaraySpawnPositionMax;

        /// <summary>
        /// Time.time timestamps after which the matching hazard may spawn. NextFish and
        /// NextMantaray are never set in OnSpawned, so they start at zero and their first spawn is
        /// due as soon as the coroutine's other checks pass.
        /// </summary>
        private float NextBomb;
        private float NextShark;
        private float NextFish;
        private float NextBird;
        private float NextPentapus;
        private float NextMantaray;
        private float NextIceberg;
        /// <summary>
        /// Holds hazards, fish and birds registered through TrackObject. Entries leave only through
        /// TrackObjects (off-screen) or OnCleanup (bombs only). Mountains and configured world
        /// items are never added.
        /// </summary>
        protected List<Poolable> TrackedObjects = new List<Poolable>(10);

        public List<WorldItemConfig> WorldSpawnConfigs;
        /// <summary>
        /// Per pool key, holds either a Time.time or a Distance threshold, depending on that
        /// config's IntervalType. Configs that share a key share one entry, and clearing it in
        /// OnSpawned makes every key due on the next pass.
        /// </summary>
        private Dictionary<string,float> NextWorldItem = new Dictionary<string, float>(5);
        #endregion

        #region Events
        private static int[] EventTypes = new int[] { EventId.OnContinue, EventId.OnDeath, EventId.OnCleanup, };
        public override void SubscribeEvents() {
            base.SubscribeEvents();

            EventManager.Global.Subscribe(this, EventTypes);
        }

        /// <summary>
        /// OnDeath only changes the state, which idles the coroutines that check for Playing.
        /// OnContinue restarts play, and OnCleanup removes bombs.
        /// </summary>
        public override void OnEvent(int eventName, object data) {
            switch (eventName) {
                case EventId.OnContinue: OnSpawned(); break;
                case EventId.OnDeath: GameState = GameState.GameOver; break;
                case EventId.OnCleanup: OnCleanup(); break;
            }
        }
        #endregion

        /// <summary>
        /// Interpolates from 1 to maxFactor by how far Distance lies between minDistance and
        /// MaxDifficultyDistance. Mathf.Lerp clamps t to 0..1, so the result is 1 before
        /// minDistance and maxFactor beyond the maximum. Example: minDistance 100, maximum 1100,
        /// Distance 600 gives t 0.5, and with maxFactor 0.5 the result is 0.75.
        /// </summary>
        public float GetDifficultyFactor(float maxFactor, float minDistance = 0) {
            return Mathf.Lerp(1, maxFactor, (Distance - minDistance) / (LevelConfig.MaxDifficultyDistance - minDistance));
        }

        protected override void Awake() {
            base.Awake();

            Application.targetFrameRate = 60;
            Instance = this;
            // Start writes CharacterVelocity directly without SetVelocity, so these two calls are
            // what give the weather particles their initial drift.
            RainParticles.SetWorldVelocity(-Config.InitialVelocity);
            SnowParticles.SetWorldVelocity(-Config.InitialVelocity);
        }

        protected void FixedUpdate() {
            // Uses the fixed timestep, so distance does not depend on frame rate. It keeps growing
            // in every GameState while velocity is non-zero.
            Distance += CharacterVelocity * Time.fixedDeltaTime;
        }

        protected override void Start() {
            base.Start();

            // Starts fully opaque, and TrackCharacterDepth later reads this value as its starting
            // point.
            WaveManager.Instance.Ocean.SetOpacity(MaxOceanOpacity);
            CharacterVelocity = Config.InitialVelocity;

            // None of these coroutines ends on its own. Each one loops for the component's
            // lifetime and applies its own gating on state and distance.
            StartCoroutine(WaitAndStart());
            StartCoroutine(TrackObjects());
            StartCoroutine(SpawnBomb());
            StartCoroutine(SpawnShark());
            StartCoroutine(SpawnPentapus());
            StartCoroutine(SpawnMantaray());
            StartCoroutine(SpawnMountains(MountainKey, MountainWorldVelocityFactor, MountainSpawnPosition));
            StartCoroutine(SpawnMountains(BackMountainKey, BackMountainWorldVelocityFactor, BackMountainSpawnPosition));
            StartCoroutine(SpawnFish());
            StartCoroutine(SpawnBird());
            StartCoroutine(SpawnIceberg());
            StartCoroutine(SpawnWorldItems());
            StartCoroutine(TrackCharacterDepth());

            // Fills the span to the left of each spawn point so both mountain layers are populated
            // from the first frame. The coroutines above then add mountains at the spawn points.
            SpawnStartingMountains(MountainKey, MountainSpawnPosition);
            SpawnStartingMountains(BackMountainKey, BackMountainSpawnPosition);
        }

        /// <summary>
        /// Each SetNext helper schedules the hazard one freshly drawn interval after the current
        /// Time.time.
        /// </summary>
        protected void SetNextPentapus() {
            NextPentapus = Time.time + PentapusInterval;
        }

        protected void SetNextMantaray() {
            NextMantaray = Time.time + MantarayInterval;
        }

        protected void SetNextBomb() {
            NextBomb = Time.time + BombInterval;
        }

        protected void SetNextIceberg() {
            NextIceberg = Time.time + IcebergInterval;
        }

        protected void SetNextShark() {
            NextShark = Time.time + SharkInterval;
        }

        protected void SetNextFish() {
            NextFish = Time.time + FishInterval;
        }

        protected void SetNextBird() {
            NextBird = Time.time + BirdInterval;
        }

        /// <summary>
        /// Adds the delta and then clamps. Example: velocity 10, min 5, max 20 and delta -7 gives
        /// 3, which is clamped to 5.
        /// </summary>
        public void ModifyVelocity(float velocity) {
            SetVelocity(Mathf.Clamp(CharacterVelocity + velocity, Config.MinVelocity, Config.MaxVelocity));
        }
        /// <summary>
        /// Applies no clamp, so direct callers can go outside the min and max. It also pushes the
        /// new world velocity to both particle systems.
        /// </summary>
        public void SetVelocity(float velocity) {
            CharacterVelocity = velocity;
            RainParticles.SetWorldVelocity(WorldVelocity);
            SnowParticles.SetWorldVelocity(WorldVelocity);
        }

        //retry method (to avoid awake/start call confusion)
        public void Retry() {
            // The restart event fires only when coming back from GameOver.
            if (GameState == GameState.GameOver) {
                EventManager.Global.Fire(EventId.OnRestart);
            }
            // While the state is Spawning, the spawners that require Playing stay idle until an
            // OnContinue event calls OnSpawned.
            GameState = GameState.Spawning;
            Character.OnRespawn();
            WaveManager.Instance.SpawnStartWave();
        }

        /// <summary>
        /// Computes the rate once from the velocity at the start, so the slowdown is linear.
        /// Example: velocity 15, min 5, duration 2 gives 5 per second. The clamp in ModifyVelocity
        /// stops the last frame from going below the minimum.
        /// </summary>
        public IEnumerator DoSlowToMinVelocity(float duration) {
            float deltaVelocity = (CharacterVelocity - Config.MinVelocity) / duration;
            float time = 0;
            while (time <= duration) {
                time += Time.deltaTime;
                ModifyVelocity(-deltaVelocity * Time.deltaTime);
                yield return null;
            }
        }

        /// <summary>
        /// The SetNext calls draw intervals before Distance is reset at the end, so their
        /// difficulty factor uses the distance reached before this event.
        /// </summary>
        protected void OnSpawned() {
            GameState = GameState.Playing;
            Whale.Emerge();
            SetNextShark();
            SetNextBomb();
            SetNextBird();
            SetNextPentapus();
            SetNextIceberg();
            // An empty dictionary makes SpawnWorldItems treat every key as due at zero on its next
            // pass.
            NextWorldItem.Clear();
            Distance = StartingDistance;
        }

        /// <summary>
        /// Only bombs are removed. Stepping i back after RemoveAt keeps the element that shifts
        /// into slot i from being skipped.
        /// </summary>
        protected void OnCleanup() {
            for (int i = 0; i < TrackedObjects.Count; i++) {
                if (TrackedObjects[i] is Bomb) {
                    TrackedObjects[i].Deactivate();
                    TrackedObjects.RemoveAt(i);
                    i--;
                }
            }
        }

        protected IEnumerator WaitAndStart() {
            yield return new WaitForSeconds(4);
            EventManager.Global.Fire(EventId.OnGameBegan);
            Retry();
        }

        /// <summary>
        /// Removes objects whose world x has passed MinTrackRange and deactivates them, waiting
        /// Wait.One between passes. The index step-back after RemoveAt serves the same purpose as
        /// in OnCleanup.
        /// </summary>
        protected IEnumerator TrackObjects() {
            while (true) {
                for (int i = 0; i < TrackedObjects.Count; i++) {
                    if (TrackedObjects[i].transform.position.x < MinTrackRange) {
                        TrackedObjects[i].Deactivate();
                        TrackedObjects.RemoveAt(i);
                        i--;
                    }
                }
                yield return Wait.One;
            }
        }

        /// <summary>
        /// Spawns the shark while it is submerged, and triggers its attack while it is emerged so
        /// that it arrives at the raft just after a wave does.
        /// </summary>
        protected IEnumerator SpawnShark() {
            while (true) {
                // Placed before the gating so the shark retreats even when play is paused or the
                // run is over.
                if(Character.CharacterState != CharacterState.Alive && Shark.State == SharkState.Emerged) {
                    StartCoroutine(Shark.DoSubmerge());
                }
                if (Distance < LevelConfig.MinSharkDistance || !LocalDataHelper.RiseTutorialComplete || GameState != GameState.Playing) {
                    yield return Wait.One;
                    continue;
                }
                if (Shark.State == SharkState.Submerged) {
                    // A spawn waits for the last wave in the list to be rolling or mega, in
                    // addition to the timer.
                    WaveData wave = WaveManager.Instance.GetWaves().QLast();
                    if (wave != null && (wave.WaveType == WaveType.Rolling || wave.WaveType == WaveType.Mega)) {
                        if (Time.time > NextShark) {
                            SetNextShark();
                            StartCoroutine(Shark.DoSpawn());
                        }
                    }
                } else if(Shark.State == SharkState.Emerged && !IcebergOnScreen()) {
                    // For each qualifying wave, the time to reach the wave is the distance to its
                    // peak, plus its width divided by 1.5 to 1.8, over the closing speed. Example:
                    // distance 20, wave velocity 5, WorldVelocity -15 gives a closing speed of 10
                    // and 2 seconds. A shark time of 2.3 is 0.3 later, under 0.5, so it attacks.
                    // Only the first match triggers.
                    float timeToRaft = Shark.EstimateTimeToZPosition(Character.transform.localPosition.z);
                    List<WaveData> waves = WaveManager.Instance.GetWaves();
                    for (int i = 0; i < waves.Count; i++) {
                        WaveData wave = waves[i];
                        //launch out a little further if the shark is under a rolling wave to allow the rolling wave to split open
                        if (wave != null && wave.Spacing > 0 && (wave.WaveType == WaveType.Rolling || wave.WaveType == WaveType.Launcher || wave.WaveType == WaveType.Mega)) {
                            float distance = WaveManager.Instance.Ocean.FlowOffset.x + wave.WavePeakPosition.x + wave.WaveDimension.x / (Random.Range(1.5f, 1.8f));
                            float timeToWave = distance / Mathf.Abs(wave.WaveVelocity + WorldVelocity);
                            if (timeToRaft >= timeToWave && (timeToRaft - timeToWave) < 0.5f) {
                                SetNextShark();
                                StartCoroutine(Shark.DoAttack());
                                break;
                            }
                        }
                    }
                }
                yield return Wait.Tenth;
            }
        }

        /// <summary>
        /// Bombs spawn only while the shark is down or going down, so the two never overlap. The
        /// wave is sampled at 40% of the ocean width.
        /// </summary>
        protected IEnumerator SpawnBomb() {
            while (true) {
                if (Distance < LevelConfig.BombMinDistance || !LocalDataHelper.RiseTutorialComplete || GameState != GameState.Playing) {
                    yield return Wait.One;
                    continue;
                }
                if (Shark.State == SharkState.Submerged || Shark.State == SharkState.Submerging) {
                    WaveData wave = WaveManager.Instance.GetWavesAtPosition(WaveManager.Instance.Ocean.Config.Size.x * 0.4f * Vector3.right).QFirst();
                    if (wave != null && wave.Spacing > 0 && (wave.WaveType == WaveType.Rolling || wave.WaveType == WaveType.Launcher || wave.WaveType == WaveType.Mega)) {
                        if (Time.time > NextBomb) {
                            float distance = WaveManager.Instance.Ocean.FlowOffset.x + wave.WavePeakPosition.x + wave.WaveDimension.x / (Random.Range(2f, 4f));
                            if (distance <= WaveManager.Instance.Ocean.Config.Size.x) {
                                // This divide has no Abs, so sign matters. Example: distance 30,
                                // wave velocity 5, WorldVelocity -15 gives time -3 and delta 45.
                                // With an ocean width of 100 the limit is 50, so the bomb goes at
                                // x 45, at z -50, at the wave height there.
                                float time = distance / (wave.WaveVelocity + WorldVelocity);
                                float delta = time * WorldVelocity;
                                if (delta <= WaveManager.Instance.Ocean.Config.Size.x / 2f) {
                                    SetNextBomb();
                                    KeyedPoolable obj = ComponentManager.Instance.GetPooledComponent<KeyedPoolable>(PoolableKeyFactory.Get(BombKey));
                                    obj.transform.localPosition = new Vector3(delta, WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(new Vector3(delta, 0, -50), wave).y, -50);
                                    TrackObject(obj);
                                }
                            }
                        }
                    }
                }
                yield return Wait.Tenth;
            }
        }

        /// <summary>
        /// Like SpawnBomb, but it samples the wave at half the ocean width, needs a minimum wave
        /// height, and accepts delta only at or beyond half width. The maximum offset factor scales
        /// with difficulty.
        /// </summary>
        protected IEnumerator SpawnIceberg() {
            while (true) {
                if (Distance < LevelConfig.MinIcebergDistance || !LocalDataHelper.RiseTutorialComplete || GameState != GameState.Playing) {
                    yield return Wait.One;
                    continue;
                }
                WaveData wave = WaveManager.Instance.GetWavesAtPosition(WaveManager.Instance.Ocean.Config.Size.x / 2f * Vector3.right).QFirst();
                if (wave != null && wave.Spacing > 0 && wave.WaveDimension.y >= LevelConfig.IcebergMinWaveHeight) {
                    if (Time.time > NextIceberg) {
                        float distance = WaveManager.Instance.Ocean.FlowOffset.x + wave.WavePeakPosition.x + wave.WaveDimension.x * (Random.Range(LevelConfig.IcebergMinOffsetFactor, GetDifficultyFactor(LevelConfig.IcebergOffsetDifficultyFactor, LevelConfig.MinIcebergDistance) * LevelConfig.IcebergMaxOffsetFactor));
                        if (distance <= WaveManager.Instance.Ocean.Config.Size.x) {
                            float time = distance / (wave.WaveVelocity + WorldVelocity);
                            float delta = time * WorldVelocity;
                            if (delta >= WaveManager.Instance.Ocean.Config.Size.x / 2f) {
                                SetNextIceberg();
                                KeyedPoolable obj = ComponentManager.Instance.GetPooledComponent<KeyedPoolable>(PoolableKeyFactory.Get(IcebergKey));
                                
                                // Height is the wave height times a random factor, capped at
                                // IcebergMaxHeight, then scaled by difficulty. Example: wave 8
                                // times 0.5 gives 4, under a cap of 6, and times 1.2 gives 4.8.
                                // Width follows from height, x and z share it, and yaw is random.
                                float height = Mathf.Min(LevelConfig.IcebergMaxHeight, wave.WaveDimension.y * Random.Range(LevelConfig.IcebergMinHeightFactor, LevelConfig.IcebergMaxHeightFactor)) * GetDifficultyFactor(LevelConfig.IcebergHeightFactor, LevelConfig.MinIcebergDistance);
                                float width = Random.Range(LevelConfig.IcebergMinWidthFactor, LevelConfig.IcebergMaxWidthFactor) * height * GetDifficultyFactor(LevelConfig.IcebergWidthFactor, LevelConfig.MinIcebergDistance);

                                obj.transform.localPosition = new Vector3(delta, 0, -60);
                                obj.transform.localScale = new Vector3(width, height, width);
                                obj.transform.localRotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
                                TrackObject(obj);
                            }
                        }
                    }
                }
                yield return Wait.Tenth;
            }
        }

        /// <summary>
        /// Needs no tutorial flag, but it does need a clear screen of icebergs. The wave is sampled
        /// at the ocean's full width, and the creature is placed at the crest plus the configured
        /// offset, only if that lies at or beyond half the width.
        /// </summary>
        protected IEnumerator SpawnPentapus() {
            while (true) {
                if (Distance > LevelConfig.MinPentapusDistance && GameState == GameState.Playing && !IcebergOnScreen()) {
                    WaveData wave = WaveManager.Instance.GetWavesAtPosition(WaveManager.Instance.Ocean.Config.Size.x * Vector3.right).QFirst();

                    if (wave != null && wave.WaveDimension.y >= LevelConfig.MinPentapusWaveHeight) {
                        if (Time.time > NextPentapus) {

                            Vector3 position = WaveManager.Instance.Ocean.transform.localPosition + WaveManager.Instance.Ocean.FlowOffset + LevelConfig.PentapusWaveOffset + (wave.WaveDimension.y * Vector3.up) + wave.WavePeakPosition;
                            if (position.x >= WaveManager.Instance.Ocean.Config.Size.x / 2f) {
                                SetNextPentapus();

                                Pentapus obj = ComponentManager.Instance.GetPooledComponent<Pentapus>(PoolableKeyFactory.Get(PentapusKey));
                                obj.transform.localPosition = position;
                                // Passes only the vertical part of the offset so the creature can
                                // ride the wave's height as the wave moves.
                                obj.FollowWave(wave, LevelConfig.PentapusWaveOffset.y);
                                TrackObject(obj);
                            }
                        }
                    }
                }
                yield return Wait.Tenth;
            }
        }

        /// <summary>
        /// Purely timed once past its distance. It ignores waves and places the creature at a
        /// random point in the configured box.
        /// </summary>
        protected IEnumerator SpawnMantaray() {
            while (true) {
                if (Distance > LevelConfig.MinMantarayDistance && GameState == GameState.Playing && Time.time > NextMantaray) {
                    SetNextMantaray();

                    Mantaray obj = ComponentManager.Instance.GetPooledComponent<Mantaray>(PoolableKeyFactory.Get(MantarayKey));
                    obj.transform.localPosition = Vector3Extensions.RandomRange(MantaraySpawnPositionMin, MantaraySpawnPositionMax);
                    TrackObject(obj);
                }
                yield return Wait.Tenth;
            }
        }

        /// <summary>
        /// Handles scenery from the configs. Each due config spawns a group spread by accumulated
        /// random spacing, then reschedules. A space-based config waits for the group's x extent
        /// plus the interval in distance. These items are not tracked.
        /// </summary>
        protected IEnumerator SpawnWorldItems() {
            while (true) {
                for (int i = 0; i < WorldSpawnConfigs.Count; i++) {
                    WorldItemConfig config = WorldSpawnConfigs[i];
                    if (!NextWorldItem.ContainsKey(config.PoolableKey)) {
                        NextWorldItem[config.PoolableKey] = 0;
                    }
                    float nextSpawn = NextWorldItem[config.PoolableKey];

                    if ((config.IntervalType == IntervalType.Time && Time.time >= nextSpawn) || (config.IntervalType == IntervalType.Space && Distance >= nextSpawn)) {
                        // Assigning to int selects Unity's integer overload, which excludes the
                        // maximum, so MinCount 2 and MaxCount 5 yield 2, 3 or 4 items.
                        int count = Random.Range(config.MinCount, config.MaxCount);
                        Vector3 positionOffset = Vector3.zero;
                        for (int k = 0; k < count; k++) {
                            Vector3 position = Vector3.Lerp(config.MinPosition, config.MaxPosition, Random.value);
                            Vector3 scale = Vector3.Lerp(config.MinScale, config.MaxScale, Random.value);
                            Quaternion rotation = Quaternion.Euler(0, Random.Range(config.MinRotation, config.MaxRotation), 0);

                            Poolable poolable = ComponentManager.Instance.GetPooledComponent<Poolable>(PoolableKeyFactory.Get(config.PoolableKey));
                            poolable.transform.localPosition = position + positionOffset;
                            poolable.transform.localScale = scale;
                            poolable.transform.localRotation = rotation;

                            positionOffset += Vector3.Lerp(config.MinSpacing, config.MaxSpacing, Random.value);
                        }

                        float interval = Random.Range(config.MinInterval, config.MaxInterval);
                        if (config.IntervalType == IntervalType.Time) {
                            NextWorldItem[config.PoolableKey] = Time.time + interval;
                        } else {
                            NextWorldItem[config.PoolableKey] = Distance + positionOffset.x + interval;
                        }
                    }
                }
                yield return Wait.Tenth;
            }
        }

        /// <summary>
        /// Steps from MountainStartRange left of the spawn point up to it. Each mountain is shifted
        /// by half its bounds width and depth, so its left and near edges sit at the cursor, and by
        /// the pivot-to-center offset with y zeroed.
        /// </summary>
        protected void SpawnStartingMountains(string key, Vector3 spawnPosition) {
            Vector3 position = spawnPosition + MountainStartRange * Vector3.left;

            while(position.x < spawnPosition.x) {
                Mountain obj = ComponentManager.Instance.GetPooledComponent<Mountain>(PoolableKeyFactory.Get(key));
                Bounds renderBounds = obj.Renderer.bounds;
                Vector3 renderOffset = obj.transform.localPosition - renderBounds.center;
                obj.transform.localPosition = position + 0.5f * renderBounds.size.x * Vector3.right + 0.5f * renderBounds.size.z * Vector3.forward + renderOffset.Y(0);
                // The step is at least MountainMinSpacing, otherwise 10 to 70 percent of the
                // width, so neighbors overlap. Example: width 40 times 0.3 is 12, and with a
                // minimum of 15 the step is 15.
                position += Mathf.Max(MountainMinSpacing, renderBounds.size.x * Random.Range(0.1f, 0.7f)) * Vector3.right;
            }
        }

        /// <summary>
        /// Accumulates how far this layer has scrolled since the last spawn, and spawns when that
        /// reaches the drawn spacing or on the first pass. Example: velocity 10, factor 0.5 and 0.1
        /// seconds add 0.5 per pass, so a spacing of 12 needs about 24 passes.
        /// </summary>
        protected IEnumerator SpawnMountains(string key, float velocityFactor, Vector3 spawnPosition) {
            float currentSpacing = 0;
            float nextSpacing = 0;
            float lastTime = Time.time;
            while (true) {
                currentSpacing += CharacterVelocity * velocityFactor * (Time.time - lastTime);
                if (currentSpacing >= nextSpacing || nextSpacing == 0) {
                    Mountain obj = ComponentManager.Instance.GetPooledComponent<Mountain>(PoolableKeyFactory.Get(key));
                    // Each layer's factor is set on its Moveable so that the front and back layers
                    // scroll at different speeds.
                    obj.GetComponent<Moveable>().WorldVelocityFactor = velocityFactor;
                    Bounds renderBounds = obj.Renderer.bounds;
                    Vector3 renderOffset = obj.transform.localPosition - renderBounds.center;
                    obj.transform.localPosition = spawnPosition + 0.5f * renderBounds.size.x * Vector3.right + 0.5f * renderBounds.size.z * Vector3.forward + renderOffset.Y(0);
                    currentSpacing = 0;
                    nextSpacing = Mathf.Max(MountainMinSpacing, renderBounds.size.x * Random.Range(0.1f, 0.7f));
                }
                lastTime = Time.time;
                yield return Wait.Tenth;
            }
        }

        /// <summary>
        /// Runs regardless of GameState. The loop runs while i is below number, so a fractional
        /// draw such as 2.3 yields three fish. Fish are spaced right by FishSpacing, one per tick,
        /// and the timer restarts only after the whole batch.
        /// </summary>
        protected IEnumerator SpawnFish() {
            while (true) {
                if (Time.time >= NextFish) {
                    float number = Random.Range(LevelConfig.MinFish, LevelConfig.MaxFish);
                    float spacing = 0;
                    for (int i = 0; i < number; i++) {
                        KeyedPoolable fish = ComponentManager.Instance.GetPooledComponent<KeyedPoolable>(PoolableKeyFactory.Get(FishKey));
                        fish.transform.localPosition = Vector3Extensions.RandomRange(FishSpawnPositionMin, FishSpawnPositionMax) + spacing * Vector3.right;
                        spacing += FishSpacing;
                        TrackObject(fish);
                        yield return Wait.Tenth;
                    }
                    SetNextFish();
                }
                yield return Wait.Tenth;
            }
        }

        /// <summary>
        /// Spawns one bird per tick only while Playing. Bird i is pushed right by i times 5 to 10
        /// and jittered in z, sits at the wave height sampled at the spawn point, and gets its own
        /// random clearance and minimum height.
        /// </summary>
        protected IEnumerator SpawnBird() {
            while (true) {
                if (GameState == GameState.Playing && Time.time >= NextBird) {
                    float count = Random.Range(LevelConfig.MinBirds, LevelConfig.MaxBirds);
                    for (int i = 0; i < count; i++) {
                        Vector3 offset = new Vector3(i * Random.Range(5f, 10f), 0, Random.Range(-10f, 10f));
                        Vector3 waveOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(BirdSpawnPosition);
                        Bird bird = ComponentManager.Instance.GetPooledComponent<Bird>(PoolableKeyFactory.Get(BirdKey));
                        bird.transform.localPosition = BirdSpawnPosition + waveOffset.y * Vector3.up + offset;
                        bird.WaveClearance = Random.Range(MinBirdClearance, MaxBirdClearance);
                        bird.MinHeight = Random.Range(MinBirdHeight, MaxBirdHeight);
                        TrackObject(bird);
                        yield return Wait.Tenth;
                    }

                    SetNextBird();
                }
                yield return Wait.Tenth;
            }
        }

        /// <summary>
        /// Keeps a local opacity copy. It fades by 1 per second while the living raft is at or
        /// below TransparentOceanDepth, and fades back up otherwise, stepping every frame while
        /// changing and every tenth-second wait at rest. Example: going from 1 to 0.2 takes 0.8
        /// seconds.
        /// </summary>
        protected IEnumerator TrackCharacterDepth() {
            float opacity = WaveManager.Instance.Ocean.GetOpacity();
            while (true) {
                if (Character.CharacterState == CharacterState.Alive && Character.transform.localPosition.y <= TransparentOceanDepth && opacity > MinOceanOpacity) {
                    opacity = Mathf.Clamp(opacity - 1 * Time.deltaTime, MinOceanOpacity, MaxOceanOpacity);
                    WaveManager.Instance.Ocean.SetOpacity(opacity);
                    yield return null;
                } else if (opacity < MaxOceanOpacity) {
                    opacity = Mathf.Clamp(opacity + 1 * Time.deltaTime, MinOceanOpacity, MaxOceanOpacity);
                    WaveManager.Instance.Ocean.SetOpacity(opacity);
                    yield return null;
                } else {
                    yield return Wait.Tenth;
                }
            }
        }

        #region Tracked Object Management
        public void TrackObject(Poolable poolable) {
            TrackedObjects.Add(poolable);
        }

        /// <summary>
        /// Returns the earliest-tracked iceberg still in the list, or null.
        /// </summary>
        public Iceberg GetIceberg() {
            for(int i = 0; i < TrackedObjects.Count; i++) {
                if(TrackedObjects[i] is Iceberg) {
                    return TrackedObjects[i] as Iceberg;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks only that first iceberg, with strict bounds. The if relies on Unity's
        /// object-to-bool conversion, which also treats destroyed objects as false.
        /// </summary>
        public bool IcebergOnScreen() {
            Iceberg iceberg = GetIceberg();
            if(iceberg) {
                if(iceberg.transform.position.x < IcebergMaxX && iceberg.transform.position.x > IcebergMinX) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches fish by comparing each entry's pool key with the factory key for FishKey. It
        /// uses world x, strictly between minX and maxX.
        /// </summary>
        public bool FishOnScreen(float minX, float maxX) {
            for (int i = 0; i < TrackedObjects.Count; i++) {
                if(TrackedObjects[i].PoolableKey == PoolableKeyFactory.Get(FishKey)) {
                    if(TrackedObjects[i].transform.position.x > minX && TrackedObjects[i].transform.position.x < maxX) {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}

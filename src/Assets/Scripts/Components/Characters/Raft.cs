/*
 * Drives the player raft as a wave-riding Floatable: Update turns mouse presses and holds into
 * touch positions, a hold timer and a tap-built target tilt, and the overridden Floatable hooks
 * turn that state into gravity, body rotation, buoyancy and changes to the shared world speed.
 * World speed is held by WorldManager rather than by the raft, so acceleration and deceleration
 * are passed to it through ModifyVelocity. CharacterState gates everything: input and the drown
 * check run only while Alive. The crash, drown and whale coroutines each fire Defeat, wait for the
 * world to slow, then fire CleanupGame, and DoRespawn returns the raft to Alive. GetFloatFactor
 * turns vertical drag into a 0 to 1 value that gliding gravity, velocity, tilt and deceleration
 * all read.
 */
using System;
using System.Collections;
using WelmeVex.Components.Animators;
using WelmeVex.Components.Audio;
using WelmeVex.Components.Characters.Config;
using WelmeVex.Components.Managers;
using WelmeVex.Components.World;
using WelmeVex.Components.World.Config;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;
using UnityEngine;
using Math = System.Math;
using Object = UnityEngine.Object;

namespace WelmeVex.Components.Characters
{
    public class Raft : Floatable
    {
        /// <summary>
        /// Played only while the raft is at least 4 units below the surface (see CreateParticles),
        /// and stopped on crash and on respawn.
        /// </summary>
        public ParticleAnimator BreatheParticles;
        public CharacterConfig CharacterConfig;
        public FloatableControlConfig ControlConfig;
        public GameObject    SailPivot;
        public Animator      SailorAnimator;
        public Animator      RaftAnimator;
        public Vector3       FloatSailPivotRotation;
        /// <summary>
        /// Current sail angle, eased toward a target by PivotSail at no more than
        /// PivotRotationSpeed per second.
        /// </summary>
        private Vector3       CurrentSailPivotRotation;
        public float         PivotRotationSpeed;

        /// <summary>
        /// Unscaled time when the current press began; Jump measures the hold against it, so slow
        /// motion does not lengthen the hold needed to glide.
        /// </summary>
        protected float TapHoldTime;
        /// <summary>
        /// True while a glide is in progress; the first glide frame needs clearance below
        /// FloatMinClearance, while later frames only need deltaPosition.y below zero.
        /// </summary>
        protected bool  StartFloating;
        /// <summary>
        /// When set, ApplyRotation steers BodyAngle toward TargetBodyAngle and clears this flag
        /// once the angle is reached.
        /// </summary>
        protected bool  HasTargetBodyAngle;
        protected float TargetBodyAngle;

        /// <summary>
        /// Per-part splash trackers used while Crashed: true means the part counts as above water
        /// and a splash is due when it drops below the wave surface.
        /// </summary>
        protected bool TrackCrashedRaft;
        protected bool TrackCrashedSailor;

        /// <summary>
        /// Cached in Awake so each whale pull reuses one wait object for DestroyDuration.
        /// </summary>
        protected WaitForSeconds WaitForDestroy;

        /// <summary>
        /// Scaled Time.time of the last press, used to measure the interval between taps.
        /// </summary>
        public float LastTap { get; private set; }

        /// <summary>
        /// Reference point for vertical drag; reset when a glide starts and moved along by
        /// GetFloatFactor when the drag grows too far.
        /// </summary>
        public Vector3 InitialTouchPosition { get; private set; }
        public Vector3 TouchPosition        { get; private set; }

        public bool IsTapHolding { get; private set; }

        /// <summary>
        /// Any gravity factor other than exactly 1 counts as floating.
        /// </summary>
        public bool IsFloating => GravityFactor != 1f;
        public bool IsDiving   => transform.localPosition.y < -10f;

        /// <summary>
        /// Becomes true once the button has been held longer than FloatHoldTime in unscaled time;
        /// with FloatHoldTime 0.2 and a press at 10.0, it is true from 10.2 onward, and it turns
        /// false on release.
        /// </summary>
        public override bool Jump => IsTapHolding && Time.unscaledTime - TapHoldTime > ControlConfig.FloatHoldTime;

        protected override void Awake()
        {
            base.Awake();
            // Parks the raft at DestroyPosition until DoRespawn moves it to SpawnPosition.
            transform.localPosition = CharacterConfig.DestroyPosition;
            WaitForDestroy = new WaitForSeconds(CharacterConfig.DestroyDuration);
        }

        /// <summary>
        /// True only while Alive, moving slower than VulnerableVelocity in either direction and
        /// strictly between the two vulnerable heights.
        /// </summary>
        public virtual bool IsVulnerable()
        {
            float waveHeight = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(transform.position).y;

            return CharacterState                               == CharacterState.Alive &&
                   Mathf.Abs(Velocity)                          < CharacterConfig.VulnerableVelocity &&
                   transform.localPosition.y                    < CharacterConfig.VulnerableMaxHeight &&
                   transform.localPosition.y                    > CharacterConfig.VulnerableMinHeight;
        }

        public virtual void Update()
        {
            if (Input.GetKeyDown(KeyCode.S))
            {
                if (Time.timeScale == 1)
                {
                    TimeManager.Instance.SetSpeed(0.1f);
                }
                else
                {
                    TimeManager.Instance.SetSpeed(1f);
                }
            }

            // Only the Alive state reads touch input; every other state returns before any of it.
            switch (CharacterState)
            {
                default:
                    return;

                case CharacterState.Alive:
                    // Each new press starts a hold, snapshots the pointer as both reference and
                    // current position, and raises the tap target angle.
                    if (Input.GetMouseButtonDown(0))
                    {
                        IsTapHolding = true;
                        TapHoldTime  = Time.unscaledTime;
                        InitialTouchPosition = TouchPosition = Input.mousePosition;

                        // The first press of a tap sequence starts from the actual BodyAngle, so
                        // later taps add to the current pose rather than to an older target.
                        if (!HasTargetBodyAngle)
                        {
                            TargetBodyAngle    = BodyAngle;
                            HasTargetBodyAngle = true;
                        }

                        float bodyAngleDelta  = TargetBodyAngle - BodyAngle;
                        float tapInterval     = Time.time - LastTap;
                        // tapInterval is scaled time since the previous press; it is passed with
                        // the two interval bounds to LerpBetween to pick a step between the two
                        // per-tap angle limits.
                        float anglePerTap     = MathfExtensions.LerpBetween(ControlConfig.MaxAnglePerTap, ControlConfig.MinAnglePerTap, tapInterval, ControlConfig.MinTapInterval, ControlConfig.MaxTapInterval);
                        // The cap keeps rapid repeated taps from pushing the target past
                        // MaxBodyAngle.
                        TargetBodyAngle = Mathf.Min(RotationConfig.MaxBodyAngle, TargetBodyAngle + anglePerTap);
                        LastTap         = Time.time;
                    }

                    // While held, TouchPosition follows the pointer for GetFloatFactor; on release
                    // IsTapHolding clears, which ends Jump.
                    if (Input.GetMouseButton(0))
                    {
                        if (IsTapHolding)
                        {
                            TouchPosition = Input.mousePosition;
                        }
                    }
                    else
                    {
                        IsTapHolding = false;
                    }

                    break;
            }
        }

        /// <summary>
        /// The Alive guard means repeated whale contacts start only one pull; switching to
        /// Vulnerable also stops input in Update and the Alive work in FixedUpdate.
        /// </summary>
        public void DestroyRaft(Collidable collidable)
        {
            if (CharacterState == CharacterState.Alive)
            {
                CharacterState = CharacterState.Vulnerable;
                StartCoroutine(DoPullToDestroyPosition(collidable));
            }
        }

        public void OnRespawn()
        {
            StartCoroutine(DoRespawn());
        }

        /// <summary>
        /// Resets the raft while Dead, waits until the world is fast enough and a start wave is
        /// near, then places the raft and returns it to Alive.
        /// </summary>
        protected IEnumerator DoRespawn()
        {
            CharacterState = CharacterState.Dead;
            transform.localPosition = CharacterConfig.DestroyPosition;

            SailorAnimator.SetBool(CrashAnimationParameter, false);
            RaftAnimator.  SetBool(CrashAnimationParameter, false);

            SailorAnimator.SetBool(DrownAnimationParameter, false);
            RaftAnimator.  SetBool(DrownAnimationParameter, false);

            BreatheParticles.Particles.Stop();

            // Accelerates the world once per frame until it reaches InitialVelocity; for example,
            // with RespawnAcceleration 10 a climb from 0 to 20 takes about two seconds.
            while (WorldManager.Instance.CharacterVelocity < WorldManager.Instance.Config.InitialVelocity)
            {
                WorldManager.Instance.ModifyVelocity(CharacterConfig.RespawnAcceleration * Time.deltaTime);
                yield return null;
            }

            // Polls each frame; a null start wave, or a peak more than 5 units ahead in x, keeps
            // waiting.
            while (true)
            {
                WaveData startWave = WaveManager.Instance.GetStartWave();
                if (startWave                         != null &&
                    startWave.WavePeakPosition.x - transform.localPosition.x <= 5f)
                {
                    break;
                }

                yield return null;
            }

            transform.localPosition = CharacterConfig.SpawnPosition;

            // Motion and input state is cleared before the switch to Alive, so the first Alive
            // Update and FixedUpdate start from a level, motionless raft; Respawn fires last.
            GravityFactor      = 1f;
            BodyAngle          = 0f;
            TargetBodyAngle    = 0f;
            Velocity           = 0f;
            HasTargetBodyAngle = false;
            IsTapHolding       = false;
            Body.transform.localRotation = Quaternion.identity;
            CharacterState               = CharacterState.Alive;
            EventManager.Global.Fire(GameEvents.Respawn);
        }

        /// <summary>
        /// Whale path: the raft is parented to the whale so it moves with it, and the world
        /// slowdown runs as a separate coroutine that is not awaited, alongside the DestroyDuration
        /// wait.
        /// </summary>
        protected IEnumerator DoPullToDestroyPosition(Collidable collidable)
        {
            EventManager.Global.Fire(GameEvents.Defeat, DefeatReason.Whale);

            transform.SetParent(collidable.transform);

            StartCoroutine(WorldManager.Instance.DoSlowToMinVelocity(1.5f));
            yield return WaitForDestroy;

            // The raft is unparented before its position is reset, so DestroyPosition applies at
            // the scene root rather than relative to the whale.
            transform.SetParent(null);
            transform.localRotation = Quaternion.identity;

            CharacterState          = CharacterState.Dead;
            transform.localPosition = CharacterConfig.DestroyPosition;
            EventManager.Global.Fire(GameEvents.CleanupGame, DefeatReason.Whale);
        }

        /// <summary>
        /// Maps the hazard type to a defeat reason; a type not listed keeps DefeatReason.None.
        /// </summary>
        protected IEnumerator DoCrash(Vector3 collisionPoint, Collidable collidable)
        {
            DefeatReason reason = DefeatReason.None;
            switch (collidable.CollidableType)
            {
                case CollidableType.Bomb:
                    reason = DefeatReason.Bomb;
                    break;

                case CollidableType.Shark:
                    reason = DefeatReason.Shark;
                    break;

                case CollidableType.Pentapus:
                    reason = DefeatReason.Pentapus;
                    break;

                case CollidableType.Iceberg:
                    reason = DefeatReason.Iceberg;
                    break;

                case CollidableType.Stingray:
                    reason = DefeatReason.Stingray;
                    break;
            }

            EventManager.Global.Fire(GameEvents.Defeat, reason);

            BreatheParticles.Particles.Stop();

            // Crashed switches on splash tracking in FixedUpdate; both trackers start armed so the
            // first drop below the surface splashes.
            CharacterState    = CharacterState.Crashed;
            TrackCrashedRaft  = true;
            TrackCrashedSailor = true;

            WorldManager.Instance.Whale.Submerge();
            Particles.SpawnHitParticles(collisionPoint);

            SailorAnimator.SetBool(CrashAnimationParameter, true);
            RaftAnimator.  SetBool(CrashAnimationParameter, true);

            Body.transform.localRotation = Quaternion.identity;

            // Unlike the whale path, this waits for the slowdown to finish before CleanupGame
            // fires.
            yield return WorldManager.Instance.DoSlowToMinVelocity(1.5f);
            EventManager.Global.Fire(GameEvents.CleanupGame, reason);
        }

        protected IEnumerator DoDrown()
        {
            EventManager.Global.Fire(GameEvents.Defeat, DefeatReason.Drown);

            // Drowned also makes GetBuoyancy return DrownBuoyancy from the next physics step
            // onward.
            Velocity = 0f;
            BreatheParticles.Stop();

            CharacterState = CharacterState.Drowned;
            WorldManager.Instance.Whale.Submerge();

            SailorAnimator.SetBool(DrownAnimationParameter, true);
            RaftAnimator.  SetBool(DrownAnimationParameter, true);

            Body.     transform.localRotation =
            SailPivot.transform.localRotation = Quaternion.identity;

            // Sets the local height to 0 through the Y helper at the moment of drowning.
            transform.localPosition = transform.localPosition.Y(0f);

            yield return WorldManager.Instance.DoSlowToMinVelocity(2f);
            EventManager.Global.Fire(GameEvents.CleanupGame, DefeatReason.Drown);
        }

        public override void FixedUpdate()
        {
            // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, and this value is
            // passed on to PivotSail.
            float deltaTime = Time.deltaTime;
            base.FixedUpdate();

            if (CharacterState == CharacterState.Alive)
            {
                // The blend weight is the rounded value of (GravityFactor - FloatMax) / (1 -
                // FloatMax), so the sail snaps between two poses: with FloatMax 0.2, a factor of
                // 0.5 gives 0.375, which rounds to 0 and picks FloatSailPivotRotation, while 0.7
                // gives 0.625, which rounds to 1 and picks zero.
                PivotSail(Vector3.Lerp(FloatSailPivotRotation, Vector3.zero, Mathf.Round((GravityFactor - GravityConfig.FloatMaxGravityFactor)/(1f - GravityConfig.FloatMaxGravityFactor))), deltaTime);

                SailorAnimator.SetFloat(VelocityAnimationParameter, Velocity);
                SailorAnimator.SetFloat(DepthAnimationParameter, -DeltaPosition.y);

                // Checked after the base physics step; switching to Drowned ends the Alive branch,
                // so the drown coroutine starts once.
                if (transform.localPosition.y < CharacterConfig.DrownDepth)
                {
                    StartCoroutine(DoDrown());
                }
            }

            if (CharacterState == CharacterState.Crashed)
            {
                Vector3 wavePosition = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(RaftAnimator.transform.position);
                if (TrackCrashedRaft)
                {
                    // The raft has just dropped below the wave surface: splash once, tilted to the
                    // local wave slope sampled 2 units to the right, so heights of 1 and 3 give
                    // atan(1), or 45 degrees.
                    if (wavePosition.y > RaftAnimator.transform.position.y)
                    {
                        TrackCrashedRaft = false;

                        Vector3 prediction = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(RaftAnimator.transform.position + 2f * Vector3.right);
                        float   angle      = Mathf.Atan((prediction.y - wavePosition.y) / 2f) * Mathf.Rad2Deg;

                        Particles.SpawnCrashParticles(RaftAnimator.transform.position.Y(wavePosition.y), angle, 100);
                        PlaySplashSound(SoundConfig.ExitWaterSound, 300f);
                    }
                }
                else
                {
                    // Tracking is rearmed only after the raft rises more than 1 unit above the
                    // surface, so bobbing near the surface does not splash every step.
                    if (RaftAnimator.transform.position.y - wavePosition.y > 1f)
                    {
                        TrackCrashedRaft = true;
                    }
                }

                // Same tracking for the sailor, with half the particle count and a lower sound
                // value.
                wavePosition = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(SailorAnimator.transform.position);
                if (TrackCrashedSailor)
                {
                    if (wavePosition.y > SailorAnimator.transform.position.y)
                    {
                        TrackCrashedSailor = false;

                        Vector3 prediction = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(SailorAnimator.transform.position + 2f * Vector3.right);
                        float   angle      = Mathf.Atan((prediction.y - wavePosition.y) / 2f) * Mathf.Rad2Deg;

                        Particles.SpawnCrashParticles(SailorAnimator.transform.position.Y(wavePosition.y), angle, 50);
                        PlaySplashSound(SoundConfig.ExitWaterSound, 150f);
                    }
                }
                else
                {
                    if (SailorAnimator.transform.position.y - wavePosition.y > 1f)
                    {
                        TrackCrashedSailor = true;
                    }
                }
            }
        }

        /// <summary>
        /// After the base gravity is set, gliding can override it while Jump holds and the height,
        /// clearance and speed limits allow.
        /// </summary>
        protected override void SetGravityFactor(Vector3 deltaPosition)
        {
            base.SetGravityFactor(deltaPosition);

            if (Jump)
            {
                // The first glide frame needs deltaPosition.y below FloatMinClearance; once
                // gliding, staying above the surface (below zero) is enough. Height must exceed
                // FloatMinHeight and Velocity must stay under MaxFloatVelocity.
                if (((!StartFloating && deltaPosition.y < ControlConfig.FloatMinClearance) || (StartFloating && deltaPosition.y < 0f)) &&
                    transform.localPosition.y > ControlConfig.FloatMinHeight                   &&
                    Velocity                  < ControlConfig.MaxFloatVelocity)
                {
                    // Velocity is only ever raised here, to a float velocity chosen from the float
                    // factor with breakpoints 0, 0.5 and 1.
                    Velocity                = Math.Max(Velocity,
                                                       MathfExtensions.LerpBetween(VelocityConfig.FloatMinVelocity, VelocityConfig.FloatDefaultVelocity, VelocityConfig.FloatMaxVelocity,
                                                                            GetFloatFactor(),
                                                                            0f, 0.5f, 1f));
                    HasTargetBodyAngle      = false;

                    RockSpeedMultiplier = ControlConfig.FloatRockSpeedMultiplier;
                    RockAngleMultiplier = ControlConfig.FloatRockAngleMultiplier;
                    // A float factor of 0 gives FloatMaxGravityFactor and 1 gives
                    // FloatMinGravityFactor; Mathf.Lerp clamps anything outside that range.
                    GravityFactor       = Mathf.Lerp(GravityConfig.FloatMaxGravityFactor, GravityConfig.FloatMinGravityFactor, GetFloatFactor());

                    // On the first glide frame the drag reference is moved to the pointer, so
                    // GetFloatFactor starts at the neutral 0.5.
                    if (!StartFloating)
                    {
                        StartFloating        = true;
                        InitialTouchPosition = TouchPosition;
                    }
                }
                else
                {
                    // If a glide stops meeting its conditions, the hold is cancelled, so gliding
                    // again needs a fresh press and hold.
                    if (StartFloating)
                    {
                        StartFloating = false;
                        IsTapHolding  = false;
                    }
                }
            }
            else
            {
                StartFloating = false;
            }
        }

        /// <summary>
        /// Turns vertical drag into a factor: (drag + d) / (2d), where d is dpi times
        /// FloatAngleScreenInch, or screen height times FloatAngleScreenFactor when dpi is reported
        /// as 0. With d = 100, a drag of -100 gives 0, no drag gives 0.5 and +100 gives 1.
        /// </summary>
        protected virtual float GetFloatFactor()
        {
            float deltaBreakAngle = Screen.dpi > 0 ? Screen   .dpi                         * ControlConfig.FloatAngleScreenInch :
                                                     Screen   .height                      * ControlConfig.FloatAngleScreenFactor;
            float deltaPosition   = TouchPosition.y - InitialTouchPosition.y;
            // When the drag grows past d, the reference point itself is moved; this change
            // persists, so later calls in the same step see the updated reference.
            if (Mathf.Abs(deltaPosition) > deltaBreakAngle)
            {
                InitialTouchPosition = InitialTouchPosition.Y(TouchPosition.y - deltaPosition.Normalize() * deltaBreakAngle);
            }

            return (TouchPosition.y - InitialTouchPosition.y + deltaBreakAngle) / (2f * deltaBreakAngle);
        }

        /// <summary>
        /// Two modes: steering toward a target angle (after taps, or while gliding), and otherwise
        /// following the wave angle in water or pitching down in the air.
        /// </summary>
        protected override void ApplyRotation(Vector3 deltaPosition, Vector3 centerPosition, float deltaAngle, float angle, float deltaTime)
        {
            if (HasTargetBodyAngle || GravityFactor < 1f)
            {
                // When BodyAngle already equals TargetBodyAngle, this block is skipped and the
                // wave and air rules apply, even while gliding.
                if (BodyAngle != TargetBodyAngle)
                {
                    float targetBodyAngle   = TargetBodyAngle;
                    float difference   = targetBodyAngle - BodyAngle;
                    // Larger errors turn faster; a difference of ManualRotationSpeedFactor or more
                    // gets MaxManualRotationSpeed because Mathf.Lerp clamps.
                    float rotationSpeed = Mathf.Lerp(ControlConfig.MinManualRotationSpeed, ControlConfig.MaxManualRotationSpeed,
                                                     Mathf.Abs(difference) / ControlConfig.ManualRotationSpeedFactor);

                    // While gliding, the tap target is replaced by a float angle chosen from the
                    // float factor, turned at FloatRotationSpeed.
                    if (GravityFactor < 1f)
                    {
                        float floatFactor = GetFloatFactor();
                        targetBodyAngle   = MathfExtensions.LerpBetween(RotationConfig.MinFloatAngle, RotationConfig.DefaultFloatAngle, RotationConfig.MaxFloatAngle,
                                                                           floatFactor,
                                                                           0f, 0.5f, 1f);
                        difference   = targetBodyAngle - BodyAngle;
                        rotationSpeed = RotationConfig.FloatRotationSpeed;
                    }

                    // The step is capped per frame; at speed 90 and deltaTime 0.02 the angle moves
                    // at most 1.8 degrees, and a smaller remaining error snaps to the target and
                    // clears the flag.
                    float possibleRotation = rotationSpeed * deltaTime;
                    if (Mathf.Abs(difference) > possibleRotation)
                    {
                        BodyAngle += difference.Normalize() * possibleRotation;
                    }
                    else
                    {
                        BodyAngle           = targetBodyAngle;
                        HasTargetBodyAngle = false;
                    }

                    BodyAngle = Mathf.Clamp(BodyAngle, RotationConfig.MinBodyAngle, RotationConfig.MaxBodyAngle);
                    return;
                }
            }

            // deltaPosition.y above -1 is treated as in or near the water; anything lower puts the
            // raft in Freefall.
            if (deltaPosition.y > (-1f))
            {
                // In water, the angle changes only when deltaAngle is negative or the wave angle
                // is 0 or below.
                if (deltaAngle < 0f || angle <= 0f)
                {
                    // Shallower than DiveBuoyancyDepth, the raft turns toward the wave angle at
                    // WaterRotationSpeed and snaps to it when a step would overshoot; deeper, it
                    // pitches down at UnderWaterRotationSpeed.
                    if (deltaPosition.y < BuoyancyConfig.DiveBuoyancyDepth)
                    {
                        float rotationSpeed    = RotationConfig.WaterRotationSpeed;
                        float possibleRotation = deltaAngle.Normalize() * rotationSpeed * deltaTime;
                        if (Mathf.Abs(possibleRotation) > Mathf.Abs(deltaAngle))
                        {
                            BodyAngle = angle;
                        }
                        else
                        {
                            BodyAngle += possibleRotation;
                        }
                    }
                    else
                    {
                        float rotationSpeed = RotationConfig.UnderWaterRotationSpeed;
                        BodyAngle += (-rotationSpeed) * deltaTime;
                    }
                }
            }
            else
            {
                State = FloatableState.Freefall;

                // Air turn speed grows with height up to MaxAirRotationSpeedHeight, where the
                // clamped Lerp reaches its maximum.
                float rotationSpeed =
                    Mathf.Lerp(RotationConfig.MinAirRotationSpeed, RotationConfig.MaxAirRotationSpeed, transform.localPosition.y / RotationConfig.MaxAirRotationSpeedHeight);

                // Nose-down turning in the air needs more than 1 unit of height above the center
                // position and room above MinBodyAngle.
                if (transform.localPosition.y - centerPosition.y > 1f && BodyAngle > RotationConfig.MinBodyAngle)
                {
                    BodyAngle += (-rotationSpeed) * deltaTime;
                }
            }

            BodyAngle = Mathf.Clamp(BodyAngle, RotationConfig.MinBodyAngle, RotationConfig.MaxBodyAngle);
        }

        /// <summary>
        /// The raft reports the world speed held by WorldManager as its own.
        /// </summary>
        protected override float GetWorldVelocity()
        {
            return WorldManager.Instance.CharacterVelocity;
        }

        /// <summary>
        /// Sets world speed changes and AccelerationState from depth and from how closely BodyAngle
        /// matches the wave angle.
        /// </summary>
        protected override void ApplyWorldVelocity(Vector3 deltaPosition, Vector3 centerPosition, float angle, float deltaTime)
        {
            // Gliding adds a deceleration amount chosen from the float factor, on top of the
            // surface rules below.
            if (GravityFactor < 1f)
            {
                WorldManager.Instance.ModifyVelocity(MathfExtensions.LerpBetween(VelocityConfig.FloatMinDeceleration, VelocityConfig.FloatDefaultDeceleration, VelocityConfig.FloatMaxDeceleration,
                                                                          GetFloatFactor(),
                                                                          0f, 0.5f, 1f) * deltaTime);
            }

            // Within AccelerationRange of the surface, alignment decides: a mismatch under 45
            // degrees (with the center high enough) accelerates, otherwise the raft decelerates.
            if (Mathf.Abs(deltaPosition.y) <= VelocityConfig.AccelerationRange)
            {
                float rotation = Mathf.Abs(BodyAngle - angle);
                if (Mathf.Abs(rotation) < 45f && centerPosition.y >= VelocityConfig.AccelerationHeight)
                {
                    // Acceleration shrinks as alignment worsens: a 15 degree mismatch gives (45 -
                    // 15) / 45, about 0.67. The sign of Velocity picks the downward or upward
                    // settings, and a Velocity of exactly 0 adds nothing but still reports
                    // Accelerate.
                    float accelerationFactor = Mathf.Abs(45f - rotation) / 45f;
                    if (Velocity < 0)
                    {
                        WorldManager.Instance.ModifyVelocity(accelerationFactor *
                                                             (VelocityConfig.DownwardsAcceleration * deltaTime +
                                                              deltaTime * VelocityConfig.DownwardsAccelerationVelocityFactor * Math.Abs(Velocity)));
                    }
                    else if (Velocity > 0)
                    {
                        WorldManager.Instance.ModifyVelocity(accelerationFactor *
                                                             (VelocityConfig.UpwardsAcceleration * deltaTime +
                                                              deltaTime * VelocityConfig.UpwardsAccelerationVelocityFactor * Math.Abs(Velocity)));
                    }

                    AccelerationState = AccelerationState.Accelerate;
                }
                else
                {
                    // A 67.5 degree mismatch gives 0.5. A mismatch under 45 degrees that fails the
                    // height test clamps to 0, which reports Steady.
                    float decelerationFactor = Mathf.Clamp((rotation - 45f) / 45f, 0f, 1f);

                    WorldManager.Instance.ModifyVelocity(decelerationFactor * VelocityConfig.SurfaceDeceleration * deltaTime);
                    if (decelerationFactor == 0f)
                    {
                        AccelerationState = AccelerationState.Steady;
                    }
                    else
                    {
                        AccelerationState = AccelerationState.Decelerate;
                    }
                }
            }
            else if (deltaPosition.y > VelocityConfig.AccelerationRange)
            {
                // Deeper than the range, deceleration uses the submerged value below local height
                // 0 and the in-wave value otherwise, scaled from 0.5 to 1 by depth over
                // MaxDecelerationDepth.
                float deceleration = transform.localPosition.y < 0f ? VelocityConfig.SubmergedDeceleration : VelocityConfig.InWaveDeceleration;
                float factor       = Mathf.Lerp(0.5f, 1f, Mathf.Abs(deltaPosition.y) / VelocityConfig.MaxDecelerationDepth);
                WorldManager.Instance.ModifyVelocity(factor * deceleration * deltaTime);

                AccelerationState = AccelerationState.Decelerate;
            }
            else
            {
                // More than AccelerationRange above the surface, the world speed is left
                // unchanged.
                AccelerationState = AccelerationState.Steady;
            }
        }

        /// <summary>
        /// Moves the sail at most PivotRotationSpeed times deltaTime per call (1.8 at 90 and 0.02),
        /// snapping once within that step, and passes the x angle to the sailor animator.
        /// </summary>
        protected virtual void PivotSail(Vector3 rotation, float deltaTime)
        {
            Vector3 difference = rotation - CurrentSailPivotRotation;
            if (difference.magnitude > PivotRotationSpeed * deltaTime)
            {
                CurrentSailPivotRotation += difference.normalized * PivotRotationSpeed * deltaTime;
            }
            else
            {
                CurrentSailPivotRotation = rotation;
            }

            SailorAnimator.SetFloat(GravityAnimationParameter, CurrentSailPivotRotation.x);
            SailPivot.transform.localRotation = Quaternion.Euler(CurrentSailPivotRotation);
        }

        protected void OnTriggerEnter(Collider collider)
        {
            Collidable collidable = collider.GetComponent<Collidable>();
            // Only hits while Alive count; StartCoroutine runs DoCrash up to its first yield, so
            // the state is already Crashed before a second trigger in the same frame is handled.
            if (collidable != null && CharacterState == CharacterState.Alive)
            {
                switch (collidable.CollidableType)
                {
                    case CollidableType.Bomb:
                    case CollidableType.Shark:
                    case CollidableType.Iceberg:
                    case CollidableType.Pentapus:
                    case CollidableType.Stingray:
                        // The crash point is one unit from the raft's center toward the collider.
                        StartCoroutine(DoCrash(transform.position + (collider.transform.position - transform.position).normalized, collidable));
                        PlayHitSound();
                        break;

                    case CollidableType.Whale:
                        DestroyRaft(collidable);
                        break;
                }

                // CollisionHit is fired for any Collidable met while Alive, including types the
                // switch ignores.
                collidable.LocalEventManager.Fire(GameEvents.CollisionHit);
            }
        }

        /// <summary>
        /// Drowned buoyancy overrides everything else; deeper than DiveBuoyancyDepth the dive
        /// buoyancy applies; otherwise the base rule does.
        /// </summary>
        protected override float GetBuoyancy(Vector3 deltaPosition)
        {
            if (CharacterState == CharacterState.Drowned)
            {
                return CharacterConfig.DrownBuoyancy;
            }

            if (deltaPosition.y > BuoyancyConfig.DiveBuoyancyDepth)
            {
                return BuoyancyConfig.DiveBuoyancy;
            }

            return base.GetBuoyancy(deltaPosition);
        }

        protected override void CreateParticles(Vector3 centerPosition, Vector3 deltaPosition, float angle)
        {
            // The isPlaying checks mean the breathe particles start and stop only when crossing 4
            // units of depth, not every step.
            if (deltaPosition.y >= 4f && !BreatheParticles.Particles.isPlaying)
            {
                BreatheParticles.Particles.Play();
            }
            else if (deltaPosition.y < 4f && BreatheParticles.Particles.isPlaying)
            {
                BreatheParticles.Particles.Stop();
            }

            base.CreateParticles(centerPosition, deltaPosition, angle);
        }

        /// <summary>
        /// A wave can be jumped only inside a window behind its flow-shifted peak, between 25% and
        /// 10% of the wave width; a peak at x 100 with width 40 gives 90 to 96. A null wave falls
        /// back to the base rule.
        /// </summary>
        protected override bool CanJumpWave(WaveData wave)
        {
            if (wave != null)
            {
                Vector3 wavePeakPosition = wave.WavePeakPosition + WaveManager.Instance.Ocean.FlowOffset;
                return transform.localPosition.x < wavePeakPosition.x                       &&
                       transform.localPosition.x > wavePeakPosition.x - wave.WaveDimension.x * 0.25f &&
                       transform.localPosition.x < wavePeakPosition.x - wave.WaveDimension.x * 0.10f;
            }

            return base.CanJumpWave(wave);
        }

        protected override void PlaySounds(float deltaTime)
        {
            base.PlaySounds(deltaTime);

            float volume = SoundConfig.GlideMinVolume;

            if (CharacterState == CharacterState.Alive)
            {
                // Below WorldLowpassMinDepth the world lowpass moves from 1 toward
                // WorldLowpassFactor, and the clamped Lerp holds it at that factor beyond
                // WorldLowpassMaxDepth.
                if (DeltaPosition.y > SoundConfig.WorldLowpassMinDepth)
                {
                    SoundManager.Instance.SetMaxWorldLowpassFactor(
                        Mathf.Lerp(1f,
                                   SoundConfig.WorldLowpassFactor,
                                   (DeltaPosition.y - SoundConfig.WorldLowpassMinDepth) / (SoundConfig.WorldLowpassMaxDepth - SoundConfig.WorldLowpassMinDepth)));
                }
                else
                {
                    SoundManager.Instance.SetMaxWorldLowpassFactor(1f);
                }

                // The glide sound targets its maximum volume only while Alive and gliding;
                // otherwise it eases back toward GlideMinVolume.
                if (GravityFactor < 1f)
                {
                    volume = SoundConfig.GlideMaxVolume;
                }
            }

            GlideSound.volume = TweenVolume(GlideSound.volume, volume, SoundConfig.GlideVolumeVelocity, Time.fixedDeltaTime);
        }

        protected override void OnDrawGizmos()
        {
            base.OnDrawGizmos();
        }
    }
}

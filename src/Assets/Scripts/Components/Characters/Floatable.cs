using System;
using System.Linq;
using WelmeVex.Components.Audio;
using WelmeVex.Components.Characters.Config;
using WelmeVex.Components.World;
using WelmeVex.Components.World.Config;
using WelmeVex.Factory;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;
using UnityEngine;

namespace WelmeVex.Components.Characters
{
    /// <summary>
    /// Floatable object component. Embodies floatable physics and all its attributes.
    /// </summary>
    public class Floatable : BaseComponent
    {
        #region attributes

        public static string CrashAnimationParameter = "Crashed";
        public static string DrownAnimationParameter = "Drowned";
        public static string VelocityAnimationParameter = "Velocity";
        public static string GravityAnimationParameter = "Gravity";
        public static string DepthAnimationParameter = "Depth";

        public bool IgnoreState;
        public bool Disable;
        public bool SnapOnRise;
        public FloatableParticles Particles;
        public GameObject Body;

        public MotionConfig MotionConfig;
        public GravityConfig GravityConfig;
        public SurfaceTensionConfig SurfaceTensionConfig;
        public BuoyancyConfig BuoyancyConfig;
        public RotationConfig RotationConfig;
        public VelocityConfig VelocityConfig;
        public FloatableParticleConfig ParticleConfig;
        public SoundConfig SoundConfig;

        public AudioSource GlideSound;
        public AudioSource WaterSlideSound;

        protected float WaveVelocity;
        protected bool IsBelowWater;
        protected bool IsAboveWater;
        protected float SurfaceTensionFactor;
        protected float BuoyancyFactor;
        protected float xRockAngle;
        protected float zRockAngle;
        protected float xRockSpeed;
        protected float zRockSpeed;
        protected float LastSplash;
        protected float LastRipple;

        protected float RockSpeedMultiplier;
        protected float RockAngleMultiplier;

        public CharacterState CharacterState { get; set; }
        public FloatableState State { get; protected set; }
        public AccelerationState AccelerationState { get; protected set; }
        public float Velocity { get; protected set; }
        public float BodyAngle { get; set; }
        public float GravityFactor { get; set; }

        public virtual bool Jump { get { return false; } }
        public bool Jumping { get; protected set; }

        public Vector3 DeltaPosition { get; protected set; }

        #endregion

        #region methods

        /// <summary>
        /// Copies particle keys from config to the particle component before any frame spawns
        /// particles.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Particles.SplashParticleKey = ParticleConfig.SplashParticleKey;
            Particles.RippleParticleKey = ParticleConfig.RippleParticleKey;
            Particles.CrashParticleKey = ParticleConfig.CrashParticleKey;
            Particles.HitParticleKey = ParticleConfig.HitParticleKey;
            GravityFactor = 1f;
        }

        public virtual void FixedUpdate()
        {
            // Disable stops everything, including the slide sound update.
            if (Disable) return;

            var deltaTime = Time.deltaTime;
            // A non-alive character only keeps fading its sounds. Physics and position are frozen.
            if (!IgnoreState && CharacterState != CharacterState.Alive)
            {
                PlaySounds(deltaTime);
                return;
            }

            var lastWave = WaveManager.Instance.GetWavesAtPosition(transform.localPosition).LastOrDefault();
            WaveVelocity = lastWave?.WaveVelocity ?? 0;
            // Sample the surface half a body width to each side to get the local slope.
            var rightWaveOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(transform.localPosition + 0.5f * transform.localScale.x * Vector3.right);
            var leftWaveOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(transform.localPosition + 0.5f * transform.localScale.x * Vector3.left);
            var centerWaveOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(transform.localPosition);
            // Slope in degrees. Example: width 2, right offset y 1, left 0 gives atan(0.5), about
            // 26.6.
            var angle = Mathf.Atan((rightWaveOffset.y - leftWaveOffset.y) / transform.localScale.x) * Mathf.Rad2Deg;
            var deltaAngle = angle - BodyAngle;
            // Positive y means the surface is above the body (submerged). Negative y means the
            // body is above it.
            DeltaPosition = centerWaveOffset - transform.localPosition;

            // Must run before the forces, because ApplyBuoyancy and ApplySurfaceTension read the
            // factors it sets.
            CalculateBuoyancyFactor(angle, DeltaPosition);

            AccelerationState = AccelerationState.Steady;

            // Order matters. Buoyancy clamps the velocity built up by gravity and drag, and
            // surface tension may then overwrite Velocity entirely.
            ApplyGravity(DeltaPosition, deltaTime);
            ApplyDrag(DeltaPosition, deltaTime);
            ApplyBuoyancy(DeltaPosition, centerWaveOffset, deltaTime);
            ApplySurfaceTension(DeltaPosition, deltaTime, angle, GetWorldVelocity() - WaveVelocity, lastWave);
            ApplyRotation(DeltaPosition, centerWaveOffset, deltaAngle, angle, deltaTime);
            ApplyWorldVelocity(DeltaPosition, centerWaveOffset, angle, deltaTime);
            AnimateRock(deltaTime);
            CreateParticles(centerWaveOffset, DeltaPosition, angle);

            // Calculate final vertical velocity of the mechanics
            transform.localPosition += Velocity * deltaTime * Vector3.up;

            // Crossing flags at depth ±2 fire each handler once per crossing. They use the depth
            // measured before this frame's move.
            if (!IsBelowWater && DeltaPosition.y > 2 && Velocity < 0)
            {
                IsBelowWater = true;
                OnEnterWater(DeltaPosition, centerWaveOffset, WaveVelocity, angle);
            }
            else if (IsBelowWater && DeltaPosition.y < 2)
            {
                IsBelowWater = false;
                OnEnterWaterEnd(DeltaPosition, centerWaveOffset, WaveVelocity, angle);
            }
            if (!IsAboveWater && DeltaPosition.y < -2 && Velocity > 0)
            {
                IsAboveWater = true;
                OnExitWater(DeltaPosition, centerWaveOffset, WaveVelocity, angle);
            }
            else if (IsAboveWater && DeltaPosition.y > -2)
            {
                IsAboveWater = false;
                OnExitWaterEnd(DeltaPosition, centerWaveOffset, WaveVelocity, angle);
            }

            PlaySounds(deltaTime);
        }

        /// <summary>
        /// Animates the mechanics rock movement.
        /// </summary>
        /// <param name="deltaTime">Time.deltaTime of this frame.</param>
        protected virtual void AnimateRock(float deltaTime)
        {
            // A speed of 0 means no speed has been picked yet, so a random one is chosen.
            if (xRockSpeed == 0)
            {
                xRockSpeed = UnityEngine.Random.Range(MotionConfig.MinRockSpeed, MotionConfig.MaxRockSpeed);
            }
            if (zRockSpeed == 0)
            {
                zRockSpeed = UnityEngine.Random.Range(MotionConfig.MinRockSpeed, MotionConfig.MaxRockSpeed);
            }
            xRockAngle += xRockSpeed * RockSpeedMultiplier * Time.deltaTime;
            // At either limit, clamp the angle and reverse with a fresh random speed, so the rock
            // swings between ±RockAngleMultiplier × MaxRockRotation.
            if (xRockAngle > RockAngleMultiplier * MotionConfig.MaxRockRotation.x)
            {
                xRockAngle = RockAngleMultiplier * MotionConfig.MaxRockRotation.x;
                xRockSpeed = -UnityEngine.Random.Range(MotionConfig.MinRockSpeed, MotionConfig.MaxRockSpeed);
            }
            else if (xRockAngle < -RockAngleMultiplier * MotionConfig.MaxRockRotation.x)
            {
                xRockAngle = -RockAngleMultiplier * MotionConfig.MaxRockRotation.x;
                xRockSpeed = UnityEngine.Random.Range(MotionConfig.MinRockSpeed, MotionConfig.MaxRockSpeed);
            }
            zRockAngle += zRockSpeed * RockSpeedMultiplier * Time.deltaTime;
            if (zRockAngle > RockAngleMultiplier * MotionConfig.MaxRockRotation.z)
            {
                zRockAngle = RockAngleMultiplier * MotionConfig.MaxRockRotation.z;
                zRockSpeed = -UnityEngine.Random.Range(MotionConfig.MinRockSpeed, MotionConfig.MaxRockSpeed);
            }
            else if (zRockAngle < -RockAngleMultiplier * MotionConfig.MaxRockRotation.z)
            {
                zRockAngle = -RockAngleMultiplier * MotionConfig.MaxRockRotation.z;
                zRockSpeed = UnityEngine.Random.Range(MotionConfig.MinRockSpeed, MotionConfig.MaxRockSpeed);
            }
            // Rock on z is added to BodyAngle only on the visual Body, not on this transform.
            Body.transform.localRotation = Quaternion.Euler(xRockAngle, 0, BodyAngle + zRockAngle);
        }

        /// <summary>
        /// Precalculates the buoyancy factor for this frame.
        /// </summary>
        /// <param name="angle">Water surface angle.</param>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        protected virtual void CalculateBuoyancyFactor(float angle, Vector3 deltaPosition)
        {
            // The factor falls from 1 toward the minimum as the body-to-surface angle mismatch
            // grows. Example: range 30, mismatch 15 gives the halfway value. Bodies angled below
            // the surface use the negative-angle minimum.
            BuoyancyFactor = Mathf.Lerp(1f, BodyAngle < angle ? BuoyancyConfig.NegativeAngleMinBuoyancyFactor : BuoyancyConfig.MinBuoyancyFactor, Mathf.Abs(BodyAngle - angle) / BuoyancyConfig.BuoyancyFactorAngleRange);
            // Surface tension takes the factor before the speed boost and dive override below.
            SurfaceTensionFactor = BuoyancyFactor;
            if (SurfaceTensionConfig.TensionBoostFactor > 0f)
            {
                // Example: start 10, end 20, character velocity 15 gives halfway between 1 and
                // TensionBoostFactor. At or above end, the full boost applies. At or below start,
                // it is 1.
                BuoyancyFactor *= Mathf.Lerp(SurfaceTensionConfig.TensionBoostFactor, 1f, (SurfaceTensionConfig.TensionBoostEndSpeed - WorldManager.Instance.CharacterVelocity) / (SurfaceTensionConfig.TensionBoostEndSpeed - SurfaceTensionConfig.TensionBoostStartSpeed));
            }
            // Deep dives replace the factor outright, not multiply it. DiveBuoyancyDepth 0 or less
            // disables this.
            if (deltaPosition.y > BuoyancyConfig.DiveBuoyancyDepth && BuoyancyConfig.DiveBuoyancyDepth > 0f)
            {
                // BodyAngle at MaxDiveBuoyancyAngle gives 1. At MinDiveBuoyancyAngle it gives 0.
                BuoyancyFactor = Mathf.Lerp(1f, 0f, (BuoyancyConfig.MaxDiveBuoyancyAngle - BodyAngle) / (BuoyancyConfig.MaxDiveBuoyancyAngle - BuoyancyConfig.MinDiveBuoyancyAngle));
            }
        }

        /// <summary>
        /// Calculate the mechanics rotation under water.
        /// </summary>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        /// <param name="centerPosition">Absolute position of the water surface under the mechanics.</param>
        /// <param name="deltaAngle">Angle difference between the water surface and the mechanics.</param>
        /// <param name="angle">Angle of the water surface at the mechanics' position.</param>
        /// <param name="deltaTime">Time.deltaTime of this frame.</param>
        protected virtual void ApplyRotation(Vector3 deltaPosition, Vector3 centerPosition, float deltaAngle, float angle, float deltaTime)
        {
            // Near or in the water the body turns toward the surface slope. Higher up, it is
            // treated as airborne.
            if (deltaPosition.y > -RotationConfig.MaxWaterRotationHeight)
            {
                // A 0.1 degree dead band avoids jitter once aligned.
                if (Mathf.Abs(deltaAngle) > 0.1f)
                {
                    if (deltaPosition.y < BuoyancyConfig.DiveBuoyancyDepth)
                    {
                        float speed = RotationConfig.WaterRotationSpeed;
                        float rotation = deltaAngle.Normalize() * speed * deltaTime;
                        // Snap to the surface angle when this frame's step would overshoot it.
                        if (Mathf.Abs(rotation) > Mathf.Abs(deltaAngle))
                        {
                            BodyAngle = angle;
                        }
                        else
                        {
                            BodyAngle += rotation;
                        }
                    }
                    else
                    {
                        // Deeper than DiveBuoyancyDepth, the body turns at a fixed rate whatever
                        // the slope.
                        BodyAngle += RotationConfig.UnderWaterRotationSpeed * deltaTime;
                    }
                }
            }
            else
            {
                State = FloatableState.Freefall;
                // Air rotation speed grows with height up to MaxAirRotationSpeedHeight.
                var rotationSpeed = Mathf.Lerp(RotationConfig.MinAirRotationSpeed, RotationConfig.MaxAirRotationSpeed, transform.localPosition.y / RotationConfig.MaxAirRotationSpeedHeight);
                // Only pitches down once more than 1 unit above the surface, and stops at
                // MinBodyAngle.
                if (transform.localPosition.y - centerPosition.y > 1f && BodyAngle > RotationConfig.MinBodyAngle)
                {
                    BodyAngle += -rotationSpeed * deltaTime;
                }
            }
            BodyAngle = Mathf.Clamp(BodyAngle, RotationConfig.MinBodyAngle, RotationConfig.MaxBodyAngle);
        }

        /// <summary>
        /// Gets world velocity relative to mechanics.
        /// </summary>
        /// <returns></returns>
        protected virtual float GetWorldVelocity()
        {
            float worldVelocity = 0f;
            // Only WorldRelative adds the world's speed. Any other mode moves at RelativeVelocity
            // alone.
            switch (VelocityConfig.VelocityMode)
            {
                case VelocityMode.WorldRelative:
                    worldVelocity = WorldManager.Instance.WorldVelocity;
                    break;
                default:
                    break;
            }
            return worldVelocity + VelocityConfig.RelativeVelocity;
        }

        /// <summary>
        /// Calculate how much the mechanics actually matches the world's velocity.
        /// </summary>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        /// <param name="centerPosition">Absolute position of the water surface under the mechanics.</param>
        /// <param name="angle">Angle of the water surface at the mechanics' position.</param>
        /// <param name="deltaTime">Time.deltaTime of this frame.</param>
        protected virtual void ApplyWorldVelocity(Vector3 deltaPosition, Vector3 centerPosition, float angle, float deltaTime)
        {
            AccelerationState = AccelerationState.Steady;
            float worldVelocity = GetWorldVelocity();
            transform.localPosition += worldVelocity * deltaTime * Vector3.right;
        }

        /// <summary>
        /// Applies gravity to the mechanics physics.
        /// </summary>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        /// <param name="deltaTime">Time.deltaTime of this frame.</param>
        protected virtual void ApplyGravity(Vector3 deltaPosition, float deltaTime)
        {
            // Set the factor first so GetGravity uses this frame's value. The base also resets the
            // rock multipliers to 1.
            SetGravityFactor(deltaPosition);
            Velocity += GetGravity(deltaTime);
        }

        /// <summary>
        /// Gets how much force should be applied for gravity for this frame.
        /// </summary>
        /// <param name="deltaTime">Time.deltaTime of this frame.</param>
        /// <returns>The applied force for gravity for this frame.</returns>
        protected virtual float GetGravity(float deltaTime)
        {
            return GravityConfig.Gravity * GravityFactor * deltaTime;
        }

        /// <summary>
        /// Sets the gravity factor according to mechanics state.
        /// </summary>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        protected virtual void SetGravityFactor(Vector3 deltaPosition)
        {
            GravityFactor = 1f;
            RockSpeedMultiplier = 1f;
            RockAngleMultiplier = 1f;
        }

        /// <summary>
        /// Applies drag to the mechanics physics.
        /// </summary>
        /// <param name="deltaPostion">Vector between mechanics and water surface.</param>
        /// <param name="deltaTime">Time.deltaTime of this frame.</param>
        protected virtual void ApplyDrag(Vector3 deltaPostion, float deltaTime)
        {
            // Drag applies only while submerged.
            if (deltaPostion.y > 0)
            {
                // Clamped so drag never reverses velocity. Example: DragFactor 2, deltaTime 0.02
                // removes 4% per step.
                Velocity -= Velocity * Mathf.Clamp(BuoyancyConfig.DragFactor * deltaTime, 0f, 1f);
            }
        }

        /// <summary>
        /// Applies surface tension effects to the mechanics.
        /// </summary>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        /// <param name="deltaTime">Time.deltaTime of this frame.</param>
        /// <param name="angle">Angle of the water surface at the mechanics' position.</param>
        protected virtual void ApplySurfaceTension(Vector3 deltaPosition, float deltaTime, float angle, float relativeWaveVelocity, WaveData wave)
        {
            // Defaults for this frame. The branches below overwrite State, and only a snap jump
            // sets Jumping.
            State = FloatableState.Underwater;
            Jumping = false;

            // Acts inside the tension depth band, or just above the surface (within 1) while
            // falling on a flat or downward slope.
            if ((deltaPosition.y >= SurfaceTensionConfig.MinSurfaceTensionRange && deltaPosition.y <= SurfaceTensionConfig.MaxSurfaceTensionRange) || (deltaPosition.y <= 0f && deltaPosition.y > -1f && Velocity < 0f && angle <= 0f))
            {
                Vector3 nextWaveOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(transform.localPosition + relativeWaveVelocity * deltaTime * Vector3.right);
                // Vertical speed the slope imposes on horizontal motion. Example: relative
                // velocity 10 at 45 degrees gives 10.
                float waveDirectionForce = relativeWaveVelocity * Mathf.Tan(angle * Mathf.Deg2Rad);
                // Pulls back toward the surface. It is capped at 5 per second deeper than half the
                // band, 1 per second shallower, and is 0 within 0.05 of the surface.
                float verticalForce = deltaPosition.y > 0.05f ? (deltaPosition.y > SurfaceTensionConfig.MaxSurfaceTensionRange / 2f ? Mathf.Min(deltaPosition.y / deltaTime, 5f) : Mathf.Min(deltaPosition.y / deltaTime, 1f)) : 0f;
                float fallWeight = Mathf.Min(0, waveDirectionForce + verticalForce);
                float riseWeight = Mathf.Max(0, waveDirectionForce + verticalForce);
                float angleFactor = angle > 0 ? Mathf.Lerp(1f, SurfaceTensionConfig.AngleBoostFactor, angle / 90f) : 1f;
                if (angle <= 0)
                {
                    State = FloatableState.Fall;
                    var tension = ((MathfExtensions.LerpBetween(SurfaceTensionConfig.MinStoppingSurfaceTension, SurfaceTensionConfig.MidStoppingSurfaceTension,SurfaceTensionConfig.MaxStoppingSurfaceTension,
                        Mathf.Abs(deltaPosition.y), SurfaceTensionConfig.MinSurfaceTensionRange, SurfaceTensionConfig.MidSurfaceTensionRange, SurfaceTensionConfig.MaxSurfaceTensionRange) * SurfaceTensionFactor * deltaTime));
                    // Tension eases toward MinBuoyancyFactor as the slope steepens to -45 degrees.
                    // Steeper slopes stay at the minimum.
                    tension *= Mathf.Lerp(1f, BuoyancyConfig.MinBuoyancyFactor, angle / -45f);

                    // When aligned with the slope and not jumping, falling velocity is capped so
                    // the body follows the surface down.
                    if (!Jump && (transform.localPosition.y > 1f && Mathf.Abs(BodyAngle - angle) < SurfaceTensionConfig.SnapSlideAngleRange))
                    {
                        if (deltaPosition.y > 0.5f * SurfaceTensionConfig.MaxSurfaceTensionRange)
                        {
                            // Deep in the band and far from the surface's fall speed, the cap
                            // becomes 0 instead.
                            if (Mathf.Abs(Velocity - fallWeight) > SurfaceTensionConfig.SnapSlideVelocityRange)
                            {
                                fallWeight = 0;
                            }
                        }
                        Velocity = Mathf.Min(fallWeight, Velocity + tension);
                    }
                    else
                    {
                        Velocity += tension;
                    }
                }
                else
                {
                    State = FloatableState.Rise;
                    var tension = ((MathfExtensions.LerpBetween(SurfaceTensionConfig.MinSurfaceTension, SurfaceTensionConfig.MidSurfaceTension, SurfaceTensionConfig.MaxSurfaceTension,
                        Mathf.Abs(deltaPosition.y), SurfaceTensionConfig.MinSurfaceTensionRange, SurfaceTensionConfig.MidSurfaceTensionRange, SurfaceTensionConfig.MaxSurfaceTensionRange) * SurfaceTensionFactor * deltaTime));
                    tension *= angleFactor;
                    bool snapJump = SnapOnRise && Jump && CanJumpWave(wave);
                    // SnapOnRise holds the body to the rising surface unless a snap jump takes
                    // over.
                    if (SnapOnRise && !snapJump)
                    {
                        Velocity = Mathf.Min(riseWeight, Velocity + tension);
                    }
                    else
                    {
                        Velocity += tension;
                        if (snapJump)
                        {
                            Jumping = true;
                            // Launch scaled by wave height over half its length. Example: factor
                            // 1, relative velocity 10, dimension (8, 2) adds 5 to riseWeight.
                            // Reaching here needs CanJumpWave to return true, so overrides must
                            // return false for a null wave.
                            Velocity = riseWeight + SurfaceTensionConfig.JumpCharacterVelocityFactor * Mathf.Abs(relativeWaveVelocity) * wave.WaveDimension.y / (wave.WaveDimension.x / 2f);
                        }
                    }
                }
            }
            else if (deltaPosition.y < 0)
            {
                // Above the surface and outside the tension band, the body is in freefall.
                State = FloatableState.Freefall;
            }
        }

        /// <summary>
        /// Used to check if mechanics can jump a wave.
        /// </summary>
        /// <param name="wave">Wave at the current mechanics' position.</param>
        /// <returns></returns>
        protected virtual bool CanJumpWave(WaveData wave)
        {
            // The base never jumps, matching Jump being false.
            return false;
        }

        /// <summary>
        /// Gets the vertical force for buoyancy this frame.
        /// </summary>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        /// <returns>The vertical force for buoyancy this frame.</returns>
        protected virtual float GetBuoyancy(Vector3 deltaPosition)
        {
            // Depth below BuoyancyMinRange gives MinBuoyancy and depth beyond BuoyancyMaxRange
            // gives MaxBuoyancy, since Lerp clamps.
            return Mathf.Lerp(BuoyancyConfig.MinBuoyancy, BuoyancyConfig.MaxBuoyancy, (Mathf.Abs(deltaPosition.y) - BuoyancyConfig.BuoyancyMinRange) / (BuoyancyConfig.BuoyancyMaxRange - BuoyancyConfig.BuoyancyMinRange));
        }

        /// <summary>
        /// Applies buoyancy to the mechanics physics.
        /// </summary>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        /// <param name="centerPosition">Absolute position of the water surface under the mechanics.</param>
        /// <param name="deltaTime">Time.deltaTime of this frame.</param>
        protected virtual void ApplyBuoyancy(Vector3 deltaPosition, Vector3 centerPosition, float deltaTime)
        {
            if (transform.localPosition.y < centerPosition.y)
            {
                float buoyancy = GetBuoyancy(deltaPosition);
                Velocity += buoyancy * BuoyancyFactor * deltaTime;
                // Clamped both ways while submerged. Surface tension runs afterwards and is not
                // bound by this clamp.
                Velocity = Mathf.Clamp(Velocity, -BuoyancyConfig.MaxWaterVelocity, BuoyancyConfig.MaxWaterVelocity);
            }
        }

        /// <summary>
        /// Calculate the slide sound volume relative to mechanics vertical velocity.
        /// </summary>
        /// <param name="deltaTime">Time.deltaTime of this frame.</param>
        protected virtual void PlaySounds(float deltaTime)
        {
            // Without SoundConfig no sound is touched. With it, WaterSlideSound must be assigned.
            if (SoundConfig != null)
            {
                float target = SoundConfig.SlideMinVolume;
                if (CharacterState == CharacterState.Alive)
                {
                    // Silent when more than 5 units from the surface. Otherwise louder with
                    // vertical speed up to MaxSlideVelocity.
                    target = Mathf.Abs(DeltaPosition.y) < 5f ? Mathf.Lerp(SoundConfig.SlideMinVolume, SoundConfig.SlideMaxVolume, Mathf.Abs(Velocity) / SoundConfig.MaxSlideVelocity) : 0f;
                }
                WaterSlideSound.volume = TweenVolume(WaterSlideSound.volume, target, 1f, deltaTime);
                // Velocity -MaxSlideVelocity gives SlideMaxPitch and +MaxSlideVelocity gives
                // SlideMinPitch.
                WaterSlideSound.pitch = Mathf.Lerp(SoundConfig.SlideMaxPitch, SoundConfig.SlideMinPitch, (Velocity + SoundConfig.MaxSlideVelocity) / (2f * SoundConfig.MaxSlideVelocity));
            }
        }

        /// <summary>
        /// Animated a volume change.
        /// </summary>
        /// <param name="current">Current volume.</param>
        /// <param name="target">Volume to tween.</param>
        /// <param name="maxVelocity">Max change per second.</param>
        /// <param name="deltaTime">Time.deltaTime of this frame.</param>
        /// <returns></returns>
        protected float TweenVolume(float current, float target, float maxVelocity, float deltaTime)
        {
            float delta = target - current;
            float limitedVelocity = maxVelocity * deltaTime;
            // Each step is at most maxVelocity × deltaTime and at most the remaining distance.
            // Example: maxVelocity 1, deltaTime 0.02 allows 0.02 per call.
            return current + Mathf.Min(limitedVelocity, Mathf.Abs(delta)) * delta.Normalize();
        }

        /// <summary>
        /// Spawns all particles for current mechanics' state.
        /// </summary>
        /// <param name="centerPosition">Absolute position of the water surface under the mechanics.</param>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        /// <param name="angle">Angle of the water surface at the mechanics' position.</param>
        protected virtual void CreateParticles(Vector3 centerPosition, Vector3 deltaPosition, float angle)
        {
            float relativeVelocity = Mathf.Abs(Velocity);
            bool usedSplash = false;
            // Splashes need the body within 1 unit of the surface and fast enough, and are rate
            // limited by SplashInterval.
            if (Mathf.Abs(deltaPosition.y) < 1f && Mathf.Abs(Velocity) > ParticleConfig.SplashVelocity && Time.time - LastSplash > ParticleConfig.SplashInterval)
            {
                if (Velocity > 0f && deltaPosition.y > 0f)
                {
                    // Rising out from below adds the character's speed to the particle count.
                    relativeVelocity += WorldManager.Instance.CharacterVelocity;
                }
                Particles.SpawnSplashParticles(transform.localPosition.Y(centerPosition.y), Mathf.Clamp(angle, -45, 120f), (short)(relativeVelocity * ParticleConfig.SplashPerVelocity));
                LastSplash = Time.time;
                usedSplash = true;
            }
            // Ripples appear only near a calm surface (y below 0.5), while submerged 0.5 to 5
            // deep. A splash is also spawned unless one already was this step.
            if (centerPosition.y < 0.5f && deltaPosition.y < 5f && deltaPosition.y > 0.5f && Velocity < ParticleConfig.RippleVelocity && Time.time - LastRipple > ParticleConfig.RippleInterval)
            {
                if (!usedSplash)
                {
                    Particles.SpawnSplashParticles(transform.localPosition.Y(centerPosition.y), -45f, (short)(relativeVelocity * ParticleConfig.SplashPerVelocity));
                }
                Particles.SpawnRippleParticles(transform.localPosition.Y(centerPosition.y) + ParticleConfig.RippleOffset, (short)(relativeVelocity * ParticleConfig.RipplePerVelocity));
                LastRipple = Time.time;
            }
        }

        /// <summary>
        /// Called each time crosses the water surface closer to the surface.
        /// </summary>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        /// <param name="centerPosition">Absolute position of the water surface under the mechanics.</param>
        /// <param name="waveVelocity">Water surface horizontal velocity.</param>
        /// <param name="angle">Angle of the water surface at the mechanics' position.</param>
        protected void OnEnterWater(Vector3 deltaPosition, Vector3 centerPosition, float waveVelocity, float angle)
        {
            if (SoundConfig != null)
            {
                // Removes the vertical speed caused by the moving slope, so only motion relative
                // to the surface is tested. The other three crossing handlers use the same
                // correction.
                var waveDirectionForce = -waveVelocity * Mathf.Tan(angle * Mathf.Deg2Rad);
                var velocity = Velocity - waveDirectionForce;
                if (velocity < SoundConfig.EnterWaterSplashVelocity)
                {
                    PlaySplashSound(SoundConfig.EnterWaterSound, velocity);
                }
            }
        }

        /// <summary>
        /// Called each time crosses the water surface away from the surface.
        /// </summary>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        /// <param name="centerPosition">Absolute position of the water surface under the mechanics.</param>
        /// <param name="waveVelocity">Water surface horizontal velocity.</param>
        /// <param name="angle">Angle of the water surface at the mechanics' position.</param>
        protected void OnExitWater(Vector3 deltaPosition, Vector3 centerPosition, float waveVelocity, float angle)
        {
            if (SoundConfig != null)
            {
                var waveDirectionForce = -waveVelocity * Mathf.Tan(angle * Mathf.Deg2Rad);
                var velocity = Velocity - waveDirectionForce;
                if (velocity > SoundConfig.ExitWaterSplashVelocity)
                {
                    PlaySplashSound(SoundConfig.ExitWaterSound, velocity);
                }
            }
        }

        /// <summary>
        /// Called each time touches the water surface closer to the surface.
        /// </summary>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        /// <param name="centerPosition">Absolute position of the water surface under the mechanics.</param>
        /// <param name="waveVelocity">Water surface horizontal velocity.</param>
        /// <param name="angle">Angle of the water surface at the mechanics' position.</param>
        protected void OnEnterWaterEnd(Vector3 deltaPosition, Vector3 centerPosition, float waveVelocity, float angle)
        {
            if (SoundConfig != null)
            {
                var waveDirectionForce = -waveVelocity * Mathf.Tan(angle * Mathf.Deg2Rad);
                var velocity = Velocity - waveDirectionForce;
                if (velocity < SoundConfig.EnterWaterSplashVelocity)
                {
                    PlaySplashSound(SoundConfig.TouchWaterSound, velocity);
                }
            }
        }

        /// <summary>
        /// Called each time touches the water surface away from the surface.
        /// </summary>
        /// <param name="deltaPosition">Vector between mechanics and water surface.</param>
        /// <param name="centerPosition">Absolute position of the water surface under the mechanics.</param>
        /// <param name="waveVelocity">Water surface horizontal velocity.</param>
        /// <param name="angle">Angle of the water surface at the mechanics' position.</param>
        protected void OnExitWaterEnd(Vector3 deltaPosition, Vector3 centerPosition, float waveVelocity, float angle)
        {
            if (SoundConfig != null)
            {
                var waveDirectionForce = -waveVelocity * Mathf.Tan(angle * Mathf.Deg2Rad);
                var velocity = Velocity - waveDirectionForce;
                if (velocity > SoundConfig.ExitWaterSplashVelocity)
                {
                    PlaySplashSound(SoundConfig.TouchWaterSound, velocity);
                }
            }
        }

        protected void PlaySplashSound(AudioClip sound, float relativeVelocity)
        {
            SoundManager.Instance.SharedSoundMaker.Play(sound, transform.localPosition, new SoundMakerOptions
            {
                Pitch = 1f,
                SpatialBlend = 1f,
                Volume = Mathf.Lerp(SoundConfig.SplashEnterMinVolume, SoundConfig.SplashEnterMaxVolume, (Math.Abs(relativeVelocity) - SoundConfig.SplashMinVelocity) / (SoundConfig.SplashMaxVelocity - SoundConfig.SplashMinVelocity))
            },
            SoundConfig.AudioGroup, SoundConfig.SoundKey);
        }

        /// <summary>
        /// Unlike the other sound methods, this does not check SoundConfig for null.
        /// </summary>
        public void PlayHitSound()
        {
            SoundManager.Instance.SharedSoundMaker.Play(SoundConfig.HitSound, transform.localPosition, new SoundMakerOptions
            {
                Volume = SoundConfig.HitVolume,
                Pitch = 1f,
                SpatialBlend = 1f
            }, SoundConfig.HitAudioGroup);
        }

        #endregion

        protected virtual void OnDrawGizmos()
        {
            switch (State)
            {
                case FloatableState.Fall:
                    Gizmos.color = Constants.Colors.PathGizmoYellow;
                    break;
                case FloatableState.Rise:
                    Gizmos.color = Constants.Colors.PathGizmoGreen;
                    break;
                case FloatableState.Underwater:
                    Gizmos.color = Constants.Colors.PathGizmoTeal;
                    break;
                case FloatableState.Freefall:
                    Gizmos.color = Constants.Colors.PathGizmoRed;
                    break;
            }
            // A jumping body shows purple whatever its state.
            if (Jump)
            {
                Gizmos.color = Constants.Colors.PathGizmoPurple;
            }
            Gizmos.DrawSphere(this.transform.position + 4 * Vector3.up, 1f);
        }
    }
}

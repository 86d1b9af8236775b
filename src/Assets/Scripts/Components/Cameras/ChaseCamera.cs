/*
 * Camera that follows a raft vertically and frames it with offsets. Each FixedUpdate picks a
 * target height, a top speed and an acceleration from the WorldManager game state and the
 * character state. It moves a vertical position toward that height with accelerate-then-brake
 * motion. It also eases an offset built from speed, drag and height parts toward its goal and
 * tilts the camera by character height. The transform ends at position plus offset, and velocity,
 * position and offset carry over between steps.
 */
using WelmeVex.Components.World;
using UnityEngine;
using WelmeVex.Factory;
using WelmeVex.Helpers.Enums;
using WelmeVex.Helpers;

namespace WelmeVex.Components.Cameras
{
    public class ChaseCamera : BaseComponent
    {
        public Camera Camera;

        public float Acceleration;
        public float ChaseLimit;
        public float MaxVelocity;

        public float MinCharacterHeight;

        public Vector3 MinPosition;
        
        /// <summary>
        /// Each Min/Max pair is blended by a Lerp factor computed in FixedUpdate. Lerp clamps that
        /// factor, so inputs outside a range take the nearest end.
        /// </summary>
        public Vector3 MinSpeedOffset;
        public Vector3 MaxSpeedOffset;
        public Vector3 MinHeightOffset;
        public Vector3 MaxHeightOffset;
        public Vector3 MinHeightRotationOffset;
        public Vector3 MaxHeightRotationOffset;
        public Vector3 DragOffset;
        
        public float DragOffsetVelocity;
        public float DragCancelVelocity;
        public float Deadzone;
        
        public float MinHeight;
        public float MaxHeight;

        public Vector3 Lookahead;

        public Characters.Raft Target;

        public Vector3 StartTarget;
        public Vector3 SpawnTarget;
        public Vector3 GameOverTarget;

        public float GameOverAcceleration;
        public float GameOverVelocity;

        public float SpawnAcceleration;
        public float SpawnVelocity;

        public float IntroAcceleration;
        public float IntroVelocity;
        
        public float OffsetVelocity;
        public float GameOverDuration;

        Vector3 CurrentDragOffset;

        float velocity;
        Vector3 position;
        Vector3 offset;

        float TimeInWave;
        float TimeOutWave;

        protected override void Awake()
        {
            base.Awake();

            Camera.transparencySortMode = TransparencySortMode.Perspective;
            Camera.transparencySortAxis = Vector3.forward;

            // Both the chased position and the transform start at StartTarget.
            position = transform.localPosition = StartTarget;
        }

        /// <summary>
        /// With the raft at 4, the wave at 2 and Deadzone 1, the target is (4 + 2) / 2 - 1 = 2.
        /// Results below 0 become 0, unless the passed height is itself negative, which happens
        /// only when MinCharacterHeight is negative.
        /// </summary>
        float GetTargetHeight(float waveHeight, float characterHeight) {
            switch (WorldManager.Instance.GameState) {
                case GameState.GameOver:
                    return GameOverTarget.y;
                case GameState.Loading:
                case GameState.Spawning:
                    return SpawnTarget.y;
                default:
                    if (WorldManager.Instance.Character.CharacterState == CharacterState.Drowned) {
                        return 0;
                    }

                    return characterHeight < 0 ? characterHeight : Mathf.Max(0 , (characterHeight + waveHeight) / 2 - Deadzone);
            }
        }

        /// <summary>
        /// Drowning while still Playing already switches to the game-over speed here, and to the
        /// game-over acceleration in GetAcceleration.
        /// </summary>
        float GetMaxVelocity() {
            switch (WorldManager.Instance.GameState) {
                case GameState.Playing:
                    if (WorldManager.Instance.Character.CharacterState == CharacterState.Drowned) {
                        return GameOverVelocity;
                    }

                    return MaxVelocity;
                case GameState.Loading:
                    return IntroVelocity;
                case GameState.Spawning:
                    return SpawnVelocity;
                default:
                    return GameOverVelocity;
            }
        }

        float GetAcceleration() {
            switch (WorldManager.Instance.GameState) {
                case GameState.Playing:
                    if (WorldManager.Instance.Character.CharacterState == CharacterState.Drowned) {
                        return GameOverAcceleration;
                    }

                    return Acceleration;
                case GameState.Loading:
                    return IntroAcceleration;
                case GameState.Spawning:
                    return SpawnAcceleration;
                default:
                    return GameOverAcceleration;
            }
        }

        /// <summary>
        /// Returns an extra offset that eases in while the raft is alive, above height 0 and its
        /// DeltaPosition.y is over 2; otherwise it eases back to zero at DragCancelVelocity.
        /// Ease-in speed scales with the excess over 2: a DeltaPosition.y of 7 gives half of
        /// DragOffsetVelocity, and 12 or more gives all of it. Each step moves by speed ×
        /// Time.fixedDeltaTime and snaps to the goal once it is within one step.
        /// </summary>
        protected Vector3 GetDragOffset() {
            Vector3 target = Vector3.zero;
            float vel = DragCancelVelocity;

            if (Target.CharacterState == CharacterState.Alive) {
                if (Target.transform.localPosition.y > 0) {
                    if (Target.DeltaPosition.y > 2) {
                        target = DragOffset;
                        vel = Mathf.Lerp(0, DragOffsetVelocity, (Target.DeltaPosition.y - 2) / 10);
                    }
                }
            }

            var dragDifference = target - CurrentDragOffset;
            var dragStep = vel * Time.fixedDeltaTime;

            if (dragDifference.magnitude > Mathf.Abs(dragStep)) {
                CurrentDragOffset += dragStep * dragDifference.normalized;
            } else {
                CurrentDragOffset = target;
            }

            return CurrentDragOffset;
        }

        public void FixedUpdate()
        {
            // Inside FixedUpdate, Unity returns the fixed step here.
            float dt = Time.deltaTime;
            float characterHeight = Mathf.Max(MinCharacterHeight, Target.transform.localPosition.y);
            float waveHeight = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(Target.transform.localPosition + Lookahead).y;

            float targetHeight = GetTargetHeight(waveHeight, characterHeight);
            float maxVelocity = GetMaxVelocity();
            float acceleration = GetAcceleration();
            
            float difference = targetHeight - position.y;
            // Braking distance v² / 2a, with Normalize() on velocity supplying the direction
            // factor. It is used below to start slowing down before the target is reached.
            float stopDistance = (velocity * velocity) / (2 * velocity.Normalize() * acceleration);

            Vector3 newOffset = Vector3.Lerp(MinSpeedOffset, MaxSpeedOffset, (WorldManager.Instance.CharacterVelocity - WorldManager.Instance.Config.MinVelocity) / (WorldManager.Instance.Config.MaxVelocity - WorldManager.Instance.Config.MinVelocity));
            Vector3 heightOffset = Vector3.Lerp(MinHeightOffset, MaxHeightOffset, (characterHeight - MinHeight) / (MaxHeight - MinHeight));

            newOffset += GetDragOffset();

            // Outside Playing, the height offset uses the configured spawn height, so the framing
            // does not follow the raft's actual height.
            if (WorldManager.Instance.GameState != GameState.Playing) {
                heightOffset = Vector3.Lerp(MinHeightOffset, MaxHeightOffset, (Target.CharacterConfig.SpawnPosition.y - MinHeight) / (MaxHeight - MinHeight));
            }

            newOffset += heightOffset;

            var offsetDifference = newOffset - offset;

            // The offset moves at most OffsetVelocity × dt per step and snaps to its goal once
            // within that distance.
            if (offsetDifference.magnitude > OffsetVelocity * dt) {
                offset += offsetDifference.normalized * OffsetVelocity * dt;
            }
            else {
                offset = newOffset;
            }

            transform.localRotation = Quaternion.Euler(Vector3.Lerp(MinHeightRotationOffset, MaxHeightRotationOffset, (characterHeight - MinHeight) / (MaxHeight - MinHeight)));

            // ChaseLimit acts as a dead band: a resting camera stays put until the gap exceeds it,
            // while a moving camera keeps being updated until it stops.
            if (Mathf.Abs(difference) > ChaseLimit || velocity != 0)
            {
                bool slow = false;

                // Brakes when already moving toward the target and the braking distance is within
                // ChaseLimit of the gap. Speeds under 0.1 snap to rest.
                if (velocity != 0 && difference.Normalize() == velocity.Normalize() && Mathf.Abs(stopDistance - difference) < ChaseLimit) {
                    velocity -= velocity.Normalize() * acceleration * dt;

                    if (Mathf.Abs(velocity) < 0.1f) {
                        velocity = 0;
                    }
                    
                    slow = true;
                }
                
                if (!slow) {
                    velocity += difference.Normalize() * acceleration * dt;
                }

                velocity = Mathf.Clamp(velocity, -maxVelocity, maxVelocity);
            }
            else {
                velocity = 0;
            }

            position += velocity * dt * Vector3.up;

            // Keeps the chased height at or above MinPosition.y.
            position = position.Y(Mathf.Max(MinPosition.y, position.y));

            transform.localPosition = position + offset;
        }
    }
}

/*
 * Pooled bird that flies over the waves. Each FixedUpdate samples the wave height at the bird and
 * at a point Lookahead units ahead. It raises the lookahead height to an iceberg's top when that
 * point lies over the iceberg. It climbs when it is too close to the higher of the two heights or
 * below MinHeight, and otherwise slows its climb or dives. It then tilts its body toward an angle
 * matched to its vertical speed and passes that speed to the Animator.
 */
using System;
using WelmeVex;
using WelmeVex.Components;
using WelmeVex.Components.Pooling;
using WelmeVex.Components.World;
using WelmeVex.Helpers;
using UnityEngine;

namespace WelmeVex.Components.Characters
{
    public class Bird : KeyedPoolable
    {
        static string VelocityParameter = "Velocity";

        public Animator Animator;

        public float MinHeight;
        public float Lookahead;
        public float WaveClearance;

        public float MaxVelocity;
        public float MinVelocity;
        public float ClimbAccelerationFactor;
        public float MinClimbAcceleration;
        public float MaxClimbAcceleration;
        public float ClimbDecceleration;
        public float DiveAcceleration;

        public float MaxAngle;
        public float MinAngle;
        public float MaxAngleVelocity;
        public float MinAngleVelocity;
        public float RotationSpeed;

        protected float BodyAngle;
        protected float Velocity;

        public void FixedUpdate() {
            Vector3 waveOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(transform.localPosition);
            Iceberg iceberg = WorldManager.Instance.GetIceberg();
            float delta = Time.deltaTime;

            Vector3 lookaheadPosition = transform.localPosition + Lookahead * Vector3.right;

            Vector3 currentWaveOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(transform.localPosition);
            Vector3 lookaheadWaveOffset = WaveManager.Instance.GetWaveOffsetAtAbsolutePosition(lookaheadPosition);

            if (iceberg != null) {
                float right = iceberg.transform.localPosition.x + iceberg.transform.localScale.x / 2;
                float left = iceberg.transform.localPosition.x - iceberg.transform.localScale.x / 2;
                // The iceberg's top is taken as half its y scale, and its span as its x position ±
                // half its x scale.
                float top = iceberg.transform.localScale.y / 2;

                if (lookaheadPosition.x <= right && lookaheadPosition.x >= left && top > lookaheadWaveOffset.y) {
                    lookaheadWaveOffset = lookaheadWaveOffset.Y(top);
                }
            }

            Vector3 nextWaveOffset = lookaheadWaveOffset.y > currentWaveOffset.y ? lookaheadWaveOffset : currentWaveOffset;
            Vector3 diff = transform.localPosition - nextWaveOffset;

            float accelerationTarget = 0;
            float positionTarget = transform.localPosition.y;

            // Climb acceleration grows with the height still missing: with a gap of 3 and
            // ClimbAccelerationFactor 6, it sits halfway between MinClimbAcceleration and
            // MaxClimbAcceleration.
            if (diff.y < WaveClearance || transform.localPosition.y < MinHeight) {
                positionTarget = Math.Max(currentWaveOffset.y + WaveClearance, MinHeight);
                accelerationTarget = Mathf.Lerp(MinClimbAcceleration, MaxClimbAcceleration, (positionTarget - transform.localPosition.y) / ClimbAccelerationFactor) * delta;
            }
            else if (diff.y > WaveClearance) {
                positionTarget = currentWaveOffset.y + WaveClearance;
                // Above the clearance the bird uses ClimbDecceleration while still rising and
                // DiveAcceleration otherwise. Exactly at the clearance, and not below MinHeight,
                // no acceleration is applied.
                accelerationTarget = (Velocity > 0 ? ClimbDecceleration : DiveAcceleration) * delta;
            }

            Velocity += accelerationTarget;
            Velocity = Mathf.Clamp(Velocity, MinVelocity, MaxVelocity);

            // The angle scales with how far the velocity has gone toward the limit on its own
            // side: MaxVelocity when rising, MinVelocity when falling.
            float angleTarget = Velocity >= 0 ? Mathf.Lerp(0, MinAngle, Velocity / MaxVelocity) : Mathf.Lerp(0, MaxAngle, Velocity / MinVelocity);
            float angleSpeed = RotationSpeed * delta;

            // BodyAngle turns by at most RotationSpeed × delta per step and snaps to the target
            // once within that amount.
            if (angleTarget - BodyAngle > angleSpeed) {
                BodyAngle += angleSpeed;
            }
            else if (angleTarget - BodyAngle < -angleSpeed) {
                BodyAngle -= angleSpeed;
            }
            else {
                BodyAngle = angleTarget;
            }

            transform.localPosition += Velocity * Vector3.up * delta;
            transform.localRotation = Quaternion.Euler(BodyAngle * Vector3.forward);
            Animator.SetFloat(VelocityParameter, Velocity);
        }
    }
}

/*
 * Moves a pooled shark through three scripted phases in local space. DoSpawn lerps it from
 * SpawnPosition to WaitPosition, DoAttack runs it to AttackStartPosition and then on to
 * AttackEndPosition, and DoSubmerge sinks it from wherever it is to SubmergePosition. Each
 * coroutine sets State when it starts and when it finishes, so callers can poll State to follow
 * the phase. The Animator is switched on in DoSpawn and off at the end of DoSubmerge or DoAttack.
 * OnExitWater and OnEnterWater add splash, ripple and sound effects, and EstimateTimeToZPosition
 * predicts attack timing from the same velocities DoAttack uses.
 */
using System.Collections;

using WelmeVex.Components.Audio;
using WelmeVex.Components.Pooling;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;

using UnityEngine;
using UnityEngine.Audio;

namespace WelmeVex.Components.Characters
{
    public class Shark : KeyedPoolable
    {
        //// Constants
        static string AttackParameter = "Attack";

        //// Fields
        public Animator Animator;
        public FloatableParticles Particles;
        /// <summary>
        /// Units per second for both DoSpawn and DoSubmerge; each divides its path length by this
        /// to get its duration.
        /// </summary>
        public float SwimVelocity;
        /// <summary>
        /// Speed of the first attack leg, from the current position to AttackStartPosition.
        /// </summary>
        public float StartAttackVelocity;
        /// <summary>
        /// Speed of the second attack leg, from AttackStartPosition to AttackEndPosition.
        /// </summary>
        public float AttackVelocity;
        public Vector3 SpawnRotation;
        public Vector3 SpawnPosition;
        public Vector3 WaitPosition;
        public Vector3 SubmergePosition;
        public Vector3 AttackRotation;
        public Vector3 AttackStartPosition;
        public Vector3 AttackEndRotation;
        public Vector3 AttackEndPosition;
        public Vector3 SplashParticleOffset;
        public Vector3 RippleParticleOffset;
        public SharkState State;

        //// Events

        //// Properties

        //// Component references
        public Collidable Collidable;

        //// Shared component references

        //// Audio
        public AudioMixerGroup AudioGroup;
        public AudioClip GrowlSound;
        public AudioClip SplashSound;

        //// Init and Cleanup
        protected override void Awake()
        {
            base.Awake();

            // Parks the shark at its spawn point from the moment it exists, so it starts there
            // even before DoSpawn runs.
            transform.localPosition = SpawnPosition;

            // Kept off until DoSpawn starts, and switched off again when a submerge or attack
            // ends.
            Animator.enabled = false;
        }

        //// Methods
        public float EstimateTimeToZPosition(float zPosition)
        {
            // The first leg is measured from the current local position as adjusted by
            // Y(AttackEndPosition.y).
            var position = transform.localPosition.Y(AttackEndPosition.y);
            var firstDistance = (AttackStartPosition - position).magnitude;
            var firstDuration = firstDistance / StartAttackVelocity;
            var secondDistance = (AttackEndPosition - AttackStartPosition).magnitude;
            var secondDuration = secondDistance / AttackVelocity;
            // Forward speed along z during the second leg. For example, AttackStartPosition z 0,
            // AttackEndPosition z 10 and AttackVelocity 5 give secondDuration 2 and zVelocity 5.
            var zVelocity = (AttackEndPosition.z - AttackStartPosition.z) / secondDuration;

            // Time for the first leg plus the time to go from the attack start z to zPosition.
            // With the numbers above, zPosition 4 lands 0.8 s after the first leg ends.
            return firstDuration + (zPosition - AttackStartPosition.z) / zVelocity;
        }

        public IEnumerator DoSpawn()
        {
            Animator.enabled = true;

            State = SharkState.Emerging;

            transform.localPosition = SpawnPosition;
            transform.localRotation = Quaternion.Euler(SpawnRotation);

            var duration = (WaitPosition - SpawnPosition).magnitude / SwimVelocity;
            var time = 0f;

            // Steps by fixedDeltaTime once per wait. Vector3.Lerp clamps t to 1, so an
            // overshooting final step still ends exactly on WaitPosition.
            while (time < duration) {
                time += Time.fixedDeltaTime;

                transform.localPosition = Vector3.Lerp(SpawnPosition, WaitPosition, time / duration);

                yield return Constants.Wait.FixedUpdate;
            }

            State = SharkState.Emerged;
        }

        public IEnumerator DoSubmerge()
        {
            State = SharkState.Submerging;

            // Starts from the current position, so the sink can begin from wherever the shark
            // happens to be.
            var startPosition = transform.localPosition;
            var duration = (SubmergePosition - startPosition).magnitude / SwimVelocity;
            var time = 0f;

            while (time < duration) {
                time += Time.fixedDeltaTime;

                transform.localPosition = Vector3.Lerp(startPosition, SubmergePosition, time / duration);

                yield return Constants.Wait.FixedUpdate;
            }

            State = SharkState.Submerged;

            Animator.enabled = false;
        }

        public IEnumerator DoAttack()
        {
            State = SharkState.Attacking;

            var startRotation = transform.localRotation.eulerAngles;
            var startPosition = transform.localPosition;
            var duration = (AttackStartPosition - startPosition).magnitude / StartAttackVelocity;
            var time = 0f;

            // Unlike spawn and submerge, the attack advances by frame time and yields once per
            // frame.
            while (time < duration) {
                time += Time.deltaTime;

                // Only x is eased; y and z move linearly, so the z timing assumed by
                // EstimateTimeToZPosition still holds.
                transform.localPosition = new Vector3(
                  MathfExtensions.EaseOut(startPosition.x, AttackStartPosition.x, time / duration),
                  Mathf.Lerp(startPosition.y, AttackStartPosition.y, time / duration),
                  Mathf.Lerp(startPosition.z, AttackStartPosition.z, time / duration)
                );
                transform.localRotation = Quaternion.Euler(Vector3.Lerp(startRotation, AttackRotation, time / duration));

                yield return null;
            }

            // Collidable is reset and flagged only for the second leg, the part that counts as the
            // actual strike. Both flags are cleared again once the shark reaches
            // AttackEndPosition.
            Collidable.Reset();
            Collidable.CheckCloseCall = true;
            Collidable.FireAvoided = true;

            Animator.SetTrigger(AttackParameter);

            startPosition = transform.localPosition;
            startRotation = transform.localRotation.eulerAngles;
            duration = (AttackEndPosition - startPosition).magnitude / AttackVelocity;
            time = 0f;

            while (time < duration) {
                time += Time.deltaTime;

                transform.localPosition = Vector3.Lerp(startPosition, AttackEndPosition, time / duration);
                // The rotation reaches AttackEndRotation after 0.7 s whatever the leg's duration,
                // and the clamped lerp holds it there after that.
                transform.localRotation = Quaternion.Euler(Vector3.Lerp(startRotation, AttackEndRotation, time / .7f));

                yield return null;
            }

            Collidable.CheckCloseCall = false;
            Collidable.FireAvoided = false;

            Animator.enabled = false;
            // The attack ends in Submerged directly, without a separate DoSubmerge.
            State = SharkState.Submerged;
        }

      public void OnExitWater()
      {
        Particles.SpawnSplashParticles(transform.position + SplashParticleOffset, 0f, 140);

        SoundManager.Instance.SharedSoundMaker.Play(GrowlSound, transform.localPosition, SoundMakerOptions.Default, AudioGroup);
      }

      public void OnEnterWater()
      {
        // Rotating the offsets by the shark's local rotation keeps the splash and ripple aligned
        // with the way it is facing.
        Particles.SpawnSplashParticles(transform.position.Y(0) + (transform.localRotation * SplashParticleOffset), 0f, 240);
        Particles.SpawnRippleParticles(transform.position.Y(0) + (transform.localRotation * RippleParticleOffset), 100);

        SoundManager.Instance.SharedSoundMaker.Play(SplashSound, transform.localPosition, SoundMakerOptions.Default, AudioGroup);
      }
    }
}

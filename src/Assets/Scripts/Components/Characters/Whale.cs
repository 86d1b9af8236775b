/*
 * Keeps a whale on a line between MinVelocityPosition and MaxVelocityPosition, placed according to
 * the character's speed. Each physics step it swims toward that target at SwimVelocity, shifted by
 * AvoidIcebergOffset while an iceberg is on screen. When the character slows to ScaledMinVelocity
 * while vulnerable, with no iceberg showing, and the whale is past the midpoint of the line, it
 * sets the Animator's attack trigger. HasAttacked blocks further attacks until OnResetFinish
 * clears it. Callbacks relayed by WhaleEvents drive the rest: the collider is enabled from
 * OnAttackPeak to OnAttackEnd, and an attack that destroyed nothing fires close-call and avoided
 * events, then re-emerges after EmergeDelay.
 */
using System.Collections;

using WelmeVex.Components.Audio;
using WelmeVex.Components.Managers;
using WelmeVex.Components.World;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;

using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace WelmeVex.Components.Characters
{
    public class Whale : BaseComponent
    {
      //// Constants
      const string AttackParameter = "Attack";
      const string ResetParameter = "Reset";
      const string CrashedParameter = "Crashed";
      const string DidDestroyParameter = "DidDestroy";

      //// Fields
      public FloatableParticles Particles;
      public Vector3 MaxVelocityPosition;
      public Vector3 MinVelocityPosition;
      public float SwimVelocity;
      public float MaxVelocity;
      public float MinVelocity;
      public Animator Animator;
      public string SplashParticleKey;
      public string RippleParticleKey;
      public Vector3 SplashParticleOffset;
      public Vector3 RippleParticleOffset;
      public float EmergeDelay;
      public Vector3 AvoidIcebergOffset;

      //// Events

      //// Properties
      public float ScaledMinVelocity
      {
        get
        {
          // Only the minimum is scaled by the level's difficulty factor; ScaledMaxVelocity returns
          // MaxVelocity unchanged.
          return MinVelocity * WorldManager.Instance.GetDifficultyFactor(WorldManager.Instance.LevelConfig.WhaleMinVelocityFactor);
        }
      }

      public float ScaledMaxVelocity
      {
        get
        {
          return MaxVelocity;
        }
      }

      //// Component references
      public Collider Collider;
      public Collidable Collidable;

      //// Shared component references

      //// Audio
      public AudioMixerGroup AudioGroup;
      public AudioClip WhipSound;
      public AudioClip SplashSound;
      public AudioClip GrowlSound;

      // Internal
      bool HasAttacked;
      bool DidDestroyCharacter;
      WaitForSeconds WaitEmerge;
      Vector3 position;

      //// Initialization and cleanup
      protected override void Awake()
      {
        base.Awake();

        // The collider stays off until OnAttackPeak, so the whale can only hit during an attack.
        Collider.enabled = false;

        // Cached once, so changing EmergeDelay after Awake has no effect.
        WaitEmerge = new WaitForSeconds(EmergeDelay);

        // Starting as true blocks any attack until OnResetFinish first runs.
        HasAttacked = true;
      }

      //// Role-specific methods
      public void FixedUpdate()
      {
        var characterVelocity = WorldManager.Instance.CharacterVelocity;

        // Maps speed to a point on the line. With a scaled minimum of 10 and a maximum of 30, a
        // speed of 20 gives t 0.5, the midpoint. Lerp clamps t, so any speed at or below the
        // minimum stays on MinVelocityPosition.
        position = Vector3.Lerp(MinVelocityPosition, MaxVelocityPosition, (characterVelocity - ScaledMinVelocity) / (ScaledMaxVelocity - ScaledMinVelocity));

        var icebergOffScreen = !WorldManager.Instance.IcebergOnScreen();

        if (!icebergOffScreen) {
          position += AvoidIcebergOffset;
        }

        var delta = position - transform.localPosition;
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so with SwimVelocity 4 and a
        // 0.02 step the whale moves at most 0.08 units per step.
        var distance = SwimVelocity * Time.deltaTime;

        // Snaps onto the target when it is within one step, so the whale does not oscillate around
        // it.
        if (delta.magnitude <= distance) {
          transform.localPosition = position;
        } else {
          transform.localPosition += distance * delta.normalized;
        }

        if (icebergOffScreen && !HasAttacked && characterVelocity <= ScaledMinVelocity) {
          if (WorldManager.Instance.Character.IsVulnerable()) {
            // Attacks only when the whale's x is past the midpoint of the two velocity positions.
            if (transform.localPosition.x > (MinVelocityPosition.x + MaxVelocityPosition.x) / 2f) {
              HasAttacked = true;

              Animator.SetTrigger(AttackParameter);
            }
          }
        }
      }

      //// Events responders
      public void OnAttackStart()
      {
        SoundManager.Instance.SharedSoundMaker.Play(GrowlSound, transform.localPosition, SoundMakerOptions.Default, AudioGroup);
      }

      public void OnAttackPeak()
      {
        Collider.enabled = true;

        SplashParticle(RippleParticleOffset);
        RippleParticle();
      }

      public void OnHitWater()
      {
        SplashParticle(RippleParticleOffset);

        SoundManager.Instance.SharedSoundMaker.Play(SplashSound, transform.localPosition, SoundMakerOptions.Default, AudioGroup);
      }

      public void OnTailWhip()
      {
        SplashParticle(RippleParticleOffset);

        SoundManager.Instance.SharedSoundMaker.Play(WhipSound, transform.localPosition, SoundMakerOptions.Default, AudioGroup);
      }

      public void OnAttackEnd()
      {
        Collider.enabled = false;

        // Reached only when the attack destroyed nothing, in which case it counts as a close call
        // and the whale re-emerges after the delay.
        if (!DidDestroyCharacter) {
          StartCoroutine(WaitAndEmerge());

          EventManager.Global.Fire(EventTypes.CloseCall, CollidableType.Whale);
          EventManager.Global.Fire(EventTypes.CollidableAvoided, Collidable);
        }
      }

      public void OnSplash()
      {
        SplashParticle(SplashParticleOffset);
      }

      public void OnResetFinish()
      {
        HasAttacked = false;
      }

      //// Internal component event managers
      protected void RippleParticle()
      {
        Particles.SpawnParticles(RippleParticleKey, transform.position + RippleParticleOffset);
      }

      protected void SplashParticle(Vector3 offset)
      {
        Particles.SpawnParticles(SplashParticleKey, transform.position + offset);
      }

      protected IEnumerator WaitAndEmerge()
      {
        yield return WaitEmerge;

        Emerge();
      }

      //// Methods
      public void Emerge()
      {
        Collider.enabled = false;
        DidDestroyCharacter = false;

        // Clears the destroyed state, sets the reset trigger and drops any pending crash trigger,
        // so a stale Crashed does not replay.
        Animator.SetBool(DidDestroyParameter, false);
        Animator.SetTrigger(ResetParameter);
        Animator.ResetTrigger(CrashedParameter);
      }

      public void Submerge()
      {
        Animator.SetTrigger(CrashedParameter);
        // Marking the character as destroyed keeps OnAttackEnd from scheduling a re-emerge.
        DidDestroyCharacter = true;
        Animator.SetBool(DidDestroyParameter, true);
      }

      public void OnCollided()
      {
        // WhaleCollider calls this on a CollisionHit event, so OnAttackEnd then skips the
        // close-call events and the re-emerge.
        DidDestroyCharacter = true;
        Animator.SetBool(DidDestroyParameter, DidDestroyCharacter);
      }
    }
}

/*
 * A pooled creature that, on a CollisionHit event, fires its Attack animation trigger and plays
 * AttackSound at its position through the shared sound maker.
 */
namespace WelmeVex.Components.Characters {
  using WelmeVex.Components.Audio;
  using WelmeVex.Components.Pooling;
  using WelmeVex.Helpers;
  using WelmeVex.Helpers.Enums;
  using UnityEngine;
  using UnityEngine.Audio;

  public class Mantaray : KeyedPoolable {

    public Animator Animator;

    public AudioClip AttackSound;
    public AudioMixerGroup AudioGroup;

    private static string AttackParameter = "Attack";
    private static int[] EventTypes = new int[] { GameEvents.CollisionHit };

    public override void SubscribeEvents() {
      base.SubscribeEvents();
      LocalEventManager.Subscribe(this, EventTypes);
    }

    public override void OnEvent(int eventName, object data) {
      switch (eventName) {
        case GameEvents.CollisionHit: {
          Animator.SetTrigger(AttackParameter);
          SoundManager.Instance.SharedSoundMaker.Play(AttackSound, transform.localPosition, SoundMakerOptions.Default, AudioGroup);
          break;
        }
        default: {
          // Events other than CollisionHit are passed on to the base handler, so they keep that
          // class's behaviour.
          base.OnEvent(eventName, data);
          break;
        }
      }
    }

  }
}

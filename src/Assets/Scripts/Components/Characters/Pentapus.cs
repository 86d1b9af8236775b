/*
 * A pooled creature that plays its Attack trigger and sound on a CollisionHit event. Once
 * FollowWave is called, it keeps its height at a wave's WaveDimension.y plus an offset on every
 * physics tick.
 */
namespace WelmeVex.Components.Characters {
  using WelmeVex.Components.Audio;
  using WelmeVex.Components.Pooling;
  using WelmeVex.Components.World.Config;
  using WelmeVex.Helpers;
  using WelmeVex.Helpers.Enums;
  using UnityEngine;
  using UnityEngine.Audio;

  public class Pentapus : KeyedPoolable {

    public Animator Animator;

    public AudioClip AttackSound;
    public AudioMixerGroup AudioGroup;

    protected WaveData Wave;
    protected float Offset;

    static private string AttackParameter = "Attack";
    static private int[] EventTypes = new int[] { GameEvents.CollisionHit };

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
          base.OnEvent(eventName, data);
          break;
        }
      }
    }

    public void FollowWave(WaveData wave, float offset) {
      Wave = wave;
      Offset = offset;
    }

    /// <summary>
    /// Clearing Wave before pooling stops a reused instance from tracking the old wave until
    /// FollowWave is called again.
    /// </summary>
    public override void Deactivate() {
      Wave = null;
      base.Deactivate();
    }

    protected void FixedUpdate() {
      if (Wave != null) {
        // Only the height follows the wave; e.g. WaveDimension.y 3 with offset -1 places it at
        // height 2.
        transform.localPosition = transform.localPosition.Y(Wave.WaveDimension.y + Offset);
      }
    }
  }
}
